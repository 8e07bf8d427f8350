// Acts as the person at the device: finds what the shown page holds by its text and taps, types,
// picks or swipes it, on the stand-in platform's UI thread. The host reads these as commands from
// stdin; the tests call them directly.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using RallaTec.Platform;
using Xamarin.Forms;

namespace RallaTec.Host
{
    public static class Driver
    {
        static readonly MethodInfo SendTapped = typeof(TapGestureRecognizer).GetMethod("SendTapped", BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance);

        public static Page Page => FormsPlatform.CurrentPage;

        /// <summary>
        /// The menu when it is open, else the shown page.
        /// </summary>
        static Element Root => Application.Current.MainPage is MasterDetailPage menu && menu.IsPresented ? menu.Master : (Element)Page;

        public static void Tap(string text) => Run(() => Fire(Find(text)));

        public static void Type(string field, string value) => Run(() =>
        {
            var element = FindField(field);
            if (element is InputView input)
            {
                input.Text = value;
            }
            else if (element is Picker picker)
            {
                picker.SelectedIndex = picker.Items.IndexOf(value) >= 0 ? picker.Items.IndexOf(value) : picker.ItemsSource.Cast<object>().ToList().FindIndex(item => picker.ItemDisplayBinding == null ? item.ToString() == value : Shown(item, picker) == value);
            }
            else if (element is DatePicker date)
            {
                date.Date = DateTime.Parse(value);
            }
            else if (element is Switch toggle)
            {
                toggle.IsToggled = bool.Parse(value);
            }
            else
            {
                throw new InvalidOperationException(field + " is no field");
            }
        });

        /// <summary>
        /// Swipes the row that shows this text and presses its swipe item.
        /// </summary>
        public static void Swipe(string text) => Run(() =>
        {
            var row = Ancestors(Find(text)).OfType<SwipeView>().First();
            var item = new[] { row.RightItems, row.LeftItems, row.TopItems, row.BottomItems }.SelectMany(items => items).OfType<SwipeItem>().First();
            item.OnInvoked();
        });

        public static void Back() => Run(() => (Application.Current.MainPage.Navigation.ModalStack.LastOrDefault() ?? Application.Current.MainPage).SendBackButtonPressed());

        /// <summary>
        /// Every text the page shows, one a line.
        /// </summary>
        public static string Screen()
        {
            return FormsPlatform.Invoke(() => string.Join(Environment.NewLine, Walk(Root).Where(e => Ancestors(e).OfType<VisualElement>().All(v => v.IsVisible)).Select(TextOf).Where(t => !string.IsNullOrWhiteSpace(t))));
        }

        public static Element Find(string text)
        {
            return FormsPlatform.Invoke(() => Walk(Root).FirstOrDefault(e => string.Equals(TextOf(e)?.Trim(), text, StringComparison.OrdinalIgnoreCase) || Glyph(e) == text))
                ?? throw new InvalidOperationException("Nothing shows \"" + text + "\" on " + Page?.GetType().Name + ":" + Environment.NewLine + Screen());
        }

        static Element FindField(string field)
        {
            var element = Page.FindByName<Element>(field)
                ?? Walk(Root).Where(e => e is InputView && (e as Entry)?.Placeholder == field || (e as Editor)?.Placeholder == field || (e as Picker)?.Title == field)
                    .OrderBy(e => !string.IsNullOrEmpty((e as InputView)?.Text)).FirstOrDefault(); // an empty field (showing its placeholder) first
            if (element == null)
            {
                // A field without a name or placeholder stands in the row after its label; where
                // that layout is a Grid of several fields, in the label's own Grid row, or it is the
                // hidden date picker that a tap on that row opens (as the phone's date dialog).
                var label = Find(field);
                var row = label.Parent as Layout<View>;
                if (row is Grid grid && Walk(grid).Count(IsField) > 1)
                {
                    var beside = grid.Children.Where(v => v != label && Grid.GetRow(v) == Grid.GetRow(label)).ToList();
                    return beside.SelectMany(Walk).FirstOrDefault(IsField) ?? OpenedBy(beside.First(v => v.GestureRecognizers.Any()), grid);
                }
                element = Walk(row).FirstOrDefault(IsField);
            }
            return element ?? throw new InvalidOperationException("No field " + field);
        }

        static bool IsField(Element e) => e is InputView || e is Picker || e is DatePicker || e is Switch;

        /// <summary>
        /// The date picker of the layout that asks for focus when the view is tapped.
        /// </summary>
        static DatePicker OpenedBy(View view, Layout<View> layout)
        {
            DatePicker opened = null;
            EventHandler<VisualElement.FocusRequestArgs> open = (sender, e) => opened = (DatePicker)sender;
            var pickers = Walk(layout).OfType<DatePicker>().ToList();
            pickers.ForEach(picker => picker.FocusChangeRequested += open);
            Fire(view);
            pickers.ForEach(picker => picker.FocusChangeRequested -= open);
            return opened;
        }

        static void Run(Action action)
        {
            FormsPlatform.Invoke(action);
            FormsPlatform.WaitIdle();
        }

        static void Fire(Element element)
        {
            foreach (var e in Ancestors(element))
            {
                if (e is Button button)
                {
                    button.SendClicked();
                    return;
                }
                if (e is ImageButton imageButton)
                {
                    imageButton.SendClicked();
                    return;
                }
                var tap = (e as View)?.GestureRecognizers.OfType<TapGestureRecognizer>().FirstOrDefault() ?? (e as GestureElement)?.GestureRecognizers.OfType<TapGestureRecognizer>().FirstOrDefault();
                if (tap != null)
                {
                    SendTapped.Invoke(tap, new object[] { e as View ?? e.Parent as View });
                    return;
                }
                if (e.Parent is SelectableItemsView list && e is View && list.SelectionMode != SelectionMode.None)
                {
                    list.SelectedItem = e.BindingContext;
                    return;
                }
            }
            throw new InvalidOperationException("Nothing happens on tapping " + TextOf(element));
        }

        static IEnumerable<Element> Ancestors(Element element)
        {
            for (var e = element; e != null; e = e.Parent)
            {
                yield return e;
            }
        }

        /// <summary>
        /// The element tree as a renderer would show it, with a list's rows made from its template.
        /// </summary>
        static IEnumerable<Element> Walk(Element element)
        {
            if (element == null)
            {
                yield break;
            }
            yield return element;
            if (element is Label label && label.FormattedText != null)
            {
                foreach (var span in label.FormattedText.Spans)
                {
                    yield return span;
                }
            }
            var children = element is ItemsView list ? Rows(list) : element.LogicalChildren;
            foreach (var child in children.ToList())
            {
                foreach (var e in Walk(child))
                {
                    yield return e;
                }
            }
        }

        static readonly Dictionary<object, View> RowCache = new Dictionary<object, View>();

        static IEnumerable<Element> Rows(ItemsView list)
        {
            foreach (var item in (list.ItemsSource as IEnumerable ?? new object[0]).Cast<object>())
            {
                if (!RowCache.TryGetValue(item, out var row) || row.Parent != list)
                {
                    var template = list.ItemTemplate is DataTemplateSelector selector ? selector.SelectTemplate(item, list) : list.ItemTemplate;
                    row = (View)template.CreateContent();
                    row.BindingContext = item;
                    row.Parent = list;
                    RowCache[item] = row;
                }
                yield return row;
            }
        }

        static string TextOf(Element e)
        {
            switch (e)
            {
                case Label label: return label.FormattedText != null ? string.Concat(label.FormattedText.Spans.Select(s => s.Text)) : label.Text;
                case Span span: return span.Text;
                case Button button: return button.Text;
                case Entry entry: return string.IsNullOrEmpty(entry.Text) ? entry.Placeholder : entry.Text;
                case Editor editor: return string.IsNullOrEmpty(editor.Text) ? editor.Placeholder : editor.Text;
                case Picker picker: return picker.SelectedItem != null ? Shown(picker.SelectedItem, picker) : picker.Title;
                case SwipeItem item: return item.Text;
                default: return null;
            }
        }

        static string Shown(object item, Picker picker)
        {
            if (picker.ItemDisplayBinding is Binding binding && binding.Path != null)
            {
                return item.GetType().GetProperty(binding.Path)?.GetValue(item)?.ToString();
            }
            return item.ToString();
        }

        /// <summary>
        /// The font glyph (e.g. "\uf067" for "+") or file name (e.g. "submiticon.png") an icon image
        /// shows, so Find and Tap reach icons that have no text.
        /// </summary>
        static string Glyph(Element e) => ((e as Image)?.Source as FontImageSource)?.Glyph ?? ((e as Image)?.Source as FileImageSource)?.File;

        /// <summary>
        /// Taps the shown icon (it has no text) by its image file ("profilecameraicon.png"), its font
        /// glyph in hex ("f104"), or the command of its view model that its tap runs ("MenuCommand").
        /// </summary>
        public static void TapIcon(string name) => Run(() => Fire(Walk(Root).OfType<View>().FirstOrDefault(v =>
            Ancestors(v).OfType<VisualElement>().All(e => e.IsVisible) && (Glyph(v) == name
            || ((v as Image)?.Source as FontImageSource)?.Glyph is string glyph && ((int)glyph[0]).ToString("x") == name
            || v.BindingContext?.GetType().GetProperty(name) is PropertyInfo p
            && v.GestureRecognizers.OfType<TapGestureRecognizer>().Any(t => t.Command != null && t.Command == p.GetValue(v.BindingContext))))
            ?? throw new InvalidOperationException("No icon " + name + " on " + Page?.GetType().Name)));

        /// <summary>
        /// Touches the shown canvas (SKCanvasView) at a point in its pixels, as a finger would.
        /// </summary>
        public static void Touch(float x, float y) => Run(() =>
            ((SkiaSharp.Views.Forms.ISKCanvasViewController)Walk(Root).OfType<SkiaSharp.Views.Forms.SKCanvasView>().First())
                .OnTouch(new SkiaSharp.Views.Forms.SKTouchEventArgs(SkiaSharp.Views.Forms.SKTouchAction.Pressed, new SkiaSharp.SKPoint(x, y))));
    }
}
