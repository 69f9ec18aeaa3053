/*
 * Writes one summary sheet per gender, listing every participant in list order. Each row holds
 * number, name, country, age class, the birth date when ShowDoB is set, and a formatted seed time
 * for each distance the competition holds. DefineColumns numbers only the shown columns
 * consecutively and gives the others a hidden definition. LastColumn records the rightmost shown
 * column, which bounds the header styling and the auto-filter.
 */
using System;
using System.Collections.Generic;

using OfficeOpenXml;

using Data = Speedskating.Data;
using Reports = Speedskating.Reports;

namespace Speedskating.Reports.XLS
{
    class ParticipantsSummaryWorksheet : Worksheet
    {
        List<Reports.ParticipantInfo> Participants;
        string SeedDates { get; set; }
        bool ShowDoB { get; set; }
        Data.CompetitionDistances Distances { get; set; }
        ColumnDefinition LastColumn;

        public ParticipantsSummaryWorksheet(
            ExcelPackage package,
            Reports.CompetitionInfo competition,
            Reports.GenerationTime generated,
            string name,
            List<Reports.ParticipantInfo> participants,
            string seedDates,
            bool showDoB,
            Data.CompetitionDistances distances)
            : base(package, competition, generated, name)
        {
            Participants = participants;
            SeedDates = seedDates;
            ShowDoB = showDoB;
            Distances = distances;
        }

        public override void Write()
        {
            base.Write();
            Row += WriteHeader(Row);

            // WriteHeader leaves Row just below the column header row, so Row-1 puts the filter's
            // first row on the headers.
            int firstRow = Row-1;

            foreach (Reports.ParticipantInfo p in Participants)
            {
                Row += WriteParticipant(Row, p);
            }

            // Apply AutoFilter to detail
            XLSWorksheet.Cells[firstRow, 1, Row - 1, LastColumn.Position].AutoFilter = true;

            Row += PageFooter(Row);
        }

        int WriteHeader(int row)
        {
            int row0 = row;
            
            // Write header
            WriteCell(row, 1, Name + " - Seed Times (" + SeedDates + ")");
            StyleCell(row, 1, new CellStyle(14, true));
            row += 2;

            WriteCell(row, Columns["Name"], "Name");
            // The birth-date label is written even when that column is hidden; distance labels are
            // written only for enabled distances, and each uses the distance text as both key and
            // label.
            WriteCell(row, Columns["DoB"], "Date of Birth");

            foreach (Data.Speedskating.Distance d in Enum.GetValues(typeof(Data.Speedskating.Distance)))
            {
                if (Distances[d])
                    WriteCell(row, Columns[Data.Speedskating.DistanceString[(int)d]], Data.Speedskating.DistanceString[(int)d]);
            }

            // Apply Column Header Style
            StyleRange(row,
                1, row,
                LastColumn.Position, new CellStyle(bold: true, background: System.Drawing.Color.LightGray));
            // Rows above row are frozen and no columns are, so the title and headers stay visible
            // while filtering.
            row++;

            // Freeze first rows to be visible in column auto filter mode
            XLSWorksheet.View.FreezePanes(row, 1);

            return (row - row0);
        }
        
        int WriteParticipant(int row, Reports.ParticipantInfo p)
        {
            WriteCell(row, Columns["Number"], p.Number);
            WriteCell(row, Columns["Name"], p.Name);
            WriteCell(row, Columns["Country"], p.Abbrev);
            WriteCell(row, Columns["AgeClass"], p.AgeClass);
            // All six distance times and the birth date are written without checking visibility;
            // the lookups succeed because DefineColumns adds a hidden definition for every unused
            // key.
            WriteCell(row, Columns["DoB"], p.DateOfBirth);
            WriteCell(row, Columns["500m"], Reports.Times.FormatXLSTime(p.SeedTime(Data.Speedskating.Distance.m500).Time));
            WriteCell(row, Columns["1000m"], Reports.Times.FormatXLSTime(p.SeedTime(Data.Speedskating.Distance.m1000).Time));
            WriteCell(row, Columns["1500m"], Reports.Times.FormatXLSTime(p.SeedTime(Data.Speedskating.Distance.m1500).Time));
            WriteCell(row, Columns["3000m"], Reports.Times.FormatXLSTime(p.SeedTime(Data.Speedskating.Distance.m3000).Time));
            WriteCell(row, Columns["5000m"], Reports.Times.FormatXLSTime(p.SeedTime(Data.Speedskating.Distance.m5000).Time));
            WriteCell(row, Columns["10000m"], Reports.Times.FormatXLSTime(p.SeedTime(Data.Speedskating.Distance.m10000).Time));

            return 1;
        }

        protected override void DefineColumns()
        {
 	        base.DefineColumns();

            int col = 1;
            Columns.Add("Number", new ColumnDefinition(col++, OrdinalWidth));
            Columns.Add("Name", new ColumnDefinition(col++, SkaterWidth));
            Columns.Add("Country", new ColumnDefinition(col++, CountryWidth));
            Columns.Add("AgeClass", new ColumnDefinition(col++, AgeClassWidth));

            // The hidden DoB definition keeps Columns["DoB"] valid for the lookups in WriteHeader
            // and WriteParticipant.
            if (ShowDoB)
                Columns.Add("DoB", new ColumnDefinition(col++, DateWidth));
            else
                Columns.Add("DoB", new ColumnDefinition());
            // LastColumn starts at DoB and moves to each enabled distance in turn. Example: with
            // ShowDoB off and only the first two distances enabled, Number to AgeClass take
            // positions 1 to 4 and DoB stays hidden. The two distances get 5 and 6, and LastColumn
            // is the one at 6.
            LastColumn = Columns["DoB"];

            foreach (Data.Speedskating.Distance d in Enum.GetValues(typeof(Data.Speedskating.Distance)))
            {
                if (Distances[d])
                {
                    Columns.Add(Data.Speedskating.DistanceString[(int)d], new ColumnDefinition(col++, DistanceWidth));
                    LastColumn = Columns[Data.Speedskating.DistanceString[(int)d]];
                }
                else
                    Columns.Add(Data.Speedskating.DistanceString[(int)d], new ColumnDefinition());
            }
        }
    }
}
