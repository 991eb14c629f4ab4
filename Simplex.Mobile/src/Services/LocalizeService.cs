/*
 * Keeps a key-to-text translation table for one culture, fetched from a web service, and raises
 * TranslationChanged once a new table is in place. Initialize subscribes to login and culture
 * changes and Release unsubscribes; loads start from those handlers. A status field, together with
 * the loaded and loading cultures, decides whether a request is already met, must cancel an
 * in-flight load for another culture, or starts a new load. Localize only reads the current table
 * and returns a failed result for a key it lacks.
 */
namespace Simplex.Mobile.Services
{
    using System;
    using System.Collections.Generic;
    using System.Globalization;
    using System.Linq;
    using System.Threading;
    using System.Threading.Tasks;
    using Senticode.Base;
    using Senticode.Base.Interfaces;
    using Senticode.Base.Services;
    using Simplex.Common.Interfaces.Services.Data;
    using Senticode.Xamarin.Tools.Core.Interfaces.Services;
    using Simplex.Common.Interfaces.Services.Web;

    public class LocalizeService : ServiceBase, ILocalizeService
    {
        /// <summary>
        /// None means the table is empty and nothing is in flight, Loading means a request for
        /// _loadingCultureInfo is pending, and Loaded means _translation holds the texts for
        /// _loadedCultureInfo.
        /// </summary>
        private enum TranslationStatus
        {
            None,
            Loading,
            Loaded
        }

        private readonly ILocalize _localize;
        private readonly ILocalizationsWebService _localizationsWebService;
        private readonly IAuthenticationService _authenticationService;

        /// <summary>
        /// Replaced by a new dictionary on each load or reset rather than edited in place.
        /// </summary>
        private Dictionary<string, string> _translation = new Dictionary<string, string>();
        private CultureInfo _loadedCultureInfo;
        private TranslationStatus _translationStatus;
        /// <summary>
        /// Set only while a load is in flight; cancelling it marks that load as replaced by a newer
        /// one.
        /// </summary>
        private CancellationTokenSource _cancellationTokenSource;
        private CultureInfo _loadingCultureInfo;

        public LocalizeService(ILocalize localize,
                               ILocalizationsWebService localizationsWebService,
                               IAuthenticationService authenticationService)
        {
            _localize = localize;
            _localizationsWebService = localizationsWebService;
            _authenticationService = authenticationService;
        }

        public event EventHandler TranslationChanged;

        /// <summary>
        /// Nothing is loaded here; the first table arrives when a login or culture change fires.
        /// </summary>
        public override IResult Initialize()
        {
            base.Initialize();

            _authenticationService.LoginedChanged += OnLoggedInChanged;
            _localize.LocalizeChanged += OnLocalizeChanged;

            return new Result();
        }

        public override IResult Release()
        {
            base.Release();

            _authenticationService.LoginedChanged -= OnLoggedInChanged;
            _localize.LocalizeChanged -= OnLocalizeChanged;

            return new Result();
        }

        /// <summary>
        /// While a load runs or after a reset the table is empty, so every key fails and callers
        /// such as SensorEx keep their own untranslated text.
        /// </summary>
        public IResult<string> Localize(string key)
        {
            if (_translation.TryGetValue(key, out var translatedValue))
                return new Result<string>(translatedValue);

            return new Result<string>(new Exception($"Key not found: {key}"));
        }

        /// <summary>
        /// Login passes no culture, so the current culture context decides what to load.
        /// </summary>
        private Task LoadTranslationAsync()
        {
            return LoadTranslationAsync(_localize.CultureContext);
        }

        private async Task<IResult> LoadTranslationAsync(CultureInfo culture)
        {
            // A finished table for another culture is dropped so that culture can load; the same
            // culture falls through and returns early below.
            if (_translationStatus == TranslationStatus.Loaded && !_loadedCultureInfo.Equals(culture))
            {
                ResetState();
            }
            else if (_translationStatus == TranslationStatus.Loading && !_loadingCultureInfo.Equals(culture))
            {
                // The cancelled load sees its own token as cancelled after its await and returns
                // without touching state.
                _cancellationTokenSource.Cancel();
                ResetState();
            }

            // Reached with Loading or Loaded only for the same culture, so a repeat request
            // neither reloads nor starts a second request.
            if (_translationStatus != TranslationStatus.None)
                return new Result();

            // The local copy lets this call check its own token even after a newer load has
            // replaced _cancellationTokenSource.
            var cancellationTokenSource = _cancellationTokenSource = new CancellationTokenSource();
            _loadingCultureInfo = culture;
            _translationStatus = TranslationStatus.Loading;

            var language = culture.Name;

            var result = await _localizationsWebService.GetByLanguageAsync(language, cancellationTokenSource.Token);

            // A load cancelled for a newer culture leaves the markers and texts to that load.
            if (cancellationTokenSource.IsCancellationRequested)
                return result;

            // The in-flight markers are cleared before success is judged, so both outcomes below
            // start from no pending load.
            _loadingCultureInfo = null;
            _cancellationTokenSource = null;

            if (result.IsSuccessful && result.Object != null)
            {
                // An entry without a value for this exact culture name is left out, so its key
                // falls back to the untranslated text.
                _translation = result.Object.Where(x => x.Value != null && x.Value.ContainsKey(language)).ToDictionary(x => x.Key, x => x.Value[language]);

                _loadedCultureInfo = culture;
                _translationStatus = TranslationStatus.Loaded;

                OnTranslationChanged();
            }
            else
            {
                // A failed or empty response ends in None, so the next login or culture change
                // tries again.
                ResetState();
            }

            return result;
        }

        /// <summary>
        /// Localize fails every key from here until the next successful load.
        /// </summary>
        private void ResetState()
        {
            _translation = new Dictionary<string, string>();
            _loadedCultureInfo = null;
            _translationStatus = TranslationStatus.None;
        }

        /// <summary>
        /// Translations load only after login. Logging out drops them, so the next login loads
        /// them again and its TranslationChanged loads the sensors.
        /// </summary>
        private async void OnLoggedInChanged(object sender, EventArgs e)
        {
            if (_authenticationService.Logined)
            {
                await LoadTranslationAsync();
            }
            else
            {
                ResetState();
            }
        }

        /// <summary>
        /// Loads for the culture carried by the event, whatever the login state.
        /// </summary>
        private async void OnLocalizeChanged(CultureInfo culture)
        {
            await LoadTranslationAsync(culture);
        }

        /// <summary>
        /// Called only after a successful load has swapped in the new table and set Loaded.
        /// </summary>
        protected virtual void OnTranslationChanged()
        {
            TranslationChanged?.Invoke(this, EventArgs.Empty);
        }
    }
}
