// Part of the stand-in for the node editor: the data tree (Grasshopper.Kernel.Data).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using GH_IO.Serialization;
using Grasshopper.Kernel.Types;

namespace Grasshopper.Kernel.Data
{
    /// <summary>How Simplify reshapes the paths of a tree.</summary>
    public enum GH_SimplificationMode
    {
        None = 0,
        /// <summary>Drops the leading indices that all paths share, keeping at least one index per path.</summary>
        CollapseLeadingOverlaps = 1,
    }

    /// <summary>A data tree seen without its item type: what outputs hold and SetDataTree takes.</summary>
    public interface IGH_Structure
    {
        int PathCount { get; }
        int DataCount { get; }
        IList<GH_Path> Paths { get; }
        GH_Path get_Path(int index);
        /// <summary>The live branch at a path, or null.</summary>
        IList get_Branch(GH_Path path);
        IEnumerable<IGH_Goo> AllData(bool skipNulls);
    }

    /// <summary>
    /// A data tree: branches (lists of items) keyed by paths, kept in path order. Items may be null.
    /// </summary>
    public class GH_Structure<T> : IGH_Structure where T : IGH_Goo
    {
        private readonly List<GH_Path> m_paths = new List<GH_Path>();
        private readonly List<List<T>> m_branches = new List<List<T>>();

        public GH_Structure() { }

        /// <summary>
        /// A copy of another tree. A shallow copy shares the other tree's branch lists; otherwise every
        /// branch is a new list holding duplicates of the items.
        /// </summary>
        public GH_Structure(GH_Structure<T> other, bool shallowCopy)
        {
            if (other == null) throw new ArgumentNullException("other");
            for (int i = 0; i < other.m_paths.Count; i++)
            {
                m_paths.Add(other.m_paths[i]);
                if (shallowCopy)
                {
                    m_branches.Add(other.m_branches[i]);
                }
                else
                {
                    var list = new List<T>(other.m_branches[i].Count);
                    foreach (T item in other.m_branches[i])
                        list.Add(item == null ? item : DuplicateItem(item));
                    m_branches.Add(list);
                }
            }
        }

        private static T DuplicateItem(T item)
        {
            IGH_Goo dup = item.Duplicate();
            return dup is T ? (T)dup : item;
        }

        public int PathCount { get { return m_paths.Count; } }

        public int DataCount
        {
            get
            {
                int n = 0;
                foreach (var b in m_branches) n += b.Count;
                return n;
            }
        }

        public IList<GH_Path> Paths { get { return new ReadOnlyCollection<GH_Path>(m_paths); } }

        /// <summary>The live branch lists, in path order.</summary>
        public IList<List<T>> Branches { get { return new ReadOnlyCollection<List<T>>(m_branches); } }

        public GH_Path get_Path(int index) { return m_paths[index]; }

        private int Find(GH_Path path)
        {
            if (path == null) throw new ArgumentNullException("path");
            return m_paths.BinarySearch(path);
        }

        /// <summary>The live branch at a path, or null when the path is not in the tree.</summary>
        public List<T> get_Branch(GH_Path path)
        {
            int i = Find(path);
            return i >= 0 ? m_branches[i] : null;
        }

        /// <summary>The live branch at a path, or null when the path is not in the tree.</summary>
        public List<T> get_DataList(GH_Path path) { return get_Branch(path); }

        /// <summary>The item at a path and index, or null (default) when there is none.</summary>
        public T get_DataItem(GH_Path path, int index)
        {
            var branch = get_Branch(path);
            if (branch == null || index < 0 || index >= branch.Count) return default(T);
            return branch[index];
        }

        /// <summary>The branch at a path, made (empty) when missing.</summary>
        public List<T> EnsurePath(GH_Path path)
        {
            int i = Find(path);
            if (i >= 0) return m_branches[i];
            i = ~i;
            var list = new List<T>();
            m_paths.Insert(i, path);
            m_branches.Insert(i, list);
            return list;
        }

        public void Append(T data, GH_Path path) { EnsurePath(path).Add(data); }

        public void AppendRange(IEnumerable<T> data, GH_Path path)
        {
            var branch = EnsurePath(path);
            if (data != null) branch.AddRange(data);
        }

        /// <summary>
        /// Puts an item at an index of a branch (made when missing). A shorter branch is first padded
        /// with nulls up to the index; an item already at the index is replaced.
        /// </summary>
        public void Insert(T data, GH_Path path, int index)
        {
            if (index < 0) throw new ArgumentOutOfRangeException("index");
            var branch = EnsurePath(path);
            while (branch.Count <= index) branch.Add(default(T));
            branch[index] = data;
        }

        public bool RemovePath(GH_Path path)
        {
            int i = Find(path);
            if (i < 0) return false;
            m_paths.RemoveAt(i);
            m_branches.RemoveAt(i);
            return true;
        }

        public void Clear()
        {
            m_paths.Clear();
            m_branches.Clear();
        }

        public GH_Structure<T> Duplicate() { return new GH_Structure<T>(this, false); }

        /// <summary>Writes every path with its items into a chunk: a child chunk per path, one per item.</summary>
        public bool Write(GH_IWriter writer)
        {
            writer.SetInt32("PathCount", m_paths.Count);
            for (int i = 0; i < m_paths.Count; i++)
            {
                var chunk = writer.CreateChunk("Path", i);
                int[] indices = m_paths[i].Indices;
                chunk.SetInt32("Length", indices.Length);
                for (int k = 0; k < indices.Length; k++) chunk.SetInt32("Index", k, indices[k]);
                chunk.SetInt32("Count", m_branches[i].Count);
                for (int j = 0; j < m_branches[i].Count; j++)
                    if (m_branches[i][j] != null && !m_branches[i][j].Write(chunk.CreateChunk("Item", j))) return false;
            }
            return true;
        }

        /// <summary>Replaces the contents with what Write put into a chunk (a missing item stays null).</summary>
        public bool Read(GH_IReader reader)
        {
            Clear();
            int count = reader.GetInt32("PathCount");
            for (int i = 0; i < count; i++)
            {
                var chunk = reader.FindChunk("Path", i);
                var indices = new int[chunk.GetInt32("Length")];
                for (int k = 0; k < indices.Length; k++) indices[k] = chunk.GetInt32("Index", k);
                var branch = EnsurePath(new GH_Path(indices));
                int n = chunk.GetInt32("Count");
                for (int j = 0; j < n; j++)
                {
                    var itemChunk = chunk.FindChunk("Item", j);
                    T item = default(T);
                    if (itemChunk != null)
                    {
                        item = Activator.CreateInstance<T>();
                        if (!item.Read(itemChunk)) return false;
                    }
                    branch.Add(item);
                }
            }
            return true;
        }

        /// <summary>Appends every branch of another tree to the branch at the same path here.</summary>
        public void MergeStructure(GH_Structure<T> other)
        {
            if (other == null) return;
            for (int i = 0; i < other.m_paths.Count; i++)
                EnsurePath(other.m_paths[i]).AddRange(other.m_branches[i]);
        }

        /// <summary>Every item in path order.</summary>
        public IEnumerable<T> AllData(bool skipNulls)
        {
            foreach (var branch in m_branches)
                foreach (var item in branch)
                    if (!skipNulls || item != null)
                        yield return item;
        }

        /// <summary>
        /// Reshapes the paths. CollapseLeadingOverlaps drops the leading indices that every path
        /// shares, as far as every path keeps at least one index.
        /// </summary>
        public void Simplify(GH_SimplificationMode mode)
        {
            if (mode != GH_SimplificationMode.CollapseLeadingOverlaps || m_paths.Count == 0) return;

            int minLength = int.MaxValue;
            foreach (var p in m_paths) minLength = Math.Min(minLength, p.Length);
            int shared = 0;
            while (shared < minLength - 1)
            {
                int index = m_paths[0][shared];
                bool all = true;
                foreach (var p in m_paths)
                    if (p[shared] != index) { all = false; break; }
                if (!all) break;
                shared++;
            }
            if (shared == 0) return;

            var paths = new List<GH_Path>(m_paths);
            var branches = new List<List<T>>(m_branches);
            Clear();
            for (int i = 0; i < paths.Count; i++)
            {
                int[] indices = paths[i].Indices;
                var rest = new int[indices.Length - shared];
                Array.Copy(indices, shared, rest, 0, rest.Length);
                EnsurePath(new GH_Path(rest)).AddRange(branches[i]);
            }
        }

        public override string ToString()
        {
            return string.Format("Tree ({0} branches, {1} items)", PathCount, DataCount);
        }

        // The tree seen without its item type.
        IList IGH_Structure.get_Branch(GH_Path path) { return get_Branch(path); }

        IEnumerable<IGH_Goo> IGH_Structure.AllData(bool skipNulls)
        {
            foreach (T item in AllData(skipNulls)) yield return item;
        }
    }
}
