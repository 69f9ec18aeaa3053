// Stand-in for the Infragistics WPF data grid (not the vendor's code), written from the participant
// list's callers: it shows its DataSource as records in a WPF DataGrid, sorted by the field layout's
// SortedFields and with the records that its RecordFilters reject hidden.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Markup;
using Infragistics.Windows.Controls;
using Infragistics.Windows.DataPresenter.Events;

namespace Infragistics.Windows.DataPresenter
{
    public class XamDataGrid : ContentControl
    {
        public static readonly DependencyProperty DataSourceProperty = DependencyProperty.Register("DataSource",
            typeof(IEnumerable), typeof(XamDataGrid), new FrameworkPropertyMetadata(null, OnDataSourceChanged));

        private readonly RecordGrid grid;
        private readonly List<DataRecord> records = new List<DataRecord>();
        private readonly Dictionary<DataGridColumn, Field> columnFields = new Dictionary<DataGridColumn, Field>();
        private FieldLayout defaultFieldLayout;

        public XamDataGrid()
        {
            grid = new RecordGrid();
            grid.Sorting += Grid_Sorting;
            Content = grid;
            Records = new RecordCollection(records);
            SelectedItems = new SelectedItemsHolder(grid);
            DefaultFieldLayout = new FieldLayout();
        }

        public event EventHandler<SortedEventArgs> Sorted;

        public IEnumerable DataSource
        {
            get { return (IEnumerable)GetValue(DataSourceProperty); }
            set { SetValue(DataSourceProperty, value); }
        }

        /// <summary>
        /// Exists from construction; XAML may replace it with a declared layout.
        /// </summary>
        public FieldLayout DefaultFieldLayout
        {
            get { return defaultFieldLayout; }
            set
            {
                if (defaultFieldLayout != null)
                {
                    defaultFieldLayout.FieldsChanged -= Layout_FieldsChanged;
                    defaultFieldLayout.RecordsChanged -= Layout_RecordsChanged;
                }
                defaultFieldLayout = value;
                defaultFieldLayout.FieldsChanged += Layout_FieldsChanged;
                defaultFieldLayout.RecordsChanged += Layout_RecordsChanged;
                BuildColumns();
                Refresh();
            }
        }

        /// <summary>
        /// All records in display order, filtered-out ones included.
        /// </summary>
        public RecordCollection Records { get; private set; }

        public SelectedItemsHolder SelectedItems { get; private set; }

        public Record ActiveRecord
        {
            get
            {
                DataRecord r = grid.CurrentItem as DataRecord;
                return (r != null && records.Contains(r)) ? r : null;
            }
            set
            {
                grid.CurrentItem = value;
                if (value != null)
                    grid.ScrollIntoView(value);
            }
        }

        /// <summary>
        /// Only ClearAllSelected has an effect here, and every other command is ignored and returns
        /// false, unlike the real XamDataGrid, which also carries out the other
        /// DataPresenterCommands.
        /// </summary>
        public bool ExecuteCommand(RoutedCommand command)
        {
            if (command == DataPresenterCommands.ClearAllSelected)
            {
                grid.UnselectAll();
                return true;
            }
            return false;
        }

        private static void OnDataSourceChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            XamDataGrid g = (XamDataGrid)d;
            INotifyCollectionChanged old = e.OldValue as INotifyCollectionChanged;
            if (old != null)
                old.CollectionChanged -= g.DataSource_CollectionChanged;
            INotifyCollectionChanged now = e.NewValue as INotifyCollectionChanged;
            if (now != null)
                now.CollectionChanged += g.DataSource_CollectionChanged;
            g.Refresh();
        }

        /// <summary>
        /// Only changes to the collection itself start a refresh. Data items that raise
        /// PropertyChanged are not watched, so an edited value shows only at the next refresh,
        /// whereas the real grid updates its cells when bound items raise property changes.
        /// </summary>
        private void DataSource_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            Refresh();
        }

        private void Layout_FieldsChanged(object sender, EventArgs e)
        {
            BuildColumns();
            Refresh();
        }

        private void Layout_RecordsChanged(object sender, EventArgs e)
        {
            Refresh();
        }

        private void BuildColumns()
        {
            grid.Columns.Clear();
            columnFields.Clear();
            foreach (Field field in defaultFieldLayout.Fields)
            {
                DataGridTextColumn column = new DataGridTextColumn();
                column.Header = field.Label ?? field.Name;
                column.Binding = new Binding("DataItem." + field.Path);
                column.SortMemberPath = field.Name;
                BindingOperations.SetBinding(column, DataGridColumn.VisibilityProperty, new Binding("Visibility") { Source = field });
                columnFields[column] = field;
                grid.Columns.Add(column);
            }
        }

        /// <summary>
        /// Rebuilds the records from the data source, sorts them and applies the record filters.
        /// </summary>
        private void Refresh()
        {
            FieldLayout layout = defaultFieldLayout;
            // Every refresh wraps each item in a new DataRecord, so records held from before
            // (selection, ActiveRecord) no longer match the current ones, unlike the real grid,
            // which keeps its records for the same data items across sorting and filtering.
            List<DataRecord> all = new List<DataRecord>();
            if (DataSource != null)
                foreach (object item in DataSource)
                    all.Add(new DataRecord(item, layout));

            IOrderedEnumerable<DataRecord> ordered = null;
            foreach (FieldSortDescription sort in layout.SortedFields)
            {
                string name = sort.FieldName;
                if (layout.Fields[name] == null)
                    continue;
                Func<DataRecord, object> key = r => r.Cells[name].Value;
                bool ascending = sort.Direction == ListSortDirection.Ascending;
                if (ordered == null)
                    ordered = ascending ? all.OrderBy(key, Comparer<object>.Default) : all.OrderByDescending(key, Comparer<object>.Default);
                else
                    ordered = ascending ? ordered.ThenBy(key, Comparer<object>.Default) : ordered.ThenByDescending(key, Comparer<object>.Default);
            }

            records.Clear();
            records.AddRange(ordered != null ? ordered.ToList() : all);
            for (int i = 0; i < records.Count; i++)
            {
                records[i].Index = i;
                records[i].IsFilteredOut = !layout.RecordFilters.All(f => f.IsMatch(records[i]));
            }

            foreach (KeyValuePair<DataGridColumn, Field> c in columnFields)
            {
                SortStatus status = c.Value.SortStatus;
                c.Key.SortDirection = status == SortStatus.NotSorted ? (ListSortDirection?)null :
                    status == SortStatus.Ascending ? ListSortDirection.Ascending : ListSortDirection.Descending;
            }
            grid.ItemsSource = records.Where(r => !r.IsFilteredOut).ToList();
        }

        /// <summary>
        /// A click on a column header sorts by that field alone, ascending first, then toggling.
        /// </summary>
        private void Grid_Sorting(object sender, DataGridSortingEventArgs e)
        {
            e.Handled = true;
            Field field = columnFields[e.Column];
            FieldSortDescription sort = new FieldSortDescription(field.Name,
                field.SortStatus == SortStatus.Ascending ? ListSortDirection.Descending : ListSortDirection.Ascending, false);
            defaultFieldLayout.SortedFields.Clear();
            defaultFieldLayout.SortedFields.Add(sort);
            if (Sorted != null)
                Sorted(this, new SortedEventArgs(sort));
        }

        /// <summary>
        /// Leaves Return and Delete to the grid's owner, which handles them in KeyDown.
        /// </summary>
        private class RecordGrid : DataGrid
        {
            public RecordGrid()
            {
                AutoGenerateColumns = false;
                IsReadOnly = true;
                CanUserAddRows = false;
                CanUserDeleteRows = false;
                SelectionMode = DataGridSelectionMode.Extended;
                SelectionUnit = DataGridSelectionUnit.FullRow;
            }

            protected override void OnKeyDown(KeyEventArgs e)
            {
                if (e.Key != Key.Return && e.Key != Key.Delete)
                    base.OnKeyDown(e);
            }
        }
    }

    public static class DataPresenterCommands
    {
        public static readonly RoutedCommand ClearAllSelected = new RoutedCommand("ClearAllSelected", typeof(DataPresenterCommands));
    }

    public class SelectedItemsHolder
    {
        internal SelectedItemsHolder(DataGrid grid)
        {
            Records = new SelectedRecordCollection(grid);
        }

        public SelectedRecordCollection Records { get; private set; }
    }

    /// <summary>
    /// The grid's selected records; enumeration gives a copy, so the selection may change meanwhile.
    /// </summary>
    public class SelectedRecordCollection : IEnumerable<Record>
    {
        private readonly DataGrid grid;

        internal SelectedRecordCollection(DataGrid grid)
        {
            this.grid = grid;
        }

        public void Clear()
        {
            grid.UnselectAll();
        }

        public void Add(Record record)
        {
            grid.SelectedItems.Add(record);
        }

        public IEnumerator<Record> GetEnumerator()
        {
            return grid.SelectedItems.OfType<Record>().ToList().GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }
    }

    public class RecordCollection : IEnumerable<Record>
    {
        private readonly List<DataRecord> records;

        internal RecordCollection(List<DataRecord> records)
        {
            this.records = records;
        }

        public int Count { get { return records.Count; } }

        public Record this[int index] { get { return records[index]; } }

        public IEnumerator<Record> GetEnumerator()
        {
            return records.Cast<Record>().GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }
    }

    public abstract class Record
    {
        protected Record(FieldLayout layout)
        {
            FieldLayout = layout;
        }

        public FieldLayout FieldLayout { get; private set; }

        /// <summary>
        /// Position in the grid's Records, in display order.
        /// </summary>
        public int Index { get; internal set; }
    }

    public class DataRecord : Record
    {
        internal DataRecord(object dataItem, FieldLayout layout) : base(layout)
        {
            DataItem = dataItem;
            Cells = new CellCollection(this);
        }

        public object DataItem { get; private set; }
        public bool IsFilteredOut { get; internal set; }
        public CellCollection Cells { get; private set; }
    }

    public class CellCollection
    {
        private readonly DataRecord record;

        internal CellCollection(DataRecord record)
        {
            this.record = record;
        }

        public Cell this[string fieldName]
        {
            get
            {
                Field field = record.FieldLayout.Fields[fieldName];
                return new Cell(Evaluate(record.DataItem, field != null ? field.Path : fieldName));
            }
        }

        /// <summary>
        /// Follows a dotted property path such as "SeedTimes.m500.Time"; a missing step gives null.
        /// </summary>
        private static object Evaluate(object item, string path)
        {
            foreach (string part in path.Split('.'))
            {
                if (item == null)
                    return null;
                System.Reflection.PropertyInfo property = item.GetType().GetProperty(part);
                item = property != null ? property.GetValue(item, null) : null;
            }
            return item;
        }
    }

    public class Cell
    {
        internal Cell(object value)
        {
            Value = value;
        }

        public object Value { get; private set; }
    }

    [ContentProperty("Fields")]
    public class FieldLayout
    {
        public FieldLayout()
        {
            Fields = new FieldCollection(this);
            SortedFields = new FieldSortDescriptionCollection();
            RecordFilters = new RecordFilterCollection();
            Fields.CollectionChanged += (s, e) => { if (FieldsChanged != null) FieldsChanged(this, EventArgs.Empty); };
            SortedFields.CollectionChanged += (s, e) => { if (RecordsChanged != null) RecordsChanged(this, EventArgs.Empty); };
            RecordFilters.CollectionChanged += (s, e) => { if (RecordsChanged != null) RecordsChanged(this, EventArgs.Empty); };
        }

        internal event EventHandler FieldsChanged;
        internal event EventHandler RecordsChanged;

        public FieldCollection Fields { get; private set; }
        public FieldSortDescriptionCollection SortedFields { get; private set; }
        public RecordFilterCollection RecordFilters { get; private set; }
    }

    public class FieldCollection : ObservableCollection<Field>
    {
        private readonly FieldLayout owner;

        internal FieldCollection(FieldLayout owner)
        {
            this.owner = owner;
        }

        /// <summary>
        /// The field of that name, or null.
        /// </summary>
        public Field this[string name]
        {
            get { return this.FirstOrDefault(f => f.Name == name); }
        }

        protected override void InsertItem(int index, Field item)
        {
            item.Owner = owner;
            base.InsertItem(index, item);
        }
    }

    /// <summary>
    /// A column showing the data item's property of the same name.
    /// </summary>
    public class Field : INotifyPropertyChanged
    {
        private Visibility visibility = Visibility.Visible;

        public string Name { get; set; }
        public string Label { get; set; }
        internal FieldLayout Owner { get; set; }
        internal virtual string Path { get { return Name; } }

        public Visibility Visibility
        {
            get { return visibility; }
            set
            {
                if (visibility != value)
                {
                    visibility = value;
                    if (PropertyChanged != null)
                        PropertyChanged(this, new PropertyChangedEventArgs("Visibility"));
                }
            }
        }

        public SortStatus SortStatus
        {
            get
            {
                FieldSortDescription sort = Owner == null ? null : Owner.SortedFields.FirstOrDefault(s => s.FieldName == Name);
                if (sort == null)
                    return SortStatus.NotSorted;
                return sort.Direction == ListSortDirection.Ascending ? SortStatus.Ascending : SortStatus.Descending;
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;
    }

    /// <summary>
    /// A column named freely that shows the value at BindingPath, such as "SeedTimes.m500.Time".
    /// </summary>
    public class UnboundField : Field
    {
        public string BindingPath { get; set; }
        internal override string Path { get { return BindingPath ?? Name; } }
    }

    /// <summary>
    /// Sorts by one field; grouping (isGroupBy) is not shown by this stand-in.
    /// </summary>
    public class FieldSortDescription
    {
        public FieldSortDescription(string fieldName, ListSortDirection direction, bool isGroupBy)
        {
            FieldName = fieldName;
            Direction = direction;
        }

        public string FieldName { get; private set; }
        public ListSortDirection Direction { get; private set; }
    }

    public class FieldSortDescriptionCollection : ObservableCollection<FieldSortDescription> { }

    /// <summary>
    /// Passes the records whose value in Field meets the Conditions.
    /// </summary>
    public class RecordFilter
    {
        public RecordFilter(Field field)
        {
            Field = field;
            Conditions = new ConditionGroup();
        }

        public Field Field { get; private set; }
        public ConditionGroup Conditions { get; private set; }

        internal bool IsMatch(DataRecord record)
        {
            return Field == null || Conditions.IsMatch(record.Cells[Field.Name].Value);
        }
    }

    public class RecordFilterCollection : ObservableCollection<RecordFilter> { }
}

namespace Infragistics.Windows.DataPresenter.Events
{
    public class SortedEventArgs : EventArgs
    {
        public SortedEventArgs(FieldSortDescription sortDescription)
        {
            SortDescription = sortDescription;
        }

        public FieldSortDescription SortDescription { get; private set; }
    }
}
