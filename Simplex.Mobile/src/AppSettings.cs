/*
 * Holds the app's persisted settings (web service address, token and token type, language, scan
 * method and sync times) along with runtime-only state kept out of XML by XmlIgnore. The
 * constructor registers the instance as the web client and authentication settings, and
 * ApplySettings copies a loaded AppSettings into it. Change notices are posted to the main thread.
 * Setting Language also switches the ILocalize culture. The address is stored only as a string,
 * and the Uri is rebuilt from it on each read.
 */
using System;
using System.Xml;
using System.Xml.Serialization;
using Senticode.Xamarin.Tools.Core.Abstractions.Base;
using Senticode.Xamarin.Tools.Core.Interfaces.Services;
using Simplex.Common.Interfaces.Enums;
using Simplex.Common.Interfaces.Models;
using Simplex.Common.Interfaces.Services.Web.Staff;
using Unity;
using Xamarin.Essentials;
using Xamarin.Forms;


namespace Simplex.Mobile
{
    public class AppSettings : AppSettingsBase, IWebClientSettings, IBaseWebClientSettings, IWebClientAuthenticationSettings
    {
        public const string CONFIG_FILE = "Simplex.Mobile.Configuration.release.app.config";
        
        
        /// <summary>
        /// Registers only when nothing is registered yet, so the first AppSettings created stays
        /// the one resolved for both interfaces and later instances don't replace it.
        /// </summary>
        public AppSettings()
        {
            if (!Container.IsRegistered<IWebClientSettings>())
            {
                Container.RegisterInstance<IWebClientSettings>(this);
            }

            if (!Container.IsRegistered<IWebClientAuthenticationSettings>())
            {
                Container.RegisterInstance<IWebClientAuthenticationSettings>(this);
            }
        }



        private string _webServiceAddressString;
        private IUserInfo _userInfo;
        private Xamarin.Essentials.NetworkAccess _networkAccess;
        private Uri _webServiceAddress;
        private string _language;


        /// <summary>
        /// Any AppSettingsBase that isn't an AppSettings gives false and changes nothing. The times
        /// and ScanMethod are always copied, but the address, token, token type and language are
        /// copied only when non-null, so a source without them keeps the current values.
        /// </summary>
        protected override bool ApplySettings(AppSettingsBase settings)
        {
            if (settings is AppSettings appSettings)
            {
                LastUpdateTime = appSettings.LastUpdateTime;
                LastDeleteTime = appSettings.LastDeleteTime;
                ScanMethod = appSettings.ScanMethod;

                if (appSettings.WebServiceAddressString != null)
                    WebServiceAddressString = appSettings.WebServiceAddressString;

                if (appSettings.Token != null)
                    Token = appSettings.Token;
                if (appSettings.TokenType != null)
                    TokenType = appSettings.TokenType;

                if (appSettings.Language != null) 
                    Language = appSettings.Language;

                return true;
            }

            return false;
        }


        [XmlIgnore]
        public IUserInfo UserInfo
        {
            get { return _userInfo; }
            set
            {
                // Notifies only on a real change and posts the notice to the main thread, so bound
                // UI is updated there whichever thread sets the value; NetworkAccess, Token and
                // TokenType work the same way.
                if (_userInfo != value)
                {
                    _userInfo = value;
                    Device.BeginInvokeOnMainThread(() => OnPropertyChanged(nameof(UserInfo)));
                }
            }
        }
        
        
        [XmlIgnore]
        public Xamarin.Essentials.NetworkAccess NetworkAccess
        {
            get { return _networkAccess; }
            set
            {
                if (_networkAccess != value)
                {
                    _networkAccess = value;
                    Device.BeginInvokeOnMainThread(() => OnPropertyChanged(nameof(NetworkAccess)));
                }
            }
        }

        public string Language
        {
            get { return _language; }
            set
            {
                // There is no equality check here, so every set, even with the same value,
                // schedules a culture check.
                _language = value;
                OnLanguageChanged();
            }
        }

        
        
        private void OnLanguageChanged()
        {
            // Language is read when the posted action runs rather than when it was posted, so the
            // latest value wins. An invalid culture name or a failed resolve is swallowed and
            // leaves the current culture in place.
            Device.BeginInvokeOnMainThread(() =>
            {
                if (!string.IsNullOrEmpty(Language))
                {
                    try
                    {
                        var localize = Container.Resolve<ILocalize>();
                        var newCulture = new System.Globalization.CultureInfo(Language);

                        // Comparing by EnglishName means setting the same language again doesn't
                        // reassign CultureContext.
                        if (newCulture.EnglishName != localize.CultureContext.EnglishName)
                            localize.CultureContext = newCulture;
                    }
                    catch (Exception)
                    {
                    }
                }
            });
        }

        /// <summary>
        /// These are runtime-only flags, not serialized and without change notices.
        /// </summary>
        [XmlIgnore]
        public bool IsAvailableQrScan { get; set; }
        
        
        [XmlIgnore]
        public bool IsAvailableNfcScan { get; set; }


        [XmlElement("WebServiceAddress")]
        protected internal string XmlWebServiceAddress
        {
            get { return WebServiceAddress.ToString(); }
            set
            {
                // A null or malformed string makes new Uri throw; the error is swallowed and the
                // address stays as it was.
                try
                {
                    if (WebServiceAddress != new Uri(value))
                        WebServiceAddress = new Uri(value);
                }
                catch (Exception)
                {
                }
            }
        }
        
        [XmlIgnore]
        public Uri WebServiceAddress
        {
            // Built from WebServiceAddressString on every read, so the setter writes that string
            // too; empty text gives null.
            get
            {
                return !string.IsNullOrEmpty(WebServiceAddressString) ? new Uri(WebServiceAddressString) : null;
            }
            set
            {
                // Compares against the Uri rebuilt from the current string, and writes back
                // OriginalString so the text is kept exactly as given.
                if (WebServiceAddress != value)
                {
                    _webServiceAddress = value;
                    WebServiceAddressString = value?.OriginalString;
                    Device.BeginInvokeOnMainThread(() => OnPropertyChanged(nameof(WebServiceAddress)));
                }
            }
        }

        public string WebServiceAddressString
        {
            get
            {
                return _webServiceAddressString;
            }
            set
            {
                if (_webServiceAddressString != value)
                {
                    _webServiceAddressString = value;
                    // The notice is raised under WebServiceAddress, the Uri derived from this
                    // string, so bindings to the Uri see edits made to the text.
                    Device.BeginInvokeOnMainThread(() => OnPropertyChanged(nameof(WebServiceAddress)));
                }
            }
        }

        public DateTime LastUpdateTime { get; set; }
        
        public DateTime? LastDeleteTime { get; set; }

        public ScanMethod ScanMethod {get;set;}
        
        
        private string _token { get; set; }
        [XmlElement("Token")]
        public string Token
        {
            get { return _token; }
            set
            {
                if (_token != value)
                {
                    _token = value;
                    Device.BeginInvokeOnMainThread(() => OnPropertyChanged(nameof(Token)));
                }
            }
        }
        
        private string _tokenType { get; set; }
        [XmlElement("TokenType")]
        public string TokenType
        {
            get { return _tokenType; }
            set
            {
                if (_tokenType != value)
                {
                    _tokenType = value;
                    Device.BeginInvokeOnMainThread(() => OnPropertyChanged(nameof(TokenType)));
                }
            }
        }
    }
}
