/*
 * Holds a Direct2D fill geometry realization and a stroke geometry, and hands each to
 * MarshalHelper.ReleaseComObject on Dispose or finalization.
 */
using System;
namespace DevExpress.XtraMap.Drawing.Direct2D11 {
	[System.CLSCompliant(false)]
	public class D2DGeometryHolder : IDisposable {
		public ID2D1GeometryRealization FillGeometry { get; set; }
		public ID2D1Geometry StrokeGeometry { get; set; }
		~D2DGeometryHolder() {
			Dispose();
		}
		public void Dispose() {
			if(FillGeometry != null) {
				MarshalHelper.ReleaseComObject(FillGeometry);
				// Clearing the property makes a later Dispose or finalizer call skip this object.
				FillGeometry = null;
			}
			if(StrokeGeometry != null) {
				MarshalHelper.ReleaseComObject(StrokeGeometry);
				StrokeGeometry = null;
			}
		}
	}
}
