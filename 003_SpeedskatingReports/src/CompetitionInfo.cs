/*
 * Copies a competition's name and location, formats its start and end dates as one date text for
 * report headers, and keeps the report configuration alongside.
 */
namespace Speedskating.Reports
{
    public class CompetitionInfo
    {
        public string Name { get; private set; }
        public string Date { get; private set; }
        public string Venue { get; private set; }
        public ReportConfig Config { get; private set; }

        public CompetitionInfo(Data.Competition c, ReportConfig config)
        {
            Name = c.Name;
            Date = Data.Speedskating.FormatDates(c.StartDate, c.EndDate);
            Venue = c.Location;

            Config = config;
        }
    }
}
