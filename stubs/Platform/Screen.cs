// Stand-in for a phone's Xamarin.Forms platform (renderer and touch screen): the screen shows the
// application's current page (and popup and alert) as text, and takes touches as typed commands.
// Pages get IsPlatformEnabled, appearing and disappearing as a phone gives them.
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Threading;
using Rg.Plugins.Popup.Pages;
using Rg.Plugins.Popup.Services;
using Xamarin.Forms;
using Xamarin.Forms.Internals;

namespace Stubs.Platform
{
    public sealed partial class Screen
    {
        /// <summary>
        /// The last screen created; Forms.Init drops it.
        /// </summary>
        public static Screen Current { get; private set; }

        readonly MainLoop _loop;
        readonly List<string> _notices = new List<string>();
        readonly List<AlertArguments> _dialogs = new List<AlertArguments>(); // oldest first
        readonly HashSet<NavigationPage> _watched = new HashSet<NavigationPage>();
        Application _app;
        bool _syncPosted;

        public Screen()
        {
            _loop = Forms.Loop ?? throw new InvalidOperationException("Call Stubs.Platform.Forms.Init first.");
            Attach();
        }

        void Attach()
        {
            Current?.Detach();
            Current = this;
            MessagingCenter.Subscribe<Page, AlertArguments>(this, Page.AlertSignalName, (_, args) => _dialogs.Add(args));
            PopupNavigation.Instance.Changed += OnPopupsChanged;
        }

        /// <summary>
        /// Shown as busy in the first line while true.
        /// </summary>
        public bool Busy { get; set; }

        /// <summary>
        /// The page on screen (under any popup).
        /// </summary>
        public Page Page { get; private set; }

        static PopupPage Popup => PopupNavigation.Instance.PopupStack.LastOrDefault();

        /// <summary>
        /// A message such as a toast, shown once under the page by the next Render.
        /// </summary>
        public void Notice(string text)
        {
            lock (_notices)
                _notices.Add(text);
        }

        public void LoadApplication(Application app)
        {
            if (_loop != Forms.Loop)
                throw new InvalidOperationException("Forms.Init was called again: create a new Screen.");
            OnMainThread(() =>
            {
                if (Current != this)
                    Attach();
                if (_app != null)
                    _app.PropertyChanged -= OnApplicationChanged;
                _dialogs.Clear();
                _app = app;
                Application.Current = app;
                app.PropertyChanged += OnApplicationChanged;
                _loop.Post(_ =>
                {
                    app.SendStart();
                    Sync();
                }, null);
                Settle();
                Draw(false); // numbers the controls for a command sent before any Render
            });
        }

        /// <summary>
        /// Runs one command as a touch, waits until the app has settled and returns the new screen.
        /// </summary>
        public string Execute(string command)
        {
            OnMainThread(() =>
            {
                _loop.Post(_ => Perform(command ?? ""), null);
                Settle();
            });
            return Render();
        }

        public string Render()
        {
            string text = null;
            OnMainThread(() => text = Draw(true));
            return text;
        }

        public void Run(TextReader input, TextWriter output)
        {
            output.WriteLine(Render());
            output.Flush();
            for (string line; (line = input.ReadLine()) != null && line.Trim() != "quit";)
            {
                output.WriteLine(Execute(line));
                output.Flush();
            }
        }

        internal void Detach()
        {
            MessagingCenter.Unsubscribe<Page, AlertArguments>(this, Page.AlertSignalName);
            PopupNavigation.Instance.Changed -= OnPopupsChanged;
            if (_app != null)
                _app.PropertyChanged -= OnApplicationChanged;
            foreach (var navigation in _watched)
            {
                navigation.Pushed -= OnNavigated;
                navigation.Popped -= OnNavigated;
                navigation.PoppedToRoot -= OnNavigated;
            }
            if (Current == this)
                Current = null;
        }

        void OnMainThread(Action action)
        {
            var previous = SynchronizationContext.Current;
            SynchronizationContext.SetSynchronizationContext(_loop);
            try
            {
                action();
            }
            finally
            {
                SynchronizationContext.SetSynchronizationContext(previous);
            }
        }

        bool WaitingForUser() => _dialogs.Count > 0;

        // Pumps until settled, then puts the current page on screen if it changed unnoticed, and
        // lays it out as a renderer does before the next touch, letting what new rows start finish.
        void Settle()
        {
            for (var round = 0; round < 10; round++)
            {
                _loop.Pump(WaitingForUser);
                var changed = false;
                MainLoop.Guard(() => changed = Sync());
                if (!changed)
                {
                    var running = _loop.Operations;
                    Draw(false);
                    if (_loop.Operations <= running)
                        return;
                }
            }
        }

        void OnApplicationChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == nameof(Application.MainPage))
                ScheduleSync();
        }

        void OnNavigated(object sender, NavigationEventArgs e) => ScheduleSync();

        void OnPopupsChanged(object sender, EventArgs e)
        {
            if (Popup != null)
                Popup.IsPlatformEnabled = true;
        }

        void ScheduleSync()
        {
            if (_syncPosted)
                return;
            _syncPosted = true;
            _loop.Post(_ =>
            {
                _syncPosted = false;
                Sync();
            }, null);
        }

        // Gives the page now on screen its appearing and the one that left its disappearing.
        bool Sync()
        {
            if (Popup != null)
                Popup.IsPlatformEnabled = true;
            var page = _app?.MainPage;
            while (page != null)
            {
                page.IsPlatformEnabled = true;
                if (page is NavigationPage navigation && _watched.Add(navigation))
                {
                    navigation.Pushed += OnNavigated;
                    navigation.Popped += OnNavigated;
                    navigation.PoppedToRoot += OnNavigated;
                }
                if (!(page is IPageContainer<Page> container) || container.CurrentPage == null)
                    break;
                page = container.CurrentPage;
            }
            if (page == Page)
                return false;
            var old = Page;
            Page = page;
            old?.SendDisappearing();
            page?.SendAppearing();
            return true;
        }

        void Perform(string command)
        {
            var rest = command.Trim('\r', '\n').TrimStart();
            var verb = Next(ref rest).ToLowerInvariant();
            if (verb == "")
                return;
            if (_dialogs.Count > 0 && verb != "yes" && verb != "no" && verb != "back" && verb != "quit")
            {
                Notice("an alert is open: answer it with yes or no");
                return;
            }
            switch (verb)
            {
                case "yes":
                case "no":
                    Answer(verb == "yes");
                    return;
                case "back":
                    Back();
                    return;
                case "quit":
                    return;
                case "tap":
                case "type":
                case "enter":
                case "pick":
                case "date":
                    break;
                default:
                    Notice($"unknown command: {command.Trim()} (commands: tap N, type N text, enter N, pick N index, date N yyyy-MM-dd, back, yes, no, quit)");
                    return;
            }
            var number = Next(ref rest);
            if (!int.TryParse(number, NumberStyles.None, CultureInfo.InvariantCulture, out var n) || n < 1 || n > _controls.Count)
            {
                Notice($"no control [{number}] on the screen");
                return;
            }
            var control = _controls[n - 1];
            if (control.OnPage && Popup is PopupPage popup)
            {
                Notice("touched outside the popup");
                if (popup.SendBackgroundClick())
                    PopupNavigation.Instance.PopAsync();
                return;
            }
            if (control.Element is VisualElement visual && !visual.IsEnabled || control.Element is Cell cell && !cell.IsEnabled)
            {
                Notice($"[{n}] is disabled");
                return;
            }
            switch (verb)
            {
                case "tap" when control.Tap != null:
                    control.Tap();
                    return;
                case "type" when control.Element is InputView input:
                    // The whole text is set at once, so TextChanged fires once rather than once
                    // per keystroke as with a phone's keyboard. IsReadOnly is not checked here, so
                    // even a read-only entry or editor takes the text, while a phone would not let
                    // the user type into it.
                    input.Text = rest;
                    return;
                case "enter" when control.Element is Entry entry:
                    entry.SendCompleted();
                    return;
                case "pick" when control.Element is Picker picker:
                    // An index of -1 is accepted and clears the selection, which a phone's picker
                    // dialog offers no touch for. Any index from 0 to Items.Count - 1 selects that
                    // item, and anything else leaves the picker unchanged and adds a notice.
                    if (int.TryParse(rest.Trim(), NumberStyles.AllowLeadingSign, CultureInfo.InvariantCulture, out var index) && index >= -1 && index < picker.Items.Count)
                        picker.SelectedIndex = index;
                    else
                        Notice($"picker [{n}] has no item {rest.Trim()} (0 to {picker.Items.Count - 1})");
                    return;
                case "date" when control.Element is DatePicker datePicker:
                    if (DateTime.TryParseExact(rest.Trim(), "yyyy-MM-dd", CultureInfo.InvariantCulture, DateTimeStyles.None, out var date))
                        datePicker.Date = date;
                    else
                        Notice($"not a date: {rest.Trim()} (yyyy-MM-dd)");
                    return;
            }
            Notice($"cannot {verb} [{n}]");
        }

        static string Next(ref string rest)
        {
            var space = rest.IndexOf(' ');
            var word = space < 0 ? rest : rest.Substring(0, space);
            rest = space < 0 ? "" : rest.Substring(space + 1);
            return word.Trim();
        }

        void Answer(bool yes)
        {
            if (_dialogs.Count == 0)
            {
                Notice("no alert is open");
                return;
            }
            var alert = _dialogs[0];
            _dialogs.RemoveAt(0);
            alert.SetResult(yes && alert.Accept != null);
        }

        // The hardware back button.
        void Back()
        {
            // When nothing handles the back button, a phone would close the app. Here the app
            // keeps running and a notice is the only result.
            if (_dialogs.Count > 0)
                Answer(false);
            else if (Popup is PopupPage popup)
            {
                if (!popup.SendBackButtonPressed())
                    PopupNavigation.Instance.PopAsync();
            }
            else if (_app?.MainPage == null || !_app.MainPage.SendBackButtonPressed())
                Notice("back: the app would close");
        }
    }
}
