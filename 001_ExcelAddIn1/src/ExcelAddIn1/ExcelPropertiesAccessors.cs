using System;
using System.Collections.Generic;
using System.Linq;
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
            if (workbooks.Count <= 0)
                return;
            var a = workbooks.ElementAt(0);
            DocumentProperties a_prop = (DocumentProperties)a.CustomDocumentProperties;
            DocumentProperties b_prop = (DocumentProperties)Wb.CustomDocumentProperties;
            
            foreach (Microsoft.Office.Core.DocumentProperty item_a in a_prop)
            {
                b_prop.Add(item_a.Name, false, item_a.Type, item_a.Value);
            }

        }

        public static void update_or_create_excel_propertie(string name, object type, dynamic value, bool updateSheet = true)
        {

            if (Globals.ThisAddIn.Application.ActiveWorkbook == null)
                return;
            var Wb = Globals.ThisAddIn.Application.ActiveWorkbook;

            workbooks.Add(Wb);

            foreach (Workbook wb in workbooks)
            {
                DocumentProperties excelWorkBookPropertiesCollection = (DocumentProperties)wb.CustomDocumentProperties;
                if (readDocumentProperty(wb, name) != null)
                    excelWorkBookPropertiesCollection[name].Delete();
                excelWorkBookPropertiesCollection.Add(name, false, type, value);
            }


            if(updateSheet)
                Globals.ThisAddIn.Application.CalculateFull();
        }

        public static string readDocumentProperty(Workbook wb, string propertyName)
        {
            DocumentProperties documentProperties = (DocumentProperties)wb.CustomDocumentProperties;

            foreach (Microsoft.Office.Core.DocumentProperty item in documentProperties)
            {
                if (item.Name == propertyName)
                    return item.Value.ToString();
            }

            return null;
        }

        public static string readDocumentProperty(string propertyName)
        {
            return readDocumentProperty(Globals.ThisAddIn.Application.ActiveWorkbook, propertyName);
        }

    }
}
