using Xamarin.Forms;

namespace Simplex.Mobile.Resources
{
    public static class SvgKeys
    {
        /// <summary>
        /// Extension that Shared and Platform append; names passed to them must not already end in
        /// .svg.
        /// </summary>
        private const string SvgEx = ".svg";
        /// <summary>
        /// Root of the Images resource folder; only Stubimg uses it directly.
        /// </summary>
        private static string _path = $"resource://{typeof(SvgKeys).Namespace}.Images.";
        /// <summary>
        /// Must stay declared above the public keys. Static fields initialize in textual order, so
        /// if Shared ran first it would read a null prefix and return only the name plus .svg.
        /// </summary>
        private static readonly string SharedPath = $"resource://{typeof(SvgKeys).Namespace}.Images.Shared.";
        private static readonly string PlatformPath = $"resource://{typeof(SvgKeys).Namespace}.Images." + Device.RuntimePlatform + ".";

        public static readonly string zalvero = Shared("zalvero");
        public static readonly string Home = Shared("Home");
        public static readonly string Stubimg = $"{_path}Stubimg.svg";
        public static readonly string Warnign = Shared("Warnign");
        public static readonly string Qr_code_search = Shared("Qr_code_search");
        public static readonly string RFID_search = Shared("RFID_search");
        public static readonly string Search = Shared("Search");
        public static readonly string Arrow_left = Shared("Arrow_left");
        public static readonly string Arrow_right = Shared("Arrow_right");
        public static readonly string User = Shared("User");
        public static readonly string Account = Shared("Account");
        public static readonly string logoff = Shared("logoff");
        public static readonly string Microsoft_logo = Shared("Microsoft_logo");
        public static readonly string Google_logo = Shared("Google_logo");
        public static readonly string Apple_logo = Shared("Apple_logo");
        public static readonly string Award = Shared("Award");
        /// <summary>
        /// Each state variant points to its own file, so adding a state means adding a matching SVG
        /// to the Shared folder.
        /// </summary>
        public static readonly string Award_active = Shared("Award_active");
        public static readonly string Award_disabled = Shared("Award_disabled");
        public static readonly string Cancel = Shared("Cancel");
        public static readonly string Cancel_active = Shared("Cancel_active");
        public static readonly string Cancel_disabled = Shared("Cancel_disabled");
        public static readonly string Database = Shared("Database");
        public static readonly string Database_active = Shared("Database_active");
        public static readonly string Database_disabled = Shared("Database_disabled");
        public static readonly string Filter = Shared("Filter");
        public static readonly string Filter_active = Shared("Filter_active");
        public static readonly string Filter_disabled = Shared("Filter_disabled");
        public static readonly string Flag = Shared("Flag");
        public static readonly string Flag_active = Shared("Flag_active");
        public static readonly string Flag_disabled = Shared("Flag_disabled");
        public static readonly string Globe = Shared("Globe");
        public static readonly string Globe_active = Shared("Globe_active");
        public static readonly string Globe_disabled = Shared("Globe_disabled");
        public static readonly string Info = Shared("Info");
        public static readonly string Info_active = Shared("Info_active");
        public static readonly string Info_disabled = Shared("Info_disabled");
        public static readonly string Menu = Shared("Menu");
        public static readonly string Menu_active = Shared("Menu_active");
        public static readonly string Menu_disabled = Shared("Menu_disabled");
        public static readonly string RFID = Shared("RFID");
        public static readonly string RFID_active = Shared("RFID_active");
        public static readonly string RFID_disabled = Shared("RFID_disabled");
        public static readonly string Server = Shared("Server");
        public static readonly string Server_active = Shared("Server_active");
        public static readonly string Server_disabled = Shared("Server_disabled");
        public static readonly string Settings = Shared("Settings");
        public static readonly string Settings_active = Shared("Settings_active");
        public static readonly string Settings_disabled = Shared("Settings_disabled");
        public static readonly string Chevrons_down = Shared("Chevrons_down");
        public static readonly string Chevrons_down_active = Shared("Chevrons_down_active");
        public static readonly string Chevrons_down_disabled = Shared("Chevrons_down_disabled");
        public static readonly string Chevrons_up = Shared("Chevrons_up");
        public static readonly string Chevrons_up_active = Shared("Chevrons_up_active");
        public static readonly string Chevrons_up_disabled = Shared("Chevrons_up_disabled");

        public static readonly string Camera24px = Shared("Camera24px");
        public static readonly string CameraBlue24px = Shared("CameraBlue24px");
        public static readonly string DeleteForever24px = Shared("DeleteForever24px");
        public static readonly string ImagePick24px = Shared("ImagePick24px");

        public static readonly string Dot = Shared("Dot");
        public static readonly string Radio = Shared("Radio");
        private static string Shared(string name) => SharedPath + name + SvgEx;
        /// <summary>
        /// Same pattern as Shared, but under the platform-specific folder from PlatformPath.
        /// </summary>
        private static string Platform(string name) => PlatformPath + name + SvgEx;
    }
}
