using System;
using System.Runtime.InteropServices;
namespace DevExpress.XtraMap.Drawing.Direct2D11 {
	// Direct2D's geometry interfaces, held by their COM identity only: the holder calls none of
	// their methods, it only releases them.
	[ComImport, Guid("2cd906a1-12e2-11dc-9fed-001143a055f9"), InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
	public interface ID2D1Geometry {
	}
	[ComImport, Guid("a16907d7-bc02-4801-99e8-8cf7f485f774"), InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
	public interface ID2D1GeometryRealization {
	}
	public static class MarshalHelper {
		// Drops the runtime's reference to a COM object; a managed object is left alone.
		public static void ReleaseComObject(object comObject) {
			if(comObject != null && Marshal.IsComObject(comObject))
				Marshal.ReleaseComObject(comObject);
		}
	}
}
