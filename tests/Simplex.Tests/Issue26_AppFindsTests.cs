/*
 * Regression checks on the app: library code called on plain input (parameter mapping, the
 * calibration converter, ActionViewModel, LocalizeService) and whole-app flows started through
 * Launcher.Program and driven by the text commands it accepts. For the tag tests SignedIn, Offered
 * and Add chain together: sign in, select a sensor and present an unknown tag so the add-tag
 * dialog opens, then run its add command. Load reaches the private LoadTranslationAsync by
 * reflection, and Texts keeps each translation request open until the test completes it, so the
 * order of overlapping loads is under the test's control.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Threading.Tasks;
using Android.StandIn;
using Rg.Plugins.Popup.Services;
using Senticode.Base;
using Senticode.Base.Interfaces;
using Simplex.Common.Entities;
using Simplex.Common.Interfaces.Services.Web;
using Simplex.Common.Strings;
using Simplex.Mobile;
using Simplex.Mobile.Commands.ScanCommands;
using Simplex.Mobile.Models;
using Simplex.Mobile.Services;
using Simplex.Mobile.Services.ModelMapper;
using Simplex.Mobile.Staff.Converters;
using Simplex.Mobile.ViewModels;
using Simplex.Mobile.ViewModels.Abstractions;
using Simplex.Mobile.ViewModels.Dialogs;
using Senticode.Xamarin.Tools.Core.Localize;
using Xunit;
using Program = Launcher.Program;

namespace Simplex.Tests
{
    /// <summary>
    /// Sensor parameters, calibration text, menu actions, translations, stored settings, adding a tag and the
    /// QR scan: library code on plain input, the app's jobs with the program started as the launcher starts it.
    /// </summary>
    public class Issue26_AppFindsTests
    {
        [Fact]
        public void Parameters_ThatReferToEachOtherInACircle_KeepTheirRawValues()
        {
            // B and C refer to each other and A refers to B, so their references form a cycle.
            var sensor = new Sensor { SensorType = "t", SignalType = "s", FilterType = "f", FilterCharacteristic = "c",
                Parameters = new List<string> { "A|[B]|a", "B|[C]|b", "C|[B]|c" } };
            // Mapping runs on another task with a 10 second wait, so an endless resolution fails
            // the test instead of hanging it.
            var mapping = Task.Run(() => sensor.MapToModel(new LocalizeService(null, null, null)));
            Assert.True(mapping.Wait(10000));
            Assert.Equal(new[] { "[B]", "[C]", "[B]" }, mapping.Result.Parameters.Select(p => p.SensingElement));
        }

        [Fact]
        public void Calibration_DueOnTheLastDayOfAMonthThreeMonthsAhead_IsNotOverdue()
        {
            // The first of this month, plus four months, minus a day: in January that is 1 May
            // less one day, 30 April, the last day of the month three months ahead.
            var due = new DateTime(DateTime.Now.Year, DateTime.Now.Month, 1).AddMonths(4).AddDays(-1);
            // A last calibration twelve months before that day with a twelve-month interval puts
            // the due date on that last day.
            var text = new CalibrationOkValueConverter().Convert(new SensorObject
                { SensorLastCalibration = due.AddMonths(-12).ToString("yyyy-MM-dd"), SensorCalInterval = "12" }, null, null, null);
            Assert.NotEqual(ResourceKeys.CalibrationOverdueMessage.L(), text);
        }

        [Fact]
        public void AnActionWithoutImages_IsReadWithoutAChangeEvent()
        {
            var action = new ActionViewModel("x");
            var raised = 0;
            action.PropertyChanged += (s, e) => raised++;
            // Reading ImagePath with no images must not raise PropertyChanged.
            Assert.Null(action.ImagePath);
            Assert.Equal(0, raised);
        }

        [Fact]
        public async Task Translations_ALoadCancelledForANewCulture_LeavesThatLoadRunning_AndEntriesWithoutTheLanguageAreLeftOut()
        {
            var server = new Texts();
            var service = new LocalizeService(null, server, null);
            var german = Load(service, "de");
            var french = Load(service, "fr");
            // The German request was issued first; completing it with a cancelled result ends the
            // German load.
            server.Replies[0].SetResult(new Result<Dictionary<string, Dictionary<string, string>>>(new OperationCanceledException()));
            await german;
            // A second French load while the first is still pending must not send a new request,
            // so the count stays at two.
            _ = Load(service, "fr");
            Assert.Equal(2, server.Replies.Count);

            // Entry "a" has a French text and "b" only a German one, so "b" must be left out of
            // the French translations.
            server.Replies[1].SetResult(new Result<Dictionary<string, Dictionary<string, string>>>(new Dictionary<string, Dictionary<string, string>>
                { ["a"] = new Dictionary<string, string> { ["fr"] = "Un" }, ["b"] = new Dictionary<string, string> { ["de"] = "Zwei" } }));
            Assert.True((await french).IsSuccessful);
            Assert.Equal("Un", service.Localize("a").Object);
            Assert.False(service.Localize("b").IsSuccessful);
        }

        [Fact]
        public void AStart_KeepsTheStoredDeleteTime()
        {
            var storage = System.IO.Directory.CreateTempSubdirectory("simplex-phone").FullName;
            System.IO.File.WriteAllText(System.IO.Path.Combine(storage, "AppSettings.xml"),
                "<AppSettings><LastDeleteTime>2024-05-01T10:00:00</LastDeleteTime></AppSettings>");
            // Launch reads AppSettings.xml from this folder, which holds only the delete time.
            Program.Launch(storage);
            // The start must not overwrite the stored time.
            Assert.Equal(new DateTime(2024, 5, 1, 10, 0, 0), PhoneApp.Resolve<AppSettings>().LastDeleteTime);
        }

        [Fact]
        public async Task AddingATag_WhenTheSelectionIsGoneOrItsSlotsAreFull_LeavesTheAppNotBusy()
        {
            using var server = new ServerStandIn();
            var home = await SignedIn(server);
            var busy = false;
            // busy latches true once IsBusy turns true, so the later check sees that the add
            // started and then ended.
            home.PropertyChanged += (s, e) => busy |= e.PropertyName == nameof(home.IsBusy) && home.IsBusy;
            await Offered(home, "NFC-NEW-7");
            // The list is filtered down to nothing while the offer is open (as a reload without the sensor does).
            await Phone.OnUi(() => home.ApplyFilter("NO-SUCH-SENSOR"));
            // The filter hides the selected sensor, and the selection is cleared with it.
            Assert.True(await Phone.WaitFor(() => home.SelectedSensor == null));
            await Add();
            // The add must have gone busy, ended not busy, and closed its dialog.
            Assert.True(await Phone.WaitFor(() => busy && !home.IsBusy && PopupNavigation.Instance.PopupStack.Count == 0));

            // Reset so the second add has to set the flag again.
            busy = false;
            await Offered(home, "NFC-NEW-8");
            // Fills the second and third tag fields, so the add meets full slots.
            await Phone.OnUi(() => { home.TagRFIDBarCodeII = "X-2"; home.TagRFIDBarCodeIII = "X-3"; });
            await Add();
            Assert.True(await Phone.WaitFor(() => busy && !home.IsBusy && PopupNavigation.Instance.PopupStack.Count == 0));
        }

        [Fact]
        public async Task TheQrScan_ClosedByACode_TellsItsButtonItCanRunAgain()
        {
            using var server = new ServerStandIn();
            await SignedIn(server);
            var scan = PhoneApp.Resolve<ScanQrCodeCommand>();
            var last = (bool?)null;
            // Records CanExecute at every change, so last holds the state after the most recent
            // change.
            scan.CanExecuteChanged += (s, e) => last = scan.CanExecute(null);
            await Phone.OnUi(() => scan.Execute(null));
            // Sending a code through the program closes the scanner popup.
            await Program.Send("code QR-0002");
            Assert.True(await Phone.WaitFor(() => PopupNavigation.Instance.PopupStack.Count == 0));
            await Phone.Settle();
            // The last change has to report that the command can run again.
            Assert.True(last);
        }

        private static async Task<HomeViewModel> SignedIn(ServerStandIn server)
        {
            PhoneApp.Start(server.Address);
            var home = PhoneApp.Resolve<HomeViewModel>();
            // Each line is a text command the program carries out on the app's views.
            foreach (var line in new[] { "tap (Login)", "type E-mail = editor", "type Password = editor123", "tap Login" })
                await Program.Send(line);
            // Signing in and loading may take up to 30 seconds.
            Assert.True(await Phone.WaitFor(() => home.Sensors.Count > 0, 30000));
            return home;
        }

        /// <summary>The whole list shown and TC_Oven_01 selected, a tag that no sensor has held to the phone: the add-tag dialog opens.</summary>
        private static async Task Offered(HomeViewModel home, string tag)
        {
            // An empty filter shows the whole list again, undoing any earlier filter.
            await Phone.OnUi(() => home.ApplyFilter(string.Empty));
            await Phone.OnUi(() => home.SelectedSensor = home.Sensors.Single(s => s.SignalName == "TC_Oven_01"));
            await Program.Send("tag " + tag);
            // The dialog opens because no sensor holds the tag.
            Assert.True(await Phone.WaitFor(() => PopupNavigation.Instance.PopupStack.Any(p => p is Simplex.Mobile.Views.Pages.Dialogs.AddTagDialog)));
        }

        private static Task Add() => Phone.OnUi(() =>
            ((AddTagDialogViewModel)PopupNavigation.Instance.PopupStack.Last().BindingContext).AddTagCommand.Execute(null));

        /// <summary>
        /// The method is found by name and parameter type; the cast fails if its return type
        /// differs.
        /// </summary>
        private static Task<IResult> Load(LocalizeService service, string culture) =>
            (Task<IResult>)typeof(LocalizeService).GetMethod("LoadTranslationAsync", BindingFlags.NonPublic | BindingFlags.Instance, new[] { typeof(CultureInfo) })
                .Invoke(service, new object[] { new CultureInfo(culture) });

        /// <summary>The translations' web service, answering when the test says.</summary>
        private class Texts : ILocalizationsWebService
        {
            /// <summary>
            /// One completion source per request, in the order the requests were made.
            /// </summary>
            public List<TaskCompletionSource<IResult<Dictionary<string, Dictionary<string, string>>>>> Replies { get; } = new();

            /// <summary>
            /// The language and token are not used; the test chooses the reply by index.
            /// </summary>
            public Task<IResult<Dictionary<string, Dictionary<string, string>>>> GetByLanguageAsync(string language, CancellationToken token)
            {
                Replies.Add(new TaskCompletionSource<IResult<Dictionary<string, Dictionary<string, string>>>>());
                return Replies[^1].Task;
            }
        }
    }
}
