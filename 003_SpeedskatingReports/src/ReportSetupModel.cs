/*
 * Base view model for report setup: it holds the competition, the competition's file path and the
 * report configuration, and subclasses implement Save. A subclass's Save uses SelectFile to pick a
 * target and format, then OpenFile to clear the target, before writing. The extension table and
 * the last chosen OutputFormat are static, so a format picked in one dialog becomes the default
 * for the next.
 */
using System;
using System.ComponentModel;
using System.Collections.Generic;
using System.IO;

using OfficeOpenXml;

using Microsoft.Win32;
using Data = Speedskating.Data;
using UI = Speedskating.UI;

namespace Speedskating.Reports
{
    public abstract class ReportSetupModel : INotifyPropertyChanged
    {
        /// <summary>
        /// Excel is 1, which the dialog uses as a 1-based FilterIndex.
        /// </summary>
        public enum Format { Excel = 1, PDF };
        protected static Dictionary<Format, string> FileExtensions;
        protected static Format OutputFormat = Format.Excel;
        public Data.Competition Competition { get; private set; }
        public ReportConfig Config { get; private set; }
        public string CompetitionFilePath { get; private set; }

        static ReportSetupModel()
        {
            FileExtensions = new Dictionary<Format, string>();

            // Add File formats
            FileExtensions.Add(Format.PDF, ".pdf");
            FileExtensions.Add(Format.Excel, ".xlsx");
        }

        public ReportSetupModel(Data.Competition competition, string competitionFilePath, ReportConfig config)
        {
            Competition = competition;
            Config = config;
            CompetitionFilePath = competitionFilePath;
        }

        public abstract void Save ();

        protected bool SelectFile(string suffix, out string filename, out Format fileFormat)
        {
            // The suggested name is the competition file's name without its extension, plus "_"
            // and the suffix, placed in that file's folder; for "club.comp" and "Participants" it
            // is "club_Participants".
            filename = Path.GetFileNameWithoutExtension(CompetitionFilePath) + "_" + suffix;
            string initialPath = Path.GetDirectoryName(CompetitionFilePath);

            SaveFileDialog dialog = new SaveFileDialog();

            dialog.InitialDirectory = initialPath;
            dialog.FileName = filename;
            dialog.AddExtension = true;
            dialog.DefaultExt = FileExtensions[OutputFormat];
            dialog.Filter = "Excel 2007 (*.xlsx)|*.xlsx";
            dialog.FilterIndex = (int) OutputFormat;
            dialog.CheckPathExists = true;

            if (dialog.ShowDialog() == true)
            {
                filename = dialog.FileName;

                // Only the last three characters decide the format, compared case-insensitively:
                // "x.PDF" counts as PDF, and every other ending, including ".xlsx", counts as
                // Excel.
                if (filename.Substring(filename.Length - 3, 3).ToLower().Equals("pdf"))
                {
                    fileFormat = Format.PDF;
                }
                else
                {
                    fileFormat = Format.Excel;
                }

                OutputFormat = fileFormat;

                return true;
            }
            else
            {
                // On cancel the name is empty, the format is the remembered one, and the caller
                // gets false.
                filename = "";
                fileFormat = OutputFormat;

                return false;
            }
        }

        protected bool OpenFile(string filename, out FileInfo outFile)
        {
            outFile = new FileInfo(filename);

            // An existing file is deleted first, because an EPPlus ExcelPackage created on an
            // existing file loads that workbook instead of starting empty.
            if (outFile.Exists)
            {
                try
                {
                    outFile.Delete();
                }
                catch (Exception e)
                {
                    // If deletion throws, the user sees the message, the out file becomes null and
                    // false is returned.
                    UI.InfoBox err = new UI.InfoBox("File Error", "Unable to save file", e.Message);
                    err.ShowDialog();
                    outFile = null;

                    return false;
                }
                // A fresh FileInfo is taken because FileInfo caches its state and would still
                // report the deleted file as existing.
                outFile = new FileInfo(filename);
            }

            return true;
        }

        public event PropertyChangedEventHandler PropertyChanged;

        protected virtual void OnPropertyChanged(string propertyName)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }
    }
}
