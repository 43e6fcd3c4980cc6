/*
 * Shows a dialog that fetches one ticker's values from the data service and writes them into a new
 * worksheet. The ticker, dates and point count are bound to application settings, so edits go
 * straight into Settings.Default. OK saves those settings only after validation passes, and Cancel
 * or the next Load reloads them, which throws away unsaved edits. btnOK_Click validates the input,
 * sets the fetch mode, calls bulk_request_for_single_ticker for a JSON array, and then fills the
 * sheet. Setting DialogResult to None, together with frmBulkData_FormClosing, keeps the dialog
 * open after any failure.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.ComponentModel;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Net;
using System.Windows.Forms;
using RalriLia;

namespace ExcelAddIn1
{
    public partial class frmBulkData : Form
    {
        /// <summary>
        /// Login token read from the workbook property "odd_token" in Load and read again on OK. It
        /// is sent in the Authorization header.
        /// </summary>
        private string strToken;
        /// <summary>
        /// Selects the URL in bulk_request_for_single_ticker: 1 is a date range, 2 is the last n
        /// points, 3 is all values and -1 means not yet chosen. It must be set before that call.
        /// </summary>
        private short sBulkDataFetchMode = -1;
        /// <summary>
        /// After validation this is always between 1 and 1000. Only mode 2 uses it.
        /// </summary>
        private int iLastnPoints = -1;

        
        public frmBulkData()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Cancel has DialogResult.Cancel, so the form closes. Reloading first discards the edits
        /// that the bindings already pushed into the settings.
        /// </summary>
        private void btnCancel_Click(object sender, EventArgs e)
        {
            Properties.Settings.Default.Reload();
        }

        /// <summary>
        /// Each failed check sets DialogResult to None, because btnOK's DialogResult of OK would
        /// otherwise close the dialog. The checks run in this order: login, ticker, range choice,
        /// then the mode-specific checks. Only after all of them pass are the settings saved, the
        /// data fetched and the sheet written.
        /// </summary>
        private void btnOK_Click(object sender, EventArgs e)
        {
            strToken = ExcelPropertiesAccessors.readDocumentProperty("odd_token");
            if (String.IsNullOrEmpty(strToken))
            {
                System.Windows.Forms.MessageBox.Show("Not logged in !\n\nPlease login to fetch data !", "Login required", MessageBoxButtons.OK, MessageBoxIcon.Error);
                this.DialogResult = System.Windows.Forms.DialogResult.None;
                return;
            }
            

            if (String.IsNullOrEmpty(txtTickerName.Text))
            {
                System.Windows.Forms.MessageBox.Show("Please specify the ticker name", "Ticker not specified", MessageBoxButtons.OK, MessageBoxIcon.Error);
                this.DialogResult = System.Windows.Forms.DialogResult.None;
                txtTickerName.Focus();
                return;
            }
            if (radAllValues.Checked == false && radDateRange.Checked == false && radLastnPoints.Checked == false)
            {
                System.Windows.Forms.MessageBox.Show("Please specify the data range for which data needs to be retrieved", "Data range not specified", MessageBoxButtons.OK, MessageBoxIcon.Error);
                this.DialogResult = System.Windows.Forms.DialogResult.None;
                return;
            }

            if (radDateRange.Checked)
            {
                if (dtpFrom.Value > dtpTo.Value)
                {
                    System.Windows.Forms.MessageBox.Show("\"From\" date should be less then \"To\" date", "Invalid date range", MessageBoxButtons.OK, MessageBoxIcon.Error);
                    this.DialogResult = System.Windows.Forms.DialogResult.None;
                    return;
                }

                sBulkDataFetchMode = 1;
            }

            if (radLastnPoints.Checked)
            {

                if (String.IsNullOrEmpty(txtLastnPoints.Text))
                {
                    System.Windows.Forms.MessageBox.Show("Please specify the last 'n' points", "Number not specified.", MessageBoxButtons.OK, MessageBoxIcon.Error);
                    this.DialogResult = System.Windows.Forms.DialogResult.None;
                    txtLastnPoints.Focus();
                    return;
                }

                try
                {
                    // MaxLength 4 limits typed input to four characters, so "0500" parses to 500.
                    // Text that is not a number, such as "12a", lands in the FormatException
                    // handler.
                    iLastnPoints = int.Parse(txtLastnPoints.Text);
                }
                catch (System.FormatException fe)
                {
                    System.Windows.Forms.MessageBox.Show("Please enter a valid numeric last 'n' points", fe.Message, MessageBoxButtons.OK, MessageBoxIcon.Error);
                    txtLastnPoints.Focus();
                    this.DialogResult = System.Windows.Forms.DialogResult.None;
                    return;
                }

                if (iLastnPoints < 1 || iLastnPoints > 1000)
                {
                    System.Windows.Forms.MessageBox.Show("Please enter a value between 1 - 1000 for last 'n' points", "Last 'n' points value invalid", MessageBoxButtons.OK, MessageBoxIcon.Error);
                    txtLastnPoints.Focus();
                    this.DialogResult = System.Windows.Forms.DialogResult.None;
                    return;
                }

                sBulkDataFetchMode = 2;
            }

            // Once a radio button has passed its checks, it leaves sBulkDataFetchMode holding
            // exactly one of 1, 2 or 3.
            if (radAllValues.Checked)
            {
                sBulkDataFetchMode = 3;
            }

            // Persists the values the controls wrote into the settings, so they survive even if
            // the fetch below fails.
            Properties.Settings.Default.Save();

            JArray jaBulkData = null;
            try
            {
                jaBulkData = this.bulk_request_for_single_ticker();
            }
            catch (WebException webex)
            {
                // A connection failure, an HTTP 404 and any other failure each get a message.
                // Every WebException keeps the dialog open.
                if (webex.Status == WebExceptionStatus.ConnectFailure)
                {
                    System.Windows.Forms.MessageBox.Show("Server connection failure");
                }
                HttpWebResponse errorResponse = webex.Response as HttpWebResponse;
                if (errorResponse != null && errorResponse.StatusCode == HttpStatusCode.NotFound)
                {
                    System.Windows.Forms.MessageBox.Show("Error fetching ticker data from server.\n" + webex.Message);
                }
                else if (webex.Status != WebExceptionStatus.ConnectFailure)
                {
                    System.Windows.Forms.MessageBox.Show("Error fetching data from server.\n" + webex.Message);
                }
                if (errorResponse != null)
                {
                    errorResponse.Close();
                }
                this.DialogResult = System.Windows.Forms.DialogResult.None;
                return;
            }
            catch (JsonReaderException)
            {
                // A body that is not JSON is reported below, as no data.
            }

            if (jaBulkData == null)
            {
                System.Windows.Forms.MessageBox.Show("Error fetching data from server.");
                this.DialogResult = System.Windows.Forms.DialogResult.None;
                return;
            }
            // An empty array counts as a failure, so no empty worksheet is created.
            if (jaBulkData.Count <= 0)
            {
                System.Windows.Forms.MessageBox.Show("No data fetched for the bulk request", "No data available ", MessageBoxButtons.OK, MessageBoxIcon.Error);
                this.DialogResult = System.Windows.Forms.DialogResult.None;
                return;
            }


            // The counter is incremented before naming, so ticker "ABC" with a count of 2 gives
            // the sheet "ABC3". The name uses the untrimmed ticker text.
            Microsoft.Office.Interop.Excel.Worksheet newWorksheet = Globals.ThisAddIn.Application.ActiveWorkbook.Worksheets.Add();
            ThisAddIn.WorksheetCount++;
            try
            {
                newWorksheet.Name = txtTickerName.Text + ThisAddIn.WorksheetCount.ToString();
            }
            catch (System.Runtime.InteropServices.COMException)
            {
                // Excel refuses a name that is taken, too long or holds a character that sheet
                // names can't have; the sheet then keeps the name Excel gave it.
            }

            // Starts at 2 and is incremented before each write, so the first data row is 3 and row
            // 2 stays empty under the headers.
            int rowCount = 2;
            // The first index picks the column pair: 1 receives "DATE/TIME" and the dates, and 2
            // receives "VALUE" and the values. The trailing number is the row.
            newWorksheet.Cells[1, Type.Missing][1] = "DATE/TIME";
            newWorksheet.Cells[2, Type.Missing][1] = "VALUE";
            foreach (JObject jo in jaBulkData)
            {
                rowCount++;
                // Relies on property order in each object: the first property is skipped, the
                // second is the value and the third is the date/time. Each object therefore needs
                // at least three properties.
                JToken jt = jo.First;
                jt = jt.Next;   //point to the actual value
                newWorksheet.Cells[2, Type.Missing][rowCount] = ((Newtonsoft.Json.Linq.JProperty)jt).Value.ToString();
                jt = jt.Next;
                newWorksheet.Cells[1, Type.Missing][rowCount] = ((Newtonsoft.Json.Linq.JProperty)jt).Value.ToString();
            }
            newWorksheet.Columns.AutoFit();
        }

        /// <summary>
        /// Builds the URL from sBulkDataFetchMode and the trimmed ticker, then sends a GET with the
        /// token and source headers. It reads the whole body and parses it as a JSON array. Network
        /// and HTTP errors surface as a WebException, which btnOK_Click catches.
        /// </summary>
        private JArray bulk_request_for_single_ticker()
        {
            string theURL = String.Empty;
            string fromDate;
            string toDate;
            if (sBulkDataFetchMode == 1)
            {
                // Dates go out to the second in local time, formatted as yyyy-MM-ddTHH:mm:ss with
                // no zone suffix, in the invariant culture whatever the user's calendar.
                fromDate = dtpFrom.Value.ToString("yyyy-MM-ddTHH:mm:ss", System.Globalization.CultureInfo.InvariantCulture);
                toDate = dtpTo.Value.ToString("yyyy-MM-ddTHH:mm:ss", System.Globalization.CultureInfo.InvariantCulture);
                theURL = Constants.server_host + "/api/value/" + txtTickerName.Text.Trim() + "/" + "?from=" + fromDate + "&to=" + toDate;
            }
                
            
            // This mode uses the /api/ticker/.../latest/ path with a quantity parameter instead of
            // /api/value/.
            if (sBulkDataFetchMode == 2)
                theURL = Constants.server_host + "/api/ticker/" + txtTickerName.Text.Trim() + "/" + "latest/" + "?quantity=" + iLastnPoints;
            
            if (sBulkDataFetchMode == 3)
                theURL = Constants.server_host + "/api/value/" + txtTickerName.Text.Trim() + "/";

            WebRequest wrGETURL;
            wrGETURL = WebRequest.Create(theURL);
            wrGETURL.Method = "GET";
            wrGETURL.Headers.Add("Authorization", string.Format("Token {0}", strToken));
            wrGETURL.Headers.Add("X_ODD_SOURCE", "Excel");

            System.IO.Stream objStream;
            WebResponse wrResponse;
            wrResponse = wrGETURL.GetResponse();
            objStream = wrResponse.GetResponseStream();

            System.IO.StreamReader objReader = new System.IO.StreamReader(objStream);
            string jsonData = objReader.ReadToEnd();
            objReader.Close();
            objStream.Close();
            wrResponse.Close();

            // A JSON body that is not an array gives null. An empty array "[]" returns a JArray
            // with Count 0.
            return JsonConvert.DeserializeObject(jsonData) as JArray;
        }

        /// <summary>
        /// This is the second half of the validation mechanism. Any close attempt is cancelled
        /// while DialogResult is None.
        /// </summary>
        private void frmBulkData_FormClosing(object sender, FormClosingEventArgs e)
        {
            if (this.DialogResult == DialogResult.None)
                e.Cancel = true;

        }

        /// <summary>
        /// Reloading discards any settings edits that a previous session left unsaved. Capping both
        /// pickers at the current time prevents future dates.
        /// </summary>
        private void frmBulkData_Load(object sender, EventArgs e)
        {
            Properties.Settings.Default.Reload();

            dtpFrom.MaxDate = DateTime.Now;
            dtpTo.MaxDate = DateTime.Now;

            // This is an early warning only. btnOK_Click checks the token again before any request
            // is made.
            strToken = ExcelPropertiesAccessors.readDocumentProperty("odd_token");
            if (String.IsNullOrEmpty(strToken))
            {
                System.Windows.Forms.MessageBox.Show("Not logged in !\n\nPlease login to fetch data !", "Login required", MessageBoxButtons.OK, MessageBoxIcon.Error);
                this.DialogResult = System.Windows.Forms.DialogResult.None;
            }
        }

        #region Windows forms designer code

        private System.ComponentModel.IContainer components = null;
        private System.Windows.Forms.Button btnOK;
        private System.Windows.Forms.Button btnCancel;
        private System.Windows.Forms.Label label4;
        private System.Windows.Forms.TextBox txtTickerName;
        private System.Windows.Forms.GroupBox groupBox1;
        private System.Windows.Forms.RadioButton radAllValues;
        private System.Windows.Forms.RadioButton radLastnPoints;
        private System.Windows.Forms.RadioButton radDateRange;
        private System.Windows.Forms.DateTimePicker dtpTo;
        private System.Windows.Forms.DateTimePicker dtpFrom;
        private System.Windows.Forms.TextBox txtLastnPoints;
        private System.Windows.Forms.Label label2;
        private System.Windows.Forms.Label label1;

        /// <summary>
        /// Releases the designer-created components before the base form is disposed.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
           
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Binds txtTickerName, dtpFrom, dtpTo and txtLastnPoints to Settings.Default with
        /// OnPropertyChanged, so every edit updates the setting immediately. Enter triggers OK and
        /// Escape triggers Cancel. Date Range is checked at start, so at least one radio button is
        /// always selected.
        /// </summary>
        private void InitializeComponent()
        {
            this.btnOK = new System.Windows.Forms.Button();
            this.btnCancel = new System.Windows.Forms.Button();
            this.label4 = new System.Windows.Forms.Label();
            this.groupBox1 = new System.Windows.Forms.GroupBox();
            this.label2 = new System.Windows.Forms.Label();
            this.label1 = new System.Windows.Forms.Label();
            this.dtpTo = new System.Windows.Forms.DateTimePicker();
            this.dtpFrom = new System.Windows.Forms.DateTimePicker();
            this.txtLastnPoints = new System.Windows.Forms.TextBox();
            this.radAllValues = new System.Windows.Forms.RadioButton();
            this.radLastnPoints = new System.Windows.Forms.RadioButton();
            this.radDateRange = new System.Windows.Forms.RadioButton();
            this.txtTickerName = new System.Windows.Forms.TextBox();
            this.groupBox1.SuspendLayout();
            this.SuspendLayout();
            // 
            // btnOK
            // 
            this.btnOK.DialogResult = System.Windows.Forms.DialogResult.OK;
            this.btnOK.Location = new System.Drawing.Point(251, 247);
            this.btnOK.Name = "btnOK";
            this.btnOK.Size = new System.Drawing.Size(75, 23);
            this.btnOK.TabIndex = 2;
            this.btnOK.Text = "OK";
            this.btnOK.UseVisualStyleBackColor = true;
            this.btnOK.Click += new System.EventHandler(this.btnOK_Click);
            // 
            // btnCancel
            // 
            this.btnCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.btnCancel.Location = new System.Drawing.Point(141, 247);
            this.btnCancel.Name = "btnCancel";
            this.btnCancel.Size = new System.Drawing.Size(75, 23);
            this.btnCancel.TabIndex = 1;
            this.btnCancel.Text = "Cancel";
            this.btnCancel.UseVisualStyleBackColor = true;
            this.btnCancel.Click += new System.EventHandler(this.btnCancel_Click);
            // 
            // label4
            // 
            this.label4.AutoSize = true;
            this.label4.Location = new System.Drawing.Point(12, 24);
            this.label4.Name = "label4";
            this.label4.Size = new System.Drawing.Size(66, 13);
            this.label4.TabIndex = 5;
            this.label4.Text = "Ticker name";
            // 
            // groupBox1
            // 
            this.groupBox1.Controls.Add(this.label2);
            this.groupBox1.Controls.Add(this.label1);
            this.groupBox1.Controls.Add(this.dtpTo);
            this.groupBox1.Controls.Add(this.dtpFrom);
            this.groupBox1.Controls.Add(this.txtLastnPoints);
            this.groupBox1.Controls.Add(this.radAllValues);
            this.groupBox1.Controls.Add(this.radLastnPoints);
            this.groupBox1.Controls.Add(this.radDateRange);
            this.groupBox1.Location = new System.Drawing.Point(15, 61);
            this.groupBox1.Name = "groupBox1";
            this.groupBox1.Size = new System.Drawing.Size(311, 166);
            this.groupBox1.TabIndex = 7;
            this.groupBox1.TabStop = false;
            this.groupBox1.Text = "Data range";
            // 
            // label2
            // 
            this.label2.AutoSize = true;
            this.label2.Location = new System.Drawing.Point(123, 51);
            this.label2.Name = "label2";
            this.label2.Size = new System.Drawing.Size(23, 13);
            this.label2.TabIndex = 7;
            this.label2.Text = "To:";
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.Location = new System.Drawing.Point(123, 32);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(33, 13);
            this.label1.TabIndex = 6;
            this.label1.Text = "From:";
            // 
            // dtpTo
            // 
            this.dtpTo.Checked = false;
            this.dtpTo.DataBindings.Add(new System.Windows.Forms.Binding("Value", global::ExcelAddIn1.Properties.Settings.Default, "BulkFetch_ToDate", true, System.Windows.Forms.DataSourceUpdateMode.OnPropertyChanged));
            this.dtpTo.Format = System.Windows.Forms.DateTimePickerFormat.Custom;
            this.dtpTo.Location = new System.Drawing.Point(164, 51);
            this.dtpTo.Name = "dtpTo";
            this.dtpTo.Size = new System.Drawing.Size(111, 20);
            this.dtpTo.TabIndex = 4;
            this.dtpTo.Value = global::ExcelAddIn1.Properties.Settings.Default.BulkFetch_ToDate;
            // 
            // dtpFrom
            // 
            this.dtpFrom.Checked = false;
            this.dtpFrom.DataBindings.Add(new System.Windows.Forms.Binding("Value", global::ExcelAddIn1.Properties.Settings.Default, "BulkFetch_FromDate", true, System.Windows.Forms.DataSourceUpdateMode.OnPropertyChanged));
            this.dtpFrom.Format = System.Windows.Forms.DateTimePickerFormat.Custom;
            this.dtpFrom.Location = new System.Drawing.Point(164, 25);
            this.dtpFrom.Name = "dtpFrom";
            this.dtpFrom.Size = new System.Drawing.Size(111, 20);
            this.dtpFrom.TabIndex = 3;
            this.dtpFrom.Value = global::ExcelAddIn1.Properties.Settings.Default.BulkFetch_FromDate;
            // 
            // txtLastnPoints
            // 
            this.txtLastnPoints.DataBindings.Add(new System.Windows.Forms.Binding("Text", global::ExcelAddIn1.Properties.Settings.Default, "BulkFetch_LastnPoints", true, System.Windows.Forms.DataSourceUpdateMode.OnPropertyChanged));
            this.txtLastnPoints.Location = new System.Drawing.Point(164, 89);
            this.txtLastnPoints.MaxLength = 4;
            this.txtLastnPoints.Name = "txtLastnPoints";
            this.txtLastnPoints.Size = new System.Drawing.Size(100, 20);
            this.txtLastnPoints.TabIndex = 5;
            this.txtLastnPoints.Text = global::ExcelAddIn1.Properties.Settings.Default.BulkFetch_LastnPoints;
            // 
            // radAllValues
            // 
            this.radAllValues.AutoSize = true;
            this.radAllValues.Location = new System.Drawing.Point(19, 132);
            this.radAllValues.Name = "radAllValues";
            this.radAllValues.Size = new System.Drawing.Size(115, 17);
            this.radAllValues.TabIndex = 2;
            this.radAllValues.Text = "All values available";
            this.radAllValues.UseVisualStyleBackColor = true;
            // 
            // radLastnPoints
            // 
            this.radLastnPoints.AutoSize = true;
            this.radLastnPoints.Location = new System.Drawing.Point(19, 89);
            this.radLastnPoints.Name = "radLastnPoints";
            this.radLastnPoints.Size = new System.Drawing.Size(89, 17);
            this.radLastnPoints.TabIndex = 1;
            this.radLastnPoints.Text = "Last \'n\' points";
            this.radLastnPoints.UseVisualStyleBackColor = true;
            // 
            // radDateRange
            // 
            this.radDateRange.AutoSize = true;
            this.radDateRange.Checked = true;
            this.radDateRange.Location = new System.Drawing.Point(19, 25);
            this.radDateRange.Name = "radDateRange";
            this.radDateRange.Size = new System.Drawing.Size(83, 17);
            this.radDateRange.TabIndex = 0;
            this.radDateRange.TabStop = true;
            this.radDateRange.Text = "Date Range";
            this.radDateRange.UseVisualStyleBackColor = true;
            // 
            // txtTickerName
            // 
            this.txtTickerName.DataBindings.Add(new System.Windows.Forms.Binding("Text", global::ExcelAddIn1.Properties.Settings.Default, "BulkFetch_TickerName", true, System.Windows.Forms.DataSourceUpdateMode.OnPropertyChanged));
            this.txtTickerName.Location = new System.Drawing.Point(95, 21);
            this.txtTickerName.Name = "txtTickerName";
            this.txtTickerName.Size = new System.Drawing.Size(231, 20);
            this.txtTickerName.TabIndex = 0;
            this.txtTickerName.Text = global::ExcelAddIn1.Properties.Settings.Default.BulkFetch_TickerName;
            // 
            // frmBulkData
            // 
            this.AcceptButton = this.btnOK;
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.CancelButton = this.btnCancel;
            this.ClientSize = new System.Drawing.Size(357, 284);
            this.Controls.Add(this.txtTickerName);
            this.Controls.Add(this.label4);
            this.Controls.Add(this.btnCancel);
            this.Controls.Add(this.btnOK);
            this.Controls.Add(this.groupBox1);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedSingle;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "frmBulkData";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "Fetch Bulk Data";
            this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.frmBulkData_FormClosing);
            this.Load += new System.EventHandler(this.frmBulkData_Load);
            this.groupBox1.ResumeLayout(false);
            this.groupBox1.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion
    }
}
