using System;
using System.Collections.Generic;
using Rhino.Geometry;

namespace PanelingTools
{
    /// <summary>
    /// A native list of point lists (PT_PointList_*): a grid, one inner list per row, or any other
    /// list of point arrays. The native memory is released by Dispose.
    /// </summary>
    public class ClassArrayPointArray : IDisposable
    {
        private IntPtr m_ptr;

        /// <summary>
        /// Creates an empty native list, typically to be filled by a native call.
        /// </summary>
        public ClassArrayPointArray()
        {
            m_ptr = UnsafeNativeMethods.PT_PointList_New();
        }

        /// <summary>
        /// Creates a native list holding a copy of each array, in order. Empty and null arrays are
        /// appended as empty inner lists, so the inner indices stay aligned with the input.
        /// </summary>
        public ClassArrayPointArray(IEnumerable<Point3d[]> values)
            : this()
        {
            if (values == null)
                return;

            foreach (Point3d[] row in values)
            {
                Point3d[] pts = row ?? new Point3d[0];
                UnsafeNativeMethods.PT_PointList_Append(m_ptr, pts.Length, pts);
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
        /// Copies the native list into one Point3d array per inner list.
        /// </summary>
        public List<Point3d[]> ToList()
        {
            List<Point3d[]> list = new List<Point3d[]>();
            if (m_ptr == IntPtr.Zero)
                return list;

            int count = UnsafeNativeMethods.PT_PointList_Count(m_ptr);
            for (int i = 0; i < count; i++)
            {
                int length = UnsafeNativeMethods.PT_PointList_ItemCount(m_ptr, i);
                Point3d[] pts = new Point3d[length];
                if (length > 0)
                    UnsafeNativeMethods.PT_PointList_CopyValues(m_ptr, i, length, pts);
                list.Add(pts);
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
                UnsafeNativeMethods.PT_PointList_Delete(m_ptr);
                m_ptr = IntPtr.Zero;
            }
        }
    }
}
