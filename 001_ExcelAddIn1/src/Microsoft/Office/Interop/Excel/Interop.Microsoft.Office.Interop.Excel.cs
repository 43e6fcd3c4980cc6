/*
 * Declares, under Excel's own COM identities, the Excel types the add-in works with: the
 * application and its workbook events, workbooks, their sheet collections, worksheets, cell ranges
 * and worksheet functions. Control enters through the Application's WorkbookOpen and NewWorkbook
 * events, which ThisAddIn subscribes to at startup, and each handler hands its Workbook to
 * ExcelPropertiesAccessors.set_values. From a Workbook, CustomDocumentProperties leads to the
 * Office property collection, and Worksheets leads to Sheets, whose Add yields a worksheet whose
 * Cells and Columns return Range objects for writing and sizing cells. Sheets, Range and
 * WorksheetFunction are dispatch-only, so their calls are resolved by dispatch ID at run time,
 * while the others bind through their declared member layout.
 */
namespace Microsoft.Office.Interop.Excel {

// ** AppEvents_WorkbookOpenEventHandler Delegate
[global::System.Runtime.InteropServices.TypeIdentifierAttribute("00020813-0000-0000-c000-000000000046", "Microsoft.Office.Interop.Excel.AppEvents_WorkbookOpenEventHandler")]
public delegate void AppEvents_WorkbookOpenEventHandler([global::System.Runtime.InteropServices.In()]    [global::System.Runtime.InteropServices.MarshalAs(global::System.Runtime.InteropServices.UnmanagedType.Interface)] Microsoft.Office.Interop.Excel.Workbook Wb);

// ** AppEvents_NewWorkbookEventHandler Delegate
[global::System.Runtime.InteropServices.TypeIdentifierAttribute("00020813-0000-0000-c000-000000000046", "Microsoft.Office.Interop.Excel.AppEvents_NewWorkbookEventHandler")]
public delegate void AppEvents_NewWorkbookEventHandler([global::System.Runtime.InteropServices.In()]    [global::System.Runtime.InteropServices.MarshalAs(global::System.Runtime.InteropServices.UnmanagedType.Interface)] Microsoft.Office.Interop.Excel.Workbook Wb);


// ** Application Interface
[global::System.Runtime.InteropServices.ComImport]
[global::System.Runtime.InteropServices.Guid("000208D5-0000-0000-C000-000000000046")]
[global::System.Runtime.InteropServices.TypeIdentifierAttribute()]
public interface Application {
    /// <summary>
    /// ActiveWorkbook is the workbook in the focused window; a workbook passed to an event handler
    /// need not be the active one, and the handlers in ThisAddIn act on their Wb argument.
    /// </summary>
    Microsoft.Office.Interop.Excel.Workbook ActiveWorkbook {
        [global::System.Runtime.InteropServices.DispId(308)]
        [return: global::System.Runtime.InteropServices.MarshalAs(global::System.Runtime.InteropServices.UnmanagedType.Interface)]
                get;
    }

    /// <summary>
    /// CalculateFull makes Excel recalculate every formula in all open workbooks, whether or not it
    /// is marked as needing it, so it costs more than an ordinary recalculation on large books.
    /// </summary>
    [global::System.Runtime.InteropServices.DispId(1586)]
    void CalculateFull();

    /// <summary>
    /// WorkbookOpen is raised after Excel opens an existing workbook and passes that workbook;
    /// ThisAddIn_Startup attaches Application_WorkbookOpen here.
    /// </summary>
    event Microsoft.Office.Interop.Excel.AppEvents_WorkbookOpenEventHandler WorkbookOpen;

    /// <summary>
    /// NewWorkbook is raised for a workbook Excel creates rather than opens, so hooking both events
    /// lets set_values run for workbooks from either source.
    /// </summary>
    event Microsoft.Office.Interop.Excel.AppEvents_NewWorkbookEventHandler NewWorkbook;
}

// ** Workbook Interface
[global::System.Runtime.InteropServices.ComImport]
[global::System.Runtime.InteropServices.Guid("000208DA-0000-0000-C000-000000000046")]
[global::System.Runtime.InteropServices.TypeIdentifierAttribute()]
public interface Workbook {
    /// <summary>
    /// CustomDocumentProperties comes back as a bare IDispatch object; casting it to
    /// Microsoft.Office.Core.DocumentProperties gives typed access, and changes made through it are
    /// kept with the workbook when it is saved.
    /// </summary>
    object CustomDocumentProperties {
        [global::System.Runtime.InteropServices.DispId(1234)]
        [return: global::System.Runtime.InteropServices.MarshalAs(global::System.Runtime.InteropServices.UnmanagedType.IDispatch)]
                get;
    }

    /// <summary>
    /// Worksheets returns the workbook's sheet collection, the entry point for adding sheets
    /// through Sheets.Add.
    /// </summary>
    Microsoft.Office.Interop.Excel.Sheets Worksheets {
        [global::System.Runtime.InteropServices.DispId(494)]
        [return: global::System.Runtime.InteropServices.MarshalAs(global::System.Runtime.InteropServices.UnmanagedType.Interface)]
                get;
    }
}

// ** Sheets Interface
[global::System.Runtime.InteropServices.ComImport]
[global::System.Runtime.InteropServices.Guid("000208D7-0000-0000-C000-000000000046")]
[global::System.Runtime.InteropServices.InterfaceType(global::System.Runtime.InteropServices.ComInterfaceType.InterfaceIsIDispatch)]
[global::System.Runtime.InteropServices.TypeIdentifierAttribute()]
public interface Sheets {
    /// <summary>
    /// Add inserts new sheets and returns the result as an IDispatch-backed dynamic value, so
    /// members used on it are bound at run time; Before or After name the sheet to insert next to,
    /// Count says how many sheets to add and Type gives the sheet kind, and each may be passed as
    /// Type.Missing, the value held in ThisAddIn's missing field, to let Excel choose.
    /// </summary>
    [global::System.Runtime.InteropServices.DispId(181)]
    [return: global::System.Runtime.InteropServices.MarshalAs(global::System.Runtime.InteropServices.UnmanagedType.IDispatch)]
    dynamic Add([global::System.Runtime.InteropServices.In()]    [global::System.Runtime.InteropServices.Optional()]    [global::System.Runtime.InteropServices.MarshalAs(global::System.Runtime.InteropServices.UnmanagedType.Struct)] object Before, [global::System.Runtime.InteropServices.In()]    [global::System.Runtime.InteropServices.Optional()]    [global::System.Runtime.InteropServices.MarshalAs(global::System.Runtime.InteropServices.UnmanagedType.Struct)] object After, [global::System.Runtime.InteropServices.In()]    [global::System.Runtime.InteropServices.Optional()]    [global::System.Runtime.InteropServices.MarshalAs(global::System.Runtime.InteropServices.UnmanagedType.Struct)] object Count, [global::System.Runtime.InteropServices.In()]    [global::System.Runtime.InteropServices.Optional()]    [global::System.Runtime.InteropServices.MarshalAs(global::System.Runtime.InteropServices.UnmanagedType.Struct)] object Type);
}

// ** Worksheet Interface
[global::System.Runtime.InteropServices.ComImport]
[global::System.Runtime.InteropServices.Guid("000208D8-0000-0000-C000-000000000046")]
[global::System.Runtime.InteropServices.TypeIdentifierAttribute()]
public interface Worksheet {
    /// <summary>
    /// Name is the sheet's tab label; getter and setter share one dispatch ID because COM exposes a
    /// property's get and put under the same ID.
    /// </summary>
    string Name {
        [global::System.Runtime.InteropServices.DispId(110)]
        [return: global::System.Runtime.InteropServices.MarshalAs(global::System.Runtime.InteropServices.UnmanagedType.BStr)]
                get;
        // Excel refuses a name it cannot accept, such as one already used by another sheet in the
        // same workbook, and the failure surfaces as a COMException.
        [global::System.Runtime.InteropServices.DispId(110)]
        [param: global::System.Runtime.InteropServices.In()]
        [param: global::System.Runtime.InteropServices.MarshalAs(global::System.Runtime.InteropServices.UnmanagedType.BStr)]
                set;
    }

    /// <summary>
    /// Cells is a Range over every cell of the sheet, indexed by 1-based row and column: Cells[1,
    /// 1] is A1 and Cells[2, 3] is C2.
    /// </summary>
    Microsoft.Office.Interop.Excel.Range Cells {
        [global::System.Runtime.InteropServices.DispId(238)]
        [return: global::System.Runtime.InteropServices.MarshalAs(global::System.Runtime.InteropServices.UnmanagedType.Interface)]
                get;
    }

    /// <summary>
    /// Columns is a Range made of whole columns, the shape AutoFit needs to resize column widths to
    /// their contents.
    /// </summary>
    Microsoft.Office.Interop.Excel.Range Columns {
        [global::System.Runtime.InteropServices.DispId(241)]
        [return: global::System.Runtime.InteropServices.MarshalAs(global::System.Runtime.InteropServices.UnmanagedType.Interface)]
                get;
    }
}


// ** Range Interface
[global::System.Runtime.InteropServices.ComImport]
[global::System.Runtime.InteropServices.Guid("00020846-0000-0000-C000-000000000046")]
[global::System.Runtime.InteropServices.InterfaceType(global::System.Runtime.InteropServices.ComInterfaceType.InterfaceIsIDispatch)]
[global::System.Runtime.InteropServices.TypeIdentifierAttribute()]
public interface Range : global::System.Collections.IEnumerable {
    /// <summary>
    /// AutoFit sizes the widths or heights of the range to fit its contents; Excel raises an error
    /// unless the range consists of whole rows or whole columns, so call it on Columns rather than
    /// on a block of plain cells.
    /// </summary>
    [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.PreserveSig)]
    [global::System.Runtime.InteropServices.DispId(237)]
    [return: global::System.Runtime.InteropServices.MarshalAs(global::System.Runtime.InteropServices.UnmanagedType.Struct)]
    object AutoFit();

    /// <summary>
    /// The _Default indexer with dispatch ID 0 is the range's default member, so range[row, column]
    /// goes through Excel's default property; both indices travel as optional VARIANTs and count
    /// from the range's top-left cell, so on a range starting at B2, [1, 1] is B2 itself.
    /// </summary>
    [global::System.Runtime.CompilerServices.IndexerName("_Default")]
    dynamic this[[global::System.Runtime.InteropServices.In()]    [global::System.Runtime.InteropServices.Optional()]    [global::System.Runtime.InteropServices.MarshalAs(global::System.Runtime.InteropServices.UnmanagedType.Struct)] object RowIndex, [global::System.Runtime.InteropServices.In()]    [global::System.Runtime.InteropServices.Optional()]    [global::System.Runtime.InteropServices.MarshalAs(global::System.Runtime.InteropServices.UnmanagedType.Struct)] object ColumnIndex] {
        // The getter's result is dynamic, so a misspelled member used on the returned cell fails
        // only when that line runs rather than at compile time.
        [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.PreserveSig)]
        [global::System.Runtime.InteropServices.DispId(0)]
        [return: global::System.Runtime.InteropServices.MarshalAs(global::System.Runtime.InteropServices.UnmanagedType.Struct)]
                get;
        // Assigning through the setter writes the value into the addressed cell; the value is
        // marshalled as a VARIANT, so strings, numbers, booleans and DateTime values arrive in
        // Excel as matching cell types.
        [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.PreserveSig)]
        [global::System.Runtime.InteropServices.DispId(0)]
        [param: global::System.Runtime.InteropServices.In()]
        [param: global::System.Runtime.InteropServices.Optional()]
        [param: global::System.Runtime.InteropServices.MarshalAs(global::System.Runtime.InteropServices.UnmanagedType.Struct)]
                set;
    }

}

// ** WorksheetFunction Interface
[global::System.Runtime.InteropServices.ComImport]
[global::System.Runtime.InteropServices.Guid("00020845-0000-0000-C000-000000000046")]
[global::System.Runtime.InteropServices.InterfaceType(global::System.Runtime.InteropServices.ComInterfaceType.InterfaceIsIDispatch)]
[global::System.Runtime.InteropServices.TypeIdentifierAttribute()]
public interface WorksheetFunction {
    /// <summary>
    /// RTD asks the real-time data server registered under progID on the given server for the value
    /// named by topic1 and up to 27 further optional topic strings, and returns that value as an
    /// object; since the interface is dispatch-only, the arguments are matched by position, so
    /// topics must be passed in their intended order.
    /// </summary>
    [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.PreserveSig)]
    [global::System.Runtime.InteropServices.DispId(16763)]
    [return: global::System.Runtime.InteropServices.MarshalAs(global::System.Runtime.InteropServices.UnmanagedType.Struct)]
    object RTD([global::System.Runtime.InteropServices.In()]    [global::System.Runtime.InteropServices.MarshalAs(global::System.Runtime.InteropServices.UnmanagedType.Struct)] object progID, [global::System.Runtime.InteropServices.In()]    [global::System.Runtime.InteropServices.MarshalAs(global::System.Runtime.InteropServices.UnmanagedType.Struct)] object server, [global::System.Runtime.InteropServices.In()]    [global::System.Runtime.InteropServices.MarshalAs(global::System.Runtime.InteropServices.UnmanagedType.Struct)] object topic1, [global::System.Runtime.InteropServices.In()]    [global::System.Runtime.InteropServices.Optional()]    [global::System.Runtime.InteropServices.MarshalAs(global::System.Runtime.InteropServices.UnmanagedType.Struct)] object topic2, [global::System.Runtime.InteropServices.In()]    [global::System.Runtime.InteropServices.Optional()]    [global::System.Runtime.InteropServices.MarshalAs(global::System.Runtime.InteropServices.UnmanagedType.Struct)] object topic3, [global::System.Runtime.InteropServices.In()]    [global::System.Runtime.InteropServices.Optional()]    [global::System.Runtime.InteropServices.MarshalAs(global::System.Runtime.InteropServices.UnmanagedType.Struct)] object topic4, [global::System.Runtime.InteropServices.In()]    [global::System.Runtime.InteropServices.Optional()]    [global::System.Runtime.InteropServices.MarshalAs(global::System.Runtime.InteropServices.UnmanagedType.Struct)] object topic5, [global::System.Runtime.InteropServices.In()]    [global::System.Runtime.InteropServices.Optional()]    [global::System.Runtime.InteropServices.MarshalAs(global::System.Runtime.InteropServices.UnmanagedType.Struct)] object topic6, [global::System.Runtime.InteropServices.In()]    [global::System.Runtime.InteropServices.Optional()]    [global::System.Runtime.InteropServices.MarshalAs(global::System.Runtime.InteropServices.UnmanagedType.Struct)] object topic7, [global::System.Runtime.InteropServices.In()]    [global::System.Runtime.InteropServices.Optional()]    [global::System.Runtime.InteropServices.MarshalAs(global::System.Runtime.InteropServices.UnmanagedType.Struct)] object topic8, [global::System.Runtime.InteropServices.In()]    [global::System.Runtime.InteropServices.Optional()]    [global::System.Runtime.InteropServices.MarshalAs(global::System.Runtime.InteropServices.UnmanagedType.Struct)] object topic9, [global::System.Runtime.InteropServices.In()]    [global::System.Runtime.InteropServices.Optional()]    [global::System.Runtime.InteropServices.MarshalAs(global::System.Runtime.InteropServices.UnmanagedType.Struct)] object topic10, [global::System.Runtime.InteropServices.In()]    [global::System.Runtime.InteropServices.Optional()]    [global::System.Runtime.InteropServices.MarshalAs(global::System.Runtime.InteropServices.UnmanagedType.Struct)] object topic11, [global::System.Runtime.InteropServices.In()]    [global::System.Runtime.InteropServices.Optional()]    [global::System.Runtime.InteropServices.MarshalAs(global::System.Runtime.InteropServices.UnmanagedType.Struct)] object topic12, [global::System.Runtime.InteropServices.In()]    [global::System.Runtime.InteropServices.Optional()]    [global::System.Runtime.InteropServices.MarshalAs(global::System.Runtime.InteropServices.UnmanagedType.Struct)] object topic13, [global::System.Runtime.InteropServices.In()]    [global::System.Runtime.InteropServices.Optional()]    [global::System.Runtime.InteropServices.MarshalAs(global::System.Runtime.InteropServices.UnmanagedType.Struct)] object topic14, [global::System.Runtime.InteropServices.In()]    [global::System.Runtime.InteropServices.Optional()]    [global::System.Runtime.InteropServices.MarshalAs(global::System.Runtime.InteropServices.UnmanagedType.Struct)] object topic15, [global::System.Runtime.InteropServices.In()]    [global::System.Runtime.InteropServices.Optional()]    [global::System.Runtime.InteropServices.MarshalAs(global::System.Runtime.InteropServices.UnmanagedType.Struct)] object topic16, [global::System.Runtime.InteropServices.In()]    [global::System.Runtime.InteropServices.Optional()]    [global::System.Runtime.InteropServices.MarshalAs(global::System.Runtime.InteropServices.UnmanagedType.Struct)] object topic17, [global::System.Runtime.InteropServices.In()]    [global::System.Runtime.InteropServices.Optional()]    [global::System.Runtime.InteropServices.MarshalAs(global::System.Runtime.InteropServices.UnmanagedType.Struct)] object topic18, [global::System.Runtime.InteropServices.In()]    [global::System.Runtime.InteropServices.Optional()]    [global::System.Runtime.InteropServices.MarshalAs(global::System.Runtime.InteropServices.UnmanagedType.Struct)] object topic19, [global::System.Runtime.InteropServices.In()]    [global::System.Runtime.InteropServices.Optional()]    [global::System.Runtime.InteropServices.MarshalAs(global::System.Runtime.InteropServices.UnmanagedType.Struct)] object topic20, [global::System.Runtime.InteropServices.In()]    [global::System.Runtime.InteropServices.Optional()]    [global::System.Runtime.InteropServices.MarshalAs(global::System.Runtime.InteropServices.UnmanagedType.Struct)] object topic21, [global::System.Runtime.InteropServices.In()]    [global::System.Runtime.InteropServices.Optional()]    [global::System.Runtime.InteropServices.MarshalAs(global::System.Runtime.InteropServices.UnmanagedType.Struct)] object topic22, [global::System.Runtime.InteropServices.In()]    [global::System.Runtime.InteropServices.Optional()]    [global::System.Runtime.InteropServices.MarshalAs(global::System.Runtime.InteropServices.UnmanagedType.Struct)] object topic23, [global::System.Runtime.InteropServices.In()]    [global::System.Runtime.InteropServices.Optional()]    [global::System.Runtime.InteropServices.MarshalAs(global::System.Runtime.InteropServices.UnmanagedType.Struct)] object topic24, [global::System.Runtime.InteropServices.In()]    [global::System.Runtime.InteropServices.Optional()]    [global::System.Runtime.InteropServices.MarshalAs(global::System.Runtime.InteropServices.UnmanagedType.Struct)] object topic25, [global::System.Runtime.InteropServices.In()]    [global::System.Runtime.InteropServices.Optional()]    [global::System.Runtime.InteropServices.MarshalAs(global::System.Runtime.InteropServices.UnmanagedType.Struct)] object topic26, [global::System.Runtime.InteropServices.In()]    [global::System.Runtime.InteropServices.Optional()]    [global::System.Runtime.InteropServices.MarshalAs(global::System.Runtime.InteropServices.UnmanagedType.Struct)] object topic27, [global::System.Runtime.InteropServices.In()]    [global::System.Runtime.InteropServices.Optional()]    [global::System.Runtime.InteropServices.MarshalAs(global::System.Runtime.InteropServices.UnmanagedType.Struct)] object topic28);
}

}
