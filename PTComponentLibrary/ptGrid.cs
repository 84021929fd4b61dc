using GH_IO.Serialization;
using Grasshopper.Kernel;
using Grasshopper.Kernel.Data;
using Grasshopper.Kernel.Types;
using Rhino.Geometry;

namespace PTComponentLibrary
{
    /// <summary>
    /// Grasshopper data type that carries a whole point tree as one grid value.
    /// </summary>
    public class PtGrid : GH_Goo<GH_Structure<GH_Point>>
    {

        /// <summary>
        /// Initializes a new empty grid.
        /// </summary>
        public PtGrid()
        {
            // An empty grid holds a null tree. IsValid still reports true, so users of Value must
            // handle null.
            Value = null;
        }


        /// <summary>
        /// Initializes a new grid from a point tree.
        /// </summary>
        public PtGrid(GH_Structure<GH_Point> gridValue)
        {
            Value = gridValue;
        }

        /// <summary>
        /// Initializes a new grid from another grid.
        /// </summary>
        public PtGrid(PtGrid gridValue)
        {
            // The tree reference is shared, not copied. Changes made through either grid show in
            // both.
            Value = gridValue.Value;
        }

        /// <summary>
        /// Creates a new duplicate of this goo instance.
        /// </summary>
        public override IGH_Goo Duplicate()
        {
            // The duplicate holds its own copy of the tree, so changes to it stay out of this grid.
            return new PtGrid(Value?.Duplicate());
        }

        /// <summary>
        /// Gets or sets the contained grid value.
        /// </summary>
        public sealed override GH_Structure<GH_Point> Value
        {
            get { return base.Value; }
            set { base.Value = value; }
        }

        /// <summary>
        /// Validity check.
        /// </summary>
        public override bool IsValid
        {
            // Always true, whatever the contents, including a null Value.
            get { return true; }
        }

        /// <summary>
        /// Type name used in error handling and warnings.
        /// </summary>
        public override string TypeName
        {
            get { return "PT_Grid"; }
        }

        /// <summary>
        /// Method used only by the Type Hints. Can be null.
        /// </summary>
        public override string TypeDescription
        {
            get { return ("A PT_Grid is a Tree Structure of points"); }
        }

        /// <summary>
        /// Return a string representing this instance.
        /// </summary>
        public override string ToString()
        {
            return "PT_Grid";
        }

        /// <summary>
        /// Serialization support for writing to a GH_IWriter.
        /// </summary>
        public override bool Write(GH_IWriter writer)
        {
            return false;
        }

        /// <summary>
        /// Serialization support for reading from a GH_IReader.
        /// </summary>
        public override bool Read(GH_IReader reader)
        {
            return false;
        }

        /// <summary>
        /// Used by scripting language to get the contained value.
        /// </summary>
        public override object ScriptVariable()
        {
            return Value;
        }

        /// <summary>
        /// Used in Type Casting
        /// </summary>
        public override bool CastTo<Q>(ref Q target)
        {
            // Cast to Goo object
            if (Value == null && typeof(Q).IsAssignableFrom(typeof(GH_Structure<GH_Point>)))
            {
                // With a null Value, the cast still succeeds and target becomes null.
                object ptr = Value;
                target = (Q)ptr;
                return true;
            }

            // Cast to Goo object: a copy of the tree, so changes made to it leave this grid unchanged
            if (typeof(Q).IsAssignableFrom(typeof(GH_Structure<GH_Point>)))
            {
                object ptr = new GH_Structure<GH_Point>(Value, false);
                target = (Q)ptr;
                return true;
            }

            return false;
        }

        /// <summary>
        /// Used in Type Casting
        /// </summary>
        public override bool CastFrom(object source)
        {
            // Always false: no other type converts into a grid.
            return false;
        }
    }
}
