/*
 * Shows a sensor picture at large size. The picture comes either from an ImageSource the caller
 * already has or from the web service, fetched as the large picture for a sensor id. Both paths
 * raise the home screen's busy flag while working, lower it before returning, and report success
 * as a bool. A failed fetch, an empty picture and an exception all show the same can't-load
 * message.
 */
using System;
using System.IO;
using System.Threading.Tasks;

using Senticode.Base.Contexts.Data;
using Senticode.Base.Exceptions;
using Senticode.Base.Interfaces;
using Senticode.Xamarin.Tools.MVVM.Abstractions;
using Senticode.Xamarin.Tools.MVVM.Attributes;
using Senticode.Xamarin.Tools.MVVM.Extensions;
using Senticode.Xamarin.Tools.UI.Commands.Navigation;

using Simplex.Common.Interfaces;
using Simplex.Common.Interfaces.Models;
using Simplex.Common.Interfaces.Services.Web;
using Simplex.Common.Strings;
using Simplex.Mobile.ViewModels.Abstractions;
using Simplex.Mobile.Views;
using Simplex.Mobile.Views.Pages.Dialogs;

using Unity;

using Xamarin.Forms;

namespace Simplex.Mobile.ViewModels.Dialogs
{
    [RequiredView(typeof(LargeImageDialog))]
    internal class LargeImageDialogViewModel : DialogViewModelBase
    {
        private readonly IUnityContainer _container;
        private readonly ISensorWebService _webService;

        public LargeImageDialogViewModel(IUnityContainer container, ISensorWebService webService)
        {
            _container   = container;
            _webService = webService;
        }

        private ImageSource _largeImage;

        public ImageSource LargeImage
        {
            get => _largeImage;
            set => SetProperty(ref _largeImage, value);
        }

        public bool SetImageSource(ImageSource imageSource)
        {
            try
            {
                HomeViewModel homeVm = _container.Resolve<HomeViewModel>();
                homeVm.SetIsBusy(true);
                LargeImage = imageSource;

                homeVm.SetIsBusy(false);

                return true;
            }
            catch (Exception e)
            {
                return false;
            }
        }

        /// <summary>
        /// Returns true only when the service succeeds and returns a picture with at least one
        /// byte. A zero-length array counts as a failure, the same as a missing one.
        /// </summary>
        public async Task<bool> SetImage(Guid sensorId)
        {
            HomeViewModel homeVm = _container.Resolve<HomeViewModel>();
            homeVm.SetIsBusy(true);

            try
            {
                IResult<ISensorPicture> response = await _webService
                    .GetSensorLargePicture(sensorId);

                if (!response.IsSuccessful)
                {
                    homeVm.SetIsBusy(false);
                    await ((MainPage)App.Current.MainPage).ProcessCantLoadSensorImage();

                    return false;
                }

                ISensorPicture sensorPicture = response.Object;

                if (sensorPicture?.Picture == null || sensorPicture.Picture.Length == 0)
                {
                    homeVm.SetIsBusy(false);
                    await ((MainPage)App.Current.MainPage).ProcessCantLoadSensorImage();

                    return false;
                }

                homeVm.SetIsBusy(false);

                // The factory makes a new MemoryStream over the same byte array each time the
                // image source is read, so the picture can be loaded more than once.
                LargeImage = ImageSource.FromStream(() => new MemoryStream(sensorPicture.Picture));

                return true;
            }
            catch (Exception e)
            {
                _ = e;
                // Exceptions from the fetch end here with the same message as a failed response,
                // then fall through to return false.
                await ((MainPage)App.Current.MainPage).ProcessCantLoadSensorImage();
                homeVm.SetIsBusy(false);
            }

            return false;
        }
    }
}
