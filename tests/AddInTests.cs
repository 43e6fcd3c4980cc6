using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using Excel;
using ExcelAddIn1;
using Microsoft.Office.Tools.Ribbon;
using Xunit;
using Application = Excel.Application;

namespace Tests
{
    /// <summary>
    /// The add-in, loaded once a process as the Excel stand-in loads it (VSTO's Globals take one
    /// add-in), with the stand-in's Application as its host.
    /// </summary>
    public static class ExcelHost
    {
        /// <summary>
        /// Static, so every test shares this Application; each test creates a new workbook on it
        /// and works on the active one.
        /// </summary>
        public static readonly Application Application = ComTypes.New<Application>();
        /// <summary>
        /// Flattens the tabs, groups and items of every ribbon into one array, built once when
        /// ExcelHost is first used; Click looks labels up here, so a label must be unique across
        /// all ribbons.
        /// </summary>
        private static readonly RibbonButton[] buttons = Program.LoadAddIn(Application).CreateRibbonObjects()
            .SelectMany(r => r.Tabs).SelectMany(t => t.Groups).SelectMany(g => g.Items).ToArray();

        /// <summary>
        /// Clicks a ribbon button, while a timer on this thread hands each window that opens,
        /// newest first, to answer.
        /// </summary>
        public static void Click(string label, Action<Form> answer)
        {
            // Forms already handed to answer, so a form that stays open through later ticks is
            // answered only once.
            var answered = new HashSet<Form>();
            // This timer ticks only while this thread pumps messages, which a dialog shown by the
            // click does; disposing it after the click stops answers once Click returns.
            using (var timer = new Timer { Interval = 50 })
            {
                timer.Tick += (s, e) =>
                {
                    // OpenForms lists forms in the order they opened, so LastOrDefault takes the
                    // newest visible one not yet answered, e.g. a box shown over the Bulk Data
                    // dialog before the dialog itself.
                    Form form = System.Windows.Forms.Application.OpenForms.Cast<Form>().LastOrDefault(f => f.Visible && !answered.Contains(f));
                    // The form is recorded before answer runs, so a tick that comes while answer
                    // pumps messages moves on to another form.
                    if (form != null && answered.Add(form))
                        answer(form);
                };
                timer.Start();
                // Single throws when no button, or more than one, has this label; the click
                // returns only when the button's handlers return.
                buttons.Single(b => b.Label == label).PerformClick();
            }
        }
    }

    public sealed class AddInTests : IDisposable
    {
        private readonly TickerServiceHost service = new TickerServiceHost();
        private readonly Application excel = ExcelHost.Application;

        public void Dispose()
        {
            service.Dispose();
        }

        private static T Field<T>(Form form, string name)
        {
            // A field renamed in the form makes GetField return null, and GetValue then throws a
            // NullReferenceException.
            return (T)form.GetType().GetField(name, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(form);
        }

        /// <summary>Answers the Login box with the token, or cancels it when the token is null.</summary>
        private static void Login(string token)
        {
            ExcelHost.Click("Login", box =>
            {
                // The box must set CancelButton and AcceptButton and hold exactly one TextBox
                // among its direct controls, because Controls.OfType does not search nested
                // controls.
                if (token == null)
                    box.CancelButton.PerformClick();
                else
                {
                    box.Controls.OfType<TextBox>().Single().Text = token;
                    box.AcceptButton.PerformClick();
                }
            });
        }

        private static string Token(Workbook workbook)
        {
            // Null when the workbook has no "odd_token" property or its value is not a string;
            // SingleOrDefault throws if the name appears twice.
            return workbook.CustomDocumentProperties.Items.SingleOrDefault(p => p.Name == "odd_token")?.Value as string;
        }

        /// <summary>
        /// Opens Bulk Data, sets it up and presses OK, cancelling the dialog if it stays open. It
        /// answers the DialogResult after OK and the captions of the message boxes shown.
        /// </summary>
        private static DialogResult BulkData(Action<frmBulkData> setUp, List<string> messages)
        {
            // Stays Abort when no frmBulkData is ever answered.
            DialogResult result = DialogResult.Abort;
            ExcelHost.Click("Bulk Data", form =>
            {
                var dialog = form as frmBulkData;
                if (dialog == null)
                {
                    // Any other form counts as a message box: its caption is recorded and it is
                    // closed, so the code that showed it can go on.
                    messages.Add(form.Text);
                    form.Close();
                    return;
                }
                // Clicked once the timer's tick is over, so that the timer answers the boxes OK shows.
                dialog.BeginInvoke(new Action(() =>
                {
                    // Runs on the UI thread from the dialog's message loop, so setUp and the OK
                    // click happen while the dialog is still shown.
                    setUp(dialog);
                    Field<Button>(dialog, "btnOK").PerformClick();
                    // DialogResult is still None when the dialog's checks refuse the input and
                    // keep it open; Cancel then closes it so the click can finish.
                    result = dialog.DialogResult;
                    if (result == DialogResult.None)
                        Field<Button>(dialog, "btnCancel").PerformClick();
                }));
            });
            // The posted action has run by now, because Click returns only after the dialog
            // closes.
            return result;
        }

        /// <summary>
        /// range is the name of a radio-button field (radDateRange, radLastnPoints or
        /// radAllValues); rest runs last, so dates or a point count are set after the range is
        /// chosen.
        /// </summary>
        private static Action<frmBulkData> Ticker(string ticker, string range, Action<frmBulkData> rest = null)
        {
            return dialog =>
            {
                Field<TextBox>(dialog, "txtTickerName").Text = ticker;
                Field<RadioButton>(dialog, range).Checked = true;
                rest?.Invoke(dialog);
            };
        }

        private static Action<frmBulkData> Dates(DateTime from, DateTime to)
        {
            return dialog =>
            {
                Field<DateTimePicker>(dialog, "dtpFrom").Value = from;
                Field<DateTimePicker>(dialog, "dtpTo").Value = to;
            };
        }

        /// <summary>
        /// The count goes in as text, so the tests can also try empty or non-numeric input.
        /// </summary>
        private static Action<frmBulkData> Points(string n)
        {
            return dialog => Field<TextBox>(dialog, "txtLastnPoints").Text = n;
        }

        [Fact]
        public void LoginStoresTheTokenInTrackedWorkbooksAndNewOrOpenedOnesCopyIt()
        {
            Workbook first = excel.CreateWorkbook();
            // A login made while a workbook is open writes the token into it.
            Login("token-1");
            Assert.Equal("token-1", Token(first));

            // A workbook created after login starts with the current token.
            Workbook created = excel.CreateWorkbook();
            Assert.Equal("token-1", Token(created));

            Login("token-2");
            Assert.Equal("token-2", Token(created));
            Assert.Equal("token-2", Token(first));

            // A cancelled login leaves the stored token unchanged.
            Login(null);
            Assert.Equal("token-2", Token(created));

            // GetTempFileName creates an empty file; adding ".csv" names a second file, which
            // WriteAllText creates.
            string csv = System.IO.Path.GetTempFileName() + ".csv";
            System.IO.File.WriteAllText(csv, "a,b\n1,2\n");
            Workbook opened = excel.OpenWorkbook(csv);
            Assert.Equal("token-2", Token(opened));
            // Cells are 1-based: row 2, column 2 of "a,b / 1,2" is "2".
            Assert.Equal("2", opened.Worksheets.Active[2, 2]);

            // A workbook that has the property already, as a saved one does, takes the current value.
            opened.CustomDocumentProperties.Items.Single().Value = "token-1";
            // set_values is called by reflection with the workbook as its only argument;
            // afterwards the property holds token-2 again, not the token-1 written just before.
            typeof(ExcelPropertiesAccessors).GetMethod("set_values").Invoke(null, new object[] { opened });
            Assert.Equal("token-2", Token(opened));
        }

        [Fact]
        public void BulkDataFillsANewSheetForEachRange()
        {
            excel.CreateWorkbook();
            Login("demo-token");
            var messages = new List<string>();
            // Each entry maps a dialog set-up to its expected rows of date and value text; the
            // loop relies on entries coming back in the order they were added.
            var expected = new Dictionary<Action<frmBulkData>, string[,]>
            {
                [Ticker("ACME", "radDateRange", Dates(new DateTime(2024, 1, 3), new DateTime(2024, 1, 5)))] =
                    new[,] { { "2024-01-03", "102.25" }, { "2024-01-04", "99.75" }, { "2024-01-05", "100.5" } },
                [Ticker("ACME", "radLastnPoints", Points("2"))] = new[,] { { "2024-01-05", "100.5" }, { "2024-01-08", "103" } },
                [Ticker("GLOBEX", "radAllValues")] = new[,] { { "2024-02-01", "55.1" }, { "2024-02-02", "54.8" }, { "2024-02-05", "56.3" } },
            };
            // Dates go out in the service's form, whatever the culture's calendar.
            CultureInfo culture = CultureInfo.CurrentCulture;
            // th-TH uses the Buddhist calendar, so a date formatted in this culture shows 2024 as
            // 2567.
            CultureInfo.CurrentCulture = new CultureInfo("th-TH");
            try
            {
                foreach (var fetch in expected)
                {
                    // Counted before the fetch so the test can check that exactly one sheet is
                    // added.
                    int sheets = excel.ActiveWorkbook.Worksheets.Items.Count;
                    Assert.Equal(DialogResult.OK, BulkData(fetch.Key, messages));

                    Worksheet sheet = excel.ActiveWorkbook.Worksheets.Active;
                    Assert.Equal(sheets + 1, excel.ActiveWorkbook.Worksheets.Items.Count);
                    // The name is the ticker plus ThisAddIn.WorksheetCount, read after the fetch:
                    // GLOBEX for the last entry, ACME for the others.
                    Assert.Equal(fetch.Key == expected.Keys.Last() ? "GLOBEX" + ThisAddIn.WorksheetCount : "ACME" + ThisAddIn.WorksheetCount, sheet.Name);
                    Assert.Equal("DATE/TIME", sheet[1, 1]);
                    Assert.Equal("VALUE", sheet[1, 2]);
                    // The layout is a header in row 1, an empty row 2, and data from row 3.
                    Assert.Equal(DBNull.Value, sheet[2, 1]);
                    for (int row = 0; row < fetch.Value.GetLength(0); row++)
                    {
                        // The expected cell is the invariant date written in the current Thai
                        // culture, so 2024-01-03 shows with year 2567.
                        Assert.Equal(DateTime.Parse(fetch.Value[row, 0], CultureInfo.InvariantCulture).ToString(), sheet[row + 3, 1]);
                        Assert.Equal(fetch.Value[row, 1], sheet[row + 3, 2]);
                    }
                    // The row after the last data row stays empty, so no extra points were
                    // written.
                    Assert.Equal(DBNull.Value, sheet[fetch.Value.GetLength(0) + 3, 2]);
                }
            }
            finally
            {
                CultureInfo.CurrentCulture = culture;
            }

            // A sheet name that the workbook has taken leaves the new sheet the name Excel gave it.
            excel.ActiveWorkbook.Worksheets.Active.Name = "ACME" + (ThisAddIn.WorksheetCount + 1);
            // The name the add-in would give, ACME plus the next count, is taken now.
            Assert.Equal(DialogResult.OK, BulkData(Ticker("ACME", "radLastnPoints", Points("2")), messages));
            Assert.StartsWith("Sheet", excel.ActiveWorkbook.Worksheets.Active.Name);
            // Row 4 is the second of the two points: 103, as in the earlier fetch.
            Assert.Equal("103", excel.ActiveWorkbook.Worksheets.Active[4, 2]);
            // No fetch in this test showed a message box.
            Assert.Empty(messages);
        }

        [Fact]
        public void BulkDataChecksKeepTheDialogOpenAndAddNoSheet()
        {
            excel.CreateWorkbook();
            // Each set-up is paired with the caption of the single message box it must raise.
            var checks = new List<KeyValuePair<Action<frmBulkData>, string>>
            {
                new KeyValuePair<Action<frmBulkData>, string>(Ticker("", "radAllValues"), "Ticker not specified"),
                new KeyValuePair<Action<frmBulkData>, string>(Ticker("ACME", "radDateRange", Dates(new DateTime(2024, 1, 5), new DateTime(2024, 1, 3))), "Invalid date range"),
                new KeyValuePair<Action<frmBulkData>, string>(Ticker("ACME", "radLastnPoints", Points("")), "Number not specified."),
                new KeyValuePair<Action<frmBulkData>, string>(Ticker("ACME", "radLastnPoints", Points("12a")), "Input string was not in a correct format."),
                new KeyValuePair<Action<frmBulkData>, string>(Ticker("ACME", "radLastnPoints", Points("0")), "Last 'n' points value invalid"),
                new KeyValuePair<Action<frmBulkData>, string>(Ticker("NOPE", "radAllValues"), ""),
                new KeyValuePair<Action<frmBulkData>, string>(Ticker("ACME", "radDateRange", Dates(new DateTime(2023, 1, 1), new DateTime(2023, 12, 31))), "No data available "),
            };

            int sheets = excel.ActiveWorkbook.Worksheets.Items.Count;
            var messages = new List<string>();
            // Clearing the properties removes the token, so Bulk Data shows "Login required" twice
            // and no dialog result comes back.
            excel.ActiveWorkbook.CustomDocumentProperties.Items.Clear();
            Assert.Equal(DialogResult.None, BulkData(Ticker("ACME", "radAllValues"), messages));
            Assert.Equal(new[] { "Login required", "Login required" }, messages);

            // The service's refusal of a token is told too.
            Login("no-such-token");
            messages.Clear();
            Assert.Equal(DialogResult.None, BulkData(Ticker("ACME", "radAllValues"), messages));
            // The refusal is shown in a box with an empty caption.
            Assert.Equal(new[] { "" }, messages);

            Login("demo-token");
            foreach (var check in checks)
            {
                messages.Clear();
                // Each refused check leaves the dialog open (None) and shows exactly its one
                // message.
                Assert.Equal(DialogResult.None, BulkData(check.Key, messages));
                Assert.Equal(new[] { check.Value }, messages);
            }
            // None of the refused fetches added a sheet.
            Assert.Equal(sheets, excel.ActiveWorkbook.Worksheets.Items.Count);
        }
    }
}
