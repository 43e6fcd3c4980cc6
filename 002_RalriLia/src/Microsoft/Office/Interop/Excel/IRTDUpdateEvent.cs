/*
 * Declares the COM callback that a real-time data server calls to signal Excel.
 */
using Microsoft.Office.Interop.Excel;
using System.Runtime.InteropServices;
namespace Microsoft.Office.Interop.Excel
{
	[ComImport, Guid("A43788C1-D91B-11D3-8F39-00C04F3651B8"), TypeIdentifier]
   public interface IRTDUpdateEvent
	{
		[DispId(10)]
		void UpdateNotify();
	}
}
