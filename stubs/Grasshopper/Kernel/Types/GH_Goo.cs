// Part of the stand-in for the node editor: the data item interfaces and the base of all data types
// (Grasshopper.Kernel.Types).
using GH_IO.Serialization;
using Rhino.Geometry;

namespace Grasshopper.Kernel.Types
{
    /// <summary>One item of data that flows between parameters.</summary>
    public interface IGH_Goo
    {
        bool IsValid { get; }
        string TypeName { get; }
        string TypeDescription { get; }
        IGH_Goo Duplicate();
        /// <summary>The plain value inside (a Point3d, a double, a Curve ...).</summary>
        object ScriptVariable();
        /// <summary>Converts the item into a T; false when it cannot.</summary>
        bool CastTo<T>(out T target);
        /// <summary>Takes its value from another object; false when it cannot.</summary>
        bool CastFrom(object source);
        bool Write(GH_IWriter writer);
        bool Read(GH_IReader reader);
    }

    /// <summary>An item that holds geometry.</summary>
    public interface IGH_GeometricGoo : IGH_Goo
    {
        BoundingBox Boundingbox { get; }
    }

    /// <summary>
    /// Base of data types wrapping one value. Casting goes through GH_GooConvert unless a type
    /// overrides CastTo/CastFrom.
    /// </summary>
    public abstract class GH_Goo<T> : IGH_Goo
    {
        protected T m_value;

        protected GH_Goo() { }

        protected GH_Goo(T value) { m_value = value; }

        public virtual T Value
        {
            get { return m_value; }
            set { m_value = value; }
        }

        public abstract IGH_Goo Duplicate();
        public abstract bool IsValid { get; }
        public abstract string TypeName { get; }
        public virtual string TypeDescription { get { return TypeName; } }

        public virtual bool Write(GH_IWriter writer) { return true; }
        public virtual bool Read(GH_IReader reader) { return true; }

        public virtual object ScriptVariable() { return Value; }

        /// <summary>Converts the value into a Q (a plain value or another data type).</summary>
        public virtual bool CastTo<Q>(ref Q target)
        {
            if (this is Q)
            {
                target = (Q)(object)this;
                return true;
            }
            object value = Value;
            if (value == null) return false;
            if (value is Q)
            {
                target = (Q)value;
                return true;
            }
            object result;
            if (GH_GooConvert.TryConvert(value, typeof(Q), out result))
            {
                target = (Q)result;
                return true;
            }
            return false;
        }

        /// <summary>Takes the value from a plain value or another item.</summary>
        public virtual bool CastFrom(object source)
        {
            var goo = source as IGH_Goo;
            if (goo != null) source = goo.ScriptVariable();
            if (source == null) return false;
            object result;
            if (GH_GooConvert.TryConvert(source, typeof(T), out result))
            {
                Value = (T)result;
                return true;
            }
            return false;
        }

        bool IGH_Goo.CastTo<Q>(out Q target)
        {
            target = default(Q);
            return CastTo(ref target);
        }

        public override string ToString()
        {
            object value = Value;
            return value == null ? "Null" : value.ToString();
        }
    }
}
