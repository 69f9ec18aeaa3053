/*
 * Builds the participants workbook from a ParticipantsReportInfo, adding sheets in a fixed order.
 * First come a ladies summary and a men summary. Then, when IndividualDistances is set, it adds
 * one ladies sheet for each distance the ladies' set enables, followed by the men's, each run in
 * Distance enum order. A gender with no participants gets neither a summary nor distance sheets.
 * When both genders are empty, Generate returns before any package is opened, so no workbook is
 * written.
 */
using System;
using System.IO;
using System.Linq;

using OfficeOpenXml;

using Data = Speedskating.Data;

namespace Speedskating.Reports.XLS
{
    public class ParticipantsReport : Report
    {
        ParticipantsReportInfo ReportInfo { get; set; }

        public ParticipantsReport(FileInfo outFile, ParticipantsReportInfo reportInfo)
            : base(outFile, reportInfo.Competition, reportInfo.Generated)
        {
            ReportInfo = reportInfo;
        }

        public override void Generate()
        {
            // Otherwise the base Generate opens the package, calls WriteSpreadsheet and saves.
            if ((ReportInfo.Ladies.Count > 0) || (ReportInfo.Men.Count > 0))
                base.Generate();
        }

        protected override void  WriteSpreadsheet()
        {
            Package.Workbook.Properties.Title = "Participants";

            // Each summary sheet receives its gender's distance set, which decides its time
            // columns, together with the shared ShowDoB switch.
            if (ReportInfo.Ladies.Count() > 0)
            {
                // Ladies Summary
                ParticipantsSummaryWorksheet worksheetLadies = new ParticipantsSummaryWorksheet(Package, Competition, Generated, "Ladies", ReportInfo.Ladies, ReportInfo.SeedDates, ReportInfo.ShowDoB, ReportInfo.LadiesDistances);
                // Write fills its sheet in the shared package; the base Generate saves the package
                // only after every sheet is written.
                worksheetLadies.Write();
            }

            if (ReportInfo.Men.Count > 0)
            {
                // Men Summary
                ParticipantsSummaryWorksheet worksheetMen = new ParticipantsSummaryWorksheet(Package, Competition, Generated, "Men", ReportInfo.Men, ReportInfo.SeedDates, ReportInfo.ShowDoB, ReportInfo.MensDistances);
                worksheetMen.Write();
            }

            if (ReportInfo.IndividualDistances)
            {
                // Ladies by distance
                if (ReportInfo.Ladies.Count() > 0)
                {
                    // Every Distance value is checked, and the gender's distance set, indexed by
                    // that value, decides whether a sheet is written.
                    foreach (Data.Speedskating.Distance d in Enum.GetValues(typeof(Data.Speedskating.Distance)))
                    {
                        if (ReportInfo.LadiesDistances[d])
                        {
                            // Sheet names are "Ladies " or "Men " followed by the DistanceString
                            // entry for the distance.
                            ParticipantsDistanceWorksheet worksheetLadies = new ParticipantsDistanceWorksheet(
                                Package,
                                Competition,
                                Generated,
                                "Ladies " + Data.Speedskating.DistanceString[(int)d],
                                ReportInfo.Ladies,
                                ReportInfo.SeedDates,
                                d);
                            worksheetLadies.Write();
                        }
                    }
                }

                // Men by distance
                if (ReportInfo.Men.Count() > 0)
                {
                    foreach (Data.Speedskating.Distance d in Enum.GetValues(typeof(Data.Speedskating.Distance)))
                    {
                        if (ReportInfo.MensDistances[d])
                        {
                            ParticipantsDistanceWorksheet worksheetMen = new ParticipantsDistanceWorksheet(
                                Package,
                                Competition,
                                Generated,
                                "Men " + Data.Speedskating.DistanceString[(int)d],
                                ReportInfo.Men,
                                ReportInfo.SeedDates,
                                d);
                            worksheetMen.Write();
                        }
                    }
                }
            }
        }
    }
}
