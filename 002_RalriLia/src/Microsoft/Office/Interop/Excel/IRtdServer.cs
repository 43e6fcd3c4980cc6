/*
 * Declares the COM interface Excel uses to drive a real-time data server. Excel starts the server
 * with a callback, connects and disconnects topics, pulls refreshed values, checks liveness and
 * shuts the server down. Each method's DispId fixes its dispatch slot for late-bound calls.
 */
using Microsoft.Office.Interop.Excel;
namespace Microsoft.Office.Interop.Excel
{
    [System.Runtime.InteropServices.ComImport, System.Runtime.InteropServices.Guid("EC0E6191-DB51-11D3-8F3E-00C04F3651B8"), System.Runtime.InteropServices.TypeIdentifier]
    public interface IRtdServer
    {
        [System.Runtime.InteropServices.DispId(10)]
        int ServerStart([System.Runtime.InteropServices.In, System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.Interface)] IRTDUpdateEvent CallbackObject);
        [System.Runtime.InteropServices.DispId(11)]
        [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.Struct)]
        object ConnectData([System.Runtime.InteropServices.In] int TopicID, [System.Runtime.InteropServices.In] ref System.Array Strings, [System.Runtime.InteropServices.In, System.Runtime.InteropServices.Out] ref bool GetNewValues);
        [System.Runtime.InteropServices.DispId(12)]
        System.Array RefreshData([System.Runtime.InteropServices.In, System.Runtime.InteropServices.Out] ref int TopicCount);
        [System.Runtime.InteropServices.DispId(13)]
        void DisconnectData([System.Runtime.InteropServices.In] int TopicID);
        [System.Runtime.InteropServices.DispId(14)]
        int Heartbeat();
        [System.Runtime.InteropServices.DispId(15)]
        void ServerTerminate();
    }
}
