/*
 * Adds type-to-find to a XamDataGrid. Typed characters build a prefix, and the first visible
 * record, starting from the active one, whose sort-column value starts with that prefix is made
 * active and selected. The prefix in target grows with each accepted key. It is cleared by a key
 * that adds no character, by a key pressed with only Control, Alt or the Windows key held, by a
 * re-sort, or by a thread-pool timer that fires after a pause in typing. The constructor reduces
 * sorting to a single field so that one column is searched, and grid_Sorted moves the search to
 * whatever column the user sorts next.
 */
using System;
using System.Linq;
using Infragistics.Windows.DataPresenter;
using System.Windows.Input;
using System.Threading;
using System.ComponentModel;

namespace ParticipantList
{
    public class XamDataGridSearch
    {
        private string target;
        private XamDataGrid grid;
        private Timer timer;
        private KeyConverter keyConverter;
        /// <summary>
        /// Milliseconds of pause after the last accepted key before the prefix is dropped; being
        /// static, the value is shared by every instance.
        /// </summary>
        private static int resetTimeout = 1000;
        private string sortColumn = "";

        public XamDataGridSearch(XamDataGrid g)
        {
            target = "";
            grid = g;
            SortInit();
            // The timer is created stopped and is only armed by an accepted key press.
            timer = new Timer(timer_tick, this, Timeout.Infinite, Timeout.Infinite);
            keyConverter = new KeyConverter();
            grid.PreviewKeyDown += new KeyEventHandler(grid_PreviewKeyDown);
            grid.Sorted += new EventHandler<Infragistics.Windows.DataPresenter.Events.SortedEventArgs>(grid_Sorted);
        }

        /// <summary>
        /// If nothing is sorted, the first visible field is sorted ascending. Otherwise the first
        /// sort field and its direction are kept. In both cases any other sort fields are dropped,
        /// leaving exactly one sort description.
        /// </summary>
        private void SortInit() {
            string fieldName = "";
            ListSortDirection direction = ListSortDirection.Ascending;
            FieldLayout layout = grid.DefaultFieldLayout;

            if (layout.SortedFields.Count() == 0) {
                foreach (Field field in layout.Fields) {
                    if (field.Visibility == System.Windows.Visibility.Visible) {
                        fieldName = field.Name;
                        break;
                    }
                }
            }
            else {
                fieldName = layout.SortedFields[0].FieldName;
                direction = layout.SortedFields[0].Direction;
            }
            layout.SortedFields.Clear();
            layout.SortedFields.Add(new FieldSortDescription(fieldName, direction, false));
            sortColumn = fieldName;
        }


        /// <summary>
        /// Clearing here makes the next key start a fresh search in the newly sorted column.
        /// </summary>
        private void grid_Sorted(object sender, Infragistics.Windows.DataPresenter.Events.SortedEventArgs e) {
            sortColumn = e.SortDescription.FieldName;
            ClearTarget();
        }

        //Keypress search
        private void grid_PreviewKeyDown(object sender, KeyEventArgs e) {
            //Ignore if modified key
            if (Keyboard.Modifiers != ModifierKeys.Control && Keyboard.Modifiers != ModifierKeys.Alt && Keyboard.Modifiers != ModifierKeys.Windows) {
                // An empty grid is skipped because LocateRow starts from Records[0]. Auto-repeat
                // is skipped so that holding a key does not add the same character over and over.
                if (grid.Records.Count > 0 && !e.IsRepeat) {
                    bool charFound = false;
                    string keyValue = keyConverter.ConvertToString(e.Key);
                    if (keyValue.Length == 1) {
                        char[] chars = keyValue.ToCharArray(0, 1);
                        target += chars[0];
                        charFound = true;
                    }
                    else {
                        // Assumed found, and reset by the default branch for keys not listed
                        // below.
                        charFound = true;
                        switch (e.Key) {
                            case Key.Space:
                                target += " ";
                                break;
                            case Key.OemQuotes:
                                target += "'";
                                break;
                            case Key.OemMinus:
                                target += "-";
                                break;
                            case Key.OemPeriod:
                                target += ".";
                                break;
                            case Key.NumPad0:
                                target += "0";
                                break;
                            case Key.NumPad1:
                                target += "1";
                                break;
                            case Key.NumPad2:
                                target += "2";
                                break;
                            case Key.NumPad3:
                                target += "3";
                                break;
                            case Key.NumPad4:
                                target += "4";
                                break;
                            case Key.NumPad5:
                                target += "5";
                                break;
                            case Key.NumPad6:
                                target += "6";
                                break;
                            case Key.NumPad7:
                                target += "7";
                                break;
                            case Key.NumPad8:
                                target += "8";
                                break;
                            case Key.NumPad9:
                                target += "9";
                                break;
                            // Shift, pressed for a capital, neither adds to nor ends the search.
                            case Key.LeftShift:
                            case Key.RightShift:
                                return;
                            default:
                                charFound = false;
                                break;
                        }
                    }
                    if (charFound) {
                        // Each accepted key re-arms a one-shot countdown, so the prefix survives
                        // as long as keys arrive less than a second apart.
                        timer.Change(resetTimeout, Timeout.Infinite); //reset timer duration
                        LocateRow();
                        // Marking the key handled keeps the grid from also processing the typed
                        // character.
                        e.Handled = true;
                    }
                    else {
                        // Keys such as arrows reset the search but are left unhandled, so the grid
                        // still acts on them.
                        ClearTarget();
                    }
                }
            }
            else {
                ClearTarget();
            }
        }

        /// <summary>
        /// Runs on a thread-pool thread, so the prefix is cleared on the grid's UI thread.
        /// </summary>
        private static void timer_tick(object state) {
            XamDataGridSearch search = (XamDataGridSearch)state;
            search.grid.Dispatcher.BeginInvoke(new Action(search.ClearTarget));
        }

        private void ClearTarget() {
            this.target = "";
            // An infinite due time stops the timer; the period has no effect because the timer
            // never starts.
            timer.Change(Timeout.Infinite, resetTimeout);
        }

        /// <summary>
        /// Searches from the active record, or from the first record if none is active. The start
        /// record itself is tested first, so typing more letters keeps the current row while it
        /// still matches. The walk wraps around, and if no record matches after a full loop, the
        /// selection is left unchanged. Example, ascending: ABBOTT, ADAMS, BAKER with ADAMS active.
        /// Typing "B" fails on ADAMS and matches BAKER; typing "A" next makes "BA", which still
        /// matches BAKER.
        /// </summary>
        private void LocateRow() {
            Record record = null;

            string value;
            Record startRecord = null;

            record = grid.ActiveRecord;
            if (record == null) {
                record = grid.Records[0];
            }
            startRecord = record;
            
            do {
                // IsFilteredOut is nullable, so a null value counts as visible.
                if ((record as DataRecord).IsFilteredOut != true) {
                    // Values are upper-cased while the prefix is not; the match relies on key
                    // names being upper case, e.g. "AB" against "ABBOTT".
                    // An empty cell counts as an empty value.
                    value = ((record as DataRecord).Cells[sortColumn].Value ?? "").ToString().ToUpper();
                    // The length check keeps Substring in range when a value is shorter than the
                    // prefix.
                    if (value.Length >= target.Length && value.Substring(0, target.Length).Equals(target)) {
                        grid.SelectedItems.Records.Clear();
                        grid.ActiveRecord = record;
                        grid.SelectedItems.Records.Add(grid.ActiveRecord);
                        return;
                    }
                }
                // The walk steps forward through Records when the sort column is ascending and
                // backward for any other status, wrapping at either end.
                if (record.FieldLayout.Fields[sortColumn].SortStatus == Infragistics.Windows.Controls.SortStatus.Ascending) {
                    if (record.Index < grid.Records.Count - 1) {
                        record = grid.Records[record.Index + 1];
                    }
                    else {
                        record = grid.Records[0];
                    }
                }
                else {
                    if (record.Index > 0) {
                        record = grid.Records[record.Index - 1];
                    }
                    else {
                        record = grid.Records[grid.Records.Count - 1];
                    }
                }
            }
            while (record != startRecord);
        }
   }
}
