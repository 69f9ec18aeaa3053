namespace Speedskating.SSRCApi
{
    /// <summary>
    /// Arguments for get request completed
    /// </summary>
    public class GetRequestCompletedArgs
    {
        /// <summary>
        /// Full reply text decoded as UTF-8; never empty when raised.
        /// </summary>
        public string Data { get; private set; }

        public GetRequestCompletedArgs(string data)
        {
            this.Data = data;
        }
    }
}
