/*
 * Sends one value request for a ticker and date to a server API and keeps the result for a
 * spreadsheet cell. When op_option is true the query reads a number for a mode; when false it
 * posts a stored number. The constructor stores its shared numeric argument as either mode or
 * set_value, depending on op_option. get_value is the entry point: it calls get_request or
 * set_request, stores the outcome in value and turns web failures into readable text. equals
 * decides whether two queries ask for the same thing.
 */
using System;
using System.Globalization;
using System.IO;
using System.Text;
using System.Net;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace RalriLia
{
    public class TickerQuery
    {
        /// <summary>
        /// Shared by every instance. While true, each read refetches from the server; while false,
        /// a read that already holds a value returns it without a request.
        /// </summary>
        public static bool update = true;
        private string ticker;
        private bool date_in_macro;
        private int mode;
        private double set_value;
        private string date;
        /// <summary>
        /// Holds a double after a successful read, or a string after a write or a failure.
        /// </summary>
        private dynamic value;
        private bool op_option;
        /// <summary>
        /// Sent as the update field of the POST form, written by bool.ToString as "True" or
        /// "False".
        /// </summary>
        private bool set_value_update;

        /// <summary>
        /// In read mode the number is cast to int, which truncates, so 2.9 becomes mode 2. In write
        /// mode it is kept whole as set_value, and mode stays 0.
        /// </summary>
        public TickerQuery(string ticker, double mode_or_setvalue, string date, bool op_option, bool date_in_macro)
        {
            this.ticker = ticker;
            this.op_option = op_option;
            this.date = date;
            this.date_in_macro = date_in_macro;
            if (this.op_option)
            {
                mode = (int)mode_or_setvalue;
                return;
            }
            set_value = mode_or_setvalue;
        }

        public string Ticker
        {
            get
            {
                return ticker;
            }
            set
            {
                ticker = value;
            }
        }
        /// <summary>
        /// Named values for op_option: true means read and false means write.
        /// </summary>
        public const bool get_value_op_option= true;
        public const bool set_value_op_option = false;
        public bool OpOption{
            get
            {
                return op_option;
            }
            set
            {
                op_option = value;
            }
        }
        public string Date
        {
            get
            {
                return date;
            }
            set
            {
                date = value;
            }
        }
        public int Mode
        {
            get
            {
                return mode;
            }
            set
            {
                mode = value;
            }
        }

        public object Value
        {
            get
            {
                return value;
            }
            set
            {
                this.value = value;
            }
        }

        public bool SetValueUpdate
        {
            get
            {
                return set_value_update;
            }
            set
            {
                set_value_update = value;
            }
        }
        /// <summary>
        /// Ticker and op_option must match. Different dates are accepted only when both queries
        /// have date_in_macro set; dates "A" and "B" pass with both flags true and fail with both
        /// false. Then only the field that fits the kind is compared: mode for reads, set_value for
        /// writes.
        /// </summary>
        public bool equals(TickerQuery received)
        {
            if(Ticker != received.Ticker || op_option != received.op_option) { return false; }
            if (Date != received.Date) {
                if(date_in_macro != received.date_in_macro || !date_in_macro) { return false; }
            }
            // Needed even when the dates are equal, because the date check above only compares the
            // flags when the dates differ.
            if(date_in_macro != received.date_in_macro)
            {
                return false;
            }
            if (op_option && mode != received.mode) { return false; }
            if(!op_option && set_value != received.set_value) { return false; }

            return true;
        }
        /// <summary>
        /// Appends the text and a newline to the file in the user's Personal folder, creating the
        /// file if it does not exist.
        /// </summary>
        public void logErrors(string text)
        {
            string docPath = Environment.GetFolderPath(Environment.SpecialFolder.Personal);
            StringBuilder sb = new StringBuilder();
            sb.AppendLine(text);
            using (StreamWriter outputFile = new StreamWriter(docPath + "\\ralriLia_errors.txt", true))
            {
                outputFile.Write(sb.ToString());
                outputFile.Close();
            }
        }
        public object get_value(string token)
        {
            // With no token, the message is returned without a request, and value is left
            // unchanged.
            if(String.IsNullOrEmpty(token))
            {
                return "Login Required 1";
            }  
           
            try
            {
                if (op_option && (value == null || update))
                {
                    string status = get_request(ticker, date, token,mode);
                    // The body arrives quoted, such as "12.5"; once the quotes are stripped it
                    // parses as 12.5 with '.' as the decimal point in any locale. Only
                    // WebException is caught below, so a body that is not a number lets
                    // FormatException reach the caller.
                    status = status.Replace("\"", "");
                    value = double.Parse(status, CultureInfo.InvariantCulture);
                }
                else if (!op_option)
                {
                    // Writes post on every call and are never cached, unlike reads.
                    value = set_request(ticker, date, token);
                }
            }
            catch (WebException e)
            {
                if(e.Status == WebExceptionStatus.ConnectFailure || e.Response == null)
                {
                    // On a connection failure, or any other failure that brings no response, a
                    // previously fetched value is kept, so the cell keeps showing the last number
                    // instead of the error text.
                    if(value == null) {
                        value = "Connection Failure";
                    }          
                    
                }
                else
                {
                    // Here e.Response is not null, because the branch above takes that case.
                    var httpResponse = (HttpWebResponse)e.Response;
                    if (httpResponse.StatusCode == ((System.Net.HttpStatusCode)429))
                    {
                        value = "You have reached your server requests limit for the day. Upgrade your subscription on www.provider.example if you wish to increase your limit.";
                    }
                    else if (httpResponse.StatusCode == HttpStatusCode.NotFound)
                    {
                        value = "Invalid Ticker Name";
                    }
                    else
                    {
                        // Any other error status is read as a JSON body, and its message field is
                        // shown as text.
                        string result = new StreamReader(e.Response.GetResponseStream()).ReadToEnd();
                        dynamic any = JsonConvert.DeserializeObject(result);
                        string returned = any.message.Value;
                        value = returned;
                    }
                    httpResponse.Close();
                }
            }

            // The caller gets either a double or a message string.
            return value;
        }

        private string get_request(string ticker, string date, string token, int mode)
        {
            // Ticker, mode and date go into the path and the query string, and the token is sent
            // with the Token scheme.
            string url = string.Format(Constants.server_host + "/api/value/{0}/?excel_mode=True&mode={1}&date={2}",
                ticker, mode, date);

            HttpWebRequest request = (HttpWebRequest)WebRequest.Create(url);
            request.Method = "GET";
            request.Headers.Add("Authorization", string.Format("Token {0}", token));
            request.Headers.Add("X_ODD_SOURCE", "Excel");

            var responseString = string.Empty;

            // GetResponse throws WebException for a non-success status, and get_value turns it
            // into a message.
            using (HttpWebResponse response = (HttpWebResponse)request.GetResponse())
            {
                Stream dataStream = response.GetResponseStream();
                StreamReader reader = new StreamReader(dataStream);
                responseString = reader.ReadToEnd();
                reader.Close();
                dataStream.Close();
            }
            return responseString;
        }


        private string set_request(string ticker,  string date, string token)
        {

            string url = string.Format(Constants.server_host + "/api/value/{0}/", ticker);

            HttpWebRequest request = (HttpWebRequest)WebRequest.Create(url);            
            request.Method = "POST";

            request.Headers.Add("Authorization", string.Format("Token {0}", token));
            request.Headers.Add("X_ODD_SOURCE", "Excel");
            // For set_value 3.5 and date "d", the form body is values=[{"value":3.5,
            // "date":"d"}]&update=False.
            string to_put = "[{\"value\":" +set_value.ToString(CultureInfo.InvariantCulture)+", \"date\":\"" + date + "\"}]";
            string res = string.Format("values={0}&update={1}", to_put, SetValueUpdate.ToString());

            byte[] byteArray = Encoding.UTF8.GetBytes(res);
            // Set the ContentType property of the WebRequest.
            request.ContentType = "application/x-www-form-urlencoded";

            // ContentLength must equal the number of encoded bytes before the request stream is
            // opened.
            request.ContentLength = byteArray.Length;
            // Get the request stream.
            Stream dataStream = request.GetRequestStream();
            dataStream.Write(byteArray, 0, byteArray.Length);
            dataStream.Close();

            string result;

            try
            {
               
                // Get the original response.
                WebResponse response = request.GetResponse();
                dataStream = response.GetResponseStream();
                StreamReader reader = new StreamReader(dataStream);
                // The success body is read and then discarded, so any success status yields
                // "Success".
                reader.ReadToEnd();
                reader.Close();
                dataStream.Close();
                response.Close();
                result = "Success";
            }
            catch (WebException e)
            {
                var httpResponse = (HttpWebResponse)e.Response;
                // With no response, get_value handles the failure as a connection failure.
                if (httpResponse == null)
                {
                    throw;
                }

                // Unlike get_value, this method gives no separate message for status 429; that
                // status goes to the branch below.
                if (httpResponse.StatusCode == System.Net.HttpStatusCode.NotFound)
                {
                    result = "Invalid Ticker Name";
                }
                else
                {
                    string original_result = new StreamReader(e.Response.GetResponseStream()).ReadToEnd();
                    dynamic any = JsonConvert.DeserializeObject(original_result);
                    try
                    {
                        // First tries a body whose message is a list of objects with an errors
                        // list; if that shape is missing, it falls back to message as a single
                        // string.
                        result = any.message[0].errors[0].Value;
                    }
                    catch
                    {
                        result = any.message.Value;
                    }
                }
                httpResponse.Close();
            }
            return result;
               
            
        }
    }
    
}
