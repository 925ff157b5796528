using System;
using System.IO;
using System.Net;

namespace Service.Mapping.Forms.Services
{ 
    #region  RestServiceHelper 

    /// <summary>
    /// Sends requests to a REST service and reads its JSON answers as TResponse.
    /// </summary>
    public class RestServiceHelper<TResponse, TRequest> : IDisposable
    {
        #region  Methods 

        public TResponse Get(string url)
        {
            // An answer other than success throws WebException, so the caller sees the status.
            HttpWebRequest request = (HttpWebRequest)WebRequest.Create(url);
            request.Method = "GET";
            if (Proxy != null)
            {
                request.Proxy = Proxy;
            }
            using (WebResponse response = request.GetResponse())
            using (Stream stream = response.GetResponseStream())
            {
                return GenericJsonSerializer<TResponse>.DeserializeJson(stream);
            }
        }

        public void Dispose()
        {
        }

        #endregion  //  Methods 
        #region  Properties 

        public IWebProxy Proxy { get; set; }

        #endregion  // Properties 
    }

    #endregion  //  RestServiceHelper 
}
