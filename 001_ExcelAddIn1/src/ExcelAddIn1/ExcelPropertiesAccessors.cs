/*
 * Keeps a static list of open workbooks and mirrors custom document properties across them.
 * update_or_create_excel_propertie adds the active workbook to the list, writes the property into
 * every tracked workbook, then may force a full recalculation. set_values copies every property of
 * the first tracked workbook into a given workbook. Closed workbooks are pruned from the list
 * before each use, and properties are replaced by deleting and re-adding them.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices;
using Microsoft.Office.Interop.Excel;
using Microsoft.Office.Core;

namespace ExcelAddIn1
{
    static class ExcelPropertiesAccessors
    {

        static List<Workbook> workbooks = new List<Workbook>();
        static bool events_setted = false;

        public static void set_values(Workbook Wb)
        {
            // Pruning first keeps a closed workbook from being picked as the copy source; with
            // none left there is nothing to copy from.
            workbooks.RemoveAll(is_closed);
            if (workbooks.Count <= 0)
                return;
            // The earliest-tracked workbook that is still open acts as the source of the
            // properties.
            var a = workbooks.ElementAt(0);
            DocumentProperties a_prop = (DocumentProperties)a.CustomDocumentProperties;
            DocumentProperties b_prop = (DocumentProperties)Wb.CustomDocumentProperties;
            
            foreach (Microsoft.Office.Core.DocumentProperty item_a in a_prop)
            {
                // An existing property of the same name is deleted first, so the re-added one
                // carries the source's type and value.
                if (readDocumentProperty(Wb, item_a.Name) != null)
                    b_prop[item_a.Name].Delete();
                b_prop.Add(item_a.Name, false, item_a.Type, item_a.Value);
            }

        }

        public static void update_or_create_excel_propertie(string name, object type, dynamic value, bool updateSheet = true)
        {

            if (Globals.ThisAddIn.Application.ActiveWorkbook == null)
                return;
            var Wb = Globals.ThisAddIn.Application.ActiveWorkbook;

            workbooks.RemoveAll(is_closed);
            // Contains stops the same workbook being listed, and so written, twice.
            if (!workbooks.Contains(Wb))
                workbooks.Add(Wb);

            foreach (Workbook wb in workbooks)
            {
                DocumentProperties excelWorkBookPropertiesCollection = (DocumentProperties)wb.CustomDocumentProperties;
                if (readDocumentProperty(wb, name) != null)
                    excelWorkBookPropertiesCollection[name].Delete();
                excelWorkBookPropertiesCollection.Add(name, false, type, value);
            }


            // Passing false skips the full recalculation of all open workbooks.
            if(updateSheet)
                Globals.ThisAddIn.Application.CalculateFull();
        }

        /// <summary>
        /// A tracked workbook that has since been closed is dropped: Excel refuses every call on it.
        /// </summary>
        static bool is_closed(Workbook wb)
        {
            try
            {
                return wb.CustomDocumentProperties == null;
            }
            catch (COMException)
            {
                return true;
            }
        }

        public static string readDocumentProperty(Workbook wb, string propertyName)
        {
            DocumentProperties documentProperties = (DocumentProperties)wb.CustomDocumentProperties;

            // Linear scan with an exact, case-sensitive name match; the first hit wins.
            foreach (Microsoft.Office.Core.DocumentProperty item in documentProperties)
            {
                if (item.Name == propertyName)
                    return item.Value.ToString();
            }

            // Null means no property has that name, and callers use this as an existence test.
            return null;
        }

        public static string readDocumentProperty(string propertyName)
        {
            return readDocumentProperty(Globals.ThisAddIn.Application.ActiveWorkbook, propertyName);
        }

    }
}
