using System;
using System.IO;
using System.Net;
using System.Text;

namespace Speedskating.SSRCApi
{
    /// <summary>
     /// Generic get request
     /// </summary>
    public class GetRequest
    {
        /// <summary>
        /// SSRC api call base url, used when the environment variable SSRC_API_URL is not set
        /// </summary>
        private const string baseUrl = "http://speedskatingresults.com/api/xml/";




        #region Properties

        /// <summary>
        /// Api call
        /// </summary>
        public string ApiCall { get; private set; }

        /// <summary>
        /// Parameters of api call
        /// </summary>
        public string Parameters { get; set; }

        /// <summary>
        /// Web request
        /// </summary>
        private WebRequest Request { get; set; }

        /// <summary>
        /// Size of buffer used for read
        /// </summary>
        private int BufferSize { get; set; }

        /// <summary>
        /// Buffer used for read
        /// </summary>
        private byte[] BufferRead { get; set; }

        /// <summary>
        /// Web response
        /// </summary>
        private WebResponse Response { get; set; }

        /// <summary>
        /// Response stream
        /// </summary>
        private Stream ResponseStream { get; set; }

        /// <summary>
        /// Response data
        /// </summary>
        private StringBuilder ResponseData { get; set; }

        /// <summary>
        /// UTF-8 decoder kept across reads, so a character split between two reads is decoded
        /// whole
        /// </summary>
        private Decoder ResponseDecoder { get; set; }
        #endregion Properties




        /// <summary>
        /// The read buffer is allocated once here from bufferSize; a zero or negative size makes
        /// every read useless or throws.
        /// </summary>
        public GetRequest(string apiCall, string parameters = "", int bufferSize = 2000)
        {
            this.ApiCall = apiCall;
            this.Parameters = parameters;
            this.BufferSize = bufferSize;
            this.BufferRead = new byte[BufferSize];
            // Data accumulates across reads; Execute clears it, so each call gets its own reply.
            this.ResponseData = new StringBuilder(String.Empty);
            this.ResponseDecoder = Encoding.UTF8.GetDecoder();
        }

        /// <summary>
        /// Execute a get request
        /// </summary>
        public virtual void Execute()
        {
            // Start a new reply
            ResponseData.Clear();
            ResponseDecoder.Reset();

            // Create uri
            Uri uri = new Uri((Environment.GetEnvironmentVariable("SSRC_API_URL") ?? baseUrl) + ApiCall + (!Parameters.Equals("") ? "?" + Parameters : ""));

            // Create web request
            Request = WebRequest.Create(uri);

            // Begin get response
            Request.BeginGetResponse(new AsyncCallback(WebResponseCallback), this);
        }

        /// <summary>
        /// Runs on a thread-pool thread. A WebException, for an error status or a failed request,
        /// completes the request with that error.
        /// </summary>
        private static void WebResponseCallback(IAsyncResult ar)
        {
            // Get GetRequest
            GetRequest getRequest = (GetRequest)ar.AsyncState;

            try
            {
                // End get response
                getRequest.Response = getRequest.Request.EndGetResponse(ar);
                getRequest.ResponseStream = getRequest.Response.GetResponseStream();
                getRequest.ResponseStream.BeginRead(getRequest.BufferRead, 0, getRequest.BufferSize, new AsyncCallback(ReadCallback), getRequest);
            }
            catch (WebException e)
            {
                if (e.Response != null)
                    e.Response.Close();
                getRequest.OnGetRequestCompleted(new GetRequestCompletedArgs("", getRequest, e));
            }
        }

        private static void ReadCallback(IAsyncResult ar)
        {
            // Get GetRequest
            GetRequest getRequest = (GetRequest)ar.AsyncState;

            // Get bytes read; a connection lost while reading closes the reply and completes the
            // request with that error
            int bytesRead;
            try
            {
                bytesRead = getRequest.ResponseStream.EndRead(ar);
            }
            catch (Exception e)
            {
                getRequest.ResponseStream.Close();
                getRequest.Response.Close();
                getRequest.OnGetRequestCompleted(new GetRequestCompletedArgs("", getRequest, e));
                return;
            }
            // Buffer not empty
            if (bytesRead > 0)
            {
                // Append to data
                char[] chars = new char[getRequest.ResponseDecoder.GetCharCount(getRequest.BufferRead, 0, bytesRead)];
                getRequest.ResponseDecoder.GetChars(getRequest.BufferRead, 0, bytesRead, chars, 0);
                getRequest.ResponseData.Append(chars);
                // Continue reading
                getRequest.ResponseStream.BeginRead(getRequest.BufferRead, 0, getRequest.BufferSize, new AsyncCallback(ReadCallback), getRequest);
            }
            else
            {
                // End read
                if (getRequest.ResponseData.Length > 0)
                {
                    // An empty reply raises no event.
                    getRequest.OnGetRequestCompleted(new GetRequestCompletedArgs(getRequest.ResponseData.ToString(), getRequest));
                }

                // Streams are closed once the end is reached
                getRequest.ResponseStream.Close();
                getRequest.Response.Close();
            }
        }

        #region Events

        // Delegate and event declaration
        public delegate void GetRequestCompletedHandler(GetRequestCompletedArgs args);
        /// <summary>
        /// Get request has completed
        /// </summary>
        public event GetRequestCompletedHandler GetRequestCompleted;

        /// <summary>
        /// Get request has completed
        /// </summary>
        /// <param name="args"></param>
        protected virtual void OnGetRequestCompleted(GetRequestCompletedArgs args)
        {
            // Invoke get request completed event handler
            if (GetRequestCompleted != null)
            {
                // Raised on the background thread that finished reading, not the thread that
                // called Execute.
                GetRequestCompleted(args);
            }
        }

        #endregion Events
    }
}
