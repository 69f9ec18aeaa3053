/*
 * Base for report data. Construction stamps the generation time, then wraps the competition with
 * the same configuration, so this object and its CompetitionInfo hold one ReportConfig.
 */
using Data = Speedskating.Data;

namespace Speedskating.Reports
{
    public abstract class ReportInfo
    {
        public CompetitionInfo Competition { get; private set; }
        public GenerationTime Generated { get; private set; }
        public ReportConfig Config { get; private set; }

        public ReportInfo(Data.Competition competition, ReportConfig config)
        {
            Generated = new GenerationTime();
            Competition = new CompetitionInfo(competition, config);

            Config = config;
        }
    }
}
