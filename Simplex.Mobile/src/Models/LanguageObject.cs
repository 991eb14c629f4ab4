using System.Globalization;
using Senticode.Xamarin.Tools.MVVM.Abstractions;

namespace Simplex.Mobile.Models
{
    /// <summary>
    /// A selectable language entry. Title starts as the culture's English name, the same in every
    /// UI culture.
    /// </summary>
    public class LanguageObject : ModelBase
    {
        private string _title;

        public LanguageObject(CultureInfo culture)
        {
            Culture = culture;
            Title = culture.EnglishName;
        }

        public CultureInfo Culture { get; }

        public override string ToString()
        {
            // Falls back to the type name if Title was set to null.
            return Title ?? base.ToString();
        }

        public string Title { get => _title; set => SetProperty(ref _title, value); }
        private bool _isChecked;
        public bool IsChecked { get => _isChecked; set => SetProperty(ref _isChecked, value); }
    }
}
