/*
 * Sorts the device into Small, Normal or Big by the width of its narrower screen side in
 * device-independent units. iOS and Android use separate cut-off ranges, and any other platform
 * gets Normal.
 */
using System;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace Simplex.Mobile.Staff.Helpers
{
    class PhoneSizeHelper
    {
        public static PhoneSize GetPhoneSize()
        {
            // Taking the smaller of width and height gives the same answer in portrait and
            // landscape.
            var width = Math.Min(DeviceDisplay.MainDisplayInfo.Width, DeviceDisplay.MainDisplayInfo.Height);

            // Pixels divided by density: for example, 1080 pixels at density 3 gives 360 units,
            // which is Normal on Android but Small on iOS.
            var widthInUnits = width / DeviceDisplay.MainDisplayInfo.Density;

            switch (Device.RuntimePlatform)
            {
                case Device.iOS:
                    if (widthInUnits >= 370 && widthInUnits < 414)
                    {
                        return PhoneSize.Normal;
                    }
                    else if (widthInUnits < 370)
                    {
                        return PhoneSize.Small;
                    }
                    else
                    {
                        return PhoneSize.Big;
                    }
                case Device.Android:
                    if (widthInUnits >= 360 && widthInUnits < 420)
                    {
                        return PhoneSize.Normal;
                    }
                    else if (widthInUnits < 360)
                    {
                        return PhoneSize.Small;
                    }
                    else
                    {
                        return PhoneSize.Big;
                    }
                default:
                    return PhoneSize.Normal;
            }
        }
    }
}
