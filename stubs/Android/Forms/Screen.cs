// Stands in for the phone's display and touch screen: prints what the shown Forms pages show (title
// bar, tabs, toolbar, the page's visible views, alerts) and taps, types and presses as a user does.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Text;
using Google.Android.Material.Tabs;
using Xamarin.Forms;
using Xamarin.Forms.Internals;
using Xamarin.Forms.Platform.Android;

namespace Android.StandIn
{
    public static class Screen
    {
        /// <summary>
        /// As many list rows as fit on the display.
        /// </summary>
        const int ShownRows = 30;

        static readonly ConditionalWeakTable<ListView, HashSet<object>> ShownItems = new ConditionalWeakTable<ListView, HashSet<object>>();
        static bool? _nextAnswer;
        static int _printedAlerts;

        public static List<Uri> OpenedUris { get; } = new List<Uri>();

        /// <summary>
        /// Every alert shown, with the button that answered it.
        /// </summary>
        public static List<string> Alerts { get; } = new List<string>();

        internal static FormsAppCompatActivity Activity { get; set; }

        static Application App => Activity.Application;

        /// <summary>
        /// The next alert is answered with its accept button (otherwise alerts are cancelled).
        /// </summary>
        public static void AnswerNextAlert(bool accept) => _nextAnswer = accept;

        internal static void ShowAlert(AlertArguments arguments)
        {
            // A real dialog waits for a press, but here each alert is answered at once. It is
            // accepted only when AnswerNextAlert(true) was called and the alert has an accept
            // button; otherwise it is cancelled. That answer then applies to no later alert.
            var accept = _nextAnswer == true && arguments.Accept != null;
            _nextAnswer = null;
            Alerts.Add($"{arguments.Title}: {arguments.Message} [{arguments.Accept}] [{arguments.Cancel}] -> {(accept ? arguments.Accept : arguments.Cancel)}");
            MainThread.Post(() => arguments.SetResult(accept));
        }

        public static string Print()
        {
            var text = new Display().Text.ToString();
            _printedAlerts = Alerts.Count;
            return text;
        }

        /// <summary>
        /// Taps what shows the text: a tab, a toolbar or menu item, a button, a list row, a switch
        /// cell, or a label inside something that reacts to taps.
        /// </summary>
        public static void Tap(string text)
        {
            var targets = new Display().Targets;
            // A finger taps a position, but here the target is chosen by text. The first choice is
            // a target whose text equals the given text, ignoring case and surrounding spaces;
            // failing that, the first whose text contains it. Tabs and toolbar items come before
            // the page's content, so "Save" hits a toolbar item before a button with the same
            // text.
            var target = targets.FirstOrDefault(t => t.Texts.Any(x => string.Equals(x.Trim(), text.Trim(), StringComparison.OrdinalIgnoreCase)))
                ?? targets.FirstOrDefault(t => t.Texts.Any(x => x.Contains(text.Trim(), StringComparison.OrdinalIgnoreCase)));
            if (target == null)
                throw new ArgumentException($"Nothing on the screen shows \"{text}\" and takes a tap.");
            target.Tap();
        }

        /// <summary>
        /// Types into the shown search bar or entry.
        /// </summary>
        public static void Type(string text) => Shown<InputView>(v => v is SearchBar || v is Entry).Text = text;

        /// <summary>
        /// Presses the keyboard's search (or done) button.
        /// </summary>
        public static void Search()
        {
            var input = Shown<InputView>(v => v is SearchBar || v is Entry);
            if (input is SearchBar searchBar)
                searchBar.OnSearchButtonPressed();
            else
                ((Entry)input).SendCompleted();
        }

        /// <summary>
        /// Picks the time in the shown time picker's dialog.
        /// </summary>
        public static void SetTime(TimeSpan time) => Shown<TimePicker>().Time = time;

        /// <summary>
        /// Presses the + or - of the shown stepper.
        /// </summary>
        public static void Step(bool up)
        {
            var stepper = Shown<Stepper>();
            stepper.Value = up ? Math.Min(stepper.Value + stepper.Increment, stepper.Maximum) : Math.Max(stepper.Value - stepper.Increment, stepper.Minimum);
        }

        /// <summary>
        /// The back button: the pages handle it first; otherwise a modal page closes, or the
        /// activity finishes and the app goes to sleep.
        /// </summary>
        public static void Back()
        {
            var modalStack = App.MainPage.Navigation.ModalStack;
            if ((modalStack.LastOrDefault() ?? App.MainPage).SendBackButtonPressed())
                return;
            if (modalStack.Count > 0)
                App.MainPage.Navigation.PopModalAsync();
            else
            {
                Console.WriteLine("[back] the activity finishes");
                Pause();
            }
        }

        public static void Pause() => App.SendSleep();

        public static void Resume() => App.SendResume();

        static T Shown<T>(Func<T, bool> match = null) where T : View
        {
            return new Display().Inputs.OfType<T>().FirstOrDefault(match ?? (v => true))
                ?? throw new InvalidOperationException($"No {typeof(T).Name} on the screen.");
        }

        class Target
        {
            public string[] Texts;
            public Action Tap;
        }

        /// <summary>
        /// One look at the screen: its text, what takes taps and the input views.
        /// </summary>
        class Display
        {
            public readonly StringBuilder Text = new StringBuilder();
            public readonly List<Target> Targets = new List<Target>();
            public readonly List<View> Inputs = new List<View>();
            bool _inRow;

            public Display()
            {
                var page = App.MainPage.Navigation.ModalStack.LastOrDefault() ?? App.MainPage;
                if (page is NavigationPage navigationPage)
                {
                    page = navigationPage.CurrentPage;
                    var up = navigationPage.Navigation.NavigationStack.Count > 1 ? "<- " : "";
                    Text.AppendLine($"== {up}{page.Title} ==  (bar {navigationPage.BarBackgroundColor.ToHex()})");
                }
                else
                    Text.AppendLine($"== {page.Title} ==");
                var toolbarItems = page.ToolbarItems.ToList();
                if (page is TabbedPage tabbedPage)
                {
                    var renderer = Activity.GetRenderer(tabbedPage);
                    var mode = renderer.TabLayout.TabMode == TabLayout.ModeScrollable ? "scrollable" : "fixed";
                    var tabs = tabbedPage.Children.Select(p => p == tabbedPage.CurrentPage ? $"[{p.Title}]" : p.Title);
                    Text.AppendLine($"tabs ({mode}): {string.Join(" | ", tabs)}");
                    for (var i = 0; i < tabbedPage.Children.Count; i++)
                    {
                        var position = i;
                        Add(tabbedPage.Children[i].Title, () => renderer.OnTabSelected(position));
                    }
                    page = tabbedPage.CurrentPage;
                    toolbarItems.AddRange(page.ToolbarItems);
                }
                toolbarItems = toolbarItems.Where(i => i.GetType().GetProperty("IsVisible")?.GetValue(i) as bool? != false).ToList();
                if (toolbarItems.Count > 0)
                {
                    var secondary = toolbarItems.Where(i => i.Order == ToolbarItemOrder.Secondary).Select(i => i.Text).ToList();
                    var shown = toolbarItems.Where(i => i.Order != ToolbarItemOrder.Secondary).Select(i => i.Text).ToList();
                    if (secondary.Count > 0)
                        shown.Add("menu: " + string.Join(", ", secondary));
                    Text.AppendLine("toolbar: " + string.Join(" | ", shown));
                    foreach (var item in toolbarItems)
                        Add(item.Text, () => { if (item.IsEnabled) ((IMenuItemController)item).Activate(); });
                }
                if (page.IsBusy)
                    Text.AppendLine("(busy)");
                Text.AppendLine("--");
                var lines = new List<string>();
                Visit((page as ContentPage)?.Content, lines);
                foreach (var line in lines)
                    Text.AppendLine(line);
                foreach (var alert in Alerts.Skip(_printedAlerts))
                    Text.AppendLine("alert: " + alert);
            }

            void Add(string text, Action tap) => Targets.Add(new Target { Texts = new[] { text ?? "" }, Tap = tap });

            void Visit(Element element, List<string> lines)
            {
                if (element == null || element is VisualElement visual && !visual.IsVisible)
                    return;
                switch (element)
                {
                    case Label label:
                        var text = label.FormattedText?.ToString() ?? label.Text;
                        // Blank text and fully transparent text print nothing, because a device
                        // would show neither.
                        if (string.IsNullOrWhiteSpace(text) || label.TextColor.A == 0)
                            return;
                        lines.Add(text);
                        var tappable = label.FollowParents().OfType<View>().FirstOrDefault(v => v.GestureRecognizers.OfType<TapGestureRecognizer>().Any());
                        if (tappable != null && !_inRow)
                            Add(text, () => { foreach (var recognizer in tappable.GestureRecognizers.OfType<TapGestureRecognizer>().ToList()) recognizer.SendTapped(tappable); });
                        return;
                    case Button button:
                        lines.Add($"[{button.Text}]");
                        if (!_inRow)
                            Add(button.Text, () => { if (button.IsEnabled) button.SendClicked(); });
                        return;
                    case Image image:
                        if (image.Source != null)
                            lines.Add(image.Source is FileImageSource file ? $"({file.File})" : "(icon)");
                        return;
                    case ActivityIndicator indicator:
                        if (indicator.IsRunning)
                            lines.Add("(loading)");
                        return;
                    case Switch toggle:
                        lines.Add(toggle.IsToggled ? "[on]" : "[off]");
                        Inputs.Add(toggle);
                        return;
                    case SearchBar searchBar:
                        lines.Add($"[search: {(string.IsNullOrEmpty(searchBar.Text) ? $"({searchBar.Placeholder})" : searchBar.Text)}]");
                        Inputs.Add(searchBar);
                        return;
                    case Entry entry:
                        lines.Add($"[entry: {(string.IsNullOrEmpty(entry.Text) ? $"({entry.Placeholder})" : entry.Text)}]");
                        Inputs.Add(entry);
                        return;
                    case TimePicker timePicker:
                        lines.Add($"[time {timePicker.Time:hh\\:mm}]");
                        Inputs.Add(timePicker);
                        return;
                    case Stepper stepper:
                        lines.Add($"[- {stepper.Value} +]");
                        Inputs.Add(stepper);
                        return;
                    case ListView listView:
                        ListRows(listView, lines);
                        return;
                    case TableView tableView:
                        foreach (var section in tableView.Root)
                        {
                            if (!string.IsNullOrEmpty(section.Title))
                                lines.Add(section.Title);
                            foreach (var cell in section)
                                lines.Add(Row(cell));
                        }
                        return;
                }
                var children = ((IElementController)element).LogicalChildren.ToList();
                if (element is Frame)
                {
                    var inner = new List<string>();
                    children.ForEach(c => Visit(c, inner));
                    if (inner.Count > 0)
                        lines.AddRange(inner.Select(l => "| " + l.Replace("\n", "\n| ")).Append(""));
                }
                else if (element is Grid || element is StackLayout stack && stack.Orientation == StackOrientation.Horizontal)
                {
                    // Grid cells and horizontal stack children print on one line. For example, a
                    // label "Name" beside a button "Edit" gives "Name [Edit]".
                    var inner = new List<string>();
                    children.ForEach(c => Visit(c, inner));
                    if (inner.Count > 0)
                        lines.Add(Join(inner));
                }
                else
                    children.ForEach(c => Visit(c, lines));
            }

            static string Join(IEnumerable<string> texts) => string.Join(" ", texts.Select(t => t.Replace("\r\n", " ").Replace("\n", " ")));

            /// <summary>
            /// The first rows of a list, made from its items as the list's adapter does; rows shown
            /// for the first time appear to the list.
            /// </summary>
            void ListRows(ListView listView, List<string> lines)
            {
                if (listView.IsRefreshing)
                    lines.Add("(refreshing)");
                var rows = listView.TemplatedItems;
                var shownItems = ShownItems.GetOrCreateValue(listView);
                // A fixed row count stands in for the display's height, whatever the rows'
                // heights. With 45 items, the first 30 print, followed by "... 15 more rows", and
                // those later rows take no tap.
                for (var i = 0; i < Math.Min(rows.Count, ShownRows); i++)
                {
                    var position = i;
                    var cell = rows[i];
                    // Inside a row, labels, buttons and switch cells add no targets of their own.
                    // The whole row is one target carrying all its texts, and tapping it taps the
                    // row.
                    _inRow = true;
                    var texts = RowTexts(cell);
                    _inRow = false;
                    lines.Add("- " + Join(texts));
                    Targets.Add(new Target { Texts = texts.ToArray(), Tap = () => listView.NotifyRowTapped(position, cell) });
                    // A scrolling list raises item appearing each time a row is bound, but here an
                    // item appears once per list view, the first time it is printed. Items that
                    // are equal by Equals count as one.
                    if (shownItems.Add(cell.BindingContext))
                        listView.SendCellAppearing(cell);
                }
                if (rows.Count > ShownRows)
                    lines.Add($"  ... {rows.Count - ShownRows} more rows");
            }

            string Row(Cell cell) => Join(RowTexts(cell));

            List<string> RowTexts(Cell cell)
            {
                var texts = new List<string>();
                switch (cell)
                {
                    case TextCell textCell:
                        // The row comes from the renderer registered for the cell, so an app's
                        // TextCellRenderer subclass decides the row's texts.
                        var view = Registrar.Registered.GetHandlerForObject<TextCellRenderer>(textCell).GetCell(textCell, null, null, Activity);
                        CollectTexts(view, texts);
                        break;
                    case SwitchCell switchCell:
                        texts.Add(switchCell.Text);
                        texts.Add(switchCell.On ? "[on]" : "[off]");
                        if (!_inRow)
                            Add(switchCell.Text, () => switchCell.On = !switchCell.On);
                        break;
                    case ViewCell viewCell:
                        Visit(viewCell.View, texts);
                        break;
                }
                return texts;
            }

            static void CollectTexts(global::Android.Views.View view, List<string> texts)
            {
                if (view is global::Android.Widget.TextView textView && !string.IsNullOrEmpty(textView.Text))
                    texts.Add(textView.Text);
                else if (view is global::Android.Views.ViewGroup group)
                    for (var i = 0; i < group.ChildCount; i++)
                        CollectTexts(group.GetChildAt(i), texts);
            }
        }

        static IEnumerable<Element> FollowParents(this Element element)
        {
            for (var e = element; e != null && !(e is Page) && !(e is Cell); e = e.Parent)
                yield return e;
        }
    }
}
