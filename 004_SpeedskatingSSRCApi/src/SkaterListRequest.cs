using System;

namespace Speedskating.SSRCApi
{
    /// <summary>
    /// Skater list request; results: id, family, given, alt, qual_index
    /// </summary>
    public class SkaterListRequest : ListGetRequest
    {
        private const string apiCall = "skater_list.php";

        /// <summary>
        /// A 300000-byte buffer for the large skater list reply, versus 6000 for countries and
        /// tracks.
        /// </summary>
        public SkaterListRequest(DateTime? lastUpdated = null, uint lastId = 0)
            : base(apiCall, lastUpdated, lastId, 300000)
        {
        }
    }
}
