/*
 * Drives RtdFunctions through dynamic calls in the order Excel's RTD engine uses: ServerStart with
 * a callback object, ConnectData per topic, RefreshData after UpdateNotify, then DisconnectData
 * and ServerTerminate. Each test gets a fresh TickerServiceHost and server. The callback's
 * AutoResetEvent lets a test wait, with a timeout, for the server to signal that new values are
 * ready. A data topic is an array of strings: token, update flag, ticker, date or "-", a read
 * flag, then a mode or a value to write. Special first words select ticker_info or the refresh
 * controls.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using Excel;
using RalriLia;
using Xunit;

namespace Tests
{
    /// <summary>Excel's side of the RTD callback: UpdateNotify only signals.</summary>
    public class RTDUpdateEvent
    {
        /// <summary>
        /// An AutoResetEvent resets after one successful wait, so each call to Notified uses up one
        /// signal.
        /// </summary>
        public readonly AutoResetEvent Notified = new AutoResetEvent(false);

        public void UpdateNotify()
        {
            Notified.Set();
        }
    }

    /// <summary>RtdFunctions driven as Excel's RTD engine drives it, against the service stand-in.</summary>
    public sealed class RtdFunctionsTests : IDisposable
    {
        private const string Token = "demo-token";
        private TickerServiceHost service = new TickerServiceHost();
        private readonly RTDUpdateEvent excel = ComTypes.New<RTDUpdateEvent>();
        /// <summary>
        /// dynamic binds the RTD calls at run time, including their ref arguments.
        /// </summary>
        private readonly dynamic server = new RtdFunctions();

        public RtdFunctionsTests()
        {
            Assert.Equal(1, server.ServerStart((dynamic)excel));
        }

        public void Dispose()
        {
            // The server is terminated before its service is stopped.
            server.ServerTerminate();
            service.Dispose();
        }

        private object Connect(int topicId, params string[] topic)
        {
            // ConnectData takes the topic as an Array by ref, so the string[] goes in through an
            // Array variable.
            Array strings = topic;
            bool getNewValues = true;
            return server.ConnectData(topicId, ref strings, ref getNewValues);
        }

        private Dictionary<int, object> RefreshData()
        {
            int count = 0;
            // count comes back by ref; values is 2-D, with row 0 holding topic ids and row 1 their
            // values, one column per topic. For example, count 2 gives {1: "100.5", 2: "56.3"}.
            Array values = server.RefreshData(ref count);
            return Enumerable.Range(0, count).ToDictionary(i => Convert.ToInt32(values.GetValue(0, i)), i => values.GetValue(1, i));
        }

        private bool Notified(int seconds)
        {
            // True only if UpdateNotify came within the given seconds.
            return excel.Notified.WaitOne(TimeSpan.FromSeconds(seconds));
        }

        [Fact]
        public void ReadAnswersTheValueAtTheDateAndRefreshesEachTopicInBulk()
        {
            // A first read answers a number directly, while refreshed values come back as text;
            // 2024-01-06 gives 100.5, the value listed for 2024-01-05.
            Assert.Equal(100.5, Connect(1, Token, "True", "ACME", "2024-01-06T00:00:00", "True", "1"));
            // A "-" date goes out in the service's format, whatever the culture's time separator.
            CultureInfo culture = CultureInfo.CurrentCulture;
            // fi-FI writes times with "." between hours and minutes.
            CultureInfo.CurrentCulture = new CultureInfo("fi-FI");
            try
            {
                Assert.Equal(56.3, Connect(2, Token, "True", "GLOBEX", "-", "True", "2"));
            }
            finally
            {
                CultureInfo.CurrentCulture = culture;
            }

            // Waits up to 15 seconds for the periodic refresh to signal.
            Assert.True(Notified(15));
            var values = RefreshData();
            Assert.Equal(2, values.Count);
            Assert.Equal("100.5", values[1]);
            Assert.Equal("56.3", values[2]);

            // Without updates a new topic still fetches its first value, and nothing is refreshed.
            Assert.Equal(99.75, Connect(3, Token, "False", "ACME", "2024-01-04T00:00:00", "True", "1"));
            Assert.Empty(RefreshData());
        }

        [Fact]
        public void WriteStoresTheValueOnceUnlessUpdated()
        {
            // The write flag is "False" in the fifth field, the seventh field is the value, and
            // the last is the overwrite flag.
            Assert.Equal("Success", Connect(1, Token, "True", "ACME", "2024-03-01T00:00:00", "False", "42.5", "False"));
            Assert.Equal(42.5, Connect(2, Token, "True", "ACME", "2024-03-02T00:00:00", "True", "1"));

            // Writing the same ticker and date again without overwrite is refused with this text.
            Assert.Equal("A value of ACME at 2024-03-01T00:00:00 exists already.",
                Connect(3, Token, "True", "ACME", "2024-03-01T00:00:00", "False", "43", "False"));
            // With the overwrite flag "True" the same write succeeds.
            Assert.Equal("Success", Connect(4, Token, "True", "ACME", "2024-03-01T00:00:00", "False", "43", "True"));
            // A read at noon on the same day gets the overwritten 43.
            Assert.Equal(43.0, Connect(5, Token, "True", "ACME", "2024-03-01T12:00:00", "True", "1"));
        }

        [Fact]
        public void TickerInfoAnswersTheAttributeOrSaysWhatIsInvalid()
        {
            // A ticker_info topic is token, ticker and attribute name after the keyword.
            Assert.Equal("USD", Connect(1, "ticker_info", Token, "ACME", "currency"));
            Assert.Equal("Invalid requested attribute", Connect(2, "ticker_info", Token, "ACME", "colour"));
            Assert.Equal("Invalid Ticker Name", Connect(3, "ticker_info", Token, "NOPE", "currency"));
        }

        [Fact]
        public void ControlTopicsStopForceAndRestartTheRefresh()
        {
            Connect(1, Token, "True", "ACME", "2024-01-06T00:00:00", "True", "1");
            // After stopTimer nothing is refreshed, and no signal comes within 2 seconds.
            Assert.Equal(1, Connect(2, "stopTimer"));
            Assert.Empty(RefreshData());
            Assert.False(Notified(2));

            // refreshData signals once; the 2-second wait after that stays unsignalled and nothing
            // more is refreshed.
            Assert.Equal(1, Connect(3, "refreshData", "1"));
            Assert.True(Notified(5));
            Assert.Equal("100.5", RefreshData()[1]);
            Assert.False(Notified(2));
            Assert.Empty(RefreshData());

            // startTimer brings the signal and refreshed values back.
            Assert.Equal(1, Connect(4, "startTimer", "1"));
            Assert.True(Notified(5));
            Assert.Equal("100.5", RefreshData()[1]);
        }

        [Fact]
        public void ErrorsAnswerTheirText()
        {
            // "maybe" is not a boolean in the update field.
            Assert.Equal("Function Arguments Error", Connect(1, Token, "maybe", "ACME", "-", "True", "1"));

            Assert.StartsWith("Login Required", (string)Connect(2, "", "True", "ACME", "-", "True", "1"));
            Assert.StartsWith("Login Required", (string)Connect(3, "ticker_info", "", "ACME", "name"));
            // Topic 3 is disconnected, so refresh returns only topic 2; topic 1, with its argument
            // error, is absent too.
            server.DisconnectData(3);
            var values = RefreshData();
            Assert.Equal(new[] { 2 }, values.Keys);
            Assert.Equal("Login Required", values[2]);
        }

        [Fact]
        public void PastTheDailyLimitEveryTopicShowsTheLimitText()
        {
            service.Dispose();
            // With a limit of 1, the first request succeeds and every later one hits the limit.
            service = new TickerServiceHost(dailyLimit: 1);
            Assert.Equal(100.5, Connect(1, Token, "True", "ACME", "2024-01-06T00:00:00", "True", "1"));
            Assert.StartsWith("You have reached your server requests limit for the day.", (string)Connect(2, Token, "True", "GLOBEX", "-", "True", "1"));
            Assert.All(RefreshData().Values, value => Assert.StartsWith("You have reached your server requests limit for the day.", (string)value));
        }

        [Fact]
        public void WithTheServiceDownANewTopicFailsWhileAFetchedValueStays()
        {
            Assert.Equal(100.5, Connect(1, Token, "True", "ACME", "2024-01-06T00:00:00", "True", "1"));
            // From here on no service answers at the address.
            service.Dispose();

            Assert.Equal("Connection Failure", Connect(2, Token, "True", "GLOBEX", "-", "True", "1"));
            // The same query as topic 1 still answers 100.5 with the service down, while the new
            // GLOBEX topic fails.
            Assert.Equal(100.5, Connect(3, Token, "True", "ACME", "2024-01-06T00:00:00", "True", "1"));
            Assert.Empty(RefreshData());

            // A failure that brings no response, as when the connection drops, is a connection failure too.
            TcpListener unanswering = Unanswering();
            try
            {
                Assert.Equal("Connection Failure", Connect(4, Token, "True", "GLOBEX", "-", "True", "1"));
                Assert.Equal("Connection Failure", Connect(5, "ticker_info", Token, "ACME", "name"));
                Assert.Equal("Connection Failure", Connect(6, Token, "True", "ACME", "2024-03-01T00:00:00", "False", "42.5", "False"));
            }
            finally
            {
                unanswering.Stop();
            }
        }

        /// <summary>Listens at the service's address, reads each request and closes the connection unanswered.</summary>
        private static TcpListener Unanswering()
        {
            // Binds the port of Constants.server_host, which is free again now that the service
            // has stopped.
            var listener = new TcpListener(IPAddress.Loopback, new Uri(Constants.server_host).Port);
            listener.Start();
            new Thread(() =>
            {
                try
                {
                    while (true)
                        using (TcpClient client = listener.AcceptTcpClient())
                        {
                            // A read that blocks longer than 1000 ms throws an IOException, which
                            // ends the loop and closes the client unanswered.
                            client.ReceiveTimeout = 1000;
                            try
                            {
                                // Reads and discards the request until the client closes or the
                                // timeout hits.
                                while (client.GetStream().Read(new byte[4096], 0, 4096) > 0) { }
                            }
                            catch (System.IO.IOException) { }
                        }
                }
                catch (Exception) { }
            }) { IsBackground = true }.Start();
            // Stop makes the blocked AcceptTcpClient throw, which the outer catch takes to end the
            // background thread.
            return listener;
        }
    }
}
