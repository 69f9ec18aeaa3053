using System;

namespace Speedskating.SSRCApi
{
    /// <summary>
    /// Track list request; results: id, title, city, country[, surface, metric, start, orientation, banking]
    /// </summary>
    public class TrackListRequest : ListGetRequest
    {
        private const string apiCall = "track_list.php";

        /// <summary>
        /// lastId is a ushort here, so ids above 65535 cannot be passed, though the base accepts
        /// uint.
        /// </summary>
        public TrackListRequest(DateTime? lastUpdated = null, ushort lastId = 0)
            : base(apiCall, lastUpdated, lastId, 6000)
        {
        }
    }
}
