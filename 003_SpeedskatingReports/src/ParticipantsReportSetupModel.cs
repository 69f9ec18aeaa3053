/*
 * Settings model for the participants report. It exposes two switches to a bound view and raises
 * PropertyChanged when one changes. Save builds a ParticipantsReportInfo from the switches, asks
 * the user for a target file, clears any existing file there and writes the Excel workbook.
 */
using System.IO;

using OfficeOpenXml;

using Microsoft.Win32;
using Data = Speedskating.Data;
using UI = Speedskating.UI;

namespace Speedskating.Reports
{
    public class ParticipantsReportSetupModel : ReportSetupModel
    {
        /// <summary>
        /// These fields are static, so the choices are shared by every instance and carry over to
        /// the next setup model created in the same process.
        /// </summary>
        static bool showDoB = true;
        static bool individualDistances = true;

        public ParticipantsReportSetupModel(Data.Competition competition, string competitionFilePath, ReportConfig config)
            : base (competition, competitionFilePath, config) { }

        public bool ShowDoB
        {
            get
            {
			    return showDoB;
            }
            set
            {
                if (showDoB != value)
                {
                    showDoB = value;
                    OnPropertyChanged("ShowDoB");
                }
            }
        }
        
        public bool IndividualDistances
        {
            get
            {
                return individualDistances;
            }
            set
            {
                if (individualDistances != value)
                {
                    individualDistances = value;
                    OnPropertyChanged("IndividualDistances");
                }
            }
        }

        public override void Save()
        {
            // The report data, including its generation time, is built before the file dialog
            // opens, so the time stamp reflects when Save was called rather than when the user
            // confirmed.
            ParticipantsReportInfo info = new ParticipantsReportInfo(Competition, Config, ShowDoB, IndividualDistances);

            string filename;
            Format fileFormat;
            FileInfo f;

            if (SelectFile("Participants", out filename, out fileFormat))
            {
                // Only Excel output is produced; a PDF choice writes nothing and leaves any old
                // file in place.
                if (fileFormat == Format.Excel && OpenFile(filename, out f))
                {
                    XLS.ParticipantsReport report = new XLS.ParticipantsReport(f, info);
                    report.Generate();
                }
            }
        }
    }
}
