/*
 * Maps a TabPageKind value to one of five View instances assigned to the converter's properties,
 * so a single binding chooses which view is shown.
 */
using System;
using System.Globalization;
using Simplex.Common.Interfaces.Enums;
using Xamarin.Forms;

namespace Simplex.Mobile.Staff.Converters
{
    /// <summary>
    /// Returns the same assigned view instances each time. Main, any unlisted TabPageKind and any
    /// non-enum value all give Main.
    /// </summary>
    internal class EnumToTabPageConverter : IValueConverter
    {
        /// <summary>
        /// The views belong to the converter instance. A shared instance hands the same view
        /// objects to every binding that uses it, and any property left unset makes the converter
        /// return null.
        /// </summary>
        public View Main { get; set; }
        public View S    { get; set; }
        public View I    { get; set; }
        public View M    { get; set; }
        public View P    { get; set; }


        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (value is TabPageKind current)
            {
                switch (current)
                {
                    case TabPageKind.Main:
                        return Main;
                    case TabPageKind.S:
                        return S;
                    case TabPageKind.I:
                        return I;
                    case TabPageKind.M:
                        return M;
                    case TabPageKind.P:
                        return P;
                }
            }

            return Main;
        }

        /// <summary>
        /// Throws, so the converter only works where the target never writes back.
        /// </summary>
        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
