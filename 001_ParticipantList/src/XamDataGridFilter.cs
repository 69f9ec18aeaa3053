/*
 * Turns a set of FilterTool controls into record filters on a XamDataGrid's default field layout.
 * Add subscribes to a tool's check, uncheck and filter-change events, so any change re-runs
 * ApplyFilter over every registered tool. Remove unsubscribes the tool and drops it. Both ignore a
 * tool that is already present or already absent, so handlers are never attached twice.
 * ApplyFilter rebuilds the grid's record filters from scratch on each call, so filters always
 * reflect the tools' current state.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Infragistics.Windows.DataPresenter;
using Infragistics.Windows.Controls;
using System.Windows;

namespace ParticipantList
{
    public class XamDataGridFilter
    {
        private List<FilterTool> filterList;
        private XamDataGrid grid;

        public XamDataGridFilter(XamDataGrid g)
        {
            grid = g;
            filterList = new List<FilterTool>();
        }


        public void Add(FilterTool filter) {
            if (!filterList.Contains(filter)) {
                filterList.Add(filter);
                filter.Checked += new RoutedPropertyChangedEventHandler<bool>(filter_StateChanged);
                filter.Unchecked += new RoutedPropertyChangedEventHandler<bool>(filter_StateChanged);
                filter.FilterChanged += new RoutedPropertyChangedEventHandler<FilterToolItemList>(filter_FilterChanged);
            }
        }


        public void Remove(FilterTool filter) {
            if (filterList.Contains(filter)) {
                // Unsubscribing with a new delegate works because delegates to the same instance
                // method on the same target compare equal.
                filter.Checked -= new RoutedPropertyChangedEventHandler<bool>(filter_StateChanged);
                filter.Unchecked -= new RoutedPropertyChangedEventHandler<bool>(filter_StateChanged);
                filter.FilterChanged -= new RoutedPropertyChangedEventHandler<FilterToolItemList>(filter_FilterChanged);
                filterList.Remove(filter);
            }
        }


        public void ApplyFilter()
        {
            FieldLayout layout = grid.DefaultFieldLayout;
            RecordFilterCollection filters = layout.RecordFilters;
            // Clearing first keeps filters from unchecked or removed tools from lingering.
            filters.Clear();

            foreach (FilterTool filter in filterList) {
                // A tool adds a filter only when it is checked and has a partial selection. With 5
                // items, selecting 3 filters that field, while selecting 0 or all 5 leaves it
                // unfiltered.
                if (filter.IsChecked && filter.SelectedItems.Count > 0 && 
                    filter.SelectedItems.Count != filter.ItemCount) {
                    // DataGridField must name a field in the default layout.
                    RecordFilter rf = new RecordFilter(layout.Fields[filter.DataGridField]);
                    // Or-ing the conditions lets a record through when its field equals any
                    // selected value; each qualifying tool adds one filter for its own field.
                    rf.Conditions.LogicalOperator = LogicalOperator.Or;
                    foreach (FilterToolItem filterItem in filter.SelectedItems) {
                        rf.Conditions.Add(new ComparisonCondition(ComparisonOperator.Equals, filterItem.Value));
                    }
                    filters.Add(rf);
                }
            }
        }

        private void filter_StateChanged(object sender, RoutedPropertyChangedEventArgs<bool> e)
        {
            ApplyFilter();
        }

        private void filter_FilterChanged(object sender, RoutedPropertyChangedEventArgs<FilterToolItemList> e)
        {
            ApplyFilter();
        }
    }
}
