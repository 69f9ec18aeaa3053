using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;

using OfficeOpenXml;
using OfficeOpenXml.Style;

namespace Speedskating.Reports.XLS {
    /// <summary>
    /// Base class for all Worksheet objects
    /// </summary>
    abstract class Worksheet {
        /// <summary>
        /// Collection of definitions for the columns in the grid
        /// </summary>
        protected Dictionary<string, ColumnDefinition> Columns;

        /// <summary>
        /// Competition information
        /// </summary>
        protected CompetitionInfo Competition { get; private set; }

        /// <summary>
        /// Date and time that the report was generated
        /// </summary>
        protected GenerationTime Generated { get; private set; }

        /// <summary>
        /// *.xlsx Excel Package
        /// </summary>
        protected ExcelPackage Package { get; private set; }

        /// <summary>
        /// Work sheet reference
        /// </summary>
        protected ExcelWorksheet XLSWorksheet { get; private set; }

        /// <summary>
        /// Name of the document
        /// </summary>
        protected string Name { get; private set; }

        /// <summary>
        /// Current row being worked on
        /// </summary>
        protected int Row { get; set; }


        /// <summary>
        /// Text Width
        /// </summary>
        protected const Double TimeWidth = 10;

        /// <summary>
        /// Text Width Constant
        /// </summary>
        protected const Double SkaterWidth = 40;

        /// <summary>
        /// Column Width constant for countries
        /// </summary>
        protected const Double CountryWidth = 6;

        /// <summary>
        /// Column Width constant for age levels
        /// </summary>
        protected const Double AgeClassWidth = 6;

        /// <summary>
        /// Column Width constant for records
        /// </summary>
        protected const Double RecordsWidth = 30;

        /// <summary>
        /// Column Width constant for ordinals
        /// </summary>
        protected const Double OrdinalWidth = 5;

        /// <summary>
        /// Column Width constant for distances
        /// </summary>
        protected const Double DistanceWidth = 10;

        /// <summary>
        /// Column Width constant for the location
        /// </summary>
        protected const Double LocationWidth = 30;

        /// <summary>
        /// Column Width constant for the date
        /// </summary>
        protected const Double DateWidth = 20;

        /// <summary>
        /// Column Width constant for points
        /// </summary>
        protected const Double PointsWidth = 10;

        /// <summary>
        /// Column Width constant for the competition
        /// </summary>
        protected const Double CompetitionWidth = 30;


        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="package">XLS File</param>
        /// <param name="competition">Competition Info</param>
        /// <param name="generated">Generated date & time</param>
        /// <param name="name">Worksheet name</param>
        public Worksheet(ExcelPackage package, CompetitionInfo competition, GenerationTime generated, string name) {
            Package = package;
            Competition = competition;
            Generated = generated;
            Name = name;
        }


        /// <summary>
        /// Create the definitions for the columns in the work sheet.
        /// Implemented by the children of this class
        /// </summary>
        protected virtual void DefineColumns() {
            // Columns is created lazily and cleared on later calls, so a repeated call rebuilds
            // the definitions instead of adding duplicate keys.
            if (Columns == null) {
                Columns = new Dictionary<string, ColumnDefinition>();
            } else {
                Columns.Clear();
            }
        }

        /// <summary>
        /// Set column widths defined for the gride based on their definition
        /// </summary>
        protected void SetColumnWidths() {
            // Every definition is visited, but those with Position 0 are skipped in
            // SetColumnWidth.
            foreach (KeyValuePair<string, ColumnDefinition> column in Columns) {
                SetColumnWidth(column.Value);
            }
        }

        /// <summary>
        /// Set the width of a column if its been defined
        /// </summary>
        /// <param name="column">Column definition</param>
        protected void SetColumnWidth(ColumnDefinition column) {
            // Position 0 marks a column that is not in this sheet; EPPlus columns are 1-based, so
            // passing 0 to Column() would be invalid rather than a no-op.
            if (column.Position != ColumnDefinition.Hidden)
                XLSWorksheet.Column(column.Position).Width = column.Width;
        }


        /// <summary>
        /// Write the grid
        /// </summary>
        public virtual void Write() {
            // The sheet must exist before DefineColumns and SetColumnWidths, because widths are
            // applied through XLSWorksheet. Add throws if the workbook already has a sheet with
            // this Name, so Write can run only once per sheet.
            XLSWorksheet = Package.Workbook.Worksheets.Add(Name);
            // Subclasses override this to fill Columns; they should call the base first, because
            // the base clears the dictionary and anything added before it would be lost.
            DefineColumns();
            SetColumnWidths();

            // Headers
            Row = 1;
            // PageHeader returns a row count, not a row number, so Row becomes 1 + 4 = 5, the
            // first free row for the table. Overrides of Write should call the base and continue
            // from Row.
            Row += PageHeader(Row);
        }

        /// <summary>
        /// Write the worksheets headers
        /// </summary>
        /// <param name="row">Row to began writing on</param>
        /// <returns>Number of rows slots taken up by the column headers</returns>
        protected int PageHeader(int row) {
            WriteCell(row, 1, Competition.Name);
            // The competition name goes in column A only; a long name spills visually into the
            // empty cells to its right and is not merged.
            StyleCell(row, 1, new CellStyle(18f, true, Color.DarkBlue));
            row++;
            WriteCell(row, 1, Competition.Venue);
            StyleCell(row, 1, new CellStyle(14, false, Color.DarkRed));
            row++;
            WriteCell(row, 1, Competition.Date);
            // Three lines are written (name, venue, date) but 4 is returned, so with Row starting
            // at 1 the caller's next row is 5 and one blank row separates the header from the
            // table.
            return 4;
        }

        /// <summary>
        /// Writes a page footer at the given row, assumption is that the footer is
        /// written from left to right.
        /// </summary>
        /// <param name="row">Row the footer starts on</param>
        public int PageFooter(int row) {
            row++; // leave a space between the tables
            WriteCell(row, 1, Generated.ToString());

            // One blank row plus the timestamp row; row was already advanced locally, but the
            // caller only sees this count, so it must add 2 to its own row to get past the footer.
            return 2; // return the number of rows taken
        }


        /// <summary>
        /// Write a value to the designated cell
        /// </summary>
        /// <param name="row">Row</param>
        /// <param name="col">Column</param>
        /// <param name="value">Value</param>
        protected void WriteCell(int row, int col, string value) {
            XLSWorksheet.Cells[row, col].Value = value;
        }

        /// <summary>
        /// Write a value to the cell
        /// </summary>
        /// <param name="row">Row</param>
        /// <param name="col">Col</param>
        /// <param name="value">Value</param>
        protected void WriteCell(int row, int col, uint value) {
            XLSWorksheet.Cells[row, col].Value = value;
        }

        /// <summary>
        /// Write a cell based on the column definition
        /// </summary>
        /// <param name="row">Row</param>
        /// <param name="colDef">Column Definition</param>
        /// <param name="value">Value</param>
        protected void WriteCell(int row, ColumnDefinition colDef, string value) {
            // A column with Position 0 is silently skipped, so subclasses can write every field
            // unconditionally and let the definitions decide which ones appear.
            if (colDef.Position != ColumnDefinition.Hidden)
                WriteCell(row, colDef.Position, value);
        }

        /// <summary>
        /// Write a Cell based on the column definition
        /// </summary>
        /// <param name="row">Row</param>
        /// <param name="colDef">Column definition</param>
        /// <param name="value">Value</param>
        protected void WriteCell(int row, ColumnDefinition colDef, uint value) {
            // Same skip rule as the string overload; the uint value is stored as a number, so
            // Excel can sort and sum it.
            if (colDef.Position != ColumnDefinition.Hidden)
                WriteCell(row, colDef.Position, value);
        }

        /// <summary>
        /// Apply the specified style to the cell
        /// </summary>
        /// <param name="row">Row</param>
        /// <param name="col">Column</param>
        /// <param name="style">Cell Style</param>
        protected void StyleCell(int row, int col, CellStyle style) {
            // A size of 0 or less means keep the sheet's default font size.
            if (style.Size > 0)
                XLSWorksheet.Cells[row, col].Style.Font.Size = style.Size;

            // EPPlus ignores a background colour unless the fill pattern is set first, so the
            // pattern is set to Solid before SetColor.
            if (style.Background != null) {
                XLSWorksheet.Cells[row, col].Style.Fill.PatternType = ExcelFillStyle.Solid;
                XLSWorksheet.Cells[row, col].Style.Fill.BackgroundColor.SetColor((Color) style.Background);
            }

            if (style.Color != null)
                XLSWorksheet.Cells[row, col].Style.Font.Color.SetColor((Color) style.Color);

            // Bold is always assigned, so a style with Bold false will also clear bold already on
            // the cell.
            XLSWorksheet.Cells[row, col].Style.Font.Bold = style.Bold;

            // Each border side is applied only when it is set, so a null side keeps whatever
            // border the cell already has.
            if (style.BorderBottom != null)
                XLSWorksheet.Cells[row, col].Style.Border.Bottom.Style = (ExcelBorderStyle) style.BorderBottom;

            if (style.BorderLeft != null)
                XLSWorksheet.Cells[row, col].Style.Border.Left.Style = (ExcelBorderStyle) style.BorderLeft;

            if (style.BorderTop != null)
                XLSWorksheet.Cells[row, col].Style.Border.Top.Style = (ExcelBorderStyle) style.BorderTop;

            if (style.BorderRight != null)
                XLSWorksheet.Cells[row, col].Style.Border.Right.Style = (ExcelBorderStyle) style.BorderRight;
        }

        /// <summary>
        /// Apply the specified style to the cell
        /// </summary>
        /// <param name="row">Row</param>
        /// <param name="colDef">Column Definition</param>
        /// <param name="style">Cell Style</param>
        protected void StyleCell(int row, ColumnDefinition colDef, CellStyle style) {
            // Styling follows the same Position 0 skip rule as writing, so a hidden column gets
            // neither value nor style.
            if (colDef.Position != ColumnDefinition.Hidden)
                StyleCell(row, colDef.Position, style);
        }

        /// <summary>
        /// Apply the specified style to the cells
        /// </summary>
        /// <param name="startRow">Start Row inclusive</param>
        /// <param name="startCol">Start Column inclusive</param>
        /// <param name="endRow">End Row Inclusive</param>
        /// <param name="endCol">End Column inclusive</param>
        /// <param name="style">Cell Style</param>
        protected void StyleRange(int startRow, int startCol, int endRow, int endCol, CellStyle style) {
            // The indices are 1-based and inclusive on both ends. For example, (5, 1, 5, 3) covers
            // A5:C5.
            using (ExcelRange range = XLSWorksheet.Cells[startRow, startCol, endRow, endCol]) {
                if (style.Size > 0)
                    range.Style.Font.Size = style.Size;

                if (style.Background != null) {
                    // As in StyleCell, the Solid pattern must come before the colour, or the
                    // background does not show.
                    range.Style.Fill.PatternType = ExcelFillStyle.Solid;
                    range.Style.Fill.BackgroundColor.SetColor((Color) style.Background);
                }

                if (style.Color != null)
                    range.Style.Font.Color.SetColor((Color) style.Color);

                // Bold is assigned to the whole range unconditionally, just like in StyleCell.
                range.Style.Font.Bold = style.Bold;

                if (style.BorderBottom != null)
                    range.Style.Border.Bottom.Style = (ExcelBorderStyle) style.BorderBottom;

                if (style.BorderLeft != null)
                    range.Style.Border.Left.Style = (ExcelBorderStyle) style.BorderLeft;

                if (style.BorderTop != null)
                    range.Style.Border.Top.Style = (ExcelBorderStyle) style.BorderTop;

                if (style.BorderRight != null)
                    range.Style.Border.Right.Style = (ExcelBorderStyle) style.BorderRight;
            }
        }
    }
}
