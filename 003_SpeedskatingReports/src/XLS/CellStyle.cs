/*
 * Bundles the formatting a worksheet applies to a cell or range: font size, bold, font colour,
 * background colour and one border style per side. Colours and borders are nullable and default to
 * null; size defaults to 0 and bold to false.
 */
using System.Drawing;
using OfficeOpenXml.Style;

namespace Speedskating.Reports.XLS
{
    public class CellStyle
    {
        public float Size { get; set; }
        public Color? Color { get; set; }
        public bool Bold { get; set; }
        public Color? Background { get; set; }

        public ExcelBorderStyle? BorderBottom { get; set; }
        public ExcelBorderStyle? BorderLeft { get; set; }
        public ExcelBorderStyle? BorderTop { get; set; }
        public ExcelBorderStyle? BorderRight { get; set; }

        public CellStyle()
        {
            Size = 0;
            Color = null;
            Bold = false;
            Background = null;
            BorderBottom = null;
            BorderLeft = null;
            BorderTop = null;
            BorderRight = null;
        }

        /// <summary>
        /// Every parameter is optional, so named arguments set only the wanted parts; new
        /// CellStyle(bold: true, background: LightGray) keeps size 0 and all borders null.
        /// </summary>
        public CellStyle(float size = 0, bool bold = false, Color? color = null, Color? background = null, ExcelBorderStyle? borderBottom = null, ExcelBorderStyle? borderLeft = null, ExcelBorderStyle? borderTop = null, ExcelBorderStyle? borderRight = null)
            : this()
        {
            Size = size;
            Bold = bold;
            Color = color;
            Background = background;
            BorderBottom = borderBottom;
            BorderLeft = borderLeft;
            BorderTop = borderTop;
            BorderRight = borderRight;
        }
    }
}
