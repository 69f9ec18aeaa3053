/*
 * Carries paths for a left and a right image; a path that is omitted defaults to an empty string.
 */
namespace Speedskating.Reports
{
    public class ReportConfig
    {
        public string LeftImagePath;
        public string RightImagePath;

        public ReportConfig(string leftImagePath = "", string rightImagePath = "")
        {
            LeftImagePath = leftImagePath;
            RightImagePath = rightImagePath;
        }
    }
}
