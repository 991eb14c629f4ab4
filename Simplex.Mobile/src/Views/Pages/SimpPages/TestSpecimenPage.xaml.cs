/*
 * Code-behind for a sensor detail page that shows the selected sensor's large picture, lets users
 * with an editing role take, pick or delete that picture, and edits a signal name and three
 * comments. When the scroll view's binding context becomes a SensorObject, the page loads the
 * picture through SensorDataSourceScheduler and enables the picture buttons according to the
 * user's role. Each picture action reads the HomeViewModel from the page's BindingContext, marks
 * it busy, disables the buttons, calls the scheduler, reapplies the home filter and then restores
 * the busy flag and the buttons. The page registers itself in the shared Unity container and
 * resolves services and MainPage dialogs when each call runs.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.IO;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using System.Windows.Input;
using FFImageLoading.Forms;
using Plugin.Media;
using Plugin.Media.Abstractions;
using Senticode.Xamarin.Tools.Core;
using Simplex.Common.Entities;
using Simplex.Mobile.Commands;
using Simplex.Mobile.Models;
using Simplex.Mobile.Services.Data;
using Simplex.Mobile.ViewModels;
using Simplex.Mobile.Views.Pages.Controls;
using Senticode.Base.Interfaces;
using Senticode.Xamarin.Tools.MVVM.Abstractions;
using Simplex.Common.Interfaces.Services.Data;
using Unity;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Simplex.Mobile.Views.Pages.SimpPages
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class TestSpecimenPage
	{
		#region Fields

		private readonly IUnityContainer _container;
		/// <summary>
		/// Holds the picture bound by the page; it is null when the sensor has no picture or the
		/// picture was deleted.
		/// </summary>
		private ImageSource _sensorBigPicture;

		#endregion

		#region Properties

		public ImageSource SensorBigPicture
		{
			get => _sensorBigPicture;
			set
			{
				_sensorBigPicture = value;
				// Raising the change notification lets bindings on the page redraw the picture
				// after each load or delete.
				OnPropertyChanged(nameof(SensorBigPicture));
			}
		}

		#endregion

        #region Properties

        public ICommand AnimationFiringCommand { get; set; }

        #endregion

        #region Constructors

        public TestSpecimenPage()
		{
			InitializeComponent();
			// Registering the instance lets other code resolve this page from the shared
			// container; the container itself is only read after this step.
			ServiceLocator.Container.RegisterInstance(this);
			_container = ServiceLocator.Container;
		}

		#endregion
		
		#region Event handlers

		public void UpdateCommonInfo()
		{
			CommonInfoView.ForceUpdate();
		}

		private async void ScrollViewOnBindingContextChanged(object sender, EventArgs e)
		{
			// The common info view is refreshed even when the new context is not a SensorObject.
			UpdateCommonInfo();

			var scrollView = sender as ScrollView;
			if (!(scrollView?.BindingContext is SensorObject sensorObject))
			{
				return;
			}

			try
			{
				// The picture loads before the role lookup, so a missing authentication service
				// still leaves the picture shown.
				await UpdateLargeSensorPicture(sensorObject.Id);

				var authService = _container.Resolve<IAuthenticationService>();
				if (authService == null)
				{
					return;
				}

				var role = await authService.GetCurrentRole();

				// A null or empty role becomes "", which matches no role below and so disables the
				// buttons.
				if (string.IsNullOrEmpty(role))
				{
					role = "";
				}

				role = role.ToLower();

				// The comparison ignores case: "ADMIN" and "Organization Admin" both enable the
				// buttons, while any other role disables them.
				EnablePictureButtons(role == "Editor".ToLower() || 
				                     role == "Admin".ToLower() ||
				                     role == "Organization admin".ToLower());
			}
			catch (Exception)
			{
			}
		}

		private async Task UpdateLargeSensorPicture(Guid sensorId)
		{
			var scheduler = _container.Resolve<SensorDataSourceScheduler>();
			var sensorPictureItem = await scheduler.GetSensorPictureMobileAsync(sensorId);

			// A failed fetch leaves the current picture unchanged instead of clearing it.
			if (!sensorPictureItem.IsSuccessful)
			{
				return;
			}

			if (sensorPictureItem.Object?.Picture?.Length > 0)
			{
				Device.BeginInvokeOnMainThread(() =>
				{
					// The factory creates a new MemoryStream over the same bytes each time the
					// image source is read.
					SensorBigPicture = ImageSource.FromStream(() => new MemoryStream(sensorPictureItem.Object.Picture));
				});
			}
			else
			{
				Device.BeginInvokeOnMainThread(() =>
				{
					SensorBigPicture = null;
				});
			}
		}

		private async void OkButton_Clicked(object sender, EventArgs e)
		{
			if (!(BindingContext is HomeViewModel homeVm))
			{
				return;
			}

			if (homeVm.SelectedSensor == null)
			{
				return;
			}

			// Any character that is not a Latin, German umlaut or Cyrillic letter, a digit or an
			// underscore becomes "_". For example, "Temp 1/A" becomes "Temp_1_A".
			var newSignalName = Regex.Replace(SignalName.Text, "[^a-zA-Z0-9äöüÄÖÜßа-яА-ЯЁё_]", "_");
			var scheduler = _container.Resolve<SensorDataSourceScheduler>();
			var sensorItem = await scheduler.CheckUniqueSignalName(newSignalName, homeVm.SelectedSensor.Id.ToString());

			// Object is true only when the server confirms that the name is unique for this
			// sensor.
			if (sensorItem.Object)
			{
				SignalName.Text = newSignalName;
				// The && operator stops at the first commit that returns false, so later fields
				// keep their uncommitted values and Comment3 commits only after the other three
				// succeed.
				if (await SignalName.CommitValue() && await Comment1.CommitValue() && await Comment2.CommitValue())
				{
					await Comment3.CommitValue();
				}
			}
			else
			{
				var mainPage = (MainPage)Application.Current.MainPage;
				// A successful call that reports false means the name is taken; an unsuccessful
				// call is treated as lost connection.
				if (sensorItem.IsSuccessful)
				{
					await mainPage.ProcessSignalNameNotUnique(newSignalName);
				}
				else
				{
					await mainPage.ProcessNoConnection();
				}
				// On both failure paths all four fields return to their stored values.
				SignalName.RevertValue();
				Comment1.RevertValue();
				Comment2.RevertValue();
				Comment3.RevertValue();
			}
		}

		private void CancelButton_Clicked(object sender, EventArgs e)
		{
			SignalName.RevertValue();
			Comment1.RevertValue();
			Comment2.RevertValue();
			Comment3.RevertValue();
		}

		/// <summary>
		/// The method is async void and runs from the tap handler, so errors are caught here and
		/// reported through MainPage.
		/// </summary>
		private async void TakeSensorPicture()
		{
			if (!(BindingContext is HomeViewModel homeVm))
			{
				return;
			}

			if (homeVm.SelectedSensor == null)
			{
				return;
			}

			try
			{
				homeVm.SetIsBusy(true);
				EnablePictureButtons(false);

				await CrossMedia.Current.Initialize();

				// Every early return restores the buttons and the busy flag, because both were
				// changed before the check.
				if (!CrossMedia.Current.IsCameraAvailable || !CrossMedia.Current.IsTakePhotoSupported)
				{
					EnablePictureButtons(true);
					homeVm.SetIsBusy(false);
					return;
				}

				// The photo is saved to the album, limited to 1024 px on its longer side at 90%
				// JPEG quality, and the rear camera is the default.
				var file = await CrossMedia.Current.TakePhotoAsync(new StoreCameraMediaOptions
				{
					Directory = "ZalveroSimplex",
					SaveToAlbum = true,
					CompressionQuality = 90,
					PhotoSize = PhotoSize.Large,
					MaxWidthHeight = 1024,
					DefaultCamera = CameraDevice.Rear
				});

				// A null file means the user cancelled the camera.
				if (file == null)
				{
					EnablePictureButtons(true);
					homeVm.SetIsBusy(false);
					return;
				}

				await SavePicture(homeVm.SelectedSensor.Id, file);

				// The filter is reapplied with the current scan value so the home list shows the
				// new picture.
				homeVm.ApplyFilter(_container.Resolve<SearchBarViewModel>().ScanValue);

				EnablePictureButtons(true);
				homeVm.SetIsBusy(false);
			}
			catch (Exception e)
			{
				EnablePictureButtons(true);
				homeVm.SetIsBusy(false);
				await ((MainPage)Application.Current.MainPage).ProcessCantUpdateSensorImage();
			}
		}

		private async void SelectSensorPicture()
		{
			if (!(BindingContext is HomeViewModel homeVm))
			{
				return;
			}

			if (homeVm.SelectedSensor == null)
			{
				return;
			}

			try
			{
				homeVm.SetIsBusy(true);
				EnablePictureButtons(false);

				await CrossMedia.Current.Initialize();

				// A missing pick-photo capability is reported to the user as missing permission.
				if (!CrossMedia.Current.IsPickPhotoSupported)
				{
					var mainPage = (MainPage)Application.Current.MainPage;
					await mainPage.ProcessNoPermissionToSelectPicture();
					EnablePictureButtons(true);
					homeVm.SetIsBusy(false);
					return;
				}

				var file = await CrossMedia.Current.PickPhotoAsync(new PickMediaOptions
				{
					PhotoSize = PhotoSize.Large,
					MaxWidthHeight = 1024
				});

				if (file == null)
				{
					EnablePictureButtons(true);
					homeVm.SetIsBusy(false);
					return;
				}

				await SavePicture(homeVm.SelectedSensor.Id, file);
				homeVm.ApplyFilter(_container.Resolve<SearchBarViewModel>().ScanValue);
				EnablePictureButtons(true);
				homeVm.SetIsBusy(false);
			}
			catch (Exception e)
			{
				EnablePictureButtons(true);
				homeVm.SetIsBusy(false);
				await ((MainPage)Application.Current.MainPage).ProcessCantUpdateSensorImage();
			}
		}

		private async Task SavePicture(Guid sensorId, MediaFile file)
		{
			await using var stream = file.GetStreamWithImageRotatedForExternalStorage();

			// The stream is rewound and read whole. Streams longer than int.MaxValue bytes cannot
			// pass the (int) cast.
			stream.Position = 0;
			var imageData = new byte[stream.Length];
			await stream.ReadExactlyAsync(imageData, 0, (int) stream.Length);

            var sensorPicture = new SensorPicture
			{
				SensorId = sensorId,
				Picture = imageData,
				Name = "Mobile",
				Type = "data:image/jpg;base64,"
			};

            var now = DateTime.Now;
            // Fractional seconds are dropped before the local time is converted to UTC; for
            // example, local 14:03:27.842 becomes 14:03:27 in UTC.
            var updateDate = new DateTime(now.Year, now.Month, now.Day, now.Hour, now.Minute, now.Second).ToUniversalTime();

			var scheduler = _container.Resolve<SensorDataSourceScheduler>();

            var result = await scheduler.UploadSensorPictureMobileAsync(sensorPicture);

            if (!result.IsSuccessful || !result.Object)
			{
				var mainPage = (MainPage)Application.Current.MainPage;
				await mainPage.ProcessCantUpdateSensorImage();
			}
            else
			{
                // The update time is stored only after a successful upload, and it is set five
                // seconds earlier than the truncated time, so 14:03:27 is stored as 14:03:22.
                await scheduler.SaveSettingsUpdateTimeAsync(updateDate.AddSeconds(-5));
                await UpdateLargeSensorPicture(sensorId);
            }
        }

		private void DeleteSensorPicture()
		{
			if (!(BindingContext is HomeViewModel homeVm))
			{
				return;
			}

			if (homeVm.SelectedSensor == null)
			{
				return;
			}

			// The deletion runs inside a queued main-thread callback, so this method returns
			// before the deletion finishes.
			Device.BeginInvokeOnMainThread(async () =>
			{
				try
				{
					homeVm.SetIsBusy(true);
					EnablePictureButtons(false);

					var scheduler = _container.Resolve<SensorDataSourceScheduler>();
					var result = await scheduler.DeleteSensorPictureAsync(homeVm.SelectedSensor.Id);

					if (result.IsSuccessful)
					{
						SensorBigPicture = null;
					}
					else
					{
						var mainPage = (MainPage)Application.Current.MainPage;
						await mainPage.ProcessCantDeleteSensorImage();
					}

					// The filter is reapplied whether or not the deletion succeeded.
					homeVm.ApplyFilter(_container.Resolve<SearchBarViewModel>().ScanValue);
					EnablePictureButtons(true);
					homeVm.SetIsBusy(false);
				}
				catch (Exception e)
				{
					EnablePictureButtons(true);
					homeVm.SetIsBusy(false);
				}
			});
		}

		private void PictureOnTapped(object sender, EventArgs e)
		{
			// A tap opens the large view only when a picture is loaded.
			if (SensorBigPicture == null || SensorBigPicture.IsEmpty)
			{
				return;
			}

			if (!(BindingContext is HomeViewModel homeVm))
			{
				return;
			}

			if (homeVm.SelectedSensor == null)
			{
				return;
			}

			ServiceLocator.Container.Resolve<ShowLargeImageCommand>().Execute(homeVm.SelectedSensor.Id);
		}

		private async void DeletePictureFrameOnTapped(object sender, EventArgs e)
		{
			// Background NFC scanning is blocked while the confirmation dialog is open. It is
			// released once the deletion has been queued, not after the deletion completes.
			_container.Resolve<HomeViewModel>().BlockNFCBackgroundScanning();

			var mainPage = (MainPage)Application.Current.MainPage;
			var answer = await mainPage.ProcessDeletePicture();
			if (answer)
			{
				DeleteSensorPicture();
			}

			_container.Resolve<HomeViewModel>().ReleaseNFCBackgroundScanning();
		}

		private void SelectPictureFrameOnTapped(object sender, EventArgs e)
		{
			SelectSensorPicture();
		}

		private void AddPictureFrameOnTapped(object sender, EventArgs e)
		{
			TakeSensorPicture();
		}

		#endregion

		private void EnablePictureButtons(bool enable)
		{
			// The chained assignment gives all three picture frames the same enabled state.
			AddPictureFrame.IsEnabled = SelectPictureFrame.IsEnabled = DeletePictureFrame.IsEnabled = enable;
		}

	}
}
