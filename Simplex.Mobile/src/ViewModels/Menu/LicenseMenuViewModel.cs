/*
 * Fills the license screen with entries read from an embedded Licenses.xml. The XML is
 * deserialized directly into an array of LicenseInfoViewModel, whose public settable properties
 * receive the element values. That array is then appended to Licenses. The menu view model
 * registers itself in the container at construction, so later resolutions of this type return the
 * same object.
 */
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Xml.Serialization;

using Senticode.Xamarin.Tools.MVVM.Abstractions;
using Senticode.Xamarin.Tools.MVVM.Collections;

using Simplex.Common.Strings;

using Unity;

namespace Simplex.Mobile.ViewModels.Menu
{
    internal class LicenseMenuViewModel : ViewModelBase<AppCommands, AppSettings>
    {
        public ObservableRangeCollection<LicenseInfoViewModel> Licenses { get; } = new ObservableRangeCollection<LicenseInfoViewModel>();

        public LicenseMenuViewModel(IUnityContainer container)
        {
            container.RegisterInstance(this);
            Init();
        }

        public override string Title => ResourceKeys.Licenses;

        private void Init()
        {
            // A list that already holds entries is left as it is, so the XML is read at most once
            // per instance.
            if (Licenses.Count != 0)
            {
                return;
            }

            try
            {
                Stream resource = Assembly.GetExecutingAssembly().GetManifestResourceStream(typeof(App).Namespace + ".Resources.Licenses.xml");

                // With no embedded resource, the list stays empty.
                if (resource != null)
                {
                    using (var reader = new System.Xml.XmlTextReader(resource))
                    {
                        // Licenses.ToArray().GetType() is LicenseInfoViewModel[], so the
                        // serializer expects the XML root to be an array of that type.
                        var serializer = new XmlSerializer(Licenses.ToArray().GetType());

                        LicenseInfoViewModel[] data = (LicenseInfoViewModel[])serializer.Deserialize(reader);
                        Licenses.AddRange(data);
                    }
                }
            }
            catch (Exception e)
            {
            }
        }
    }

    /// <summary>
    /// One license entry. XmlSerializer fills these public properties by name when the license XML
    /// is read, which needs the type to be public and its setters public.
    /// </summary>
    public class LicenseInfoViewModel : ViewModelBase
    {
        private string _name;
        private string _version;
        private string _uri;
        private string _uriText;
        private string _licenseType;
        private string _licenseUri;

        public string Name
        {
            get => _name;
            set => SetProperty(ref _name, value);
        }

        public string Version
        {
            get => _version;
            set => SetProperty(ref _version, value);
        }

        public string Uri
        {
            get => _uri;
            set => SetProperty(ref _uri, value);
        }

        public string UriText
        {
            get => _uriText;
            set => SetProperty(ref _uriText, value);
        }

        public string LicenseType
        {
            get => _licenseType;
            set => SetProperty(ref _licenseType, value);
        }

        public string LicenseUri
        {
            get => _licenseUri;
            set => SetProperty(ref _licenseUri, value);
        }
    }
}
