namespace Speedskating.SSRCApi
{
    /// <summary>
    /// Country list request; results: id, name[, iso3166_2, iso3166_3]
    /// </summary>
    public class CountryListRequest : ListGetRequest
    {
        private const string apiCall = "country_list.php";

        /// <summary>
        /// Passes null for the date, so only lastId can filter country lists; the id is widened
        /// from ushort to uint.
        /// </summary>
        public CountryListRequest(ushort lastId = 0)
            : base(apiCall, null, lastId, 6000)
        {
        }
    }
}
