/*
 * Gives a worksheet column its 1-based position and its width; a column at position Hidden (0)
 * keeps width 0, whatever width is passed.
 */
namespace Speedskating.Reports.XLS
{
    public class ColumnDefinition
    {
        public const int Hidden = 0;

        public int Position { get; set; }
        public double Width { get; set; }

        public ColumnDefinition()
        {
            Position = Hidden;
            Width = 0;
        }

        public ColumnDefinition(int position, double width)
            : this ()
        {
            Position = position;
            if (position != Hidden)
                Width = width;
        }
    }
}
