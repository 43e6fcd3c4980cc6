/*
 * Fetches one attribute of a ticker from the web API and keeps the latest result in Value.
 * get_value sends an authenticated GET for the ticker, parses the JSON reply and picks the field
 * named by Search_attribute. Failures come back as message strings rather than exceptions, and
 * most of them are also stored in Value.
 */
using System;
using System.IO;
using System.Net;
using Newtonsoft.Json;

namespace RalriLia
{
    /// <summary>
    /// utility to query the server for ticker data
    /// </summary>
    public class TickerInfoQuery
    {

        private string ticker;
        private string search_attribute;
        /// <summary>
        /// Holds the last result, which can be a data value or an error text such as "Invalid
        /// Ticker Name".
        /// </summary>
        private string value;

        public string Value
        {
            get { return value; }
            set { this.value = value; }
        }
        public string Ticker
        {
            get { return ticker; }
            set { ticker = value; }
        }

        public string Search_attribute
        {
            get { return search_attribute; }
            set { search_attribute = value; }
        }


        /// <summary>
        /// Value stays null until a call to get_value stores a result.
        /// </summary>
        public TickerInfoQuery(string ticker, string attribute)
        {
            this.ticker = ticker;
            search_attribute = attribute;
        }
        /// <summary>
        /// sends a request to the server to fetch the ticker information for given ticker name and attribute
        /// </summary>
        /// <param name="token"> the authentication token</param>
        /// <returns>queried value, or an error message</returns>
        public string get_value(string token)
        {
            if (string.IsNullOrEmpty(token))
            {
                // Returns early without touching value, so an earlier result stays in Value.
                return ("Login Required +");
            }
            // For example, ticker "ABC" gives server_host + "/api/ticker/ABC/", with the ticker
            // inserted as is.
            string url = string.Format(Constants.server_host + "/api/ticker/{0}/", ticker);
            HttpWebRequest request = (HttpWebRequest)WebRequest.Create(url);
            request.Method = "GET";
            //  set the authentication header
            request.Headers.Add("Authorization", string.Format("Token {0}", token));
            //  record request source, Excel
            request.Headers.Add("X_ODD_SOURCE", "Excel");

            String responseString = string.Empty;
            dynamic data = null;
            try
            {
                using (HttpWebResponse response = (HttpWebResponse)request.GetResponse())
                {
                    System.IO.Stream ResponseStream = response.GetResponseStream();
                    StreamReader Reader = new StreamReader(ResponseStream);
                    responseString = Reader.ReadToEnd();
                    // Without a target type Json.NET yields a JToken, typically a JObject, which
                    // is why GetValue and .message work on the dynamic result below.
                    data = JsonConvert.DeserializeObject(responseString);
                    Reader.Close();
                    ResponseStream.Close();
                    response.Close();
                }

            }
            catch (WebException e)
            {
                if (e.Response == null)
                {
                    //  no response, the server is unreachable; the value stays unset, so the next
                    //  refresh asks again
                    return "Connection Failure";
                }
                if (((HttpWebResponse)e.Response).StatusCode == HttpStatusCode.NotFound)
                {
                    //  invalid ticker
                    e.Response.Close();
                    value = "Invalid Ticker Name";
                    return value;
                }
                else
                {

                    Stream ss = e.Response.GetResponseStream();
                    StreamReader sr = new StreamReader(ss);
                    responseString = sr.ReadToEnd();
                    e.Response.Close();
                    data = JsonConvert.DeserializeObject(responseString);
                    // Other HTTP errors are expected to carry a JSON body whose "message" text
                    // becomes the stored value.
                    value = data.message.Value;
                    return value;
                }
            }
            // GetValue returns null when the reply has no property with exactly this name; for a
            // reply {"price": 12.5} and attribute "price", the string value is "12.5".
            if (data.GetValue(search_attribute) != null)
            {
                value = data.GetValue(search_attribute);
            }
            else
            {
                // An unknown attribute is cached in value just like real data.
                value = "Invalid requested attribute";
            }
            return value;

        }

    }
}
