using System;
using System.Collections.Generic;

namespace PanelingTools
{
    /// <summary>
    /// A native list of number lists (PT_DoubleList_*): a weight grid, one inner list per grid row,
    /// shaped as its point grid. The native memory is released by Dispose.
    /// </summary>
    public class ClassArrayDoubleArray : IDisposable
    {
        private IntPtr m_ptr;

        /// <summary>
        /// Creates an empty native list, typically to be filled by a native call.
        /// </summary>
        public ClassArrayDoubleArray()
        {
            m_ptr = UnsafeNativeMethods.PT_DoubleList_New();
        }

        /// <summary>
        /// Creates a native list holding a copy of each array, in order. Empty and null arrays are
        /// appended as empty inner lists, so the inner indices stay aligned with the input.
        /// </summary>
        public ClassArrayDoubleArray(IEnumerable<double[]> values)
            : this()
        {
            if (values == null)
                return;

            foreach (double[] row in values)
            {
                double[] items = row ?? new double[0];
                UnsafeNativeMethods.PT_DoubleList_Append(m_ptr, items.Length, items);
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
        /// Copies the native list into one double array per inner list.
        /// </summary>
        public List<double[]> ToList()
        {
            List<double[]> list = new List<double[]>();
            if (m_ptr == IntPtr.Zero)
                return list;

            int count = UnsafeNativeMethods.PT_DoubleList_Count(m_ptr);
            for (int i = 0; i < count; i++)
            {
                int length = UnsafeNativeMethods.PT_DoubleList_ItemCount(m_ptr, i);
                double[] items = new double[length];
                if (length > 0)
                    UnsafeNativeMethods.PT_DoubleList_CopyValues(m_ptr, i, length, items);
                list.Add(items);
            }

            return list;
        }

        /// <summary>
        /// Frees the native list. Further calls do nothing.
        /// </summary>
        public void Dispose()
        {
            if (m_ptr != IntPtr.Zero)
            {
                UnsafeNativeMethods.PT_DoubleList_Delete(m_ptr);
                m_ptr = IntPtr.Zero;
            }
        }
    }
}
