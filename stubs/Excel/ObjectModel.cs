// Part of the Excel stand-in: the part of Excel's object model that the add-in calls, with
// workbooks, sheets, cells and custom document properties held in memory. Each class is made
// through ComTypes.New, so that it also implements the add-in's interop interface of its name.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

namespace Excel
{
    public class Application : IServiceProvider
    {
        private Delegate workbookOpen;
        private Delegate newWorkbook;
        public readonly List<Workbook> Workbooks = new List<Workbook>();

        public Application()
        {
            Workbooks.Add(ActiveWorkbook = ComTypes.New<Workbook>("Book1"));
        }

        public Workbook ActiveWorkbook { get; set; }

        /// <summary>A new empty workbook, made active; raises NewWorkbook.</summary>
        public Workbook CreateWorkbook()
        {
            return Add(ComTypes.New<Workbook>("Book" + (Workbooks.Count + 1)), newWorkbook);
        }

        /// <summary>A workbook of a .csv file's fields, made active; raises WorkbookOpen.</summary>
        public Workbook OpenWorkbook(string path)
        {
            Workbook workbook = ComTypes.New<Workbook>(Path.GetFileName(path));
            Worksheet sheet = workbook.Worksheets.Active;
            sheet.Name = Path.GetFileNameWithoutExtension(path);
            string[] lines = File.ReadAllLines(path);
            for (int row = 0; row < lines.Length; row++)
            {
                // Splits on every comma, with no handling of quoted fields, unlike Excel, which
                // keeps a comma inside double quotes as part of the field.
                string[] fields = lines[row].Split(',');
                for (int column = 0; column < fields.Length && column < Worksheet.Width; column++)
                    sheet[row + 1, column + 1] = fields[column];
            }
            return Add(workbook, workbookOpen);
        }

        private Workbook Add(Workbook workbook, Delegate handlers)
        {
            Workbooks.Add(workbook);
            ActiveWorkbook = workbook;
            handlers?.DynamicInvoke(workbook);
            return workbook;
        }

        /// <summary>
        /// Does nothing in this stub; Excel's CalculateFull recalculates every formula in all open
        /// workbooks.
        /// </summary>
        public void CalculateFull() { }

        public void add_WorkbookOpen(Delegate handler) { workbookOpen = Delegate.Combine(workbookOpen, handler); }
        public void remove_WorkbookOpen(Delegate handler) { workbookOpen = Delegate.Remove(workbookOpen, handler); }
        public void add_NewWorkbook(Delegate handler) { newWorkbook = Delegate.Combine(newWorkbook, handler); }
        public void remove_NewWorkbook(Delegate handler) { newWorkbook = Delegate.Remove(newWorkbook, handler); }

        /// <summary>What VSTO asks its host for: here, the Application.</summary>
        public object GetService(Type serviceType)
        {
            return serviceType.IsInstanceOfType(this) ? this : null;
        }
    }

    public class Workbook
    {
        public Workbook(string name)
        {
            Name = name;
        }

        public string Name { get; }
        public Sheets Worksheets { get; } = ComTypes.New<Sheets>();
        public DocumentProperties CustomDocumentProperties { get; } = ComTypes.New<DocumentProperties>();
    }

    public class Sheets
    {
        public readonly List<Worksheet> Items = new List<Worksheet>();

        public Sheets()
        {
            Add();
        }

        public Worksheet Active { get; set; }

        /// <summary>Adds a sheet before the active one and makes it active.</summary>
        public object Add(object Before = null, object After = null, object Count = null, object Type = null)
        {
            // Before, After, Count and Type are ignored, so one sheet is always added before the
            // active one; Excel places it by Before or After and adds Count sheets.
            Worksheet sheet = ComTypes.New<Worksheet>(this, "Sheet" + (Items.Count + 1));
            Items.Insert(Active == null ? 0 : Items.IndexOf(Active), sheet);
            return Active = sheet;
        }
    }

    public class Worksheet
    {
        public const int Width = 26;
        public readonly DataTable Table = new DataTable();
        private readonly Sheets owner;
        private string name;

        public Worksheet(Sheets owner, string name)
        {
            this.owner = owner;
            Name = name;
            for (int column = 0; column < Width; column++)
                Table.Columns.Add(((char)('A' + column)).ToString(), typeof(object));
            this[50, 1] = null;
        }

        /// <summary>As in Excel, a name that another sheet of the workbook has is refused.</summary>
        public string Name
        {
            get { return name; }
            set
            {
                // Only duplicates are refused; Excel also refuses names longer than 31 characters
                // or holding any of : \ / ? * [ ].
                if (owner.Items.Any(s => s != this && string.Equals(s.Name, value, StringComparison.OrdinalIgnoreCase)))
                    throw new COMException("The sheet name " + value + " is taken.");
                name = value;
            }
        }

        public Range Cells { get { return ComTypes.New<Range>(this, 1, 1, Width); } }
        public Range Columns { get { return Cells; } }

        /// <summary>The value of a cell, by its 1-based row and column.</summary>
        public object this[int row, int column]
        {
            get { return row > Table.Rows.Count ? null : Table.Rows[row - 1][column - 1]; }
            set
            {
                while (Table.Rows.Count < row)
                    Table.Rows.Add();
                Table.Rows[row - 1][column - 1] = value ?? DBNull.Value;
            }
        }
    }

    /// <summary>The cells from a top-left cell, indexed as Excel does, width cells a row.</summary>
    public class Range : IEnumerable
    {
        private readonly Worksheet sheet;
        private readonly int row, column, width;

        public Range(Worksheet sheet, int row, int column, int width)
        {
            this.sheet = sheet;
            this.row = row;
            this.column = column;
            this.width = width;
        }

        /// <summary>
        /// [n] counts along the first row, then on down; [r, c] is relative to the top-left cell.
        /// </summary>
        [IndexerName("_Default")]
        public object this[object RowIndex, object ColumnIndex = null]
        {
            get { return ComTypes.New<Range>(sheet, Row(RowIndex, ColumnIndex), Column(RowIndex, ColumnIndex), 1); }
            set { sheet[Row(RowIndex, ColumnIndex), Column(RowIndex, ColumnIndex)] = value; }
        }

        private int Row(object rowIndex, object columnIndex)
        {
            int index = Convert.ToInt32(rowIndex) - 1;
            return row + (IsMissing(columnIndex) ? index / width : index);
        }

        private int Column(object rowIndex, object columnIndex)
        {
            return IsMissing(columnIndex) ? column + (Convert.ToInt32(rowIndex) - 1) % width : column + Convert.ToInt32(columnIndex) - 1;
        }

        private static bool IsMissing(object index)
        {
            return index == null || index == System.Type.Missing;
        }

        /// <summary>
        /// Changes no size here; Excel fits the column widths or row heights to the contents.
        /// </summary>
        public object AutoFit()
        {
            return true;
        }

        public IEnumerator GetEnumerator()
        {
            throw new NotSupportedException("The Excel stand-in does not enumerate ranges.");
        }
    }

    public class DocumentProperties : IEnumerable
    {
        public readonly List<DocumentProperty> Items = new List<DocumentProperty>();

        [IndexerName("Item")]
        public DocumentProperty this[object Index]
        {
            // Only a name is accepted: a number, which Office takes as a 1-based position, fails
            // the string cast here.
            get { return Items.First(p => p.Name == (string)Index); }
        }

        /// <summary>As in Excel, a name that a property has already is refused.</summary>
        public DocumentProperty Add(string Name, bool LinkToContent, object Type, object Value)
        {
            if (Items.Any(p => p.Name == Name))
                throw new COMException("A property named " + Name + " exists already.");
            DocumentProperty property = ComTypes.New<DocumentProperty>(this, Name, Type, Value);
            Items.Add(property);
            return property;
        }

        public IEnumerator GetEnumerator()
        {
            return Items.ToList().GetEnumerator();
        }
    }

    public class DocumentProperty
    {
        private readonly DocumentProperties owner;

        public DocumentProperty(DocumentProperties owner, string name, object type, object value)
        {
            this.owner = owner;
            Name = name;
            Type = type;
            Value = value;
        }

        public string Name { get; set; }
        public object Type { get; set; }
        public object Value { get; set; }

        public void Delete()
        {
            owner.Items.Remove(this);
        }
    }
}
