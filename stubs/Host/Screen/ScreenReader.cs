// Part of the phone's stand-in screen: reads what the phone would show of the current page (title,
// toolbar, tabs, texts, buttons, inputs, lists) from the Xamarin.Forms element tree, and what the
// platform's renderers would do when the user acts on each thing.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using Host.Platform;
using Xamarin.Forms;

namespace Host
{
    /// <summary>
    /// Stands in for the platform renderers: instead of drawing the current page, each Read lists
    /// what a phone would show, top to bottom, as ScreenItem lines, and attaches to each item the
    /// calls a renderer would make when the user taps it, types into it or picks one of its rows.
    /// Only the page's element tree decides what is listed. Position, size, overlap and scrolling
    /// play no part, except that lists stop after MaxRows rows.
    /// </summary>
    public class ScreenReader
    {
        /// <summary>
        /// Rows beyond this many are not shown (a phone shows what fits; the user scrolls).
        /// </summary>
        public const int MaxRows = 100;

        private static readonly BindablePropertyKey IsFocusedPropertyKey = (BindablePropertyKey)typeof(VisualElement)
            .GetField("IsFocusedPropertyKey", BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic).GetValue(null);

        /// <summary>
        /// Item views made for collection views, kept per view so that the same row stays the same
        /// element between two reads (as a phone keeps the views on screen).
        /// </summary>
        private static readonly ConditionalWeakTable<ItemsView, RowViewCache> RowViews = new ConditionalWeakTable<ItemsView, RowViewCache>();

        private readonly Dictionary<Type, Action<View>> effectTaps;
        private readonly Dictionary<Type, BindableProperty> toggles;
        private readonly List<ScreenItem> items = new List<ScreenItem>();
        private int entryCount;
        private int switchCount;
        private int pickableCount;
        private string lastText;

        public ScreenReader(Dictionary<Type, Action<View>> effectTaps, Dictionary<Type, BindableProperty> toggles)
        {
            this.effectTaps = effectTaps;
            this.toggles = toggles;
        }

        /// <summary>
        /// Reads the screen: the items in the order a phone shows them, top to bottom.
        /// </summary>
        public List<ScreenItem> Read()
        {
            this.items.Clear();
            OpenDialog dialog = HeadlessPlatform.Dialogs?.Current;
            List<Page> chain = HeadlessPlatform.VisiblePages(false);
            if (chain.Count == 0)
            {
                this.Add(ScreenItemKind.Title, "(no page)", null);
            }
            else
            {
                this.ReadPage(chain);
            }

            if (dialog != null)
            {
                foreach (string button in dialog.Buttons)
                {
                    ScreenItem item = this.Add(ScreenItemKind.DialogButton, null, null, button);
                    item.Tap = () => HeadlessPlatform.Dialogs.Tap(button);
                }
            }

            return this.items;
        }

        private void ReadPage(List<Page> chain)
        {
            FlyoutPage openFlyout = chain.OfType<FlyoutPage>().FirstOrDefault(f => f.IsPresented && f.Flyout != null);
            Page content = openFlyout != null ? openFlyout.Flyout : chain.Last();
            List<Page> path = chain.Where(p => p == content || IsAncestor(p, content)).ToList();
            NavigationPage navigation = path.OfType<NavigationPage>().LastOrDefault();

            string title = content.Title;
            if (string.IsNullOrEmpty(title) && navigation != null)
            {
                title = navigation.CurrentPage?.Title;
            }

            string header = "== " + (string.IsNullOrEmpty(title) ? "(no title)" : title) + " (" + content.GetType().Name + ")";
            if (navigation != null && navigation.Navigation.NavigationStack.Count > 1 && NavigationPage.GetHasBackButton(content))
            {
                header = "<- " + header;
            }

            if (path.Any(p => p.IsBusy))
            {
                header += " (busy)";
            }

            this.Add(ScreenItemKind.Title, header, content);

            View titleView = NavigationPage.GetTitleView(content);
            if (titleView != null)
            {
                this.Walk(titleView, 0);
            }

            this.ReadToolbar(chain, path, content, openFlyout, navigation);
            foreach (TabbedPage tabbedPage in path.OfType<TabbedPage>())
            {
                this.ReadTabs(tabbedPage);
            }

            if (openFlyout != null)
            {
                this.Add(ScreenItemKind.Text, "(menu open)", openFlyout);
            }

            foreach (Element child in ((IElementController)content).LogicalChildren)
            {
                this.Walk(child, 0);
            }
        }

        private void ReadToolbar(List<Page> chain, List<Page> path, Page content, FlyoutPage openFlyout, NavigationPage navigation)
        {
            List<string> parts = new List<string>();
            FlyoutPage flyoutPage = chain.OfType<FlyoutPage>().FirstOrDefault();
            if (flyoutPage != null && openFlyout == null && (navigation == null || navigation.Navigation.NavigationStack.Count <= 1))
            {
                // The drawer toggle that Android shows on the root page of a flyout page.
                ScreenItem toggle = this.Add(ScreenItemKind.Toolbar, null, flyoutPage, "menu", "≡");
                toggle.Tap = () => flyoutPage.IsPresented = true;
                parts.Add("[≡ menu]");
            }

            IEnumerable<ToolbarItem> toolbarItems = path.SelectMany(p => p.ToolbarItems);
            // Secondary items are printed inline with a ⋮ mark and can be tapped directly. Android
            // instead puts them in an overflow menu that must be opened first.
            foreach (ToolbarItem toolbarItem in toolbarItems.OrderBy(t => t.Order == ToolbarItemOrder.Secondary ? 1 : 0).ThenBy(t => t.Priority))
            {
                string text = string.IsNullOrEmpty(toolbarItem.Text) ? "(icon " + FileName(toolbarItem.IconImageSource) + ")" : toolbarItem.Text;
                ScreenItem item = this.Add(ScreenItemKind.Toolbar, null, toolbarItem, toolbarItem.Text, toolbarItem.AutomationId, FileName(toolbarItem.IconImageSource));
                item.Enabled = toolbarItem.IsEnabled;
                item.Tap = () => ((IMenuItemController)toolbarItem).Activate();
                parts.Add((toolbarItem.Order == ToolbarItemOrder.Secondary ? "⋮" : string.Empty) + "[" + text + "]" + (toolbarItem.IsEnabled ? string.Empty : "(disabled)"));
            }

            if (parts.Count > 0)
            {
                this.Add(ScreenItemKind.Text, "toolbar: " + string.Join(" ", parts), null);
            }
        }

        private void ReadTabs(TabbedPage tabbedPage)
        {
            List<string> parts = new List<string>();
            foreach (Page tab in tabbedPage.Children)
            {
                ScreenItem item = this.Add(ScreenItemKind.Tab, null, tab, tab.Title, tab.AutomationId);
                item.Tap = () => tabbedPage.CurrentPage = tab;
                parts.Add(tab == tabbedPage.CurrentPage ? "*" + tab.Title + "*" : "[" + tab.Title + "]");
            }

            this.Add(ScreenItemKind.Text, "tabs: " + string.Join(" ", parts), tabbedPage);
        }

        private void Walk(Element element, int indent)
        {
            // IsVisible is the only thing that hides a view here. A view with Opacity 0, or one
            // covered by another view, is still listed. A view with InputTransparent set still
            // gets its tap, whereas on a phone the tap would pass through to what lies underneath.
            if (element is VisualElement visualElement && !visualElement.IsVisible)
            {
                return;
            }

            if (element is MenuItem)
            {
                return;
            }

            View view = element as View;
            if (view != null && this.IsTappable(view) && !(view is Button || view is ImageButton || view is InputView || view is Picker))
            {
                this.ReadTappable(view, indent);
                return;
            }

            KeyValuePair<Type, BindableProperty> toggle = this.toggles.FirstOrDefault(t => t.Key.IsInstanceOfType(element));
            if (toggle.Key != null)
            {
                this.ReadToggle(view, "checkbox", () => (bool)view.GetValue(toggle.Value), toggle.Value, indent);
                return;
            }

            switch (element)
            {
                case Label label:
                    this.ReadLabel(label, indent);
                    return;
                case Button button:
                    this.ReadButton(button, indent);
                    return;
                case ImageButton imageButton:
                    this.ReadImageButton(imageButton, indent);
                    return;
                case InputView inputView:
                    this.ReadInput(inputView, indent);
                    return;
                case Switch switchView:
                    this.ReadToggle(switchView, "switch", () => switchView.IsToggled, Switch.IsToggledProperty, indent);
                    return;
                case CheckBox checkBox:
                    this.ReadToggle(checkBox, "checkbox", () => checkBox.IsChecked, CheckBox.IsCheckedProperty, indent);
                    return;
                case Picker picker:
                    this.ReadPicker(picker, indent);
                    return;
                case DatePicker datePicker:
                    this.ReadDatePicker(datePicker, indent);
                    return;
                case TimePicker timePicker:
                    this.ReadTimePicker(timePicker, indent);
                    return;
                case ListView listView:
                    this.ReadListView(listView, indent);
                    return;
                case ItemsView itemsView:
                    this.ReadItemsView(itemsView, indent);
                    return;
                case ActivityIndicator activityIndicator:
                    if (activityIndicator.IsRunning)
                    {
                        this.Add(ScreenItemKind.Text, "(loading...)", activityIndicator).Indent = indent;
                    }

                    return;
            }

            foreach (Element child in OrderedChildren(element))
            {
                this.Walk(child, indent);
            }
        }

        private void ReadLabel(Label label, int indent)
        {
            string text = LabelText(label);
            if (string.IsNullOrWhiteSpace(text))
            {
                return;
            }

            ScreenItem item = this.Add(ScreenItemKind.Text, text, label, text, label.AutomationId);
            item.Indent = indent;
            item.Short = text;
            this.lastText = text;

            // A span with a tap (a link inside the text) is tapped by its own text; the label's
            // line stays as it is.
            foreach (Span span in label.FormattedText?.Spans.Where(s => s.GestureRecognizers.OfType<TapGestureRecognizer>().Any() && !string.IsNullOrWhiteSpace(s.Text)) ?? Enumerable.Empty<Span>())
            {
                ScreenItem link = this.Add(ScreenItemKind.Button, null, label, span.Text);
                link.Enabled = label.IsEnabled;
                link.Tap = () =>
                {
                    foreach (TapGestureRecognizer recognizer in span.GestureRecognizers.OfType<TapGestureRecognizer>().ToList())
                    {
                        recognizer.SendTapped(label);
                    }
                };
            }
        }

        private void ReadButton(Button button, int indent)
        {
            string text = button.Text ?? string.Empty;
            if (string.IsNullOrEmpty(text))
            {
                text = "(icon " + FileName(button.ImageSource) + ")";
            }

            ScreenItem item = this.Add(ScreenItemKind.Button, null, button, button.Text, button.AutomationId, FileName(button.ImageSource));
            item.Line = "[" + text + "]" + Id(button) + Disabled(button);
            item.Short = "[" + text + "]";
            item.Indent = indent;
            item.Enabled = button.IsEnabled;
            item.Tap = button.SendClicked;
        }

        private void ReadImageButton(ImageButton imageButton, int indent)
        {
            string text = "(icon " + FileName(imageButton.Source) + ")";
            ScreenItem item = this.Add(ScreenItemKind.Button, null, imageButton, imageButton.AutomationId, FileName(imageButton.Source));
            item.Line = "[" + text + "]" + Id(imageButton) + Disabled(imageButton);
            item.Short = "[" + text + "]";
            item.Indent = indent;
            item.Enabled = imageButton.IsEnabled;
            item.Tap = imageButton.SendClicked;
        }

        private void ReadInput(InputView input, int indent)
        {
            this.entryCount++;
            string kind = input is Editor ? "editor" : input is SearchBar ? "search" : "entry";
            string placeholder = input.Placeholder;
            string text = input.Text ?? string.Empty;
            if (input is Entry entry && entry.IsPassword)
            {
                text = new string('*', text.Length);
            }

            ScreenItem item = this.Add(ScreenItemKind.Entry, null, input, input.AutomationId, placeholder, this.lastText, "#" + this.entryCount);
            item.Line = kind + " #" + this.entryCount + ": \"" + text + "\""
                + (string.IsNullOrEmpty(placeholder) ? string.Empty : " (" + placeholder + ")")
                + Id(input) + (input.IsReadOnly ? " (read-only)" : string.Empty) + Disabled(input);
            item.Short = "\"" + text + "\"";
            item.Indent = indent;
            item.Enabled = input.IsEnabled && !input.IsReadOnly;
            item.Type = value => TypeInto(input, value);
            this.lastText = null;
        }

        private void ReadToggle(View view, string kind, Func<bool> isOn, BindableProperty property, int indent)
        {
            this.switchCount++;
            string state = isOn() ? "on" : "off";
            ScreenItem item = this.Add(ScreenItemKind.Switch, null, view, view.AutomationId, this.lastText, kind + " #" + this.switchCount);
            item.Line = kind + " #" + this.switchCount + ": " + state + Id(view) + Disabled(view);
            item.Short = kind + " " + state;
            item.Indent = indent;
            item.Enabled = view.IsEnabled;
            item.Tap = () => ((IElementController)view).SetValueFromRenderer(property, !isOn());
            this.lastText = null;
        }

        private void ReadPicker(Picker picker, int indent)
        {
            this.pickableCount++;
            string selected = picker.SelectedIndex >= 0 && picker.SelectedIndex < picker.Items.Count ? picker.Items[picker.SelectedIndex] : "(none)";
            ScreenItem item = this.Add(ScreenItemKind.Picker, null, picker, picker.AutomationId, picker.Title, this.lastText, "#" + this.pickableCount);
            item.Line = "picker #" + this.pickableCount + (string.IsNullOrEmpty(picker.Title) ? string.Empty : " " + picker.Title) + ": " + selected + Id(picker) + Disabled(picker);
            item.Short = selected;
            item.Indent = indent;
            item.Enabled = picker.IsEnabled;
            item.Rows = picker.Items.ToList();
            item.PickRow = index => ((IElementController)picker).SetValueFromRenderer(Picker.SelectedIndexProperty, index);
            // A tap opens the picker's list, as the phone's picker dialog does.
            item.Tap = () =>
            {
                OpenDialog dialog = new OpenDialog { Kind = "picker", Title = picker.Title };
                dialog.Buttons.AddRange(picker.Items);
                dialog.Answer = value => item.PickRow(picker.Items.IndexOf(value));
                dialog.Cancel = () => { };
                HeadlessPlatform.Dialogs.Show(dialog);
            };
            this.lastText = null;
        }

        private void ReadDatePicker(DatePicker datePicker, int indent)
        {
            this.entryCount++;
            string text = datePicker.Date.ToString(string.IsNullOrEmpty(datePicker.Format) ? "d" : datePicker.Format, CultureInfo.CurrentCulture);
            ScreenItem item = this.Add(ScreenItemKind.Entry, null, datePicker, datePicker.AutomationId, this.lastText, "#" + this.entryCount);
            item.Line = "date #" + this.entryCount + ": " + text + Id(datePicker) + Disabled(datePicker);
            item.Short = text;
            item.Indent = indent;
            item.Enabled = datePicker.IsEnabled;
            // The date is parsed from typed text in the current culture. Text that does not parse
            // makes DateTime.Parse throw a FormatException. A phone's date dialog can only return
            // a valid date.
            item.Type = value => ((IElementController)datePicker).SetValueFromRenderer(DatePicker.DateProperty, DateTime.Parse(value, CultureInfo.CurrentCulture).Date);
            this.lastText = null;
        }

        private void ReadTimePicker(TimePicker timePicker, int indent)
        {
            this.entryCount++;
            // The time is always printed as hh:mm. The TimePicker's Format property, which the
            // real renderer uses to display the time, is ignored here, unlike the date picker
            // above, which honors its Format.
            string text = timePicker.Time.ToString(@"hh\:mm", CultureInfo.InvariantCulture);
            ScreenItem item = this.Add(ScreenItemKind.Entry, null, timePicker, timePicker.AutomationId, this.lastText, "#" + this.entryCount);
            item.Line = "time #" + this.entryCount + ": " + text + Id(timePicker) + Disabled(timePicker);
            item.Short = text;
            item.Indent = indent;
            item.Enabled = timePicker.IsEnabled;
            // As with the date, typed text that TimeSpan.Parse cannot read throws a
            // FormatException here. The phone's time dialog cannot produce invalid input.
            item.Type = value => ((IElementController)timePicker).SetValueFromRenderer(TimePicker.TimeProperty, TimeSpan.Parse(value, CultureInfo.InvariantCulture));
            this.lastText = null;
        }

        private void ReadListView(ListView listView, int indent)
        {
            ScreenItem list = this.AddList(listView, indent);
            IListViewController controller = listView;
            if (controller.HeaderElement != null)
            {
                this.Walk(controller.HeaderElement, indent + 1);
            }

            ITemplatedItemsList<Cell> templatedItems = ((ITemplatedItemsView<Cell>)listView).TemplatedItems;
            int shown = 0;
            if (listView.IsGroupingEnabled)
            {
                for (int groupIndex = 0; groupIndex < templatedItems.Count && shown < MaxRows; groupIndex++)
                {
                    ITemplatedItemsList<Cell> group = templatedItems.GetGroup(groupIndex);
                    string groupTitle = CellText(templatedItems[groupIndex], indent + 1, null);
                    if (string.IsNullOrEmpty(groupTitle))
                    {
                        groupTitle = controller.GetDisplayTextFromGroup(group.BindingContext);
                    }

                    this.Add(ScreenItemKind.Text, "-- " + groupTitle + " --", listView).Indent = indent + 1;
                    for (int index = 0; index < group.Count && shown < MaxRows; index++, shown++)
                    {
                        int g = groupIndex;
                        int i = index;
                        Cell cell = group[index];
                        this.AddCellRow(list, cell, () => listView.NotifyRowTapped(g, i, cell), indent + 1);
                    }
                }
            }
            else
            {
                for (int index = 0; index < templatedItems.Count && shown < MaxRows; index++, shown++)
                {
                    int i = index;
                    Cell cell = templatedItems[index];
                    this.AddCellRow(list, cell, () => listView.NotifyRowTapped(i, cell), indent + 1);
                }
            }

            this.EndList(list, listView.ItemsSource, indent);
            if (controller.FooterElement != null)
            {
                this.Walk(controller.FooterElement, indent + 1);
            }
        }

        private void AddCellRow(ScreenItem list, Cell cell, Action tap, int indent)
        {
            int number = list.Rows.Count + 1;
            ScreenItem row = this.Add(ScreenItemKind.Row, null, cell);
            row.Owner = list;
            int start = this.items.Count;
            string text = CellText(cell, indent + 1, row);
            row.Line = number + ". " + text + (cell.IsEnabled ? string.Empty : " (disabled)");
            row.Indent = indent;
            row.Enabled = cell.IsEnabled;
            row.Names.Add(text);
            row.Tap = tap;
            list.Rows.Add(text);
            this.MarkInRow(start);
        }

        private string CellText(Cell cell, int indent, ScreenItem row)
        {
            switch (cell)
            {
                case TextCell textCell:
                    row?.Names.AddRange(new[] { textCell.Text, textCell.Detail }.Where(t => !string.IsNullOrEmpty(t)));
                    return string.IsNullOrEmpty(textCell.Detail) ? textCell.Text : textCell.Text + " - " + textCell.Detail;
                case SwitchCell switchCell:
                    row?.Names.Add(switchCell.Text);
                    return switchCell.Text + ": " + (switchCell.On ? "on" : "off");
                case EntryCell entryCell:
                    row?.Names.Add(entryCell.Label);
                    return entryCell.Label + ": \"" + entryCell.Text + "\"";
                case ViewCell viewCell when viewCell.View != null:
                    return this.RowText(viewCell.View, indent, row);
                default:
                    return string.Empty;
            }
        }

        private void ReadItemsView(ItemsView itemsView, int indent)
        {
            ScreenItem list = this.AddList(itemsView, indent);
            if (itemsView is StructuredItemsView structured && structured.Header is View headerView)
            {
                this.Walk(headerView, indent + 1);
            }

            RowViewCache cache = RowViews.GetOrCreateValue(itemsView);
            if (cache.Template != itemsView.ItemTemplate)
            {
                cache.Template = itemsView.ItemTemplate;
                cache.Views.Clear();
            }

            Dictionary<object, View> views = new Dictionary<object, View>(ReferenceEqualityComparer.Instance);
            IEnumerable source = itemsView.ItemsSource ?? Enumerable.Empty<object>();
            // When grouped, the groups are flattened into one run of rows, and no group header is
            // shown. A grouped CollectionView on a phone shows each group's header and footer
            // templates between the rows.
            IEnumerable<object> rows = itemsView is GroupableItemsView groupable && groupable.IsGrouped
                ? source.Cast<object>().SelectMany(group => (group as IEnumerable)?.Cast<object>() ?? Enumerable.Empty<object>())
                : source.Cast<object>();
            foreach (object rowItem in rows.Take(MaxRows))
            {
                object item = rowItem;
                if (item == null)
                {
                    continue;
                }

                if (!cache.Views.TryGetValue(item, out View rowView) && itemsView.ItemTemplate != null)
                {
                    DataTemplate template = itemsView.ItemTemplate is DataTemplateSelector selector ? selector.SelectTemplate(item, itemsView) : itemsView.ItemTemplate;
                    rowView = template.CreateContent() as View;
                    if (rowView != null)
                    {
                        rowView.BindingContext = item;
                        itemsView.AddLogicalChild(rowView);
                    }
                }

                if (rowView != null)
                {
                    views[item] = rowView;
                }

                int number = list.Rows.Count + 1;
                ScreenItem row = this.Add(ScreenItemKind.Row, null, rowView);
                row.Owner = list;
                int start = this.items.Count;
                string text = rowView != null ? this.RowText(rowView, indent + 1, row) : item.ToString();
                row.Line = number + ". " + text;
                row.Indent = indent + 1;
                row.Names.Add(text);
                row.Tap = this.RowTap(itemsView, item, rowView);
                list.Rows.Add(text);
                this.MarkInRow(start);
            }

            foreach (KeyValuePair<object, View> gone in cache.Views.Where(v => !views.ContainsKey(v.Key)))
            {
                itemsView.RemoveLogicalChild(gone.Value);
            }

            cache.Views = views;
            if (list.Rows.Count == 0 && itemsView.EmptyView != null)
            {
                if (itemsView.EmptyView is View emptyView)
                {
                    this.Walk(emptyView, indent + 1);
                }
                else
                {
                    this.Add(ScreenItemKind.Text, itemsView.EmptyView.ToString(), itemsView).Indent = indent + 1;
                }
            }

            this.EndList(list, itemsView.ItemsSource, indent);
            if (itemsView is StructuredItemsView structuredFooter && structuredFooter.Footer is View footerView)
            {
                this.Walk(footerView, indent + 1);
            }
        }

        /// <summary>
        /// A tap on a collection view's row: the row's own tap handlers, else the selection.
        /// </summary>
        private Action RowTap(ItemsView itemsView, object item, View rowView)
        {
            if (rowView != null && this.IsTappable(rowView))
            {
                return () => this.FireTap(rowView);
            }

            if (itemsView is SelectableItemsView selectable && selectable.SelectionMode != SelectionMode.None)
            {
                return () =>
                {
                    if (selectable.SelectionMode == SelectionMode.Single)
                    {
                        ((IElementController)selectable).SetValueFromRenderer(SelectableItemsView.SelectedItemProperty, item);
                    }
                    else if (selectable.SelectedItems.Contains(item))
                    {
                        selectable.SelectedItems.Remove(item);
                    }
                    else
                    {
                        selectable.SelectedItems.Add(item);
                    }
                };
            }

            return null;
        }

        private ScreenItem AddList(View listView, int indent)
        {
            this.pickableCount++;
            ScreenItem list = this.Add(ScreenItemKind.List, null, listView, listView.AutomationId, this.lastText, "#" + this.pickableCount);
            list.Line = "list #" + this.pickableCount + Id(listView) + ":";
            list.Indent = indent;
            list.Rows = new List<string>();
            List<ScreenItem> rows = this.items;
            list.PickRow = index => rows.Where(i => i.Owner == list).ElementAt(index).Tap?.Invoke();
            this.lastText = null;
            return list;
        }

        private void EndList(ScreenItem list, IEnumerable source, int indent)
        {
            // Rows beyond MaxRows get no ScreenItem, so they can be neither tapped nor picked.
            // They appear only as the count in this "more" line, whereas a phone lets the user
            // scroll to them.
            int total = (source as ICollection)?.Count ?? source?.Cast<object>().Count() ?? 0;
            if (total > list.Rows.Count)
            {
                this.Add(ScreenItemKind.Text, "... " + (total - list.Rows.Count) + " more", list.Element).Indent = indent + 1;
            }
            else if (list.Rows.Count == 0)
            {
                list.Line += " (empty)";
            }

            list.Short = list.Line;
        }

        /// <summary>
        /// A row's line: the texts of what the row's view shows, joined; what the row holds (buttons,
        /// inputs) stays actionable but is printed only inside the row's line.
        /// </summary>
        private string RowText(View rowView, int indent, ScreenItem row)
        {
            int start = this.items.Count;
            this.Walk(rowView, indent);
            List<ScreenItem> inside = this.items.Skip(start).ToList();
            if (row != null)
            {
                row.Names.AddRange(inside.Where(i => i.Kind == ScreenItemKind.Text).Select(i => i.Short));
            }

            return string.Join(" | ", inside.Select(i => i.Short ?? i.Line).Where(s => !string.IsNullOrEmpty(s)));
        }

        private void MarkInRow(int start)
        {
            for (int index = start; index < this.items.Count; index++)
            {
                this.items[index].Line = null;
            }
        }

        /// <summary>
        /// A view that the user taps as a whole (tap gesture, or an effect the platform makes
        /// clickable): one line when it holds only texts, else a line and what it holds.
        /// </summary>
        private void ReadTappable(View view, int indent)
        {
            ScreenItem item = this.Add(ScreenItemKind.Button, null, view, view.AutomationId);
            int start = this.items.Count;
            if (view is Label label)
            {
                string labelText = LabelText(label);
                if (!string.IsNullOrEmpty(labelText))
                {
                    ScreenItem text = this.Add(ScreenItemKind.Text, labelText, label, labelText);
                    text.Short = labelText;
                }
            }
            else
            {
                foreach (Element child in OrderedChildren(view))
                {
                    this.Walk(child, indent + 1);
                }
            }

            List<ScreenItem> inside = this.items.Skip(start).ToList();
            string joined = string.Join(" | ", inside.Select(i => i.Short ?? i.Line).Where(s => !string.IsNullOrEmpty(s)));
            if (string.IsNullOrEmpty(joined))
            {
                // A view showing only an icon is named by the icon's file.
                Image image = view as Image ?? ((IElementController)view).Descendants().OfType<Image>().FirstOrDefault(i => i.IsVisible && FileName(i.Source) != null);
                joined = image != null ? "(icon " + FileName(image.Source) + ")" : "(" + view.GetType().Name + ")";
            }

            item.Names.Add(joined);
            item.Names.AddRange(inside.Where(i => i.Kind == ScreenItemKind.Text).Select(i => i.Short));
            item.Short = "[" + joined + "]";
            item.Indent = indent;
            item.Enabled = view.IsEnabled;
            item.Tap = () => this.FireTap(view);
            if (inside.All(i => i.Kind == ScreenItemKind.Text))
            {
                this.items.RemoveRange(start, this.items.Count - start);
                item.Line = "[" + joined + "]" + Id(view) + Disabled(view);
            }
            else
            {
                item.Line = "[tap: " + joined + "]" + Id(view) + Disabled(view);
            }
        }

        private bool IsTappable(View view)
        {
            return view.GestureRecognizers.OfType<TapGestureRecognizer>().Any()
                || view.Effects.Any(e => this.effectTaps.Keys.Any(t => t.IsInstanceOfType(e)));
        }

        private void FireTap(View view)
        {
            foreach (TapGestureRecognizer recognizer in view.GestureRecognizers.OfType<TapGestureRecognizer>().ToList())
            {
                recognizer.SendTapped(view);
            }

            foreach (Effect effect in view.Effects.ToList())
            {
                foreach (KeyValuePair<Type, Action<View>> effectTap in this.effectTaps.Where(t => t.Key.IsInstanceOfType(effect)))
                {
                    effectTap.Value(view);
                }
            }
        }

        /// <summary>
        /// What typing does on the phone: focus, the text, the keyboard's done key, focus leaves.
        /// </summary>
        private static void TypeInto(InputView input, string value)
        {
            IElementController controller = input;
            controller.SetValueFromRenderer(IsFocusedPropertyKey, true);
            if (input.MaxLength >= 0 && value.Length > input.MaxLength)
            {
                value = value.Substring(0, input.MaxLength);
            }

            // The whole value is set in one step, so TextChanged fires once with the final text. A
            // phone's keyboard would raise it once per character typed. Completed, or the search
            // action, then always follows, as if the done key were pressed.
            controller.SetValueFromRenderer(InputView.TextProperty, value);
            switch (input)
            {
                case Entry entry:
                    entry.SendCompleted();
                    break;
                case Editor editor:
                    editor.SendCompleted();
                    break;
                case SearchBar searchBar:
                    searchBar.OnSearchButtonPressed();
                    break;
            }

            controller.SetValueFromRenderer(IsFocusedPropertyKey, false);
        }

        private static IEnumerable<Element> OrderedChildren(Element element)
        {
            IEnumerable<Element> children = ((IElementController)element).LogicalChildren;
            if (element is Grid)
            {
                // A grid shows its children by row, then by column.
                return children.Select((child, index) => (child, index))
                    .OrderBy(c => Grid.GetRow(c.child)).ThenBy(c => Grid.GetColumn(c.child)).ThenBy(c => c.index)
                    .Select(c => c.child).ToList();
            }

            return children.ToList();
        }

        private static string LabelText(Label label)
        {
            if (label.FormattedText != null)
            {
                return string.Concat(label.FormattedText.Spans.Select(s => s.Text));
            }

            return label.Text;
        }

        private static bool IsAncestor(Element ancestor, Element element)
        {
            for (Element parent = element.Parent; parent != null; parent = parent.Parent)
            {
                if (parent == ancestor)
                {
                    return true;
                }
            }

            return false;
        }

        private static string Id(Element element)
        {
            return string.IsNullOrEmpty(element.AutomationId) ? string.Empty : " (id " + element.AutomationId + ")";
        }

        private static string Disabled(VisualElement element)
        {
            return element.IsEnabled ? string.Empty : " (disabled)";
        }

        private static string FileName(ImageSource source)
        {
            return (source as FileImageSource)?.File;
        }

        private ScreenItem Add(ScreenItemKind kind, string line, Element element, params string[] names)
        {
            ScreenItem item = new ScreenItem { Kind = kind, Line = line, Element = element };
            item.Names.AddRange(names.Where(n => !string.IsNullOrWhiteSpace(n)));
            this.items.Add(item);
            return item;
        }

        private class RowViewCache
        {
            public DataTemplate Template { get; set; }

            public Dictionary<object, View> Views { get; set; } = new Dictionary<object, View>(ReferenceEqualityComparer.Instance);
        }
    }
}
