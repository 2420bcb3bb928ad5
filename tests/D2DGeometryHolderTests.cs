/*
 * Checks that D2DGeometryHolder.Dispose takes its geometries' native reference counts to exactly
 * zero, and that a second Dispose and the finalizer release nothing more. The geometries are
 * hand-built COM objects whose IUnknown methods are managed delegates that count references.
 */
using System;
using System.Runtime.InteropServices;
using DevExpress.XtraMap.Drawing.Direct2D11;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Tests
{
    public class D2DGeometryHolderTests
    {
        // A native IUnknown made in memory: QueryInterface answers itself, AddRef and Release count.
        private sealed class NativeUnknown
        {
            [UnmanagedFunctionPointer(CallingConvention.StdCall)] private delegate int QueryInterfaceFn(IntPtr self, ref Guid iid, out IntPtr result);
            [UnmanagedFunctionPointer(CallingConvention.StdCall)] private delegate int CountFn(IntPtr self);

            /// <summary>
            /// Keeps the delegates reachable; their function pointers in the table work only while
            /// the delegates are not collected.
            /// </summary>
            private readonly Delegate[] keep;
            public readonly IntPtr Pointer;
            public int References = 1;

            public NativeUnknown()
            {
                // Answers any interface id with itself and S_OK, counting the reference it hands
                // out, so the casts to geometry interfaces succeed.
                QueryInterfaceFn query = (IntPtr self, ref Guid iid, out IntPtr result) => { result = self; References++; return 0; };
                CountFn addRef = self => ++References;
                CountFn release = self => --References;
                keep = new Delegate[] { query, addRef, release };
                // Three slots in IUnknown order; Pointer holds the address of this table, the
                // layout that COM calls go through.
                IntPtr table = Marshal.AllocHGlobal(3 * IntPtr.Size);
                for (int i = 0; i < 3; i++)
                    Marshal.WriteIntPtr(table, i * IntPtr.Size, Marshal.GetFunctionPointerForDelegate(keep[i]));
                Pointer = Marshal.AllocHGlobal(IntPtr.Size);
                Marshal.WriteIntPtr(Pointer, table);
            }
        }

        [Fact]
        public void DisposeReleasesEachGeometryOnceAndTheFinalizerNoMore()
        {
            var fill = new NativeUnknown();
            var stroke = new NativeUnknown();
            var holder = new D2DGeometryHolder
            {
                FillGeometry = (ID2D1GeometryRealization)Marshal.GetObjectForIUnknown(fill.Pointer),
                StrokeGeometry = (ID2D1Geometry)Marshal.GetObjectForIUnknown(stroke.Pointer),
            };
            // Drops the creator's reference from the initial count of 1, leaving only those that
            // the holder's runtime wrappers took.
            Marshal.Release(fill.Pointer);
            Marshal.Release(stroke.Pointer);
            Assert.True(fill.References > 0 && stroke.References > 0);

            holder.Dispose();
            // Exactly zero: one Release too many would read -1.
            Assert.Equal(0, fill.References);
            Assert.Equal(0, stroke.References);
            Assert.Null(holder.FillGeometry);

            // Neither the second Dispose nor the finalizer may release again, so both counts must
            // stay at zero.
            holder.Dispose();
            holder = null;
            GC.Collect();
            GC.WaitForPendingFinalizers();
            Assert.Equal(0, fill.References);
            Assert.Equal(0, stroke.References);
        }
    }
}
