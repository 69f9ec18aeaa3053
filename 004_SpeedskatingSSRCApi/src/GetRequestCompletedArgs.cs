using System;

namespace Speedskating.SSRCApi
{
    /// <summary>
    /// Arguments for get request completed
    /// </summary>
    public class GetRequestCompletedArgs
    {
        /// <summary>
        /// Full reply text decoded as UTF-8; empty only when the request failed.
        /// </summary>
        public string Data { get; private set; }

        /// <summary>
        /// The request that completed
        /// </summary>
        public GetRequest Request { get; private set; }

        /// <summary>
        /// Why the request failed, or null when it succeeded
        /// </summary>
        public Exception Error { get; private set; }

        public GetRequestCompletedArgs(string data, GetRequest request, Exception error = null)
        {
            this.Data = data;
            this.Request = request;
            this.Error = error;
        }
    }
}
