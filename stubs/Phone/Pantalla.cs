// Stand-in for the phone's screen and touch: prints the page on screen as text and carries out
// the commands a person (or a piped script) types, one a line.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text;
using Xamarin.Forms;
using Xamarin.Forms.Internals;
using GoogleMap = Xamarin.Forms.GoogleMaps.Map;
using PridaRex.Views.Common;

namespace Phone
{
    /// <summary>
    /// Unlike a touch screen, which hands a touch to the view under the finger, the commands here
    /// find a view by its text, StyleId, placeholder or printed row number, and the screen is shown
    /// as text lines rather than drawn.
    /// </summary>
    public class Pantalla
    {
        public const string Ayuda = "commands: screen | tap TEXT|NAME | row N | type NAME|PLACEHOLDER TEXT | toggle N | rate N STARS | slide | answer TEXT | back | gps LAT LON | photo PATH | quit";
        readonly Telefono _phone;
        readonly List<(ListView List, int Group, int Index, Cell Cell)> _rows = new List<(ListView, int, int, Cell)>();

        public Pantalla(Telefono phone) { _phone = phone; }

        /// <summary>Carries out one command and answers the screen that follows (or the list of commands).</summary>
        public string Execute(string line)
        {
            var parts = (line ?? "").Trim().Split(' ', 2, StringSplitOptions.RemoveEmptyEntries);
            if (parts.Length == 0) return Ayuda;
            var arg = parts.Length > 1 ? parts[1].Trim() : "";
            string error = null;
            _phone.Run(() => error = Do(parts[0].ToLowerInvariant(), arg));
            if (error == Ayuda) return Ayuda;
            var screen = Screen();
            return error == null ? screen : "! " + error + "\n" + screen;
        }

        string Do(string command, string arg)
        {
            Page page = _phone.Shown;
            // An open alert covers the screen: it is answered first, and back cancels it.
            var alert = _phone.Alerts.FirstOrDefault();
            if (alert != null && command == "back")
            {
                _phone.Alerts.RemoveAt(0);
                if (alert is AlertArguments al) al.SetResult(false); else ((ActionSheetArguments)alert).SetResult(((ActionSheetArguments)alert).Cancel);
                return null;
            }
            if (alert != null && new[] { "tap", "row", "type", "toggle", "rate", "slide" }.Contains(command))
                return "answer the alert first";
            switch (command)
            {
                case "screen": return null;
                case "tap": return Tap(page, arg);
                case "row":
                    {
                        var row = Row(arg);
                        if (row.List == null) return "no row " + arg;
                        row.List.NotifyRowTapped(row.Group, row.Index, row.Cell);
                        return null;
                    }
                case "type":
                    {
                        var i = arg.IndexOf(' ');
                        var name = i < 0 ? arg : arg.Substring(0, i);
                        var text = i < 0 ? "" : arg.Substring(i + 1);
                        var view = All(page).FirstOrDefault(e => (e is InputView || e is DatePicker) && (e.StyleId == name || e.GetType().Name == name || (e as InputView)?.Placeholder == name || (e as InputView)?.Placeholder?.Replace(" ", "") == name));
                        // A real DatePicker is set through its calendar dialog; here the typed
                        // text is parsed with the invariant culture, and text that does not parse
                        // as a date throws from inside the command.
                        if (view is DatePicker date) date.Date = DateTime.Parse(text, CultureInfo.InvariantCulture);
                        else if (view is InputView input) input.Text = text;
                        else return "no entry " + name;
                        return null;
                    }
                case "toggle":
                    {
                        var sw = int.TryParse(arg, out _) ? Inside(Row(arg).Cell).OfType<Switch>().FirstOrDefault()
                                                          : All(page).OfType<Switch>().FirstOrDefault(x => x.StyleId == arg);
                        if (sw == null) return "no switch " + arg;
                        sw.IsToggled = !sw.IsToggled;
                        return null;
                    }
                case "rate":
                    {
                        var a = arg.Split(' ');
                        if (a.Length != 2) return "rate N STARS";
                        var rating = a[0] == "0" ? All(page).OfType<RatingView>().FirstOrDefault(r => !IsInList(r)) : Inside(Row(a[0]).Cell).OfType<RatingView>().FirstOrDefault();
                        if (rating == null) return "no rating in row " + a[0];
                        rating.Calificar(int.Parse(a[1]));
                        return null;
                    }
                case "slide":
                    {
                        var slide = All(page).OfType<SlideToActView>().FirstOrDefault();
                        if (slide == null) return "nothing to slide";
                        slide.CompletarDeslizamiento();
                        return null;
                    }
                case "answer":
                    {
                        if (alert == null) return "no alert";
                        // A phone offers only the alert's own buttons: any other text leaves it open.
                        if (!Botones(alert).Contains(arg)) return "no button " + arg;
                        _phone.Alerts.RemoveAt(0);
                        if (alert is AlertArguments al) al.SetResult(arg == al.Accept);
                        else ((ActionSheetArguments)alert).SetResult(arg);
                        return null;
                    }
                case "back":
                    if (page == null || page.SendBackButtonPressed()) return null;
                    var nav = Application.Current.MainPage.Navigation;
                    if (nav.ModalStack.Count > 0) nav.PopModalAsync();
                    else if (nav.NavigationStack.Count > 1) nav.PopAsync();
                    else return "nothing to go back to";
                    return null;
                case "gps":
                    {
                        var a = arg.Split(' ');
                        // A real phone takes its position from its location hardware; here the two
                        // numbers come from the command and are read with the invariant culture,
                        // so a dot is always the decimal mark, and a missing second number throws.
                        Plugin.Geolocator.CrossGeolocator.SetPosition(double.Parse(a[0], CultureInfo.InvariantCulture), double.Parse(a[1], CultureInfo.InvariantCulture));
                        return null;
                    }
                case "photo":
                    Plugin.Media.CrossMedia.SetNextPhoto(arg);
                    return null;
                default: return Ayuda;
            }
        }

        /// <summary>Taps the first button, tappable label or view of that text or name: outside lists first, then in the rows.</summary>
        string Tap(Page page, string text)
        {
            foreach (var e in All(page).Concat(_rows.SelectMany(r => Inside(r.Cell))))
            {
                if (e is Button b && (Legible(b.Text) == text || b.StyleId == text) && b.IsEnabled)
                {
                    ((IButtonController)b).SendClicked();
                    return null;
                }
                if (e is View v && (v.StyleId == text || (v as Label)?.Text == text))
                {
                    for (Element p = v; p != null; p = p.Parent)
                        if (p is View g && g.GestureRecognizers.OfType<TapGestureRecognizer>().FirstOrDefault() is TapGestureRecognizer tap)
                        {
                            tap.SendTapped(g);
                            return null;
                        }
                }
            }
            return "nothing to tap: " + text;
        }

        static readonly Dictionary<string, string> Iconos = typeof(PridaRex.Views.Shared.Icon).GetFields()
            .GroupBy(f => (string)f.GetValue(null)).ToDictionary(g => g.Key, g => g.First().Name);

        /// <summary>A text as a person reads it: an icon glyph is named after its Icon constant.</summary>
        static string Legible(string text) => text != null && Iconos.TryGetValue(text, out var name) ? name : text;

        (ListView List, int Group, int Index, Cell Cell) Row(string n) =>
            int.TryParse(n, out var i) && i >= 1 && i <= _rows.Count ? _rows[i - 1] : default;

        static bool IsInList(Element e)
        {
            for (var p = e.Parent; p != null; p = p.Parent) if (p is Cell) return true;
            return false;
        }

        static IEnumerable<Element> Inside(Element root)
        {
            if (root == null) yield break;
            yield return root;
            if (root is ViewCell vc && vc.View != null) foreach (var e in Inside(vc.View)) yield return e;
            foreach (var child in ((IElementController)root).LogicalChildren.ToList())
                if (!(root is ViewCell) && !(child is VisualElement ve && !ve.IsVisible))
                    foreach (var e in Inside(child)) yield return e;
        }

        static IEnumerable<Element> All(Page page) => Inside(page).Where(e => !IsInList(e));

        /// <summary>The screen as text: the page, its labels, entries, buttons, switches, list rows and any alert open.</summary>
        public string Screen()
        {
            var sb = new StringBuilder();
            _phone.Loop.Invoke(() =>
            {
                _rows.Clear();
                var page = _phone.Shown;
                sb.AppendLine($"=== {page?.GetType().Name ?? "(no page)"}" + (Application.Current?.MainPage?.Navigation.ModalStack.Count > 0 ? " (modal)" : ""));
                if (page != null) Write(page, sb, "");
                foreach (var alert in _phone.Alerts.Take(1))
                {
                    if (alert is AlertArguments a)
                        sb.AppendLine($"[ALERT] {a.Title}: {a.Message} [{string.Join("] [", Botones(a))}]");
                    else if (alert is ActionSheetArguments s)
                        sb.AppendLine($"[SHEET] {s.Title}: [{string.Join("] [", Botones(s))}]");
                }
            }).Wait();
            return sb.ToString().TrimEnd();
        }

        /// <summary>The buttons an alert or action sheet shows, in order.</summary>
        static IEnumerable<string> Botones(object alert) =>
            (alert is ActionSheetArguments s ? (s.Buttons ?? Enumerable.Empty<string>()).Concat(new[] { s.Destruction, s.Cancel })
                                             : new[] { ((AlertArguments)alert).Accept, ((AlertArguments)alert).Cancel }).Where(x => x != null);

        void Write(Element e, StringBuilder sb, string indent)
        {
            if (e is VisualElement ve && !ve.IsVisible) return;
            switch (e)
            {
                case Button b:
                    sb.AppendLine($"{indent}[button] {(string.IsNullOrEmpty(b.Text) ? b.StyleId ?? "" : Legible(b.Text))}{(b.IsEnabled ? "" : " (disabled)")}");
                    return;
                case Label l when !string.IsNullOrWhiteSpace(l.Text ?? l.FormattedText?.ToString()):
                    sb.AppendLine($"{indent}{Legible(l.Text) ?? l.FormattedText.ToString()}");
                    return;
                case SearchBar s:
                    sb.AppendLine($"{indent}[search {s.StyleId ?? s.Placeholder}] {s.Text}");
                    return;
                case InputView i:
                    var placeholder = (i as Entry)?.Placeholder ?? (i as Editor)?.Placeholder;
                    sb.AppendLine($"{indent}[entry {i.StyleId ?? placeholder ?? i.GetType().Name}] {((i as Entry)?.IsPassword == true && !string.IsNullOrEmpty(i.Text) ? new string('*', i.Text.Length) : i.Text)}");
                    return;
                case DatePicker d:
                    sb.AppendLine($"{indent}[date {d.StyleId}] {d.Date:yyyy-MM-dd}");
                    return;
                case Switch sw:
                    sb.AppendLine($"{indent}[switch{(IsInList(sw) ? "" : " " + sw.StyleId)}] {(sw.IsToggled ? "on" : "off")}");
                    return;
                case CheckBox cb:
                    sb.AppendLine($"{indent}[check] {(cb.IsChecked ? "on" : "off")}");
                    return;
                case RatingView r:
                    sb.AppendLine($"{indent}[rating] {r.Rating}/5");
                    return;
                case ActivityIndicator a:
                    if (a.IsRunning) sb.AppendLine($"{indent}[loading]");
                    return;
                case GoogleMap map:
                    sb.AppendLine($"{indent}[map] {map.Pins.Count} pins, {map.Polylines.Count} lines" + (map.LastCameraUpdate is Xamarin.Forms.GoogleMaps.CameraUpdate c ? $", camera at ({c.Position.Latitude:0.######}, {c.Position.Longitude:0.######}) zoom {c.Zoom}" : ""));
                    foreach (var pin in map.Pins) sb.AppendLine($"{indent}  pin {pin.Label} ({pin.Position.Latitude:0.######}, {pin.Position.Longitude:0.######})");
                    foreach (var line in map.Polylines) sb.AppendLine($"{indent}  line of {line.Positions.Count} points");
                    return;
                case InTheHand.Forms.MediaElement media:
                    sb.AppendLine($"{indent}[video] {media.Source?.OriginalString}");
                    return;
                case ListView list:
                    WriteList(list, sb, indent);
                    return;
            }
            foreach (var child in ((IElementController)e).LogicalChildren.ToList()) Write(child, sb, indent);
        }

        void WriteList(ListView list, StringBuilder sb, string indent)
        {
            var items = list.TemplatedItems;
            var groups = list.IsGroupingEnabled ? Enumerable.Range(0, items.Count).Select(g => (g, (ITemplatedItemsList<Cell>)((ITemplatedItemsList<Cell>)items).GetGroup(g))).ToList()
                                                : new List<(int, ITemplatedItemsList<Cell>)> { (-1, items) };
            foreach (var (g, group) in groups)
            {
                if (g >= 0)
                {
                    var header = new StringBuilder();
                    Write(items[g], header, "");
                    sb.AppendLine($"{indent}-- {string.Join(" | ", header.ToString().Split('\n', StringSplitOptions.RemoveEmptyEntries).Select(x => x.Trim()))} --");
                }
                for (int i = 0; i < group.Count; i++)
                {
                    var cell = group[i];
                    _rows.Add((list, Math.Max(g, 0), i, cell));
                    ((IListViewController)list).SendCellAppearing(cell);
                    var text = new StringBuilder();
                    if (cell is ViewCell vc) Write(vc.View, text, "");
                    else if (cell is TextCell tc) text.AppendLine(tc.Text + " " + tc.Detail);
                    sb.AppendLine($"{indent}{_rows.Count}. {string.Join(" | ", text.ToString().Split('\n', StringSplitOptions.RemoveEmptyEntries).Select(x => x.Trim()))}");
                }
            }
            if (_rows.Count == 0 && (list.ItemsSource == null || !list.ItemsSource.Cast<object>().Any())) sb.AppendLine($"{indent}(empty list)");
        }
    }
}
