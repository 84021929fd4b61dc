// Part of the stand-in for the node editor: the data access a component's SolveInstance reads its
// inputs and writes its outputs through (Grasshopper.Kernel).
using System;
using System.Collections;
using System.Collections.Generic;
using Grasshopper.Kernel.Data;
using Grasshopper.Kernel.Types;

namespace Grasshopper.Kernel
{
    public interface IGH_DataAccess
    {
        bool GetData<T>(string name, ref T destination);
        bool GetData<T>(int index, ref T destination);
        bool GetDataList<T>(string name, List<T> list);
        bool GetDataList<T>(int index, List<T> list);
        bool GetDataTree<T>(string name, out GH_Structure<T> tree) where T : IGH_Goo;
        bool GetDataTree<T>(int index, out GH_Structure<T> tree) where T : IGH_Goo;
        bool SetData(int paramIndex, object data);
        bool SetDataList(int paramIndex, IEnumerable data);
        bool SetDataTree(int paramIndex, IGH_Structure tree);
        GH_Path ParameterTargetPath(int paramIndex);
        int ParameterTargetIndex(int paramIndex);
    }

    /// <summary>
    /// The data access of one solve. Inputs are read from the data each input collected: item access
    /// takes the first item of the first non-empty branch, list access every non-null item in path
    /// order, tree access the whole tree converted. A required input without data makes a read return
    /// false (with a warning); an optional one makes GetData/GetDataList return false and GetDataTree
    /// return an empty tree. Outputs are written at path {0} (SetData, SetDataList) or at the tree's
    /// own paths (SetDataTree), wrapped into the output's data type.
    /// </summary>
    internal sealed class GH_ComponentDataAccess : IGH_DataAccess
    {
        private readonly GH_Component m_component;
        private readonly HashSet<int> m_reportedMissing = new HashSet<int>();

        internal GH_ComponentDataAccess(GH_Component component) { m_component = component; }

        private int InputIndex(string name)
        {
            int i = m_component.Params.IndexOfInputParam(name);
            if (i < 0)
                m_component.AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "There is no input named " + name + ".");
            return i;
        }

        private IGH_Param Input(int index)
        {
            if (index < 0 || index >= m_component.Params.Input.Count)
            {
                m_component.AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "There is no input at index " + index + ".");
                return null;
            }
            return m_component.Params.Input[index];
        }

        // Whether the input has data; reports a required input without data once.
        private bool HasData(int index, IGH_Param param)
        {
            foreach (var item in param.VolatileData.AllData(true)) return true;
            if (!param.Optional && m_reportedMissing.Add(index))
                m_component.AddRuntimeMessage(GH_RuntimeMessageLevel.Warning,
                    "Input parameter " + param.NickName + " failed to collect data");
            return false;
        }

        private bool Convert<T>(IGH_Goo item, IGH_Param param, out T value)
        {
            value = default(T);
            if (item is T)
            {
                value = (T)item;
                return true;
            }
            object result;
            if (GH_GooConvert.TryConvert(item, typeof(T), out result))
            {
                value = (T)result;
                return true;
            }
            m_component.AddRuntimeMessage(GH_RuntimeMessageLevel.Error, string.Format(
                "Data conversion failed from {0} to {1} in input {2}.", item.TypeName, typeof(T).Name, param.NickName));
            return false;
        }

        public bool GetData<T>(string name, ref T destination) { return GetData(InputIndex(name), ref destination); }

        public bool GetData<T>(int index, ref T destination)
        {
            var param = Input(index);
            if (param == null || !HasData(index, param)) return false;
            var tree = param.VolatileData;
            for (int i = 0; i < tree.PathCount; i++)
            {
                var branch = tree.get_Branch(tree.get_Path(i));
                if (branch.Count == 0) continue;
                var item = branch[0] as IGH_Goo;
                if (item == null) return false;
                T value;
                if (!Convert(item, param, out value)) return false;
                destination = value;
                return true;
            }
            return false;
        }

        public bool GetDataList<T>(string name, List<T> list) { return GetDataList(InputIndex(name), list); }

        public bool GetDataList<T>(int index, List<T> list)
        {
            if (list == null) throw new ArgumentNullException("list");
            var param = Input(index);
            if (param == null || !HasData(index, param)) return false;
            bool ok = true;
            foreach (var item in param.VolatileData.AllData(true))
            {
                T value;
                if (Convert(item, param, out value)) list.Add(value);
                else ok = false;
            }
            return ok;
        }

        public bool GetDataTree<T>(string name, out GH_Structure<T> tree) where T : IGH_Goo
        {
            return GetDataTree(InputIndex(name), out tree);
        }

        public bool GetDataTree<T>(int index, out GH_Structure<T> tree) where T : IGH_Goo
        {
            tree = new GH_Structure<T>();
            var param = Input(index);
            if (param == null) return false;
            if (!HasData(index, param)) return param.Optional;
            var data = param.VolatileData;
            bool ok = true;
            for (int i = 0; i < data.PathCount; i++)
            {
                var path = data.get_Path(i);
                var branch = tree.EnsurePath(path);
                foreach (object o in data.get_Branch(path))
                {
                    T value = default(T);
                    if (o != null && !Convert((IGH_Goo)o, param, out value)) ok = false;
                    branch.Add(value);
                }
            }
            return ok;
        }

        private IGH_ParamData Output(int index)
        {
            if (index < 0 || index >= m_component.Params.Output.Count)
            {
                m_component.AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "There is no output at index " + index + ".");
                return null;
            }
            return (IGH_ParamData)m_component.Params.Output[index];
        }

        private bool Append(int index, IGH_ParamData output, GH_Path path, object data)
        {
            if (output.AppendData(path, data)) return true;
            var param = m_component.Params.Output[index];
            m_component.AddRuntimeMessage(GH_RuntimeMessageLevel.Error, string.Format(
                "Data conversion failed from {0} to {1} in output {2}.", data.GetType().Name, param.Type.Name, param.NickName));
            return false;
        }

        /// <summary>
        /// SetData and SetDataList always write at path {0} in this stub; Grasshopper writes at the
        /// current iteration's target path, which can change from one SolveInstance call to the
        /// next.
        /// </summary>
        public bool SetData(int paramIndex, object data)
        {
            var output = Output(paramIndex);
            return output != null && Append(paramIndex, output, new GH_Path(0), data);
        }

        public bool SetDataList(int paramIndex, IEnumerable data)
        {
            var output = Output(paramIndex);
            if (output == null) return false;
            bool ok = true;
            var path = new GH_Path(0);
            if (data != null)
                foreach (object o in data) ok &= Append(paramIndex, output, path, o);
            return ok;
        }

        public bool SetDataTree(int paramIndex, IGH_Structure tree)
        {
            var output = Output(paramIndex);
            if (output == null) return false;
            if (tree == null) return true;
            bool ok = true;
            for (int i = 0; i < tree.PathCount; i++)
            {
                var path = tree.get_Path(i);
                var branch = tree.get_Branch(path);
                if (branch.Count == 0) ok &= EnsureBranch(output, path);
                foreach (object o in branch) ok &= Append(paramIndex, output, path, o);
            }
            return ok;
        }

        // An empty branch of the tree stays an (empty) branch of the output.
        private static bool EnsureBranch(IGH_ParamData output, GH_Path path)
        {
            output.EnsurePath(path);
            return true;
        }

        /// <summary>
        /// These are fixed at {0} and 0 because this stub solves once; in Grasshopper they give the
        /// path and item index that the current iteration writes to.
        /// </summary>
        public GH_Path ParameterTargetPath(int paramIndex) { return new GH_Path(0); }

        public int ParameterTargetIndex(int paramIndex) { return 0; }
    }
}
