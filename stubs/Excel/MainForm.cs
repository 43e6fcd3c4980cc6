// Part of the Excel stand-in: its window, with a toolbar, a sheet picker, a grid of the active
// sheet and a line of the active workbook's custom document properties, and its RTD engine. The
// toolbar also holds the buttons of the add-in's ribbons.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Text.RegularExpressions;
using System.Windows.Forms;
using Microsoft.Office.Tools.Ribbon;

namespace Excel
{
    public class MainForm : Form
    {
        private readonly Application application;
        private readonly ToolStrip toolbar = new ToolStrip();
        private readonly ToolStripComboBox sheetPicker = new ToolStripComboBox { DropDownStyle = ComboBoxStyle.DropDownList, Width = 200 };
        private readonly DataGridView grid = new DataGridView { Dock = DockStyle.Fill };
        private readonly StatusStrip status = new StatusStrip();
        private readonly ToolStripStatusLabel properties = new ToolStripStatusLabel();
        private readonly List<Worksheet> pickable = new List<Worksheet>();
        private readonly Dictionary<string, object> servers = new Dictionary<string, object>(StringComparer.OrdinalIgnoreCase);
        private readonly Dictionary<int, Tuple<object, Worksheet, int, int>> topics = new Dictionary<int, Tuple<object, Worksheet, int, int>>();
        private int lastTopicId;
        private bool writing;

        public MainForm(Application application, IEnumerable<RibbonBase> ribbons)
        {
            this.application = application;
            Text = "Excel (stand-in)";
            Size = new Size(900, 600);
            toolbar.Items.Add("New workbook", null, (s, e) => { application.CreateWorkbook(); RefreshView(); });
            toolbar.Items.Add("Open", null, (s, e) => Open());
            toolbar.Items.Add(sheetPicker);
            foreach (RibbonButton button in ribbons.SelectMany(r => r.Tabs).SelectMany(t => t.Groups).SelectMany(g => g.Items))
                toolbar.Items.Add(button.Label, null, (s, e) => { button.PerformClick(); RefreshView(); });
            sheetPicker.ComboBox.SelectionChangeCommitted += (s, e) => Pick(pickable[sheetPicker.SelectedIndex]);
            status.Items.Add(properties);
            grid.CellValueChanged += Grid_CellValueChanged;
            Controls.Add(grid);
            Controls.Add(toolbar);
            Controls.Add(status);
            FormClosing += (s, e) => { foreach (dynamic server in servers.Values) server.ServerTerminate(); };
            RefreshView();
        }

        /// <summary>Shows the workbooks' sheets in the picker, the active sheet and its workbook's properties.</summary>
        public void RefreshView()
        {
            Worksheet active = application.ActiveWorkbook.Worksheets.Active;
            pickable.Clear();
            sheetPicker.Items.Clear();
            foreach (Workbook workbook in application.Workbooks)
                foreach (Worksheet sheet in workbook.Worksheets.Items)
                {
                    pickable.Add(sheet);
                    sheetPicker.Items.Add(workbook.Name + " - " + sheet.Name);
                }
            sheetPicker.SelectedIndex = pickable.IndexOf(active);
            grid.DataSource = active.Table;
            properties.Text = string.Join("; ", application.ActiveWorkbook.CustomDocumentProperties.Items.Select(p => p.Name + "=" + p.Value));
        }

        private void Pick(Worksheet sheet)
        {
            application.ActiveWorkbook = application.Workbooks.First(w => w.Worksheets.Items.Contains(sheet));
            application.ActiveWorkbook.Worksheets.Active = sheet;
            RefreshView();
        }

        private void Open()
        {
            using (var dialog = new OpenFileDialog { Filter = "CSV files (*.csv)|*.csv" })
                if (dialog.ShowDialog(this) == DialogResult.OK)
                {
                    application.OpenWorkbook(dialog.FileName);
                    RefreshView();
                }
        }

        /// <summary>Typing over an RTD cell disconnects its topic; typing =RTD("progid",,"topic",...) connects one.</summary>
        private void Grid_CellValueChanged(object sender, DataGridViewCellEventArgs e)
        {
            if (writing || e.RowIndex < 0)
                return;
            Worksheet sheet = application.ActiveWorkbook.Worksheets.Active;
            int row = e.RowIndex + 1, column = e.ColumnIndex + 1;
            foreach (var topic in topics.Where(t => t.Value.Item2 == sheet && t.Value.Item3 == row && t.Value.Item4 == column).ToList())
            {
                topics.Remove(topic.Key);
                ((dynamic)topic.Value.Item1).DisconnectData(topic.Key);
            }
            string text = Convert.ToString(sheet[row, column]);
            // Only double-quoted arguments are taken, so a cell reference or other expression
            // among the arguments is dropped; Excel evaluates each argument.
            if (text.StartsWith("=RTD(", StringComparison.OrdinalIgnoreCase))
                Connect(sheet, row, column, Regex.Matches(text, "\"([^\"]*)\"").Cast<Match>().Select(m => m.Groups[1].Value).ToArray());
        }

        /// <summary>Starts the server whose class's full name is the ProgID on first use, then connects a new topic.</summary>
        private void Connect(Worksheet sheet, int row, int column, string[] arguments)
        {
            object server;
            if (!servers.TryGetValue(arguments[0], out server))
            {
                Type type = AppDomain.CurrentDomain.GetAssemblies().Select(a => a.GetType(arguments[0], false, true)).FirstOrDefault(t => t != null);
                if (type == null)
                {
                    Write(sheet, row, column, "#N/A");
                    return;
                }
                servers[arguments[0]] = server = Activator.CreateInstance(type);
                ((dynamic)server).ServerStart((dynamic)ComTypes.New<RTDUpdateEvent>(this));
            }
            // Each RTD cell gets a topic ID of its own here, even when another cell has the same
            // arguments; Excel gives cells with identical RTD arguments one shared topic.
            int topicId = ++lastTopicId;
            topics[topicId] = Tuple.Create(server, sheet, row, column);
            Array strings = arguments.Skip(1).ToArray();
            bool getNewValues = true;
            // The cell's formula text is replaced by the value, so the =RTD(...) formula is gone
            // and a later refresh or edit of the cell no longer reconnects; Excel keeps the
            // formula in the cell and only shows the value.
            Write(sheet, row, column, ((dynamic)server).ConnectData(topicId, ref strings, ref getNewValues));
        }

        /// <summary>Asks each server for its new values and writes each into its topic's cell.</summary>
        public void RefreshTopics()
        {
            foreach (dynamic server in servers.Values)
            {
                int count = 0;
                Array values = server.RefreshData(ref count);
                for (int i = 0; i < count; i++)
                {
                    Tuple<object, Worksheet, int, int> topic;
                    if (topics.TryGetValue(Convert.ToInt32(values.GetValue(0, i)), out topic))
                        Write(topic.Item2, topic.Item3, topic.Item4, values.GetValue(1, i));
                }
            }
        }

        private void Write(Worksheet sheet, int row, int column, object value)
        {
            writing = true;
            sheet[row, column] = value;
            writing = false;
        }
    }

    /// <summary>The window's IRTDUpdateEvent: a server's UpdateNotify, from its timer thread, refreshes on the window's thread.</summary>
    public class RTDUpdateEvent
    {
        private readonly MainForm form;

        public RTDUpdateEvent(MainForm form)
        {
            this.form = form;
        }

        public void UpdateNotify()
        {
            // Refreshes as soon as the window's thread is free; Excel waits for its throttle
            // interval, two seconds by default, before it calls RefreshData.
            form.BeginInvoke(new Action(form.RefreshTopics));
        }
    }
}
