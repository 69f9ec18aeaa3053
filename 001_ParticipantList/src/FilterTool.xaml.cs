/*
 * A drop-down filter control. It shows a menu of checkable entries, each tied to a FilterToolItem,
 * an optional Select All / Select None pair at the top, and a state button whose checked state
 * mirrors IsChecked. AddItem builds a checked entry, maps it to its item and counts the item as
 * selected. Checking or unchecking an entry adds the item to or removes it from selectedItems and
 * marks the filter as changed. When the submenu closes with a pending change and IsChecked is
 * true, a bubbling FilterChanged event hands the selected list to parent elements. Toggling the
 * state button sets IsChecked and raises Checked or Unchecked.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;

namespace ParticipantList
{
    public partial class FilterTool : UserControl
    {
        /// <summary>
        /// Every item passed to AddItem, in call order; ItemCount reads its count and ClearItems
        /// empties it.
        /// </summary>
        private FilterToolItemList items;
        /// <summary>
        /// Items whose entry is currently checked. This same instance is returned by SelectedItems
        /// and sent as the FilterChanged new value, so anyone holding it sees later check changes.
        /// </summary>
        private FilterToolItemList selectedItems;
        /// <summary>
        /// Copy of SelectAllNone, used to skip repeated sets of the same value and read again in
        /// FilterMenu_Loaded.
        /// </summary>
        private bool selectAllNone;
        private MenuItem selectAll;
        private MenuItem selectNone;
        /// <summary>
        /// Keys are the MenuItem objects created in AddItem; the map is emptied together with the
        /// menu in ClearItems.
        /// </summary>
        private Dictionary<MenuItem, FilterToolItem> itemMap;
        /// <summary>
        /// Set by every check change and every Select All/None click, and consumed in
        /// FilterMenu_SubmenuClosed, so many clicks during one opening produce at most one
        /// FilterChanged.
        /// </summary>
        private bool filterChanged;
        
        // Indirect way of finding which FilterItem a given MenuItem in
        // the drop-down will control.

        public static DependencyProperty HeaderProperty;
        public static DependencyProperty SelectAllNoneProperty;
        public static DependencyProperty DataGridFieldProperty;
        public static DependencyProperty IsCheckedProperty;

        /// <summary>
        /// Runs once per type: it registers the four dependency properties and assigns the three
        /// routed event fields declared near the end of the class.
        /// </summary>
        static FilterTool()
        {
            // Default header is the empty string; the change callback copies each new value onto
            // FilterMenu.Header.
            HeaderProperty = DependencyProperty.Register("Header",
                typeof(string), typeof(FilterTool),
                new FrameworkPropertyMetadata("", OnHeaderChanged));
        
            // No default is given, so SelectAllNone starts as false and the Select All/None pair
            // is absent until it is set to true.
            SelectAllNoneProperty =
                DependencyProperty.Register("SelectAllNone", typeof(bool),
                typeof(FilterTool),
            new FrameworkPropertyMetadata(OnSelectAllNoneChanged));

            // Values pass through CoerceDataGridField before being stored, so the stored field
            // name is always trimmed.
            DataGridFieldProperty =
               DependencyProperty.Register("DataGridField",
               typeof(string), typeof(FilterTool),
               new FrameworkPropertyMetadata(OnDataGridFieldChanged,
                   new CoerceValueCallback(CoerceDataGridField)));

            // The change callback pushes every new value onto StateButton, so setting IsChecked
            // from code or a binding also moves the button.
            IsCheckedProperty = DependencyProperty.Register("IsChecked", typeof(bool),
                    typeof(FilterTool), new FrameworkPropertyMetadata(OnIsCheckedChanged));


            // FilterChanged and the two state events bubble, so any ancestor element can handle
            // them without a direct reference to this control.
            FilterChangedEvent = EventManager.RegisterRoutedEvent("FilterChanged",
                RoutingStrategy.Bubble, typeof(RoutedPropertyChangedEventHandler<FilterToolItemList>),
                typeof(FilterTool));

            CheckedEvent = EventManager.RegisterRoutedEvent("Checked", RoutingStrategy.Bubble,
                typeof(RoutedPropertyChangedEventHandler<bool>), typeof(FilterTool));
            UncheckedEvent = EventManager.RegisterRoutedEvent("Unchecked", RoutingStrategy.Bubble,
                typeof(RoutedPropertyChangedEventHandler<bool>), typeof(FilterTool));

        }
        
        /// <summary>
        /// Creates the Select All and Select None entries but does not insert them; insertion waits
        /// for FilterMenu_Loaded, for SelectAllNone becoming true after load, or for ClearItems.
        /// </summary>
        public FilterTool()
        {
            InitializeComponent();

            selectAll = new MenuItem();
            selectAll.Header = "Select All";
            // StaysOpenOnClick keeps the drop-down open, so several entries can be toggled in one
            // opening before FilterChanged is considered.
            selectAll.StaysOpenOnClick = true;
            selectAll.Click += new RoutedEventHandler(selectAll_Click);

            selectNone = new MenuItem();
            selectNone.Header = "Select None";
            selectNone.StaysOpenOnClick = true;
            selectNone.Click += new RoutedEventHandler(selectNone_Click);

            itemMap = new Dictionary<MenuItem, FilterToolItem>();
            items = new FilterToolItemList();
            selectedItems = new FilterToolItemList();
        }
        
        /// <summary>
        /// The Parent check stops the pair from being inserted twice when both ClearItems and
        /// FilterMenu_Loaded run. Positions 0 and 1 keep the pair above all filter entries.
        /// </summary>
        private void AddSelectAllNone()
        {
            if (selectAll.Parent == null)
            {
                FilterMenu.Items.Insert(0, selectAll);
                FilterMenu.Items.Insert(1, selectNone);
            }
        }

        private void RemoveSelectAllNone()
        {
            FilterMenu.Items.Remove(selectAll);
            FilterMenu.Items.Remove(selectNone);
        }

        public void AddItem(FilterToolItem item)
        {
            MenuItem menuItem = new MenuItem();
            menuItem.IsCheckable = true;
            menuItem.Header = item.Display;
            menuItem.StaysOpenOnClick = true;
            menuItem.IsChecked = true;
            menuItem.Checked += new RoutedEventHandler(filterItem_CheckChanged);
            menuItem.Unchecked += new RoutedEventHandler(filterItem_CheckChanged);

            items.Add(item);
            FilterMenu.Items.Add(menuItem);
            // A new MenuItem is created on every call, so adding the same FilterToolItem twice
            // gives two entries that both map to that one item.
            itemMap.Add(menuItem, item); // Cross references
            selectedItems.Add(item); // Add item to selected list, because it's in drop-down & checked
        }

        /// <summary>
        /// Removes every entry, including the Select All/None pair, and puts the pair back only
        /// when SelectAllNone is true. filterChanged is not set, so clearing never raises
        /// FilterChanged.
        /// </summary>
        public void ClearItems()
        {
            items.Clear();
            FilterMenu.Items.Clear();
            itemMap.Clear();
            selectedItems.Clear();
            if (SelectAllNone)
            {
                AddSelectAllNone();
            }
        }

        public int ItemCount
        {
            get
            {
                return items.Count;
            }
        }

        public FilterToolItemList SelectedItems
        {
            get
            {
                return selectedItems;
            }
        }


        public string Header
        {
            get
            {
                return (string)GetValue(HeaderProperty);
            }
            set
            {
                SetValue(HeaderProperty, value);
            }
        }

        static private void OnHeaderChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {
            FilterTool t = (FilterTool)sender;
            t.FilterMenu.Header = (string)e.NewValue;
        }

        public bool SelectAllNone
        {
            get
            {
                return (bool)GetValue(SelectAllNoneProperty);
            }
            set
            {
                SetValue(SelectAllNoneProperty, value);
            }
        }

        /// <summary>
        /// When the menu has not loaded yet, only the cached flag changes, and FilterMenu_Loaded
        /// inserts the pair later.
        /// </summary>
        static private void OnSelectAllNoneChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {
            FilterTool t = (FilterTool)sender;

            bool result = (bool)e.NewValue;

            if (result != t.selectAllNone)
            {
                t.selectAllNone = result;

                if (t.FilterMenu.IsLoaded)
                {
                    if (result)
                    {
                        t.AddSelectAllNone();
                    }
                    else
                    {
                        t.RemoveSelectAllNone();
                    }
                }
            }
        }

        public string DataGridField
        {
            get
            {
                return (string)GetValue(DataGridFieldProperty);
            }
            set
            {
                SetValue(DataGridFieldProperty, value);
            }
        }

        static private void OnDataGridFieldChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {
        }

        /// <summary>
        /// Example: "  Name " is stored as "Name". Null or whitespace-only input returns
        /// UnsetValue, which makes the property system reject the change and keep the previous
        /// value.
        /// </summary>
        static private object CoerceDataGridField(DependencyObject sender, object value)
        {
            string input = (string)value;

            if (input == null || input.Trim().Equals(""))
            {
        	    return DependencyProperty.UnsetValue;
            }
            else
            {
        	    return input.Trim();
            }
        }


        public bool IsChecked
        {
            get
            {
                return (bool)GetValue(IsCheckedProperty);
            }
            set
            {
                SetValue(IsCheckedProperty, value);
            }
        }

        static private void OnIsCheckedChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {
            FilterTool t = (FilterTool)sender;

            bool stateButtonChecked = (bool)e.NewValue;
            t.StateButton.IsChecked = stateButtonChecked;
        }

        /// <summary>
        /// Every element of FilterMenu.Items is cast to MenuItem. Only checkable entries change,
        /// which skips the Select All/None entries themselves. Entries that are already unchecked
        /// raise no Unchecked event, so selectedItems is updated only for entries that really
        /// change.
        /// </summary>
        private void selectNone_Click(object sender, RoutedEventArgs e)
        {
            foreach (MenuItem menuItem in this.FilterMenu.Items)
            {
                if (menuItem.IsCheckable)
                {
                    menuItem.IsChecked = false;
                }
            }
            // Marked as changed even when every entry was already unchecked, so closing the menu
            // still raises FilterChanged if IsChecked is true.
            this.filterChanged = true;
        }

        private void selectAll_Click(object sender, RoutedEventArgs e)
        {
            foreach (MenuItem menuItem in this.FilterMenu.Items)
            {
                if (menuItem.IsCheckable)
                {
                    menuItem.IsChecked = true;
                }
            }
            this.filterChanged = true;
        }

        /// <summary>
        /// Inserting the pair waits for this point because OnSelectAllNoneChanged skips insertion
        /// until FilterMenu is loaded.
        /// </summary>
        private void FilterMenu_Loaded(object sender, RoutedEventArgs e)
        {
            if (this.selectAllNone)
            {
                AddSelectAllNone();
            }
        }

        private void filterItem_CheckChanged(object sender, RoutedEventArgs e)
        {
            MenuItem menuItem = (MenuItem)sender;
            // The sender is always one of the entries built in AddItem, since only those entries
            // have this handler attached.
            FilterToolItem ftItem = this.itemMap[menuItem];

            if (menuItem.IsChecked)
            {
                this.selectedItems.Add(ftItem);
            }
            else
            {
                this.selectedItems.Remove(ftItem);
            }
            this.filterChanged = true;
        }

        /// <summary>
        /// The flag is cleared before the IsChecked test. Changes made while IsChecked is false are
        /// therefore dropped, and turning the state button on later does not raise FilterChanged
        /// for them.
        /// </summary>
        private void FilterMenu_SubmenuClosed(object sender, RoutedEventArgs e)
        {
            if (this.filterChanged)
            {
                this.filterChanged = false;

                if (this.IsChecked)
                {
                    RaiseFilterChangedEvent();
                }
            }
        }

        // Set/unset the IsChecked property when the State button is Checked/Unchecked
        // AND raise an event to indicate to parent

        private void StateButton_Checked(object sender, RoutedEventArgs e)
        {
            // Setting IsChecked runs OnIsCheckedChanged, which writes the same value back to
            // StateButton.
            IsChecked = true;
            RaiseCheckedEvent();
        }

        private void StateButton_Unchecked(object sender, RoutedEventArgs e)
        {
            IsChecked = false;
            RaiseUncheckedEvent();
        }

        /// <summary>
        /// Assigned in the static constructor, because a static readonly field can only be set in a
        /// field initializer or in that constructor.
        /// </summary>
        private static readonly RoutedEvent FilterChangedEvent;
        private static readonly RoutedEvent CheckedEvent;
        private static readonly RoutedEvent UncheckedEvent;

        public event RoutedPropertyChangedEventHandler<FilterToolItemList>
            FilterChanged
        {
            add { this.AddHandler(FilterChangedEvent, value); }
            remove { this.RemoveHandler(FilterChangedEvent, value); }
        }

        private void RaiseFilterChangedEvent()
        {
            // The old value is null; the new value is the live selectedItems list, not a copy.
            RoutedPropertyChangedEventArgs<FilterToolItemList>
                ev = new RoutedPropertyChangedEventArgs<FilterToolItemList>
                    (null, this.selectedItems);
            ev.RoutedEvent = FilterChangedEvent;
            this.RaiseEvent(ev);
        }



        public event RoutedPropertyChangedEventHandler<bool>
            Checked
        {
            add { this.AddHandler(CheckedEvent, value); }
            remove { this.RemoveHandler(CheckedEvent, value); }
        }

        private void RaiseCheckedEvent()
        {
            RoutedPropertyChangedEventArgs<bool>
                ev = new RoutedPropertyChangedEventArgs<bool>
                    (false, true);
            ev.RoutedEvent = CheckedEvent;
            this.RaiseEvent(ev);
        }

        public event RoutedPropertyChangedEventHandler<bool>
            Unchecked
        {
            add { this.AddHandler(UncheckedEvent, value); }
            remove { this.RemoveHandler(UncheckedEvent, value); }
        }

        private void RaiseUncheckedEvent()
        {
            RoutedPropertyChangedEventArgs<bool>
                ev = new RoutedPropertyChangedEventArgs<bool>
                    (true, false);
            ev.RoutedEvent = UncheckedEvent;
            this.RaiseEvent(ev);
        }
    }

    #region FilterToolItemList
    /// <summary>
    /// Wraps a List of FilterToolItem and exposes it through the non-generic IEnumerable, so
    /// foreach yields object. Items returns the inner list itself, so callers can change it
    /// directly.
    /// </summary>
    public class FilterToolItemList : System.Collections.IEnumerable
    {

        private List<FilterToolItem> items;

        public FilterToolItemList()
        {
            this.items = new List<FilterToolItem>();
        }

        ~FilterToolItemList()
        {
            this.items.Clear();
        }

        public void Add(FilterToolItem item)
        {
            this.items.Add(item);
        }

        /// <summary>
        /// FilterToolItem does not override Equals, so matching is by reference. Only the first
        /// occurrence is removed, and an item that is absent is ignored.
        /// </summary>
        public void Remove(FilterToolItem item)
        {
            if (this.items.Contains(item))
            {
                this.items.Remove(item);
            }
        }

        public void Clear()
        {
            this.items.Clear();
        }

        public List<FilterToolItem> Items
        {
            get
            {
                return this.items;
            }
        }

        #region IEnumerable Members

        public System.Collections.IEnumerator GetEnumerator()
        {
            return this.items.GetEnumerator();
        }

        #endregion

        public int Count
        {
            get
            {
                return this.items.Count;
            }
        }
    }

    #endregion

    #region FilterToolItem
    /// <summary>
    /// An immutable pair: Display becomes the menu entry header, and Value is opaque to this
    /// control and carried for the event receiver.
    /// </summary>
    public class FilterToolItem
    {
        private object val;
        private string display;

        public FilterToolItem(string _display, object _value)
        {
            this.val = _value;
            this.display = _display;
        }

        public object Value
        {
            get
            {
                return this.val;
            }
        }

        public string Display
        {
            get
            {
                return this.display;
            }
        }
    }
    #endregion
}
