// Stand-in for the Infragistics WPF controls (not the vendor's code): the filter conditions and
// sort status that the participant list's grids use, written from their callers.
using System;
using System.Collections.ObjectModel;
using System.Globalization;
using System.Linq;
using System.Windows.Markup;

[assembly: XmlnsDefinition("http://infragistics.com/DataPresenter", "Infragistics.Windows.DataPresenter")]
[assembly: XmlnsDefinition("http://infragistics.com/Editors", "Infragistics.Windows.Editors")]

namespace Infragistics.Windows.Controls
{
    public enum SortStatus { NotSorted, Ascending, Descending }

    public enum LogicalOperator { And, Or }

    public enum ComparisonOperator { Equals }

    /// <summary>
    /// Compares a cell value with a fixed value. Values are compared by their invariant text, so
    /// an int 1 matches a byte 1.
    /// </summary>
    public class ComparisonCondition
    {
        public ComparisonCondition(ComparisonOperator op, object value)
        {
            Operator = op;
            Value = value;
        }

        public ComparisonOperator Operator { get; private set; }
        public object Value { get; private set; }

        public bool IsMatch(object value)
        {
            return Convert.ToString(value, CultureInfo.InvariantCulture) == Convert.ToString(Value, CultureInfo.InvariantCulture);
        }
    }

    /// <summary>
    /// Conditions joined by LogicalOperator; an empty group matches everything.
    /// </summary>
    public class ConditionGroup : Collection<ComparisonCondition>
    {
        public LogicalOperator LogicalOperator { get; set; }

        public bool IsMatch(object value)
        {
            if (Count == 0)
                return true;
            if (LogicalOperator == LogicalOperator.Or)
                return this.Any(c => c.IsMatch(value));
            return this.All(c => c.IsMatch(value));
        }
    }
}
