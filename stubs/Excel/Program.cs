// Stand-in for Excel, the program that starts the project: it hosts the add-in as Office's VSTO
// runtime does and runs =RTD(...) cells as Excel's RTD engine does, in a plain Windows Forms window.
// Start: Excel.exe [--server http://127.0.0.1:8000], where --server points
// RalriLia.Constants.server_host at the ticker data service.
using System;
using ExcelAddIn1;
using Microsoft.Office.Tools.Excel;

namespace Excel
{
    public static class Program
    {
        [STAThread]
        public static void Main(string[] args)
        {
            int server = Array.IndexOf(args, "--server");
            if (server >= 0)
                RalriLia.Constants.server_host = args[server + 1].TrimEnd('/');
            Application application = ComTypes.New<Application>();
            ThisAddIn addIn = LoadAddIn(application);
            System.Windows.Forms.Application.Run(new MainForm(application, addIn.CreateRibbonObjects()));
            addIn.RunShutdown();
        }

        /// <summary>Creates the add-in and runs its load sequence, as Office's VSTO runtime does.</summary>
        public static ThisAddIn LoadAddIn(Application application)
        {
            ThisAddIn addIn = new ThisAddIn(new ApplicationFactory(), application);
            addIn.RunStartup();
            return addIn;
        }
    }
}
