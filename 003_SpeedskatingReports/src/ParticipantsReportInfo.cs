/*
 * Gathers what the participants workbook needs from a competition. Ladies and men become
 * ParticipantInfo lists in the competition's order, alongside each gender's distance set and the
 * seed period as one formatted date text. Two switches control the birth-date column and the
 * per-distance sheets. The base class adds the competition header data and the generation time.
 */
using System.Collections.Generic;

using Data = Speedskating.Data;

namespace Speedskating.Reports
{
    public class ParticipantsReportInfo : ReportInfo
    {
        public List<ParticipantInfo> Ladies { get; private set; }
        public List<ParticipantInfo> Men { get; private set; }
        public bool ShowDoB { get; private set; }
        public string SeedDates { get; private set; }
        public bool IndividualDistances { get; private set; }
        public Data.CompetitionDistances LadiesDistances { get; private set; }
        public Data.CompetitionDistances MensDistances { get; private set; }

        /// <summary>
        /// Both switches default to true, so callers that omit them get birth dates and
        /// per-distance sheets.
        /// </summary>
        public ParticipantsReportInfo(Data.Competition competition, ReportConfig config, bool showDoB = true, bool individualDistances = true)
            : base(competition, config)
        {
            ShowDoB = showDoB;
            SeedDates = Data.Speedskating.FormatDates(competition.SeedStart, competition.SeedEnd);
            IndividualDistances = individualDistances;

            Ladies = new List<ParticipantInfo>();
            foreach (Data.Participant p in competition.Ladies)
            {
                Ladies.Add(new ParticipantInfo(p));
            }
            LadiesDistances = competition.LadiesDistances;

            Men = new List<ParticipantInfo>();
            foreach (Data.Participant p in competition.Men)
            {
                Men.Add(new ParticipantInfo(p));
            }
            MensDistances = competition.MensDistances;
        }
    }
}
