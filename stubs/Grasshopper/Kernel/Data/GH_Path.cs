// Part of the stand-in for the node editor: the path of a branch in a data tree (Grasshopper.Kernel.Data).
using System;
using System.Text;

namespace Grasshopper.Kernel.Data
{
    /// <summary>
    /// An immutable list of indices naming one branch of a data tree, written "{0;1}". Paths order
    /// by their indices compared one by one; when one path is the start of the other, the shorter
    /// comes first.
    /// </summary>
    public sealed class GH_Path : IComparable<GH_Path>, IEquatable<GH_Path>
    {
        private readonly int[] m_indices;

        public GH_Path(int index) { m_indices = new[] { index }; }

        public GH_Path(params int[] indices)
        {
            if (indices == null) throw new ArgumentNullException("indices");
            m_indices = (int[])indices.Clone();
        }

        public GH_Path(GH_Path other)
        {
            if (other == null) throw new ArgumentNullException("other");
            m_indices = (int[])other.m_indices.Clone();
        }

        /// <summary>A copy of the indices.</summary>
        public int[] Indices { get { return (int[])m_indices.Clone(); } }

        public int Length { get { return m_indices.Length; } }

        /// <summary>The index at a position.</summary>
        public int this[int position] { get { return m_indices[position]; } }

        /// <summary>A new path with one more index at the end.</summary>
        public GH_Path AppendElement(int index)
        {
            var indices = new int[m_indices.Length + 1];
            Array.Copy(m_indices, indices, m_indices.Length);
            indices[m_indices.Length] = index;
            return new GH_Path(indices);
        }

        /// <summary>A new path with one more index at the start.</summary>
        public GH_Path PrependElement(int index)
        {
            var indices = new int[m_indices.Length + 1];
            Array.Copy(m_indices, 0, indices, 1, m_indices.Length);
            indices[0] = index;
            return new GH_Path(indices);
        }

        public int CompareTo(GH_Path other)
        {
            if (other == null) return 1;
            int n = Math.Min(m_indices.Length, other.m_indices.Length);
            for (int i = 0; i < n; i++)
            {
                int c = m_indices[i].CompareTo(other.m_indices[i]);
                if (c != 0) return c;
            }
            return m_indices.Length.CompareTo(other.m_indices.Length);
        }

        public bool Equals(GH_Path other)
        {
            return other != null && CompareTo(other) == 0;
        }

        public override bool Equals(object obj) { return Equals(obj as GH_Path); }

        public override int GetHashCode()
        {
            int h = 17;
            foreach (int i in m_indices) h = h * 31 + i;
            return h;
        }

        public override string ToString()
        {
            var sb = new StringBuilder("{");
            for (int i = 0; i < m_indices.Length; i++)
            {
                if (i > 0) sb.Append(';');
                sb.Append(m_indices[i]);
            }
            return sb.Append('}').ToString();
        }
    }
}
