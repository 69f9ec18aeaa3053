/*
 * Builds the query for list calls that can ask only for records updated since a time or after a
 * record id, then hands off to the generic asynchronous get request. Execute rebuilds Parameters
 * on every call, so any value set there beforehand is overwritten.
 */
using System;

using Speedskating.Data;

namespace Speedskating.SSRCApi
{
    /// <summary>
    /// List get request
    /// </summary>
    public class ListGetRequest : GetRequest
    {
        /// <summary>
        /// Last updated date
        /// </summary>
        private DateTime? LastUpdated { get; set; }

        /// <summary>
        /// Last updated record id
        /// </summary>
        private uint LastId { get; set; }



        public ListGetRequest(string apiCall, DateTime? lastUpdated = null, uint lastId = 0, int bufferSize = 6000)
            : base(apiCall, "", bufferSize)
        {
            this.LastUpdated = lastUpdated;
            this.LastId = lastId;
        }

        public override void Execute()
        {
            // Init parameters
            string parameters = "";
            // A null date, or one whose date part equals DateTime.MinValue's, sends no lastupdated
            // filter.
            if ( LastUpdated != null && LastUpdated.Value.Date.CompareTo(DateTime.MinValue.Date) != 0 )
            {
                parameters = "lastupdated=\"" + Speedskating.Data.Speedskating.DBDateAndTime((DateTime)LastUpdated) + "\"";
            }
            if (LastId != 0)
            {
                // Joins both filters with "&", giving "lastupdated=\"...\"&lastid=42"; with only
                // an id of 42 the query is "lastid=42".
                if (!parameters.Equals(""))
                    parameters += "&";
                parameters += "lastid=" + LastId;
            }

            // Set parameters
            this.Parameters = parameters;

            // Execute generic GetRequest
            base.Execute();
        }
    }
}
