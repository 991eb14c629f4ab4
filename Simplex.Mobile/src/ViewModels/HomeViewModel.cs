/*
 * Backs the home screen's sensor table. It holds the filtered, sorted list of sensors, the one
 * selected, that sensor's up to three tags and its TEDS tag, and the signed-in user's name and
 * role. Filtering starts from the search text: setting ScanValue on SearchBarViewModel calls
 * ApplyFilter here, which asks ModelController for matches, replaces Sensors on the UI thread and
 * keeps or drops the selection by Id. NFC reads arrive through NfcDataService. They either filter
 * by the read value or, when nothing matches and a sensor is selected, open a dialog to add the
 * value as a tag. The view model registers itself in the container before it builds
 * SearchBarViewModel, which resolves it back, so that order must hold.
 */
using Rg.Plugins.Popup.Extensions;
using Senticode.Xamarin.Tools.Core.Abstractions.Services;
using Senticode.Xamarin.Tools.Core.Exceptions;
using Senticode.Xamarin.Tools.Core.Localize;
using Senticode.Xamarin.Tools.MVVM.Abstractions;
using Senticode.Xamarin.Tools.MVVM.Collections;
using Simplex.Common.Interfaces.Enums;
using Simplex.Common.Interfaces.Services.Data;
using Simplex.Common.Interfaces.Services.Scanner;
using Simplex.Common.Interfaces.Services.Web;
using Simplex.Common.Interfaces.Services.Web.Staff;
using Simplex.Common.Strings;
using Simplex.Mobile.Commands.ScanCommands;
using Simplex.Mobile.Commands.DataGridCommands;
using Simplex.Mobile.Models;
using Simplex.Mobile.Services;
using Simplex.Mobile.Services.Data;
using Simplex.Mobile.Services.Factories;
using Simplex.Mobile.Services.ModelMapper;
using Simplex.Mobile.Services.Scanner;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using Simplex.Mobile.ViewModels.Dialogs;
using Unity;
using Xamarin.Forms;
using Xamarin.Forms.Internals;

namespace Simplex.Mobile.ViewModels
{
    public class HomeViewModel : ViewModelBase<AppCommands, AppSettings>
    {
        private readonly ISensorDataSourceScheduler _sensorDataSourceScheduler;

        private readonly IAuthenticationService _authenticationService;

        public ObservableRangeCollection<SensorObject> Sensors { get; } =
            new ObservableRangeCollection<SensorObject>();

        /// <summary>
        /// Set while the add-tag dialog is open so that NFC reads start no further filter or
        /// dialog; it is cleared when the dialog disappears or fails to open.
        /// </summary>
        private bool _nfcListeningIsBlocked;

        private readonly IUnityContainer _container;

        private readonly INfcDataService _nfcDataService;

        /// <summary>
        /// The reader-mode switch of the activity now running, asked for on each use: a new activity
        /// registers its own, and this view model outlives the activity it was built under. Null where
        /// NFC activation is unavailable, so the activate and deactivate calls become no-ops.
        /// </summary>
        private INfcActivationService NfcActivationService =>
            _container.IsRegistered<INfcActivationService>() ? _container.Resolve<INfcActivationService>() : null;

        /// <summary>
        /// Maps a column's property name, as the sort command passes it, to the SensorObject value
        /// to order by. A name missing from the map leaves the order unchanged, and keys are
        /// matched case-sensitively.
        /// </summary>
        private readonly IReadOnlyDictionary<string, Func<SensorObject, object>> _sortDelegates =
            new Dictionary<string, Func<SensorObject, object>>
            {
                {"SignalType", o => o.SignalType},
                {"SignalName", o => o.SignalName},
                {"SamplingRate", o => o.SamplingRate},
                {"FilterType", o => o.FilterType},
                {"FilterFRQUpper", o => o.FilterFRQUpper},
                {"TestObjectCommentI", o => o.TestObjectCommentI},
                {"TestObjectCommentII", o => o.TestObjectCommentII},
                {"TestObjectCommentIII", o => o.TestObjectCommentIII},
                {"SensorSupplier", o => o.SensorSupplier},
                {"SensorName", o => o.SensorName},
                {"SensorOrderNo", o => o.SensorOrderNo},
                {"SensorSerialNo", o => o.SensorSerialNo},
                {"SensorLastCalibration", o => o.SensorLastCalibration},
                {"SensorCalInterval", o => o.SensorCalInterval},
                {"SensorRangeUpperUnit", o => o.SensorRangeUpperUnit},
                {"SensorRangeLowerUnit", o => o.SensorRangeLowerUnit},
                {"TagTEDS", o => o.TagTEDS},
                {"ZalveroId", o => o.ZalveroId}
            };

        public HomeViewModel(IUnityContainer container, IWebClientSettings settings)
        {
            // Registered first because SearchBarViewModel, built below, resolves HomeViewModel
            // from the container and must get this instance.
            container.RegisterInstance(this);

            _sensorDataSourceScheduler = container.Resolve<ISensorDataSourceScheduler>();
            _authenticationService = container.Resolve<IAuthenticationService>();
            // The role shown in the title, which also enables the tabs, and the user's name follow the sign-in state.
            _authenticationService.LoginedChanged += async (sender, args) =>
            {
                CurrentUserRole = _authenticationService.Logined ? await _authenticationService.GetCurrentRole() : null;
                CurrentUser = _authenticationService.Logined ? await GetCurrentUserName() : LocalizeCodeExtension.L(ResourceKeys.NotLoggedIn);
            };

            SearchBarViewModel = new SearchBarViewModel(container, settings);
            SensorInformation = new SensorInformationViewModel(container);

            EditMode = false;

            _container = container;

            // Created and registered here so that anything resolving INfcDataService from the
            // container feeds its reads into this view model through the handler below.
            _nfcDataService = new NfcDataService();
            _container.RegisterInstance(typeof(INfcDataService), _nfcDataService);
            _nfcDataService.DataTransmitted += OnNfcDataTransmitted;
        }

        void OnNfcDataTransmitted(object sender, string nfcData)
        {
            // Reads are dropped, not queued, while a dialog blocks listening, while the sensor is
            // being edited, or while a filter or sort has the view model marked busy.
            if (_nfcListeningIsBlocked || EditMode || IsBusy)
            {
                return;
            }

            // Posted to the UI thread because ApplyFilterWithTagAdding can push a popup and change
            // bound properties.
            Device.BeginInvokeOnMainThread(() => ApplyFilterWithTagAdding(nfcData));
        }

        public void ActivateNfcBackgroundScanning()
        {
            NfcActivationService?.Activate();
        }

        public void DeactivateNfcBackgroundScanning()
        {
            NfcActivationService?.Deactivate();
        }

        public void BlockNFCBackgroundScanning()
        {
            _nfcListeningIsBlocked = true;
        }

        public void ReleaseNFCBackgroundScanning()
        {
            _nfcListeningIsBlocked = false;
        }

        #region Refresh

        public event EventHandler IsRefreshingChanged;

        private ICommand _refreshCommand;

        public ICommand RefreshCommand
        {
            get
            {
                // Built once on first read and then cached, so every binding sees the same command
                // instance.
                if (_refreshCommand == null)
                    _refreshCommand = new Command(async () =>
                    {
                        // When signed out the refresh is skipped, but IsRefreshing is still reset
                        // so that a pull-to-refresh indicator bound to it stops.
                        if (!_authenticationService.Logined)
                        {
                            IsRefreshing = false;
                            OnPropertyChanged(nameof(IsRefreshing));
                            return;
                        }

                        await _sensorDataSourceScheduler.StartAsync();

                        // IsRefreshing is a plain auto-property, so the change is announced by
                        // hand once the scheduler has finished.
                        IsRefreshing = false;
                        OnPropertyChanged(nameof(IsRefreshing));
                    });

                return _refreshCommand;
            }
        }

        public bool IsRefreshing { get; set; }

        #endregion

        /// <summary>
        ///     Show tags quantity if the selected sensor has more than 3 tags
        /// </summary>
        public bool IsTagsCountVisible => SelectedSensor?.Tags != null && SelectedSensor.Tags.Count > 3;

        /// <summary>
        /// Example: a sensor with four tags shows the localized label followed by ": 4", and a
        /// sensor with no tag list shows "n/a". IsTagsCountVisible turns true only from four tags
        /// up.
        /// </summary>
        public string TagsCount =>
            SelectedSensor?.Tags == null
                ? $"{LocalizeCodeExtension.L(ResourceKeys.TagsQuantity)}: n/a"
                : $"{LocalizeCodeExtension.L(ResourceKeys.TagsQuantity)}: {SelectedSensor.Tags.Count}";
        #region Search Bar

        public SearchBarViewModel SearchBarViewModel { get; set; }
        #endregion

        public SensorInformationViewModel SensorInformation { get; set; }

        #region Properties

        /// <summary>
        /// Slot 0 of the selected sensor's tag list. The getter gives an empty string when the list
        /// is missing or empty.
        /// </summary>
        public string TagRFIDBarCodeI
        {
            get =>
                SelectedSensor?.Tags != null && SelectedSensor.Tags.Any()
                    ? SelectedSensor.Tags[0]
                    : string.Empty;
            set
            {
                // With nothing selected the value is dropped silently and no change is raised.
                if (SelectedSensor == null)
                    return;

                // Only the first slot may create the list. The second and third slots require the
                // earlier ones to be filled, so tags are written in order.
                if (SelectedSensor.Tags == null)
                {
                    SelectedSensor.Tags = new List<string> {value};
                }
                else if (SelectedSensor.Tags.Any())
                    SelectedSensor.Tags[0] = value;
                else
                    SelectedSensor.Tags.Add(value);

                OnPropertyChanged(nameof(TagRFIDBarCodeI));
            }
        }

        public string TagRFIDBarCodeII
        {
            get =>
                SelectedSensor?.Tags != null && SelectedSensor.Tags.Count >= 2
                    ? SelectedSensor.Tags[1]
                    : string.Empty;
            set
            {
                if (SelectedSensor == null)
                    return;

                // Slot 1 may only extend a one-tag list or overwrite an existing second tag.
                // Example: with Tags ["A"], setting "B" gives ["A","B"], and setting "C"
                // afterwards gives ["A","C"].
                if (SelectedSensor.Tags == null || !SelectedSensor.Tags.Any())
                    throw new InvalidOperationException("Can't add second tag to the empty list.");

                if (SelectedSensor.Tags.Count == 1)
                {
                    SelectedSensor.Tags.Add(value);
                }
                else
                {
                    SelectedSensor.Tags[1] = value;
                }

                OnPropertyChanged(nameof(TagRFIDBarCodeII));
            }
        }

        public string TagRFIDBarCodeIII
        {
            get =>
                SelectedSensor?.Tags != null && SelectedSensor.Tags.Count >= 3
                    ? SelectedSensor.Tags[2]
                    : string.Empty;
            set
            {
                if (SelectedSensor == null)
                    return;

                if (SelectedSensor.Tags == null || !SelectedSensor.Tags.Any())
                    throw new InvalidOperationException("Can't add third tag to the empty list.");

                // Slot 2 appends only when exactly two tags exist. With one tag it throws, as the
                // empty case above does, so the three slots cannot leave gaps.
                if (SelectedSensor.Tags.Count == 2)
                {
                    SelectedSensor.Tags.Add(value);
                    OnPropertyChanged(nameof(TagRFIDBarCodeIII));
                }
                else if (SelectedSensor.Tags.Count >= 3)
                {
                    SelectedSensor.Tags[2] = value;
                    OnPropertyChanged(nameof(TagRFIDBarCodeIII));
                }
                else
                    throw new InvalidOperationException("Can't add third tag to list with one tag.");
            }
        }

        /// <summary>
        /// Read-only here; RemoveTagTeds clears it on the sensor and raises the change.
        /// </summary>
        public string TagTeds => SelectedSensor != null ? SelectedSensor.TagTEDS : string.Empty;

        #endregion

        public void ClearSensors()
        {
            // Both steps run on the UI thread because Sensors is bound. The selection is cleared
            // first so that no selected item points outside the emptied list.
            Device.BeginInvokeOnMainThread(() =>
            {
                SetSelectedSensorToNull();
                Sensors.Clear();
            });
        }

        /// <summary>
        /// Re-reads the sensors for the current search text in the background. Then, on the UI
        /// thread, it swaps them in and restores the previous selection by Id, or clears the
        /// selection when that sensor is gone. When signed out, the list is left as it is.
        /// </summary>
        public async Task UpdateSensors()
        {
            await Task.Run(() =>
            {
                // The Id is captured first so that the old selection can be found again in the new
                // list.
                var selectedId = SelectedSensor == null ? Guid.Empty : SelectedSensor.Id;
                var filteredSensors = Container.Resolve<ModelController>().GetFilteredSensors(SearchBarViewModel.ScanValue);

                Device.BeginInvokeOnMainThread(() =>
                {
                    if (_authenticationService.Logined)
                    {
                        Sensors.ReplaceAll(SetAlterColor(filteredSensors));

                        var hadSelection = selectedId != Guid.Empty;

                        var sensor = hadSelection ? Sensors.SingleOrDefault(s => s.Id == selectedId) : null;

                        if (sensor == null)
                        {
                            SetSelectedSensorToNull();
                        }
                        else
                        {
                            // Set through the property so that the found instance is flagged as
                            // selected and SensorInformation is refreshed.
                            SelectedSensor = sensor;
                        }
                    }
                });
            });
        }

        public string GetScanValue()
        {
            return SearchBarViewModel != null ? SearchBarViewModel.ScanValue : string.Empty;
        }

        /// <summary>
        /// Reorders the sensors already shown instead of querying again. It then recomputes the
        /// alternate row colours, because the positions have changed.
        /// </summary>
        public async Task SortModelsAsync(SortDataGridCommand.Parameter args)
        {
            SetIsBusy(true);

            if (_sortDelegates.TryGetValue(args.PropertyName, out var sortDelegate))
            {
                // OrderBy and OrderByDescending are lazy; the ToList below materialises the sorted
                // copy before Sensors is replaced, so the sort never reads a list that is being
                // rewritten.
                var sensors = args.Order == Order.Ascending ? Sensors.OrderBy(sortDelegate) : Sensors.OrderByDescending(sortDelegate);

                if (_authenticationService.Logined)
                {
                    Sensors.ReplaceAll(SetAlterColor(sensors.ToList()));
                }
            }

            await Task.CompletedTask;

            SetIsBusy(false);
        }

        /// <summary>
        /// The whole filter runs on the UI thread. Matches come from ModelController, a selection
        /// no longer among them is cleared, and a single match is selected automatically. Listeners
        /// of SensorsFiltered are told afterwards.
        /// </summary>
        public void ApplyFilter(string filter)
        {
            Device.BeginInvokeOnMainThread(() =>
            {
                var sensors = Container.Resolve<ModelController>().GetFilteredSensors(filter);

                CheckSelectedSensor(sensors);

                if (_authenticationService.Logined)
                {
                    Sensors.ReplaceAll(SetAlterColor(sensors));
                }

                // Example: a scanned tag that matches exactly one sensor leaves one row and
                // selects it, so SensorInformation shows that sensor straight away.
                if (Sensors.Count == 1)
                {
                    SelectedSensor = Sensors.First();
                }

                OnSensorsFiltered();
            });
        }

        /// <summary>
        /// An NFC value is used as a filter when some sensor already matches it, when no sensor is
        /// selected, or when the selected sensor holds three or more tags. Only otherwise is the
        /// value offered as a new tag of the selected sensor.
        /// </summary>
        public async void ApplyFilterWithTagAdding(string filter)
        {
            var modelController = Container.Resolve<ModelController>();
            if (modelController.GetFilteredSensors(filter).Any() || SelectedSensor == null ||
                SelectedSensor.Tags != null && SelectedSensor.Tags.Count > 2)
            {
                // Filtering goes through the search bar, whose ScanValue setter calls ApplyFilter,
                // so the read value also appears as the search text. SensorsFiltered is raised
                // here at once and again by ApplyFilter when its posted work runs; if the value
                // equals the current search text, only this one is raised.
                StartFiltering(filter);
                OnSensorsFiltered();
                return;
            }

            await AddTag(filter);
        }

        public async Task SaveSelectedSensor()
        {
            // Maps the selected sensor to its entity form and hands it for update to the concrete
            // SensorDataSourceScheduler resolved from the container.
            await Container.Resolve<SensorDataSourceScheduler>().UpdateSensorAsync(SelectedSensor.MapToEntity());
        }

        /// <summary>
        /// Removes the first tag equal to the given value. Notifications for all tag fields are
        /// raised only when something was removed, since the later tags then move up a slot.
        /// </summary>
        public bool RemoveTag(string tag)
        {
            if (SelectedSensor?.Tags == null)
            {
                return false;
            }

            var result = SelectedSensor.Tags.Remove(tag);

            if (result)
                ProcessTagsChanged();

            return result;
        }

        /// <summary>
        /// Returns false only when no sensor is selected; otherwise it clears TagTEDS, even when it
        /// was already empty.
        /// </summary>
        public bool RemoveTagTeds()
        {
            if (SelectedSensor == null)
            {
                return false;
            }

            SelectedSensor.TagTEDS = string.Empty;
            OnPropertyChanged(nameof(TagTeds));

            return true;
        }

        /// <summary>
        /// Has no effect when the text is unchanged, because the ScanValue setter filters only on a
        /// new value.
        /// </summary>
        public void StartFiltering(string filter)
        {
            SearchBarViewModel.ScanValue = filter;
        }
        
        /// <summary>
        /// Clears the selection only when a sensor was selected and its Id is absent from the new
        /// results. With no selection, the lookup by Guid.Empty simply finds nothing.
        /// </summary>
        private void CheckSelectedSensor(IEnumerable<SensorObject> sensors)
        {
            var selectedId = SelectedSensor == null ? Guid.Empty : SelectedSensor.Id;

            var sensor = sensors.SingleOrDefault(s => s.Id == selectedId);

            if (selectedId != Guid.Empty && sensor == null)
            {
                SetSelectedSensorToNull();
            }
        }

        /// <summary>
        /// Every tag-derived property is re-announced together, because each one reads
        /// SelectedSensor.Tags or TagTEDS, and these change with the selection or a removal.
        /// </summary>
        private void ProcessTagsChanged()
        {
            OnPropertyChanged(nameof(TagRFIDBarCodeI));
            OnPropertyChanged(nameof(TagRFIDBarCodeII));
            OnPropertyChanged(nameof(TagRFIDBarCodeIII));
            OnPropertyChanged(nameof(TagTeds));
            OnPropertyChanged(nameof(IsTagsCountVisible));
            OnPropertyChanged(nameof(TagsCount));
        }

        /// <summary>
        /// The assignment is posted, so IsBusy changes only after the current UI work finishes;
        /// a true and a false set in one go therefore end as false.
        /// </summary>
        public void SetIsBusy(bool isBusy)
        {
            Device.BeginInvokeOnMainThread(() => { IsBusy = isBusy; });
        }

        /// <summary>
        /// Opens the add-tag popup with the read value filled in and blocks NFC handling until the
        /// popup disappears. If the dialog's binding context is not an AddTagDialogViewModel,
        /// nothing is shown and listening stays open. If composing or pushing throws, the block is
        /// lifted at once.
        /// </summary>
        private async Task AddTag(string newTag)
        {
            try
            {
                var dialog = Container.Resolve<DialogFactory>().ComposeDialog<AddTagDialogViewModel>();

                if (dialog.BindingContext is AddTagDialogViewModel dialogContext)
                {
                    dialogContext.TagValue = newTag;

                    BlockNFCBackgroundScanning();
                    // Subscribed before the push so that the release cannot be missed.
                    dialog.Disappearing += OnPageDisappearing;

                    var navigation = Container.Resolve<INavigation>();

                    await navigation.PushPopupAsync(dialog);
                }
            }
            catch (Exception)
            {
                ReleaseNFCBackgroundScanning();
            }
        }

        /// <summary>
        /// Unsubscribes itself so that it runs once per popup. It releases NFC listening in
        /// finally, so the release happens even if unsubscribing throws.
        /// </summary>
        private void OnPageDisappearing(object sender, EventArgs args)
        {
            try
            {
                if (sender is Page page)
                {
                    page.Disappearing -= OnPageDisappearing;
                }
            }
            finally
            {
                ReleaseNFCBackgroundScanning();
            }
        }

        /// <summary>
        /// Marks the even positions, in the list's current order, for the alternate row colour and
        /// returns the same list. Example: three sensors get true, false, true.
        /// </summary>
        private IList<SensorObject> SetAlterColor(IList<SensorObject> list)
        {
            int counter = 0;
            list.ForEach(x => x.IsAlterColor = counter++ % 2 == 0);
            return list;
        }

        /// <summary>
        /// Writes the field directly because the SelectedSensor setter ignores null. The old sensor
        /// is unflagged first so that its row stops showing as selected. Any exception in these
        /// steps is swallowed.
        /// </summary>
        private void SetSelectedSensorToNull()
        {
            try
            {
                if (_selectedSensor != null)
                {
                    _selectedSensor.IsSelected = false;
                }
                SetProperty(ref _selectedSensor, null);
                OnPropertyChanged(nameof(SelectedSensor));
            }
            catch (Exception)
            {
            }
        }

        #region Sensors filtered event

        public event EventHandler SensorsFiltered;

        private void OnSensorsFiltered()
        {
            SensorsFiltered?.Invoke(this, EventArgs.Empty);
        }

        #endregion

        #region Backing fields

        private TabPageKind _selectedPage;

        private SensorObject _selectedSensor;

        private string _selectedDatabase;

        private string _currentUser;

        private string _currentUserRole;

        private bool _editMode;

        #endregion

        #region Properties

        public TabPageKind SelectedPage
        {
            get => _selectedPage;
            set
            {
                SetProperty(ref _selectedPage, value);
                OnPropertyChanged(nameof(SelectedPage));
            }
        }

        public SensorObject SelectedSensor
        {
            get => _selectedSensor;
            set
            {
                // Only sensors now in Sensors, compared by Id, can be selected; null and outside
                // sensors are ignored, so clearing goes through SetSelectedSensorToNull.
                if (value == null || Sensors.All(s => s.Id != value.Id))
                    return;

                // The two callbacks flag the sensor held at the moment each runs: one as selected,
                // also passing it to SensorInformation, and the other as not selected.
                SetProperty(ref _selectedSensor, value, () =>
                    {
                        if (SelectedSensor != null)
                        {
                            SelectedSensor.IsSelected = true;
                            SensorInformation.UpdateSelectedSensor(SelectedSensor);
                        }
                    }, () =>
                    {
                        if (SelectedSensor != null)
                        {
                            SelectedSensor.IsSelected = false;
                        }
                    }
                );

                // Runs even when the same sensor is set again, so the tag fields are refreshed.
                ProcessTagsChanged();
            }
        }

        public string SelectedDatabase
        {
            get => _selectedDatabase;
            set => SetProperty(ref _selectedDatabase, value);
        }

        public string CurrentUser
        {
            get
            {
                return _currentUser ?? LocalizeCodeExtension.L(ResourceKeys.NotLoggedIn);
            }

            set
            {
                // Names longer than 20 characters are cut to their first 20 and followed by "...";
                // a 25-character name shows as 23 characters.
                if (value.Length > 20)
                    SetProperty(ref _currentUser, value.Substring(0, 20) + "...");
                else
                    SetProperty(ref _currentUser, value);
            }
        }

        /// <summary>
        /// The signed-in user's name from the back end's user info; a refused or failed call gives an
        /// empty name.
        /// </summary>
        private async Task<string> GetCurrentUserName()
        {
            try
            {
                var info = await _container.Resolve<IAuthenticationWebService>()
                    .GetInfo(_authenticationService.TokenType, _authenticationService.AccessToken);
                // The name is the "name" entry of the returned info, turned into text with
                // ToString; a missing entry also gives an empty string.
                return info != null && info.TryGetValue("name", out var name) ? name.ToString() : string.Empty;
            }
            catch (Exception)
            {
                return string.Empty;
            }
        }

        public string CurrentUserRole
        {
            get => _currentUserRole;
            set => SetProperty(ref _currentUserRole, value);
        }

        public bool EditMode
        {
            get => _editMode;
            set => SetProperty(ref _editMode, value);
        }

        #endregion
    }
}
