// Part of the stand-in for the node editor: parameters, which hold the data that flows between objects
// (Grasshopper.Kernel), with the host's part: giving an input data, wiring, collecting and reading it.
using System;
using System.Collections;
using System.Collections.Generic;
using Grasshopper.Kernel.Data;
using Grasshopper.Kernel.Types;

namespace Grasshopper.Kernel
{
    /// <summary>Where a parameter sits: on its own on the canvas, or as a component's input or output.</summary>
    public enum GH_ParamKind { floating = 0, input = 1, output = 2 }

    /// <summary>A parameter: a typed data tree, its sources and, for inputs, a registered default.</summary>
    public interface IGH_Param
    {
        string Name { get; }
        string NickName { get; }
        string Description { get; }
        bool Optional { get; set; }
        /// <summary>The data type items are held as (GH_Point, GH_Number, IGH_GeometricGoo ...).</summary>
        Type Type { get; }
        GH_ParamKind Kind { get; }
        /// <summary>The component the parameter belongs to, or null for a floating parameter.</summary>
        GH_Component Component { get; }
        /// <summary>The data: for an input, what the last compute collected (or what was given since);
        /// for an output, what the last compute wrote.</summary>
        IGH_Structure VolatileData { get; }
        int VolatileDataCount { get; }
        /// <summary>Wires another parameter (usually a component's output) into this one.</summary>
        void AddSource(IGH_Param source);
        /// <summary>Puts one value at an index of a branch; plain values are wrapped into the data type.</summary>
        void AddVolatileData(GH_Path path, int index, object data);
        /// <summary>Appends values to a branch; plain values are wrapped into the data type.</summary>
        void AddVolatileDataList(GH_Path path, IEnumerable data);
        void ComputeData();
    }

    // What components and their data access need from a parameter, beyond IGH_Param.
    internal interface IGH_ParamData
    {
        void SetKind(GH_ParamKind kind, GH_Component component);
        void ComputeUpstream(HashSet<GH_ActiveObject> done);
        void Collect();
        void ResetData();
        /// <summary>Appends one value at a path (null when it cannot be converted); false on failure.</summary>
        bool AppendData(GH_Path path, object data);
        void AddDefault(object data);
        void EnsurePath(GH_Path path);
    }

    /// <summary>A parameter whose items are of type T.</summary>
    public abstract class GH_Param<T> : GH_ActiveObject, IGH_Param, IGH_ParamData where T : IGH_Goo
    {
        protected GH_Structure<T> m_data = new GH_Structure<T>();
        private readonly GH_Structure<T> m_given = new GH_Structure<T>();
        private readonly GH_Structure<T> m_persistent = new GH_Structure<T>();
        private readonly List<IGH_Param> m_sources = new List<IGH_Param>();

        protected GH_Param(GH_InstanceDescription tag) : base(tag) { }

        public bool Optional { get; set; }
        public Type Type { get { return typeof(T); } }
        public GH_ParamKind Kind { get; private set; }
        public GH_Component Component { get; private set; }

        public GH_Structure<T> VolatileData { get { return m_data; } }
        IGH_Structure IGH_Param.VolatileData { get { return m_data; } }
        public int VolatileDataCount { get { return m_data.DataCount; } }

        public void AddSource(IGH_Param source)
        {
            if (!m_sources.Contains(source)) m_sources.Add(source);
        }

        /// <summary>Wraps a value into T (null stays null); throws when it cannot be converted.</summary>
        private T Wrap(object data)
        {
            T item;
            if (!TryWrap(data, out item))
                throw new ArgumentException(string.Format("{0} cannot be converted to {1}.", data.GetType().Name, typeof(T).Name));
            return item;
        }

        private static bool TryWrap(object data, out T item)
        {
            item = default(T);
            if (data == null) return true;
            object result;
            if (!GH_GooConvert.TryConvert(data, typeof(T), out result)) return false;
            item = (T)result;
            return true;
        }

        public void AddVolatileData(GH_Path path, int index, object data)
        {
            m_given.Insert(Wrap(data), path, index);
            m_data = new GH_Structure<T>(m_given, true);
        }

        public void AddVolatileDataList(GH_Path path, IEnumerable data)
        {
            var branch = m_given.EnsurePath(path);
            if (data != null)
                foreach (object o in data) branch.Add(Wrap(o));
            m_data = new GH_Structure<T>(m_given, true);
        }

        /// <summary>
        /// Fills m_data for a compute: from the sources' data when wired, else from the data given,
        /// else from the registered default.
        /// </summary>
        protected virtual void CollectVolatileData_Custom()
        {
            var data = new GH_Structure<T>();
            if (m_sources.Count > 0)
            {
                foreach (var source in m_sources)
                {
                    var tree = source.VolatileData;
                    for (int i = 0; i < tree.PathCount; i++)
                    {
                        var path = tree.get_Path(i);
                        var branch = data.EnsurePath(path);
                        foreach (object o in tree.get_Branch(path))
                        {
                            T item;
                            if (!TryWrap(o, out item))
                                Report(GH_RuntimeMessageLevel.Error, string.Format(
                                    "Data conversion failed from {0} to {1} in {2}.", ((IGH_Goo)o).TypeName, typeof(T).Name, NickName));
                            branch.Add(item);
                        }
                    }
                }
            }
            else if (m_given.PathCount > 0)
            {
                data = new GH_Structure<T>(m_given, false);
            }
            else
            {
                data = new GH_Structure<T>(m_persistent, false);
            }
            m_data = data;
        }

        private void Report(GH_RuntimeMessageLevel level, string text)
        {
            if (Component != null) Component.AddRuntimeMessage(level, text);
            else AddRuntimeMessage(level, text);
        }

        /// <summary>
        /// Computing an output computes its component; computing any other parameter computes what
        /// it is wired to, then collects its data.
        /// </summary>
        internal override void ComputeDataCore()
        {
            if (Kind == GH_ParamKind.output && Component != null)
            {
                Component.ComputeData();
                return;
            }
            ((IGH_ParamData)this).ComputeUpstream(new HashSet<GH_ActiveObject> { this });
            CollectVolatileData_Custom();
        }

        void IGH_ParamData.SetKind(GH_ParamKind kind, GH_Component component)
        {
            Kind = kind;
            Component = component;
        }

        void IGH_ParamData.ComputeUpstream(HashSet<GH_ActiveObject> done)
        {
            foreach (var source in m_sources)
            {
                var upstream = source.Kind == GH_ParamKind.output && source.Component != null
                    ? source.Component : source as GH_ActiveObject;
                if (upstream != null && done.Add(upstream)) upstream.ComputeData();
            }
        }

        void IGH_ParamData.Collect() { CollectVolatileData_Custom(); }

        void IGH_ParamData.ResetData() { m_data = new GH_Structure<T>(); }

        bool IGH_ParamData.AppendData(GH_Path path, object data)
        {
            T item;
            bool ok = TryWrap(data, out item);
            m_data.Append(item, path);
            return ok;
        }

        void IGH_ParamData.EnsurePath(GH_Path path) { m_data.EnsurePath(path); }

        void IGH_ParamData.AddDefault(object data)
        {
            var list = data as IEnumerable;
            if (list != null && !(data is string))
                foreach (object o in list) m_persistent.Append(Wrap(o), new GH_Path(0));
            else
                m_persistent.Append(Wrap(data), new GH_Path(0));
        }
    }
}
