/*
 * Serves real-time values to Excel cells: each cell's formula arguments arrive as a topic in
 * ConnectData, and ticker and ticker-info topics are kept in two dictionaries keyed by topic ID.
 * When the timer elapses, the handler stops it and signals Excel, which then calls RefreshData;
 * that method builds the value table and restarts the timer unless updates are paused. Option
 * topics are fetched in one bulk POST, and other topics one by one through get_value. Special
 * first arguments pause, resume or force one refresh, and errors are appended to a log file.
 */
using RalriLia;
using System;
using Microsoft.Office.Interop.Excel;
using System.Timers;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Net;
using System.IO;
using Newtonsoft.Json.Linq;
using System.Text;
using Newtonsoft.Json;


namespace RalriLia
{
	/// <summary>
	/// RTD Excel Plugin server.
	/// </summary>
	public class RtdFunctions : IRtdServer
	{
		/// <summary>
		/// Excel's notifier, saved by ServerStart; the timer handler calls it so that Excel will
		/// call RefreshData.
		/// </summary>
		private IRTDUpdateEvent m_callback;
		/// <summary>
		/// Fires once per cycle: the handler stops it, and RefreshData, ConnectData or
		/// DisconnectData start it again.
		/// </summary>
		private Timer m_timer;
		/// <summary>
		/// Ticker topics keyed by Excel topic ID; option entries go into the bulk request, and the
		/// rest are resolved through get_value.
		/// </summary>
		private Dictionary<int, TickerQuery> m_topics;
		/// <summary>
		/// Ticker-info topics, answered in RefreshData only while their Value is still null.
		/// </summary>
		private Dictionary<int, TickerInfoQuery> m_topics_info;
		/// <summary>
		/// Token from the latest ConnectData call, shared by every topic and sent in the
		/// Authorization header; when it is null or empty, RefreshData answers Login Required.
		/// </summary>
		private string token;
		/// <summary>
		/// Set by refreshData to force one refresh; original_timer_value keeps the earlier pause
		/// state so RefreshData can restore it.
		/// </summary>
		private bool refresh_request;
		/// <summary>
		/// True while paused by stopTimer; every restart point checks it before starting the timer.
		/// </summary>
		private bool timer_stopped;
		private bool original_timer_value;
		/// <summary>
		/// When false, RefreshData reports nothing unless a forced refresh is pending; it is set by
		/// stopTimer, startTimer and each ticker query's update flag.
		/// </summary>
		private bool update_excel_values = true;

		public object ConnectData(int TopicID, ref Array strings, ref bool GetNewValues)
		{
			try
			{
				// Control commands are checked first and return 1 rather than data; strings[1] is
				// an interval in seconds, so "5" becomes 5000 ms.
				if (strings.GetValue(0).ToString().Equals("refreshData"))
				{
					m_timer.Interval = Double.Parse(strings.GetValue(1).ToString()) * 1000;
					m_timer.Start();
					refresh_request = true;
					original_timer_value = timer_stopped;
					timer_stopped = false;
					return 1;
				}

				if (strings.GetValue(0).ToString().Equals("stopTimer"))
				{
					update_excel_values = false;
					timer_stopped = true;
					m_timer.Stop();
					return 1;
				}

				if (strings.GetValue(0).ToString().Equals("startTimer"))
				{
					m_timer.Interval = Double.Parse(strings.GetValue(1).ToString()) * 1000;
					update_excel_values = true;
					m_timer.Start();
					timer_stopped = false;
					return 1;
				}
				string property;
				// Info topics take the token, property and code at indices 1 to 3.
				if (strings.GetValue(0).ToString() == "ticker_info")
				{
					token = strings.GetValue(1).ToString();
					property = strings.GetValue(2).ToString();
					string code = strings.GetValue(3).ToString();
					TickerInfoQuery tickerInfoQuery = new TickerInfoQuery(property, code);
					m_topics_info[TopicID] = tickerInfoQuery;
					if (!timer_stopped)
					{
						m_timer.Start();
					}
					return tickerInfoQuery.get_value(token);
				}
				else
				{
					// Ticker topics read index 0 token, 1 update flag, 2 ticker, 3 date or "-", 4
					// option flag and 5 mode or set value; non-option topics also read a
					// value-update flag at 6.
					token = strings.GetValue(0).ToString();
					bool hupdate = Boolean.Parse(strings.GetValue(1).ToString());
					string ticker = strings.GetValue(2).ToString();
					string date = strings.GetValue(3).ToString();
					bool date_as_none = false;
					// "-" means no date: the current local time is used in invariant ISO form, and
					// date_as_none records that none was given.
					if (date == "-")
					{
						date = DateTime.Now.ToString("yyyy-MM-ddTHH:mm:ss", CultureInfo.InvariantCulture);
						date_as_none = true;
					}
					bool option = Boolean.Parse(strings.GetValue(4).ToString());
					double mode_or_setvalue = Double.Parse(strings.GetValue(5).ToString());
					// TickerQuery.update is static, so the last connected formula's flag applies
					// to all queries.
					TickerQuery.update = hupdate;
					update_excel_values = hupdate;
					TickerQuery tickerQuery = new TickerQuery(ticker, mode_or_setvalue, date, option, date_as_none);
					if (!option)
					{
						bool update_value = Boolean.Parse(strings.GetValue(6).ToString());
						tickerQuery.SetValueUpdate = update_value;
					}
					// Copies the cached value of the first equal existing query, so a duplicate
					// formula starts with the same value.
					foreach (int topic_id in this.m_topics.Keys)
					{
						TickerQuery existing_query = this.m_topics[topic_id];
						if (tickerQuery.equals(existing_query))
						{
							tickerQuery.Value = existing_query.Value;
							break;
						}
					}
					// The indexer replaces any query already stored under this topic ID.
					this.m_topics[TopicID] = tickerQuery;
					object result = tickerQuery.get_value(token);
					if (!timer_stopped)
					{
						m_timer.Start();
					}
					return result;
				}
			}
			catch (Exception ex)
			{
				// Any parse or index failure is logged, and the cell shows Function Arguments
				// Error.
				logErrors("-------------------");
				logErrors(ex.StackTrace);
				logErrors(ex.Message);
				logErrors(ex.ToString());
				logErrors("-------------------");
				return "Function Arguments Error";
			}
		}

		public void DisconnectData(int TopicID)
		{
			// The timer is stopped while the dictionaries change, then restarted unless paused.
			m_timer.Stop();
			m_topics.Remove(TopicID);
			m_topics_info.Remove(TopicID);
			if (!timer_stopped)
			{
				m_timer.Start();
			}
		}

		public int Heartbeat()
		{
			return 1;
		}

		/// <summary>
		/// Returns a 2 by N array: row 0 holds topic IDs, row 1 their values, and topicCount is set
		/// to N.
		/// </summary>
		public Array RefreshData(ref int topicCount)
		{
			// Captured before the flag is cleared, so the paused check below still lets this one
			// refresh through.
			bool refresh_pending = this.refresh_request;
			
			if (this.refresh_request)
			{
				this.refresh_request = false;
				this.timer_stopped = this.original_timer_value;
				if (!this.timer_stopped)
				{
					this.m_timer.Start();
				}
			}
			// With no token, every topic gets Login Required, info topics first.
			if (string.IsNullOrEmpty(this.token))
			{
				object[,] result = new object[2, this.m_topics_info.Count + this.m_topics.Count];
				int row = 0;
				foreach (int topic_id in this.m_topics_info.Keys)
				{
					result[0, row] = topic_id;
					result[1, row] = "Login Required";
					row++;
				}
				foreach (int topic_id in this.m_topics.Keys)
				{
					result[0, row] = topic_id;
					result[1, row] = "Login Required";
					row++;
				}
				topicCount = this.m_topics_info.Count + this.m_topics.Count;
				if (!this.timer_stopped)
				{
					this.m_timer.Start();
				}
				return result;
			}
			// When updates are paused and no refresh is forced, no topics are reported.
			if (!update_excel_values && !refresh_pending)
			{
				Array result = new object[0, 2];
				topicCount = 0;
				if (!timer_stopped)
				{
					m_timer.Start();
				}
				return result;
			}
			try
			{
				// Rows cover every option topic, plus non-option and info topics with no cached
				// value yet; cached topics are left out, so their cells keep the earlier value.
				int row_count = 0;
				foreach (int topic_id in this.m_topics.Keys)
				{
					if (this.m_topics[topic_id].OpOption || (!this.m_topics[topic_id].OpOption && this.m_topics[topic_id].Value == null))
					{
						row_count++;
					}
				}
				foreach (int topic_id in this.m_topics_info.Keys)
				{
					if (this.m_topics_info[topic_id].Value == null)
					{
						row_count++;
					}
				}
				object[,] result = new object[2, row_count];
				try
				{
					JValue jValue = null;
					// Bulk rows come first, one per JSON element; each value is cached on the
					// TickerQuery named by excel_topic_id and shown as text.
					JArray jArray = this.bulk_request();
					for (int i = 0; i < jArray.Count; i++)
					{
						result[0, i] = jArray.ToArray()[i]["excel_topic_id"].Value<int>();
						jValue = (JValue)jArray.ToArray()[i]["value"].Value<object>();
						this.m_topics[int.Parse(result[0, i].ToString())].Value = jValue.Value.ToString();
						result[1, i] = jValue.Value.ToString();
					}
					// Entries after the bulk rows start here. The array was sized in row_count as
					// option topics plus uncached non-option and info topics, so the bulk response
					// must not return more rows than there are option topics.
					int row = jArray.Count;
					// Non-option topics follow the bulk rows, each resolved through its own
					// get_value.
					foreach (int topic_id in this.m_topics.Keys)
					{
						if (!this.m_topics[topic_id].OpOption && this.m_topics[topic_id].Value == null)
						{
							result[0, row] = topic_id;
							result[1, row++] = this.m_topics[topic_id].get_value(this.token).ToString();
						}
					}
					// Info topics come last, again only those without a cached value.
					foreach (int topic_id in this.m_topics_info.Keys)
					{
						if (this.m_topics_info[topic_id].Value == null)
						{
							result[0, row] = topic_id;
							result[1, row] = this.m_topics_info[topic_id].get_value(this.token).ToString();
							row++;
						}
					}
					topicCount = row_count;
					if (!this.timer_stopped)
					{
						this.m_timer.Start();
					}
					return result;
				}
				catch (WebException ex)
				{
					string value = "Connection Error";
					HttpWebResponse httpResponse = ex.Response as HttpWebResponse;
					// An HTTP 429 status replaces the generic message with the request-limit text.
					if (httpResponse != null && httpResponse.StatusCode == (HttpStatusCode)429)
					{
						value = "You have reached your server requests limit for the day. Upgrade your subscription on www.quotes-service.example if you wish to increase your limit.";
					}
					if (httpResponse != null)
					{
						httpResponse.Close();
					}
					// On ConnectFailure no topics are reported, so cells keep their last values
					// and the timer tries again.
					if (ex.Status == WebExceptionStatus.ConnectFailure)
					{
						topicCount = 0;
						if (!this.timer_stopped)
						{
							this.m_timer.Start();
						}
						return new object[0, 2];
					}
					this.logErrors(ex.StackTrace);
					this.logErrors(ex.Message);
					this.logErrors(ex.ToString());
					// Other web errors put the message in every topic's cell, info topics first.
					result = new object[2, this.m_topics_info.Count + this.m_topics.Count];
					int row = 0;
					foreach (int topic_id in this.m_topics_info.Keys)
					{
						result[0, row] = topic_id;
						result[1, row] = value;
						row++;
					}
					foreach (int topic_id in this.m_topics.Keys)
					{
						result[0, row] = topic_id;
						result[1, row] = value;
						row++;
					}
					topicCount = this.m_topics_info.Count + this.m_topics.Count;
					if (!this.timer_stopped)
					{
						this.m_timer.Start();
					}
					return result;
				}
			}
			catch (Exception ex)
			{
				// Any other failure recomputes every ticker topic through get_value; info topics
				// are left out of this result.
				logErrors(ex.StackTrace);
				object[,] result = new object[2, m_topics.Count];
				int row = 0;
				foreach (int topic_id in this.m_topics.Keys)
				{
					result[0, row] = topic_id;
					result[1, row] = this.m_topics[topic_id].get_value(this.token);
					row++;
				}
				topicCount = this.m_topics.Count;
				if (!this.timer_stopped)
				{
					this.m_timer.Start();
				}
				return result;
			}
		}

		/// <summary>
		/// Creates empty topic tables and a timer at the default interval, but does not start it;
		/// the timer starts when a topic connects or startTimer arrives. Returns 1 on success, 0 on
		/// failure.
		/// </summary>
		public int ServerStart(IRTDUpdateEvent callback)
		{
			try
			{
				m_topics = new Dictionary<int, TickerQuery>();
				m_topics_info = new Dictionary<int, TickerInfoQuery>();
				m_callback = callback;
				m_timer = new Timer();
				m_timer.Interval = Constants.timer_interval;
				m_timer.Elapsed += new ElapsedEventHandler(this.TimerEventHandler);
				return 1;
			}
			catch (Exception ex)
			{
				logErrors(ex.StackTrace);
				return 0;
			}
		}

		public void ServerTerminate()
		{
			if (m_timer != null)
			{
				// Disposes the timer and clears the field.
				m_timer.Dispose();
				m_timer = null;
			}
		}

		private void TimerEventHandler(object sender, EventArgs args)
		{
			try
			{
				// Stopping first keeps only one notification pending until Excel calls
				// RefreshData, which restarts the timer.
				m_timer.Stop();
				m_callback.UpdateNotify();
			}
			catch (Exception ex)
			{
				logErrors(ex.StackTrace);
				logErrors(ex.Message);
				logErrors(ex.ToString());
			}
		}

		private string GetTime()
		{
			return DateTime.Now.ToString("hh:mm:ss:ff");
		}

		private void logErrors(string text)
		{
			// Appends each text to ralriLia_errors.txt in the user's Personal folder, prefixed by
			// GetTime's 12-hour time with hundredths.
			string folderPath = Environment.GetFolderPath(Environment.SpecialFolder.Personal);
			StringBuilder stringBuilder = new StringBuilder();
			stringBuilder.AppendLine(text);
			using (StreamWriter streamWriter = new StreamWriter(folderPath + "\\ralriLia_errors.txt", true))
			{
				streamWriter.Write(this.GetTime());
				streamWriter.Write(stringBuilder.ToString());
				streamWriter.Close();
			}
		}

		private JArray bulk_request()
		{
			// POSTs form data whose tickers field is create_bulk_data's JSON array, with the
			// header Token plus the token; the body must parse as a JSON array, or the cast
			// throws.
			WebRequest webRequest = WebRequest.Create(Constants.server_host + "/api/value/get_bulk/");
			webRequest.Method = "POST";
			webRequest.Headers.Add("Authorization", string.Format("Token {0}", this.token));
			webRequest.Headers.Add("X_ODD_SOURCE", "Excel");
			string body = string.Format("excel_mode={0}&tickers={1}", "True", this.create_bulk_data());
			byte[] bytes = Encoding.UTF8.GetBytes(body);
			webRequest.ContentType = "application/x-www-form-urlencoded";
			webRequest.ContentLength = bytes.Length;
			Stream dataStream = webRequest.GetRequestStream();
			dataStream.Write(bytes, 0, bytes.Length);
			dataStream.Close();
			WebResponse response = webRequest.GetResponse();
			dataStream = response.GetResponseStream();
			StreamReader streamReader = new StreamReader(dataStream);
			string responseString = streamReader.ReadToEnd();
			streamReader.Close();
			dataStream.Close();
			response.Close();
			return (JArray)JsonConvert.DeserializeObject(responseString);
		}
		private string create_bulk_data()
		{
			// Builds one JSON object per option topic, joined by ", ". For topic 7, mode 1, ticker
			// ABC and date D it yields {"excel_topic_id": "7","excel_mode": 1,"ticker":
			// "ABC","date": "D"}; with no option topics it returns [].
			string topics = "";
			foreach (int topic_id in this.m_topics.Keys)
			{
				TickerQuery tickerQuery = this.m_topics[topic_id];
				if (tickerQuery.OpOption)
				{
					string format = "{{\"excel_topic_id\": \"{0}\",\"excel_mode\": {1},\"ticker\": \"{2}\",\"date\": \"{3}\"}}";
					string topic = string.Format(format, topic_id.ToString(), tickerQuery.Mode.ToString(), tickerQuery.Ticker, tickerQuery.Date);
					if (string.IsNullOrEmpty(topics))
					{
						topics = topic;
					}
					else
					{
						topics = topics + ", " + topic;
					}
				}
			}
			return "[" + topics + "]";
		}
	}
}
