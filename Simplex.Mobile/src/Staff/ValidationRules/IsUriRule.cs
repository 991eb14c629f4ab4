/*
 * Validation rule that passes only when the value is non-null and the Uri constructor accepts its
 * ToString text.
 */
using System;
using Senticode.Xamarin.Tools.MVVM.Validations.Interfaces;

namespace Simplex.Mobile.Staff.ValidationRules
{
    public class IsUriRule<T> : IValidationRule<T>
    {
        public string ValidationMessage { get; set; }
        public bool Check(T value)
        {
            if (value == null)
            {
                return false;
            }

            // Any exception, such as the one thrown for a relative path, makes the check fail.
            try
            {
                new Uri(value.ToString());
            }
            catch
            {
                return false;
            }

            return true;
        }
    }
}
