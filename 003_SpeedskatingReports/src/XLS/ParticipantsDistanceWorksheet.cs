/*
 * Writes one sheet for one gender and one distance, listing every participant of that gender. Each
 * row holds number, name, country and age class, then the distance's seed record: formatted time,
 * location, date and competition name. Rows are sorted by formatted seed time. Above them sit a
 * title and a frozen column header row; an auto-filter spans header and data, and a page footer
 * follows.
 */
using System.Collections.Generic;
using System.Linq;

using OfficeOpenXml;

using Data = Speedskating.Data;
using Reports = Speedskating.Reports;

namespace Speedskating.Reports.XLS
{
    class ParticipantsDistanceWorksheet : Worksheet
    {
        List<Reports.ParticipantInfo> Participants;
        string SeedDates { get; set; }
        Data.Speedskating.Distance Distance { get; set; }

        public ParticipantsDistanceWorksheet(
            ExcelPackage package,
            Reports.CompetitionInfo competition,
            Reports.GenerationTime generated,
            string name,
            List<Reports.ParticipantInfo> participants,
            string seedDates,
            Data.Speedskating.Distance distance)
            : base (package, competition, generated, name)
        {
            Participants = participants;
            SeedDates = seedDates;
            Distance = distance;
        }

        public override void Write()
        {
            base.Write();
            Row += WriteHeader(Row);

            // WriteHeader leaves Row just below the column header row, so Row-1 is that header
            // row; with the title at row R, the headers are at R+2 and firstRow is R+2.
            int firstRow = Row-1;

            // FormatXLSTime yields fixed-width mm:ss.hh text, so text order follows time order,
            // and the NT given for an invalid time sorts after times that start with digits.
            foreach (Reports.ParticipantInfo p in Participants.OrderBy(p => Reports.Times.FormatXLSTime(p.SeedTime(Distance).Time)))
            {
                Row += WriteParticipant(Row, p);
            }

            // Apply AutoFilter to detail
            XLSWorksheet.Cells[firstRow, 1, Row - 1, Columns["Competition"].Position].AutoFilter = true;

            Row += PageFooter(Row);
        }

        int WriteParticipant(int row, Reports.ParticipantInfo p)
        {
            WriteCell(row, Columns["Number"], p.Number);
            WriteCell(row, Columns["Name"], p.Name);
            WriteCell(row, Columns["Country"], p.Abbrev);
            WriteCell(row, Columns["AgeClass"], p.AgeClass);

            WriteCell(row, Columns["Time"], Reports.Times.FormatXLSTime(p.SeedTime(Distance).Time));
            WriteCell(row, Columns["Location"], p.SeedTime(Distance).Location);
            WriteCell(row, Columns["Date"], p.SeedTime(Distance).Date);
            WriteCell(row, Columns["Competition"], p.SeedTime(Distance).Name);

            return 1;
        }

        int WriteHeader(int row)
        {
            int row0 = row;
            
            // Write header
            WriteCell(row, 1, Name + " - Seed Times (" + SeedDates + ")");
            StyleCell(row, 1, new CellStyle(14, true));
            row += 2;

            WriteCell(row, Columns["Name"], "Name");
            WriteCell(row, Columns["Time"], "Time");
            WriteCell(row, Columns["Location"], "Location");
            WriteCell(row, Columns["Date"], "Date");
            WriteCell(row, Columns["Competition"], "Competition");

            // Apply Column Header Style
            StyleRange(row,
                1, row,
                Columns["Competition"].Position, new CellStyle(bold: true, background: System.Drawing.Color.LightGray));
            // Row now points below the headers, so FreezePanes(row, 1) freezes every row above it
            // and no columns.
            row++;

            // Freeze first rows to be visible in column auto filter mode
            XLSWorksheet.View.FreezePanes(row, 1);

            // Returns the number of rows used: title, blank line and column headers, which is 3.
            return (row - row0);
        }
        
        protected override void DefineColumns()
        {
 	        base.DefineColumns();

            int col = 1;
            Columns.Add("Number", new ColumnDefinition(col++, OrdinalWidth));
            Columns.Add("Name", new ColumnDefinition(col++, SkaterWidth));
            Columns.Add("Country", new ColumnDefinition(col++, CountryWidth));
            Columns.Add("AgeClass", new ColumnDefinition(col++, AgeClassWidth));
            Columns.Add("Time", new ColumnDefinition(col++, TimeWidth));
            Columns.Add("Location", new ColumnDefinition(col++, LocationWidth));
            Columns.Add("Date", new ColumnDefinition(col++, DateWidth));
            // Competition is added last, so its position is the right edge used by the header
            // styling and by the auto-filter.
            Columns.Add("Competition", new ColumnDefinition(col++, CompetitionWidth));
        }


    }
}
