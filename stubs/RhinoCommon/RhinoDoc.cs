// Part of the stand-in for the CAD host's .NET SDK: the one active document (tolerance and object
// table; the table lives in the native half, where native plug-in code reaches it too).
using Rhino.DocObjects.Tables;
using Rhino.Runtime;

namespace Rhino
{
    public class RhinoDoc
    {
        private static readonly RhinoDoc s_active = new RhinoDoc();
        private readonly ObjectTable m_objects = new ObjectTable();

        private RhinoDoc() { }

        public static RhinoDoc ActiveDoc { get { return s_active; } }

        /// <summary>The model's absolute tolerance (0.001).</summary>
        public double ModelAbsoluteTolerance { get { return NativeMethods.rhc_Doc_Tolerance(); } }

        public ObjectTable Objects { get { return m_objects; } }
    }
}
