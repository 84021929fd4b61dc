// Part of the stand-in for the node editor: the data types the plug-in reads and writes
// (Grasshopper.Kernel.Types). Each wraps one value; the geometric ones also give a bounding box.
using System.Globalization;
using GH_IO.Serialization;
using Rhino.Geometry;

namespace Grasshopper.Kernel.Types
{
    public class GH_Point : GH_Goo<Point3d>, IGH_GeometricGoo
    {
        public GH_Point() { }
        public GH_Point(Point3d value) : base(value) { }
        public override IGH_Goo Duplicate() { return new GH_Point(Value); }
        public override bool Write(GH_IWriter writer)
        {
            writer.SetDouble("X", Value.X);
            writer.SetDouble("Y", Value.Y);
            writer.SetDouble("Z", Value.Z);
            return true;
        }
        public override bool Read(GH_IReader reader)
        {
            Value = new Point3d(reader.GetDouble("X"), reader.GetDouble("Y"), reader.GetDouble("Z"));
            return true;
        }
        public override bool IsValid { get { return Value.IsValid; } }
        public override string TypeName { get { return "Point"; } }
        public BoundingBox Boundingbox { get { return new BoundingBox(Value, Value); } }
        public bool CastTo<Q>(out Q target) { target = default(Q); return CastTo(ref target); }
    }

    public class GH_Vector : GH_Goo<Vector3d>
    {
        public GH_Vector() { }
        public GH_Vector(Vector3d value) : base(value) { }
        public override IGH_Goo Duplicate() { return new GH_Vector(Value); }
        public override bool IsValid { get { return Value.IsValid; } }
        public override string TypeName { get { return "Vector"; } }
    }

    public class GH_Plane : GH_Goo<Plane>
    {
        public GH_Plane() { }
        public GH_Plane(Plane value) : base(value) { }
        public override IGH_Goo Duplicate() { return new GH_Plane(Value); }
        public override bool IsValid { get { return Value.IsValid; } }
        public override string TypeName { get { return "Plane"; } }
    }

    public class GH_Number : GH_Goo<double>
    {
        public GH_Number() { }
        public GH_Number(double value) : base(value) { }
        public override IGH_Goo Duplicate() { return new GH_Number(Value); }
        public override bool IsValid { get { return !double.IsNaN(Value) && !double.IsInfinity(Value); } }
        public override string TypeName { get { return "Number"; } }
        public bool CastTo<Q>(out Q target) { target = default(Q); return CastTo(ref target); }
        public override string ToString() { return Value.ToString(CultureInfo.InvariantCulture); }
    }

    public class GH_Integer : GH_Goo<int>
    {
        public GH_Integer() { }
        public GH_Integer(int value) : base(value) { }
        public override IGH_Goo Duplicate() { return new GH_Integer(Value); }
        public override bool IsValid { get { return true; } }
        public override string TypeName { get { return "Integer"; } }
        public override string ToString() { return Value.ToString(CultureInfo.InvariantCulture); }
    }

    public class GH_Boolean : GH_Goo<bool>
    {
        public GH_Boolean() { }
        public GH_Boolean(bool value) : base(value) { }
        public override IGH_Goo Duplicate() { return new GH_Boolean(Value); }
        public override bool IsValid { get { return true; } }
        public override string TypeName { get { return "Boolean"; } }
    }

    public class GH_String : GH_Goo<string>
    {
        public GH_String() { }
        public GH_String(string value) : base(value) { }
        public override IGH_Goo Duplicate() { return new GH_String(Value); }
        public override bool IsValid { get { return Value != null; } }
        public override string TypeName { get { return "Text"; } }
    }

    public class GH_Line : GH_Goo<Line>, IGH_GeometricGoo
    {
        public GH_Line() { }
        public GH_Line(Line value) : base(value) { }
        public override IGH_Goo Duplicate() { return new GH_Line(Value); }
        public override bool IsValid { get { return Value.IsValid; } }
        public override string TypeName { get { return "Line"; } }
        public BoundingBox Boundingbox { get { return new BoundingBox(new[] { Value.From, Value.To }); } }
        public bool CastTo<Q>(out Q target) { target = default(Q); return CastTo(ref target); }
    }

    /// <summary>Base of the data types holding a geometry object (shared, not copied, by Duplicate).</summary>
    public abstract class GH_GeometricGoo<T> : GH_Goo<T>, IGH_GeometricGoo where T : GeometryBase
    {
        /// <summary>
        /// Grasshopper's geometric types copy the geometry in Duplicate, while these hand out the
        /// same object.
        /// </summary>
        protected GH_GeometricGoo() { }
        protected GH_GeometricGoo(T value) : base(value) { }
        public override bool IsValid { get { return Value != null && Value.IsValid; } }
        public BoundingBox Boundingbox { get { return Value == null ? BoundingBox.Empty : Value.GetBoundingBox(true); } }
        public override string ToString() { return Value == null ? "Null " + TypeName : TypeName; }
    }

    public class GH_Curve : GH_GeometricGoo<Curve>
    {
        public GH_Curve() { }
        public GH_Curve(Curve value) : base(value) { }
        public override IGH_Goo Duplicate() { return new GH_Curve(Value); }
        public override string TypeName { get { return "Curve"; } }
        public bool CastTo<Q>(out Q target) { target = default(Q); return CastTo(ref target); }
    }

    public class GH_Surface : GH_GeometricGoo<Surface>
    {
        public GH_Surface() { }
        public GH_Surface(Surface value) : base(value) { }
        public override IGH_Goo Duplicate() { return new GH_Surface(Value); }
        public override string TypeName { get { return "Surface"; } }
    }

    public class GH_Brep : GH_GeometricGoo<Brep>
    {
        public GH_Brep() { }
        public GH_Brep(Brep value) : base(value) { }
        public override IGH_Goo Duplicate() { return new GH_Brep(Value); }
        public override string TypeName { get { return "Brep"; } }
    }

    public class GH_Mesh : GH_GeometricGoo<Mesh>
    {
        public GH_Mesh() { }
        public GH_Mesh(Mesh value) : base(value) { }
        public override IGH_Goo Duplicate() { return new GH_Mesh(Value); }
        public override string TypeName { get { return "Mesh"; } }
    }
}
