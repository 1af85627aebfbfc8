// Stand-in for a phone's Xamarin.Forms platform (renderer and touch screen): draws the screen as
// text, one visible control a line in visual-tree order, numbering the ones a touch can use; list
// rows are made from the lists' templates as a phone's renderer makes them.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Runtime.CompilerServices;
using Rg.Plugins.Popup.Pages;
using Xamarin.Forms;
using Xamarin.Forms.Internals;

namespace Stubs.Platform
{
    public sealed partial class Screen
    {
        sealed class Control
        {
            public Element Element;
            public Action Tap;
            public bool OnPage;
        }

        sealed class ByReference : IEqualityComparer<object>
        {
            public static readonly ByReference Instance = new ByReference();
            public new bool Equals(object a, object b) => ReferenceEquals(a, b);
            public int GetHashCode(object item) => RuntimeHelpers.GetHashCode(item);
        }

        static readonly object NullItem = new object();

        // What the numbers of the last Render refer to.
        List<Control> _controls = new List<Control>();
        // The rows made for each items view, by item, kept between renders.
        readonly ConditionalWeakTable<ItemsView, Dictionary<object, List<View>>> _rows = new ConditionalWeakTable<ItemsView, Dictionary<object, List<View>>>();
        List<string> _lines;
        bool _drawingPage;

        string Draw(bool showNotices)
        {
            _lines = new List<string>();
            _controls = new List<Control>();
            _lines.Add("== " + (Page == null ? "(no page)" : $"{Page.GetType().Name}: {Page.Title}") + (Busy ? " (busy)" : ""));
            if (Popup is PopupPage popup)
            {
                _lines.Add("-- popup " + popup.GetType().Name);
                _drawingPage = false;
                Walk(popup.Content, 0);
                _lines.Add("-- page");
            }
            _drawingPage = true;
            // Only a ContentPage's content is drawn. Any other page type that ends up on screen
            // shows just its title line.
            if (Page is ContentPage page)
                Walk(page.Content, 0);
            if (_dialogs.FirstOrDefault() is AlertArguments alert)
                _lines.Add($"! alert: {alert.Title} — {alert.Message}" + (alert.Accept != null ? $" [yes: {alert.Accept}]" : "") + $" [no: {alert.Cancel}]");
            if (showNotices)
                lock (_notices)
                {
                    _lines.AddRange(_notices.Select(notice => "* " + notice));
                    _notices.Clear();
                }
            return string.Join("\n", _lines);
        }

        void Add(int depth, string text, Element element, Action tap = null)
        {
            _controls.Add(new Control { Element = element, Tap = tap, OnPage = _drawingPage });
            var disabled = element is VisualElement visual && !visual.IsEnabled || element is Cell cell && !cell.IsEnabled;
            _lines.Add($"{new string(' ', depth * 2)}[{_controls.Count}] {text}{(disabled ? " (disabled)" : "")}");
        }

        void Walk(Element element, int depth)
        {
            if (element == null || element is VisualElement visual && !visual.IsVisible)
                return;
            // Every TapGestureRecognizer on the view fires on one tap, because
            // NumberOfTapsRequired is not looked at. On a phone, a recognizer that needs two taps
            // would not fire on a single tap.
            if (element is View view && view.GestureRecognizers.OfType<TapGestureRecognizer>().Any())
                Add(depth, "tap: " + OneLine(FirstLabel(view)), view, () =>
                {
                    foreach (var gesture in view.GestureRecognizers.OfType<TapGestureRecognizer>().ToList())
                        gesture.SendTapped(view);
                });
            switch (element)
            {
                case Label label:
                    _lines.Add($"{new string(' ', depth * 2)}- label: {OneLine(label)}{Colour(" color=", label.TextColor)}");
                    break;
                case Entry entry:
                    Add(depth, $"entry \"{entry.Placeholder}\": " + (entry.IsPassword ? new string('*', entry.Text?.Length ?? 0) : OneLine(entry.Text)), entry);
                    break;
                case Editor editor:
                    Add(depth, "editor: " + OneLine(editor.Text), editor);
                    break;
                case Button button:
                    Add(depth, $"button: {OneLine(button.Text)}{Colour(" bg=", button.BackgroundColor)}{Colour(" color=", button.TextColor)}", button, button.SendClicked);
                    break;
                case ImageButton imageButton:
                    Add(depth, $"image button: {(imageButton.Source as FileImageSource)?.File}{Colour(" bg=", imageButton.BackgroundColor)}", imageButton, imageButton.SendClicked);
                    break;
                case Picker picker:
                    var items = picker.Items;
                    var selected = picker.SelectedIndex >= 0 && picker.SelectedIndex < items.Count ? items[picker.SelectedIndex] : "";
                    Add(depth, $"picker \"{picker.Title}\": {selected} [items: {string.Join(" | ", items)}]", picker);
                    break;
                case DatePicker datePicker:
                    Add(depth, "date: " + datePicker.Date.ToString("yyyy-MM-dd", CultureInfo.InvariantCulture), datePicker);
                    break;
                case Switch toggle:
                    Add(depth, "switch: " + (toggle.IsToggled ? "on" : "off"), toggle, () => toggle.IsToggled = !toggle.IsToggled);
                    break;
                case ListView list:
                    DrawList(list, depth);
                    break;
                case ItemsView itemsView:
                    DrawItems(itemsView, depth);
                    break;
                // Children are listed in their Children order. In a Grid this can differ from the
                // rows and columns where a phone would place them, and overlapping views are all
                // listed.
                case Layout layout:
                    foreach (var child in ((ILayoutController)layout).Children.ToList())
                        Walk(child, depth);
                    break;
            }
        }

        void DrawList(ListView list, int depth)
        {
            Walk(list.HeaderElement, depth);
            // Every cell of the list is made and drawn on each render, including cells a phone
            // would only create once they are scrolled into view.
            var cells = ((ITemplatedItemsView<Cell>)list).TemplatedItems;
            if (list.IsGroupingEnabled)
                for (var g = 0; g < cells.Count; g++)
                {
                    var group = cells.GetGroup(g);
                    switch (group.HeaderContent)
                    {
                        case TextCell header:
                            _lines.Add($"{new string(' ', depth * 2)}- group: {OneLine(header.Text)}");
                            break;
                        case ViewCell header:
                            _lines.Add($"{new string(' ', depth * 2)}- group:");
                            Walk(header.View, depth + 1);
                            break;
                    }
                    for (var i = 0; i < group.Count; i++)
                    {
                        var (groupIndex, index, cell) = (g, i, group[i]);
                        DrawRow(cell, depth, () => list.NotifyRowTapped(groupIndex, index, cell));
                    }
                }
            else
                for (var i = 0; i < cells.Count; i++)
                {
                    var (index, cell) = (i, cells[i]);
                    DrawRow(cell, depth, () => list.NotifyRowTapped(index, cell));
                }
            Walk(list.FooterElement, depth);
        }

        void DrawRow(Cell cell, int depth, Action tap)
        {
            var text = cell is TextCell textCell ? " " + OneLine(textCell.Text) + (string.IsNullOrEmpty(textCell.Detail) ? "" : " — " + OneLine(textCell.Detail)) : "";
            Add(depth, "row:" + text + Colour(" bg=", (cell as ViewCell)?.View?.BackgroundColor ?? Color.Default), cell, tap);
            if (cell is ViewCell viewCell)
                Walk(viewCell.View, depth + 1);
        }

        void DrawItems(ItemsView itemsView, int depth)
        {
            var structured = itemsView as StructuredItemsView;
            Walk(Adopt(itemsView, structured?.Header as View), depth);
            // ItemsSource is read as a flat list. On a grouped CollectionView, each group becomes
            // a single row made from the item template, so neither group headers nor the items
            // inside a group are drawn, unlike on a phone.
            var items = itemsView.ItemsSource?.Cast<object>().ToList() ?? new List<object>();
            if (items.Count == 0)
            {
                if (itemsView.EmptyView is string empty)
                    _lines.Add($"{new string(' ', depth * 2)}- empty: {OneLine(empty)}");
                else
                    Walk(Adopt(itemsView, itemsView.EmptyView as View), depth);
            }
            var old = _rows.TryGetValue(itemsView, out var kept) ? kept : new Dictionary<object, List<View>>(ByReference.Instance);
            var rows = new Dictionary<object, List<View>>(ByReference.Instance);
            // Every item gets a row on every draw, with no virtualisation. Rows are reused by item
            // reference, not recycled by position as a phone's CollectionView does. An item that
            // appears twice takes its kept rows in order and makes new ones when they run out.
            foreach (var item in items)
            {
                View row;
                if (old.TryGetValue(item ?? NullItem, out var made) && made.Count > 0)
                {
                    row = made[0];
                    made.RemoveAt(0);
                }
                else
                    row = MakeRow(itemsView, item);
                if (!rows.TryGetValue(item ?? NullItem, out var list))
                    rows[item ?? NullItem] = list = new List<View>();
                list.Add(row);
                Add(depth, "row:", row, () => Select(itemsView, item));
                Walk(row, depth + 1);
            }
            foreach (var gone in old.Values.SelectMany(list => list))
                itemsView.RemoveLogicalChild(gone);
            _rows.Remove(itemsView);
            _rows.Add(itemsView, rows);
            Walk(Adopt(itemsView, structured?.Footer as View), depth);
        }

        static View Adopt(ItemsView itemsView, View view)
        {
            if (view != null && view.Parent == null)
                itemsView.AddLogicalChild(view);
            return view;
        }

        static View MakeRow(ItemsView itemsView, object item)
        {
            var template = itemsView.ItemTemplate is DataTemplateSelector selector ? selector.SelectTemplate(item, itemsView) : itemsView.ItemTemplate;
            var content = template?.CreateContent();
            var row = content as View ?? (content as ViewCell)?.View ?? new Label { Text = item?.ToString() };
            row.BindingContext = item;
            itemsView.AddLogicalChild(row);
            return row;
        }

        static void Select(ItemsView itemsView, object item)
        {
            if (!(itemsView is SelectableItemsView selectable))
                return;
            if (selectable.SelectionMode == SelectionMode.Single)
                selectable.SelectedItem = item;
            else if (selectable.SelectionMode == SelectionMode.Multiple && !selectable.SelectedItems.Remove(item))
                selectable.SelectedItems.Add(item);
        }

        static Label FirstLabel(Element element)
        {
            if (element is Label label)
                return label;
            if (element is Layout layout)
                foreach (var child in ((ILayoutController)layout).Children)
                    if (!(child is VisualElement visual) || visual.IsVisible)
                        if (FirstLabel(child) is Label found)
                            return found;
            return null;
        }

        static string OneLine(Label label) => label == null ? "" : OneLine(label.FormattedText != null ? label.FormattedText.ToString() : label.Text);

        static string OneLine(string text) => text?.Replace("\r\n", "\n").Replace("\n", "\\n") ?? "";

        static string Colour(string name, Color colour) =>
            colour.IsDefault || colour.A <= 0 ? "" : $"{name}#{Byte(colour.R)}{Byte(colour.G)}{Byte(colour.B)}";

        static string Byte(double part) => ((int)Math.Round(part * 255)).ToString("X2", CultureInfo.InvariantCulture);
    }
}
