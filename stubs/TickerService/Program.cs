// Stand-in for the ticker data service that both parts call at RalriLia.Constants.server_host. It
// keeps tickers, their attributes and dated values in memory, seeded from a JSON data file, and
// answers the part of the HTTP API that the add-in and the RTD server use.
// Start: TickerService.exe <listen prefix, e.g. http://127.0.0.1:8000/> <data.json> [--limit N]
// where --limit sets a daily request limit per token, past which it answers 429.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Threading;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace TickerService
{
    public class Service
    {
        private const string DateFormat = "yyyy-MM-ddTHH:mm:ss";
        private readonly HttpListener listener = new HttpListener();
        private readonly HashSet<string> tokens;
        private readonly Dictionary<string, JObject> attributes = new Dictionary<string, JObject>();
        private readonly Dictionary<string, SortedDictionary<DateTime, double>> series = new Dictionary<string, SortedDictionary<DateTime, double>>();
        private readonly int dailyLimit;
        private readonly Dictionary<string, int> requestsToday = new Dictionary<string, int>();
        private volatile bool listening;

        public Service(string prefix, string dataFile, int dailyLimit = 0)
        {
            JObject data = (JObject)Parse(File.ReadAllText(dataFile));
            tokens = new HashSet<string>(data["tokens"].Values<string>());
            foreach (JProperty ticker in ((JObject)data["tickers"]).Properties())
            {
                attributes[ticker.Name] = (JObject)ticker.Value["attributes"];
                series[ticker.Name] = new SortedDictionary<DateTime, double>();
                foreach (JProperty value in ((JObject)ticker.Value["values"]).Properties())
                    series[ticker.Name][ParseDate(value.Name)] = (double)value.Value;
            }
            this.dailyLimit = dailyLimit;
            listener.Prefixes.Add(prefix);
        }

        public static void Main(string[] args)
        {
            int limit = Array.IndexOf(args, "--limit");
            new Service(args[0], args[1], limit < 0 ? 0 : int.Parse(args[limit + 1])).Start();
            Console.WriteLine("Ticker data service stand-in listening on " + args[0]);
            Thread.Sleep(Timeout.Infinite);
        }

        public void Start()
        {
            listener.Start();
            listening = true;
            new Thread(() =>
            {
                while (listening)
                {
                    try
                    {
                        Handle(listener.GetContext());
                    }
                    catch (Exception) { }
                }
            }) { IsBackground = true }.Start();
        }

        public void Stop()
        {
            listening = false;
            listener.Close();
        }

        private void Handle(HttpListenerContext context)
        {
            string body;
            int status;
            try
            {
                status = Answer(context.Request, out body);
            }
            catch (Exception e)
            {
                status = 400;
                body = Message(e.Message);
            }
            byte[] bytes = Encoding.UTF8.GetBytes(body);
            context.Response.StatusCode = status;
            context.Response.ContentType = "application/json";
            context.Response.ContentLength64 = bytes.Length;
            context.Response.OutputStream.Write(bytes, 0, bytes.Length);
            context.Response.Close();
        }

        private int Answer(HttpListenerRequest request, out string body)
        {
            string authorization = request.Headers["Authorization"] ?? "";
            string token = authorization.StartsWith("Token ") ? authorization.Substring(6) : "";
            if (!tokens.Contains(token))
            {
                body = Message("Invalid token.");
                return 401;
            }
            if (dailyLimit > 0)
            {
                string day = token + " " + DateTime.Today.ToString("yyyy-MM-dd");
                int count;
                requestsToday[day] = requestsToday.TryGetValue(day, out count) ? count + 1 : 1;
                if (requestsToday[day] > dailyLimit)
                {
                    body = Message("Daily request limit reached.");
                    return 429;
                }
            }

            // /api/ticker/{ticker}/[latest/] or /api/value/{ticker}/ or /api/value/get_bulk/
            string[] path = request.Url.AbsolutePath.Trim('/').Split('/');
            string ticker = path[2];
            if (request.HttpMethod == "POST")
            {
                Dictionary<string, string> form = ReadForm(request);
                if (path[1] == "value" && ticker == "get_bulk")
                {
                    body = Bulk((JArray)Parse(form["tickers"])).ToString();
                    return 200;
                }
                return Store(ticker, (JArray)Parse(form["values"]), form["update"] == "True", out body);
            }

            if (!series.ContainsKey(ticker))
            {
                body = Message("Ticker not found.");
                return 404;
            }
            var query = request.QueryString;
            IEnumerable<KeyValuePair<DateTime, double>> values = series[ticker];
            if (path[1] == "ticker" && path.Length == 3)
            {
                body = attributes[ticker].ToString();
                return 200;
            }
            if (path[1] == "ticker")
                values = values.Skip(Math.Max(0, series[ticker].Count - int.Parse(query["quantity"])));
            else if (query["date"] != null)
            {
                string found;
                int status = ValueAt(ticker, query["date"], out found);
                body = status == 200 ? JsonConvert.ToString(found) : Message(found);
                return status;
            }
            else if (query["from"] != null)
            {
                DateTime from = ParseDate(query["from"]), to = ParseDate(query["to"]);
                values = values.Where(v => v.Key >= from && v.Key <= to);
            }
            body = new JArray(values.Select(v => new JObject
            {
                ["ticker"] = ticker,
                ["value"] = v.Value,
                ["date"] = v.Key.ToString(DateFormat, CultureInfo.InvariantCulture),
            })).ToString();
            return 200;
        }

        /// <summary>The value stored at the date, or the last one before it.</summary>
        private int ValueAt(string ticker, string date, out string found)
        {
            if (!series.ContainsKey(ticker))
            {
                found = "Ticker not found.";
                return 404;
            }
            DateTime at = ParseDate(date);
            var before = series[ticker].Where(v => v.Key <= at).ToList();
            if (before.Count == 0)
            {
                found = "No value of " + ticker + " at or before " + date + ".";
                return 400;
            }
            found = before.Last().Value.ToString("R", CultureInfo.InvariantCulture);
            return 200;
        }

        private JArray Bulk(JArray entries)
        {
            return new JArray(entries.Select(entry =>
            {
                string found;
                ValueAt((string)entry["ticker"], (string)entry["date"], out found);
                return new JObject { ["excel_topic_id"] = int.Parse((string)entry["excel_topic_id"]), ["value"] = found };
            }));
        }

        private int Store(string ticker, JArray values, bool update, out string body)
        {
            if (!series.ContainsKey(ticker))
            {
                body = Message("Ticker not found.");
                return 404;
            }
            foreach (JToken value in values)
            {
                if (!update && series[ticker].ContainsKey(ParseDate((string)value["date"])))
                {
                    var errors = new JObject { ["errors"] = new JArray("A value of " + ticker + " at " + value["date"] + " exists already.") };
                    body = new JObject { ["message"] = new JArray(errors) }.ToString();
                    return 400;
                }
            }
            foreach (JToken value in values)
                series[ticker][ParseDate((string)value["date"])] = (double)value["value"];
            body = values.ToString();
            return 201;
        }

        /// <summary>Form fields as the clients send them: not URL-encoded.</summary>
        private static Dictionary<string, string> ReadForm(HttpListenerRequest request)
        {
            using (var reader = new StreamReader(request.InputStream, Encoding.UTF8))
                return reader.ReadToEnd().Split('&').Select(field => field.Split(new[] { '=' }, 2))
                    .ToDictionary(field => field[0], field => field.Length > 1 ? field[1] : "");
        }

        private static JToken Parse(string json)
        {
            return JsonConvert.DeserializeObject<JToken>(json, new JsonSerializerSettings { DateParseHandling = DateParseHandling.None });
        }

        private static DateTime ParseDate(string date)
        {
            return DateTime.ParseExact(date, DateFormat, CultureInfo.InvariantCulture);
        }

        private static string Message(string message)
        {
            return new JObject { ["message"] = message }.ToString();
        }
    }
}
