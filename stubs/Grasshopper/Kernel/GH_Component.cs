// Part of the stand-in for the node editor: the component base with its parameter managers, and the
// host's part of computing a component (Grasshopper.Kernel).
using System;
using System.Collections.Generic;
using Grasshopper.Kernel.Parameters;
using Grasshopper.Kernel.Types;
using Rhino.Geometry;

namespace Grasshopper.Kernel
{
    /// <summary>The inputs and outputs of a component, in registration order.</summary>
    public sealed class GH_ComponentParamServer
    {
        internal GH_ComponentParamServer() { }

        public List<IGH_Param> Input { get; } = new List<IGH_Param>();
        public List<IGH_Param> Output { get; } = new List<IGH_Param>();

        /// <summary>The index of the input with this name (or nickname), or -1.</summary>
        public int IndexOfInputParam(string name) { return IndexOf(Input, name); }

        private static int IndexOf(List<IGH_Param> list, string name)
        {
            int i = list.FindIndex(p => p.Name == name);
            return i >= 0 ? i : list.FindIndex(p => p.NickName == name);
        }
    }

    /// <summary>
    /// A component: it registers inputs and outputs when made, and a compute runs SolveInstance once
    /// with a data access over them.
    /// </summary>
    public abstract class GH_Component : GH_ActiveObject
    {
        protected GH_Component(string name, string nickname, string description, string category, string subCategory)
            : base(name, nickname, description, category, subCategory)
        {
            Params = new GH_ComponentParamServer();
            RegisterInputParams(new GH_InputParamManager(this));
            RegisterOutputParams(new GH_OutputParamManager(this));
        }

        /// <summary>The inputs and outputs.</summary>
        public GH_ComponentParamServer Params { get; private set; }

        /// <summary>The exception the last SolveInstance threw, or null.</summary>
        public Exception SolutionException { get; private set; }

        protected abstract void RegisterInputParams(GH_InputParamManager pManager);
        protected abstract void RegisterOutputParams(GH_OutputParamManager pManager);
        protected abstract void SolveInstance(IGH_DataAccess DA);

        /// <summary>The active document's absolute tolerance (0.001 without a document).</summary>
        public static double DocumentTolerance()
        {
            var doc = Rhino.RhinoDoc.ActiveDoc;
            return doc != null ? doc.ModelAbsoluteTolerance : 0.001;
        }

        /// <summary>
        /// Computes what the inputs are wired to (each upstream object once), collects every input,
        /// empties the outputs and runs SolveInstance once. An exception from SolveInstance becomes an
        /// error message.
        /// </summary>
        internal override void ComputeDataCore()
        {
            SolutionException = null;
            var done = new HashSet<GH_ActiveObject> { this };
            foreach (var p in Params.Input) ((IGH_ParamData)p).ComputeUpstream(done);
            foreach (var p in Params.Input) ((IGH_ParamData)p).Collect();
            foreach (var p in Params.Output) ((IGH_ParamData)p).ResetData();
            try
            {
                // This stub calls SolveInstance once per compute; Grasshopper calls it once per
                // iteration, matching up the inputs' data by each input's access and tree paths.
                SolveInstance(new GH_ComponentDataAccess(this));
            }
            catch (Exception ex)
            {
                SolutionException = ex;
                AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "Solution exception: " + ex.Message);
            }
        }

        private static IGH_Param Add<TGoo>(GH_Component owner, List<IGH_Param> list, GH_ParamKind kind,
            string name, string nickname, string description) where TGoo : IGH_Goo
        {
            var param = new GH_DataParam<TGoo>(name, nickname, description);
            ((IGH_ParamData)param).SetKind(kind, owner);
            param.CreateAttributes();
            list.Add(param);
            return param;
        }

        /// <summary>Registers the inputs of a component.</summary>
        public class GH_InputParamManager
        {
            private readonly GH_Component m_owner;

            internal GH_InputParamManager(GH_Component owner) { m_owner = owner; }

            public IGH_Param this[int index] { get { return m_owner.Params.Input[index]; } }

            private int Add<TGoo>(string name, string nickname, string description, bool hasDefault, object defaultValue)
                where TGoo : IGH_Goo
            {
                var param = GH_Component.Add<TGoo>(m_owner, m_owner.Params.Input, GH_ParamKind.input, name, nickname, description);
                if (hasDefault) ((IGH_ParamData)param).AddDefault(defaultValue);
                return m_owner.Params.Input.Count - 1;
            }

            /// <summary>
            /// The access argument is ignored here and in every Add...Parameter below; in
            /// Grasshopper it sets the input's Access (item, list or tree), which decides how much
            /// data one SolveInstance call gets.
            /// </summary>
            public int AddPointParameter(string name, string nickname, string description, GH_ParamAccess access)
            { return Add<GH_Point>(name, nickname, description, false, null); }
            public int AddPointParameter(string name, string nickname, string description, GH_ParamAccess access, Point3d default_value)
            { return Add<GH_Point>(name, nickname, description, true, default_value); }

            public int AddVectorParameter(string name, string nickname, string description, GH_ParamAccess access, Vector3d default_value)
            { return Add<GH_Vector>(name, nickname, description, true, default_value); }

            public int AddPlaneParameter(string name, string nickname, string description, GH_ParamAccess access, Plane default_value)
            { return Add<GH_Plane>(name, nickname, description, true, default_value); }

            public int AddIntegerParameter(string name, string nickname, string description, GH_ParamAccess access)
            { return Add<GH_Integer>(name, nickname, description, false, null); }
            public int AddIntegerParameter(string name, string nickname, string description, GH_ParamAccess access, int default_value)
            { return Add<GH_Integer>(name, nickname, description, true, default_value); }

            public int AddNumberParameter(string name, string nickname, string description, GH_ParamAccess access)
            { return Add<GH_Number>(name, nickname, description, false, null); }
            public int AddNumberParameter(string name, string nickname, string description, GH_ParamAccess access, double default_value)
            { return Add<GH_Number>(name, nickname, description, true, default_value); }
            public int AddNumberParameter(string name, string nickname, string description, GH_ParamAccess access, IEnumerable<double> default_value)
            { return Add<GH_Number>(name, nickname, description, true, default_value); }

            public int AddBooleanParameter(string name, string nickname, string description, GH_ParamAccess access)
            { return Add<GH_Boolean>(name, nickname, description, false, null); }
            public int AddBooleanParameter(string name, string nickname, string description, GH_ParamAccess access, bool default_value)
            { return Add<GH_Boolean>(name, nickname, description, true, default_value); }

            public int AddTextParameter(string name, string nickname, string description, GH_ParamAccess access)
            { return Add<GH_String>(name, nickname, description, false, null); }
            public int AddTextParameter(string name, string nickname, string description, GH_ParamAccess access, string default_value)
            { return Add<GH_String>(name, nickname, description, true, default_value); }

            public int AddSurfaceParameter(string name, string nickname, string description, GH_ParamAccess access)
            { return Add<GH_Surface>(name, nickname, description, false, null); }

            public int AddCurveParameter(string name, string nickname, string description, GH_ParamAccess access)
            { return Add<GH_Curve>(name, nickname, description, false, null); }

            public int AddBrepParameter(string name, string nickname, string description, GH_ParamAccess access)
            { return Add<GH_Brep>(name, nickname, description, false, null); }

            public int AddLineParameter(string name, string nickname, string description, GH_ParamAccess access)
            { return Add<GH_Line>(name, nickname, description, false, null); }

            public int AddGeometryParameter(string name, string nickname, string description, GH_ParamAccess access)
            { return Add<IGH_GeometricGoo>(name, nickname, description, false, null); }
        }

        /// <summary>Registers the outputs of a component.</summary>
        public class GH_OutputParamManager
        {
            private readonly GH_Component m_owner;

            internal GH_OutputParamManager(GH_Component owner) { m_owner = owner; }

            private int Add<TGoo>(string name, string nickname, string description) where TGoo : IGH_Goo
            {
                GH_Component.Add<TGoo>(m_owner, m_owner.Params.Output, GH_ParamKind.output, name, nickname, description);
                return m_owner.Params.Output.Count - 1;
            }

            public int Register_PointParam(string name, string nickname, string description)
            { return Add<GH_Point>(name, nickname, description); }
            public int Register_VectorParam(string name, string nickname, string description)
            { return Add<GH_Vector>(name, nickname, description); }
            public int Register_DoubleParam(string name, string nickname, string description)
            { return Add<GH_Number>(name, nickname, description); }
            public int Register_IntegerParam(string name, string nickname, string description)
            { return Add<GH_Integer>(name, nickname, description); }
            public int Register_StringParam(string name, string nickname, string description)
            { return Add<GH_String>(name, nickname, description); }
            public int Register_LineParam(string name, string nickname, string description)
            { return Add<GH_Line>(name, nickname, description); }
            public int Register_CurveParam(string name, string nickname, string description)
            { return Add<GH_Curve>(name, nickname, description); }
            public int Register_SurfaceParam(string name, string nickname, string description)
            { return Add<GH_Surface>(name, nickname, description); }
            public int Register_BRepParam(string name, string nickname, string description)
            { return Add<GH_Brep>(name, nickname, description); }
            public int Register_MeshParam(string name, string nickname, string description)
            { return Add<GH_Mesh>(name, nickname, description); }
            public int Register_GeometryParam(string name, string nickname, string description)
            { return Add<IGH_GeometricGoo>(name, nickname, description); }

            /// <summary>
            /// Access is ignored here too, unlike Grasshopper, where it sets the output's Access.
            /// </summary>
            public int AddCurveParameter(string name, string nickname, string description, GH_ParamAccess access)
            { return Add<GH_Curve>(name, nickname, description); }
        }
    }
}
