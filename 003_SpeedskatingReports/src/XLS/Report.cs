/*
 * Base for Excel reports: Generate creates an EPPlus package on the output file, sets the author,
 * has the subclass fill it through WriteSpreadsheet and saves it. A null output file, as OpenFile
 * gives on failure, makes Generate do nothing.
 */
using System.IO;

using OfficeOpenXml;
using Reports = Speedskating.Reports;

namespace Speedskating.Reports.XLS
{
    public abstract class Report
    {
        FileInfo OutFile { get; set; }
        protected Reports.CompetitionInfo Competition { get; private set; }
        protected Reports.GenerationTime Generated { get; private set; }

        /// <summary>
        /// Set only inside Generate; subclasses can use it only during WriteSpreadsheet, because it
        /// is disposed afterwards.
        /// </summary>
        protected ExcelPackage Package { get; private set; }

        public Report(FileInfo outFile, Reports.CompetitionInfo competition, Reports.GenerationTime generated)
        {
            OutFile = outFile;
            Competition = competition;
            Generated = generated;
        }

        public virtual void Generate()
        {
            if (OutFile != null)
            {
                // The package is disposed after saving, or after a failure while writing.
                using (Package = new ExcelPackage(OutFile))
                {
                    Package.Workbook.Properties.Author = "ice-timing.example";

                    WriteSpreadsheet();
                    Package.Save();
                }
            }
        }

        protected abstract void WriteSpreadsheet();
    }
}
