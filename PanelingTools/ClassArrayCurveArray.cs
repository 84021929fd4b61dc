using System;
using System.Collections.Generic;
using Rhino.Geometry;
using Rhino.Runtime.InteropWrappers;

namespace PanelingTools
{
    /// <summary>
    /// A native list of curve lists (PT_CurveList_*), one inner list per module. Input only: the
    /// native list keeps pointers to the curves, so the curves must stay alive while it is used.
    /// The native memory is released by Dispose.
    /// </summary>
    public class ClassArrayCurveArray : IDisposable
    {
        private IntPtr m_ptr;
        private List<SimpleArrayCurvePointer> m_modules = new List<SimpleArrayCurvePointer>();

        /// <summary>
        /// Creates a native list with one inner list per array, in order. Null curves are left out
        /// of their module; a null or empty array gives an empty module, so module indices stay
        /// aligned with the input.
        /// </summary>
        public ClassArrayCurveArray(IEnumerable<Curve[]> values)
        {
            m_ptr = UnsafeNativeMethods.PT_CurveList_New();
            if (values == null)
                return;

            foreach (Curve[] module in values)
            {
                List<Curve> curves = new List<Curve>();
                if (module != null)
                {
                    foreach (Curve curve in module)
                    {
                        if (curve != null)
                            curves.Add(curve);
                    }
                }

                // The native side copies the pointer list; the wrapper is kept until Dispose so
                // the module's native array outlives every use of this list.
                SimpleArrayCurvePointer inner = new SimpleArrayCurvePointer(curves);
                m_modules.Add(inner);
                UnsafeNativeMethods.PT_CurveList_Append(m_ptr, inner.ConstPointer());
            }
        }

        /// <summary>
        /// The native list handle, for calls that only read the list.
        /// </summary>
        public IntPtr ConstPointer()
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
                UnsafeNativeMethods.PT_CurveList_Delete(m_ptr);
                m_ptr = IntPtr.Zero;
            }

            foreach (var inner in m_modules)
                inner.Dispose();
            m_modules.Clear();
        }
    }
}
