using System;

using Speedskating.Data;

namespace Speedskating.SSRCApi
{
    /// <summary>
    /// Best times request; results: course, country, nametag, time, speed, skating_date, qual_index
    /// </summary>
    public class BestTimesRequest : GetRequest
    {
        private const string apiCall = "best_times.php";


        public uint Skater { get; set; }

        public DateTime StartDate { get; set; }
        
        public DateTime EndDate { get; set; }
        
        /// <summary>
        /// Filter events sanctioned by ISU
        /// </summary>
        public bool ISU { get; set; }



        /// <summary>
        /// Parameters are built in Execute, not here, so changing the properties after construction
        /// still affects the next call.
        /// </summary>
        public BestTimesRequest(uint skater, DateTime startDate, DateTime endDate, bool isu = false)
            : base(apiCall)
        {
            this.Skater = skater;
            this.StartDate = startDate;
            this.EndDate = endDate;
            this.ISU = isu;
        }

        public override void Execute()
        {
            /*
             skater - The USS number of the skater
             start - begin date of the range of competitions
             end - end date of the range of competitions
             options - MUST always equal 1
             *filter - (optional) if true will return only skaters who skated in ISU sanctioned events
            */
            this.Parameters = "skater=" + this.Skater +
                              "&start=\"" + Speedskating.Data.Speedskating.DBDate(this.StartDate) + "\"" +
                              "&end=\"" + Speedskating.Data.Speedskating.DBDate(this.EndDate) + "\"" +
                              "&options=1";

            // The filter pair is appended only when ISU is true; otherwise the server gets no
            // filter at all.
            if (this.ISU)
            {
                // Appended after options=1, so the query always starts with the skater number.
                Parameters += "&filter=1";
            }

            // Execute generic GetRequest
            base.Execute();
        }
    }
}
