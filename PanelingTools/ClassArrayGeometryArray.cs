using System;
using System.Collections.Generic;
using Rhino.Geometry;
using Rhino.Runtime.InteropWrappers;

namespace PanelingTools
{
    /// <summary>
    /// A native list of geometry lists (PT_GeometryList_*), one inner list per module. Input only:
    /// the native list keeps pointers to the geometry, so the objects must stay alive while it is
    /// used. The native memory is released by Dispose.
    /// </summary>
    public class ClassArrayGeometryArray : IDisposable
    {
        private IntPtr m_ptr;
        private List<SimpleArrayGeometryPointer> m_modules = new List<SimpleArrayGeometryPointer>();

        /// <summary>
        /// Creates a native list with one inner list per array, in order. Null entries keep their
        /// slot (a null pointer natively); a null array gives an empty module, so module indices
        /// stay aligned with the input.
        /// </summary>
        public ClassArrayGeometryArray(IEnumerable<GeometryBase[]> values)
        {
            m_ptr = UnsafeNativeMethods.PT_GeometryList_New();
            if (values == null)
                return;

            foreach (GeometryBase[] module in values)
            {
                // The native side copies the pointer list; the wrapper is kept until Dispose so
                // the module's native array outlives every use of this list.
                SimpleArrayGeometryPointer inner = new SimpleArrayGeometryPointer(module ?? new GeometryBase[0]);
                m_modules.Add(inner);
                UnsafeNativeMethods.PT_GeometryList_Append(m_ptr, inner.ConstPointer());
            }
        }

        /// <summary>
        /// The native list handle, for calls that may change the list.
        /// </summary>
        public IntPtr NonConstPointer()
        {
            return m_ptr;
        }

        /// <summary>
        /// Frees the native list and the module arrays. Further calls do nothing.
        /// </summary>
        public void Dispose()
        {
            if (m_ptr != IntPtr.Zero)
            {
                UnsafeNativeMethods.PT_GeometryList_Delete(m_ptr);
                m_ptr = IntPtr.Zero;
            }

            foreach (var inner in m_modules)
                inner.Dispose();
            m_modules.Clear();
        }
    }
}
