/*
 * Wraps HttpWebRequest to perform a blocking GET and hand the result to callbacks. Get builds the
 * request, waits for the response and passes the Request to resolve, which then reads the body
 * with ToStream or ToString.
 */
using System;
using System.Net;
using System.Text;
using System.IO;
using Config;

namespace DalraNor.Utils
{
    class Request
    {
        HttpWebRequest request;
        HttpWebResponse response;

        public Request(string url)
        {
            this.request = (HttpWebRequest)WebRequest.Create(url);
        }
        public void GetResponse()
        {
            this.response = (HttpWebResponse)request.GetResponse();
        }

        public Stream ToStream()
        {
            return this.response.GetResponseStream();
        }

        /// <summary>
        /// Requires GetResponse to have run first, because response is null until then. The body is
        /// decoded with the encoding named by Common.Constants.GB2312.
        /// </summary>
        override public string ToString()
        {
            StreamReader sr = new StreamReader(ToStream(), Encoding.GetEncoding(Common.Constants.GB2312));
            string html = sr.ReadToEnd();
            // Closing the reader closes the response stream, which frees the connection.
            sr.Close();
            return html;
        }

        static public void Get(string url, Action<Request> resolve, Action<Exception> reject = null)
        {
            try
            {
                Request req = new Request(url);
                req.request.Method = Common.Httpmethod.Get;
                req.GetResponse();
                // Exceptions thrown inside resolve land in the same catch as request errors, so
                // they also reach reject, and they are dropped when no reject is given.
                resolve(req);
            }
            catch (Exception e) {
                if (reject != null)
                { 
                    reject(e);
                }
            }
        }
    }
}
