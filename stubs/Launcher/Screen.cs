// Stands in for the phone's screen and the user's finger on it (not an app's or a library's code): reads the headless
// Xamarin.Forms tree that the phone stand-in runs (nothing is drawn) and prints what the phone would show; taps,
// typing and pulls act on the elements as the platform's renderers pass the user's touch on. Runs on the UI thread.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using FFImageLoading.Forms;
using Rg.Plugins.Popup.Services;
using Simplex.Mobile.Staff.Effects;
using Xamarin.Forms;

namespace Launcher
{
    internal static class Screen
    {
        /// <summary>The elements numbered by the last <c>screen</c> (#1 first).</summary>
        private static List<Element> _numbered = new List<Element>();
        private static InputView _focused;

        /// <summary>One screen line of the launcher's input: the verb (screen, tap, doubletap, longpress, type, done,
        /// pull, menu) and its argument.</summary>
        public static void Act(string verb, string arg)
        {
            if (verb == "screen")
            {
                var numbered = new List<Element>();
                var shown = Read(numbered);
                _numbered = numbered;
                foreach (var (_, line, depth) in shown.Where(s => s.Line != null)) Console.WriteLine(new string(' ', 2 * depth) + line);
                return;
            }
            if (verb == "menu")
            {
                if (Application.Current?.MainPage is MasterDetailPage { IsGestureEnabled: true } main) main.IsPresented = true;
                return;
            }
            var split = arg.IndexOf(" = ", StringComparison.Ordinal) is var i && i >= 0 ? i : arg.IndexOf('=');
            var which = verb == "type" && split >= 0 ? arg[..split].Trim() : arg;
            var target = Find(which);
            if (target == null || Off(target))
            {
                Console.Error.WriteLine(target == null ? $"not on the screen: {which}" : $"{which} is off: it takes nothing");
                return;
            }
            var input = target as InputView ?? Descendants(target).OfType<InputView>().FirstOrDefault();
            var done = verb switch
            {
                "tap" => Outwards(target, Tap),
                "doubletap" => Outwards(target, e => e is View v && Tapped(v, 2)),
                "longpress" => Outwards(target, e => Run(LongPressedEffect.GetCommand(e), LongPressedEffect.GetCommandParameter(e))),
                "pull" => Outwards(target, Pull),
                "type" when input != null && split >= 0 => Type(input, arg[(split + (arg[split] == ' ' ? 3 : 1))..]),
                "done" when input != null => Done(input),
                _ => false,
            };
            if (!done) Console.Error.WriteLine($"{verb} {arg}: nothing takes it");
        }

        /// <summary>What the phone shows now, in order: every visible element, with its line (null: part of a line
        /// above, or nothing of its own to show) and its nesting depth; numbers the elements that take a touch.</summary>
        private static List<(Element E, string Line, int Depth)> Read(List<Element> numbered)
        {
            var shown = new List<(Element, string, int)>();
            var main = Application.Current?.MainPage;
            var popup = PopupNavigation.Instance.PopupStack.LastOrDefault();
            if (popup != null) Walk(popup, 0, shown, numbered);
            else if (main is MasterDetailPage { IsPresented: true } menu) Walk(menu.Master, 0, shown, numbered);
            else
            {
                var page = main is MasterDetailPage md ? md.Detail : main;
                if (page is NavigationPage nav) page = nav.CurrentPage;
                if (page == null) return shown;
                shown.Add((page, Name(page), 0));
                if (NavigationPage.GetTitleView(page) is View { IsVisible: true } title)
                {
                    shown.Add((title, "title bar", 1));
                    foreach (var child in Children(title)) Walk(child, 2, shown, numbered);
                }
                foreach (var child in Children(page)) Walk(child, 1, shown, numbered);
            }
            return shown;
        }

        private static void Walk(Element e, int depth, List<(Element, string, int)> shown, List<Element> numbered, bool inRow = false)
        {
            if (e is VisualElement { IsVisible: false }) return;
            if (inRow)
            {
                shown.Add((e, null, depth));
                foreach (var child in Children(e)) Walk(child, depth, shown, numbered, true);
                return;
            }
            if (e is ViewCell { Parent: ListView list } cell)
            {
                // A row is one line: its labels' texts, then whatever else in it takes a touch.
                var at = shown.Count;
                var line = Number(cell, numbered) + "row: ";
                shown.Add((cell, null, depth));
                foreach (var child in Children(cell)) Walk(child, depth + 1, shown, numbered, true);
                var inside = shown.Skip(at + 1).Select(s => s.Item1).ToList();
                line += string.Join(" | ", inside.OfType<Label>().Select(Text).Where(t => !string.IsNullOrEmpty(t)));
                if (cell.BindingContext != null && list.SelectedItem == cell.BindingContext) line += " (selected)";
                foreach (var x in inside.Where(x => x != cell.View && Touchable(x))) line += " " + Number(x, numbered) + Describe(x);
                shown[at] = (cell, line + (Off(cell) ? " (off)" : string.Empty), depth);
                return;
            }
            var text = Describe(e);
            if (text != null)
            {
                var off = Off(e) && (Touchable(e) || e.Parent == null || !Off(e.Parent));
                shown.Add((e, (Touchable(e) ? Number(e, numbered) : string.Empty) + text + (off ? " (off)" : string.Empty), depth));
            }
            else shown.Add((e, null, depth));
            foreach (var child in Children(e)) Walk(child, text != null ? depth + 1 : depth, shown, numbered);
        }

        private static IEnumerable<Element> Children(Element e) => e switch
        {
            ListView list => new[] { list.HeaderElement }.Concat(list.TemplatedItems).Append(list.FooterElement).Where(c => c != null),
            ViewCell cell => cell.View != null ? new Element[] { cell.View } : Array.Empty<Element>(),
            _ => ((IElementController)e).LogicalChildren.Where(c => c is VisualElement || c is Cell),
        };

        private static IEnumerable<Element> Descendants(Element e) => Children(e).SelectMany(c => new[] { c }.Concat(Descendants(c)));

        /// <summary>The element's line: its text, state or kind; null for a plain layout that takes no touch.</summary>
        private static string Describe(Element e) => e switch
        {
            Page page => Name(page),
            Label label => !string.IsNullOrEmpty(Text(label)) ? Text(label) : Touchable(label) ? "\"\"" : null,
            Button button => $"[{button.Text}]",
            InputView input => $"{{{Placeholder(input)}: {(input is Entry { IsPassword: true } ? new string('*', input.Text?.Length ?? 0) : input.Text)}}}",
            CachedImage image => $"<{ImageName(image.Source)}>",
            Image image => $"<{ImageName(image.Source)}>",
            Switch toggle => toggle.IsToggled ? "switch: on" : "switch: off",
            CheckBox box => box.IsChecked ? "[x]" : "[ ]",
            WebView web => "web page: " + (web.Source switch { HtmlWebViewSource html => $"{html.Html?.Length ?? 0} characters of HTML", UrlWebViewSource url => url.Url, _ => "none" }),
            ListView list => $"list: {list.TemplatedItems.Count} rows",
            RefreshView refresh => refresh.IsRefreshing ? "refresh view (refreshing)" : "refresh view",
            ActivityIndicator spinner => spinner.IsRunning ? "(spinner)" : null,
            _ => Touchable(e) || !e.GetType().Namespace.StartsWith("Xamarin.Forms", StringComparison.Ordinal) ? e.GetType().Name : null,
        };

        private static string Name(Page page) => page.GetType().Name + (string.IsNullOrEmpty(page.Title) ? string.Empty : $" \"{page.Title}\"");

        private static string Text(Label label) => (label.FormattedText?.ToString() ?? label.Text)?.Replace("\r", string.Empty).Replace("\n", " / ");

        private static string Placeholder(InputView input) => input switch
        {
            Entry entry => entry.Placeholder,
            Editor editor => editor.Placeholder,
            SearchBar search => search.Placeholder,
            _ => null,
        };

        /// <summary>An image source's file name: "Cancel.svg" for resource://…Images.Shared.Cancel.svg.</summary>
        private static string ImageName(ImageSource source)
        {
            var path = source switch { FileImageSource file => file.File, UriImageSource uri => uri.Uri?.OriginalString, null => null, _ => "picture" };
            if (string.IsNullOrEmpty(path)) return "no picture";
            var name = path[(path.LastIndexOf('/') + 1)..];
            var stem = name[..^Path.GetExtension(name).Length];
            return stem[(stem.LastIndexOf('.') + 1)..] + Path.GetExtension(name);
        }

        private static string Number(Element e, List<Element> numbered)
        {
            numbered.Add(e);
            return $"#{numbered.Count} ";
        }

        private static bool Touchable(Element e) => e is Button || e is InputView || e is CheckBox || e is Switch || e is RefreshView
            || e is View view && view.GestureRecognizers.OfType<TapGestureRecognizer>().Any() || e is ViewCell { Parent: ListView }
            || ShortPressedEffect.GetCommand(e) != null || LongPressedEffect.GetCommand(e) != null;

        /// <summary>Off: the element or one around it is disabled (a list row: its cell or its list).</summary>
        private static bool Off(Element e)
        {
            for (var x = e; x != null; x = x.Parent) if (x is VisualElement { IsEnabled: false } || x is Cell { IsEnabled: false }) return true;
            return false;
        }

        /// <summary>The element by its number in the last screen, else the first shown whose text (trimmed, or its first
        /// line), placeholder or image file name is the given one.</summary>
        private static Element Find(string which)
        {
            var shown = Read(new List<Element>()).Select(s => s.E).ToList();
            if (which.StartsWith('#') && int.TryParse(which[1..], out var n))
                return n >= 1 && n <= _numbered.Count && shown.Contains(_numbered[n - 1]) ? _numbered[n - 1] : null;
            bool Is(string s) => s != null && which.Length > 0 && (string.Equals(s.Trim(), which, StringComparison.OrdinalIgnoreCase)
                || string.Equals(s.Split('\n')[0].Trim(), which, StringComparison.OrdinalIgnoreCase));
            return shown.FirstOrDefault(e => e switch
            {
                Label label => Is(label.FormattedText?.ToString() ?? label.Text),
                Button button => Is(button.Text),
                InputView input => Is(Placeholder(input)),
                CachedImage image => Is(ImageName(image.Source)) || Is(Path.GetFileNameWithoutExtension(ImageName(image.Source))),
                Image image => Is(ImageName(image.Source)) || Is(Path.GetFileNameWithoutExtension(ImageName(image.Source))),
                _ => false,
            });
        }

        /// <summary>The innermost element from the given one outwards (a row: from its view) that takes the touch.</summary>
        private static bool Outwards(Element e, Func<Element, bool> takes)
        {
            for (var x = e is ViewCell { View: { } view } ? view : e; x != null; x = x.Parent) if (takes(x)) return true;
            return false;
        }

        private static bool Tap(Element e)
        {
            if (e is View view && !(e is Button) && Tapped(view, 1)) return true;
            switch (e)
            {
                case Button button: button.SendClicked(); return true;
                case InputView input: Focus(input); return true;
                case CheckBox box: box.IsChecked = !box.IsChecked; return true;
                case Switch toggle: toggle.IsToggled = !toggle.IsToggled; return true;
                case ViewCell { Parent: ListView list } cell: list.NotifyRowTapped(list.TemplatedItems.IndexOf(cell), cell); return true;
            }
            return Run(ShortPressedEffect.GetCommand(e), ShortPressedEffect.GetCommandParameter(e));
        }

        private static bool Tapped(View view, int taps)
        {
            var recognizers = view.GestureRecognizers.OfType<TapGestureRecognizer>().Where(t => t.NumberOfTapsRequired == taps).ToList();
            foreach (var recognizer in recognizers) recognizer.SendTapped(view);
            return recognizers.Count > 0;
        }

        /// <summary>A press effect's command runs as its platform effect runs it.</summary>
        private static bool Run(System.Windows.Input.ICommand command, object parameter)
        {
            command?.Execute(parameter);
            return command != null;
        }

        private static bool Pull(Element e)
        {
            if (e is RefreshView refresh) refresh.IsRefreshing = true;
            else if (e is ListView { IsPullToRefreshEnabled: true } list) ((IListViewController)list).SendRefreshing();
            else return false;
            return true;
        }

        /// <summary>The keyboard comes up for the input (focus moves to it from the one before).</summary>
        private static void Focus(InputView input)
        {
            if (_focused != null && _focused != input) SetFocused(_focused, false);
            _focused = input;
            SetFocused(input, true);
        }

        /// <summary>IsFocused is read-only: a renderer sets it by its key.</summary>
        private static void SetFocused(InputView input, bool focused) => ((IElementController)input).SetValueFromRenderer(VisualElement.IsFocusedPropertyKey, focused);

        /// <summary>The user types into the input: it is focused, its text replaced, and the keyboard goes (unfocused).</summary>
        private static bool Type(InputView input, string text)
        {
            Focus(input);
            input.Text = text;
            SetFocused(input, false);
            _focused = null;
            return true;
        }

        /// <summary>The keyboard's Done (Search) key.</summary>
        private static bool Done(InputView input)
        {
            if (input is Entry entry) entry.SendCompleted();
            else if (input is Editor editor) editor.SendCompleted();
            else if (input is SearchBar search) search.OnSearchButtonPressed();
            else return false;
            return true;
        }
    }
}
