/*
 * Tests for the Excel participants report and for seed-time formatting. A sample competition with
 * three ladies, one of them without a seed time, and one man is written to a temporary xlsx file.
 * The file is read back into memory through EPPlus and deleted, and then sheet names and cell
 * texts are checked under both report options. The last test feeds Times.FormatXLSTime well-formed
 * and malformed time strings.
 */
using System;
using System.IO;
using System.Linq;
using OfficeOpenXml;
using Speedskating.Data;
using Speedskating.Reports;
using Speedskating.Reports.XLS;
using Xunit;

namespace Speedskating.Tests
{
    public class ReportTests
    {
        private static Competition SampleCompetition()
        {
            SkaterList skaters = new SkaterList(new AgeClass(), new DateTime(2011, 2, 5));
            Competition c = new Competition(skaters);
            c.Name = "Cup";
            c.StartDate = new DateTime(2011, 2, 5);
            // The ladies' 3000m is switched off, so the expected sheets lack "Ladies 3000m" while
            // the men keep theirs.
            c.LadiesDistances.m3000 = false;
            string[] ladies = { "Anna", "Berit", "Carla" };
            // Berit's empty time shows as "NT" and puts her last on the distance sheet.
            string[] times = { "40.10", "", "39.50" };
            for (int i = 0; i < ladies.Length; i++)
            {
                Participant p = c.CreateNewParticipant(false);
                p.FamilyName = ladies[i];
                p.DateOfBirth = new DateTime(1995, 3, 1);
                p.SeedTimes.m500.Time = times[i];
                c.Ladies.Add(p);
            }
            // The man has no seed times or date of birth; he only makes the Men sheets appear.
            Participant man = c.CreateNewParticipant(true);
            man.FamilyName = "Dirk";
            c.Men.Add(man);
            return c;
        }

        private static ExcelPackage Generate(Competition c, bool showDoB, bool individualDistances)
        {
            // A unique name keeps concurrent runs from overwriting each other's report.
            FileInfo file = new FileInfo(Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N") + ".xlsx"));
            new ParticipantsReport(file, new ParticipantsReportInfo(c, new ReportConfig(), showDoB, individualDistances)).Generate();
            // Loading the bytes into memory lets the file be deleted at once while the package
            // stays usable; the caller disposes it.
            ExcelPackage package = new ExcelPackage(new MemoryStream(File.ReadAllBytes(file.FullName)));
            file.Delete();
            return package;
        }

        [Fact]
        public void ReportHasSummaryAndDistanceSheets()
        {
            using (ExcelPackage package = Generate(SampleCompetition(), true, true))
            {
                // The expected order is one summary sheet per gender, then one sheet per enabled
                // distance, ladies first.
                Assert.Equal(new[] { "Ladies", "Men", "Ladies 500m", "Ladies 1000m", "Ladies 1500m", "Ladies 5000m",
                                     "Men 500m", "Men 1000m", "Men 1500m", "Men 3000m", "Men 5000m", "Men 10000m" },
                             package.Workbook.Worksheets.Select(w => w.Name));

                ExcelWorksheet summary = package.Workbook.Worksheets["Ladies"];
                Assert.Equal("Cup", summary.Cells[1, 1].Text);
                // Row 7 holds the headers and participants start on row 8; with the date of birth
                // shown in column 5, the 500m column is 6.
                Assert.Equal("Date of Birth", summary.Cells[7, 5].Text);
                Assert.Equal("500m", summary.Cells[7, 6].Text);
                // The name cell joins family and given name with ", ", so an empty given name
                // leaves "Anna, ".
                Assert.Equal("Anna, ", summary.Cells[8, 2].Text);
                Assert.Equal("00:40.10", summary.Cells[8, 6].Text);

                ExcelWorksheet distance = package.Workbook.Worksheets["Ladies 500m"];
                // Sorted fastest first: 39.50 (Carla), then 40.10 (Anna), then Berit, who has no
                // time.
                Assert.Equal(new[] { "Carla, ", "Anna, ", "Berit, " }, Enumerable.Range(8, 3).Select(r => distance.Cells[r, 2].Text));
                Assert.Equal(new[] { "00:39.50", "00:40.10", "NT" }, Enumerable.Range(8, 3).Select(r => distance.Cells[r, 5].Text));
            }
        }

        [Fact]
        public void ReportOptionsMoveColumnsAndDropDistanceSheets()
        {
            using (ExcelPackage package = Generate(SampleCompetition(), false, false))
            {
                Assert.Equal(new[] { "Ladies", "Men" }, package.Workbook.Worksheets.Select(w => w.Name));
                ExcelWorksheet summary = package.Workbook.Worksheets["Ladies"];
                // Without the date-of-birth column, 500m moves left from column 6 to column 5.
                Assert.Equal("500m", summary.Cells[7, 5].Text);
                Assert.Equal("00:40.10", summary.Cells[8, 5].Text);
            }
        }

        [Fact]
        public void FormatXLSTimeNormalisesOrRejects()
        {
            // Seconds over a minute are split out: 75.5 becomes 1 minute 15.5 seconds, padded to
            // "01:15.50".
            Assert.Equal("01:15.50", Times.FormatXLSTime("75.5"));
            Assert.Equal("01:15.20", Times.FormatXLSTime("1:15.20"));
            // A comma is accepted as the decimal separator.
            Assert.Equal("00:38.51", Times.FormatXLSTime("38,51"));
            // A third decimal is cut off, not rounded: ".209" gives ".20".
            Assert.Equal("01:15.20", Times.FormatXLSTime("1:15.209"));
            // All of these must give "NT": null or blank, whole seconds with no decimals, a
            // one-digit seconds part, 60 minutes, 60 seconds, 100 seconds, a trailing dot,
            // letters, several dots and four decimals.
            foreach (string bad in new[] { null, " ", "38", "1:7.5", "60:00.00", "1:60.00", "100.00", "38.", "3a.10", "1.2.3.4", "38.1234" })
                Assert.Equal("NT", Times.FormatXLSTime(bad));
        }
    }
}
