// Part of the stand-in for the CAD host's .NET SDK: document objects (Rhino.DocObjects) over the
// native object table: references by serial number, objects, their attributes, and the table itself.
using System;
using System.Collections;
using System.Collections.Generic;
using Rhino.Geometry;
using Rhino.Runtime;

namespace Rhino.DocObjects
{
    /// <summary>A reference to a document object, by its serial number.</summary>
    public class ObjRef
    {
        public ObjRef(RhinoObject rhinoObject)
        {
            if (rhinoObject == null) throw new ArgumentNullException("rhinoObject");
            RuntimeSerialNumber = rhinoObject.RuntimeSerialNumber;
        }

        public uint RuntimeSerialNumber { get; private set; }

        /// <summary>The referenced object, or null when it is no longer in the document.</summary>
        public RhinoObject Object() { return RhinoObject.Find(RuntimeSerialNumber); }

        /// <summary>A copy of the object's geometry, or null.</summary>
        public GeometryBase Geometry() { return GeometryBase.Wrap(NativeMethods.rhc_Doc_ObjectGeometryCopy(RuntimeSerialNumber)); }

        /// <summary>A copy of the object's point, or null when the object is not a point.</summary>
        public Point Point() { return Geometry() as Point; }
    }

    /// <summary>An object of the document. Its properties are read from the table when asked.</summary>
    public class RhinoObject
    {
        internal RhinoObject(uint serial) { RuntimeSerialNumber = serial; }

        internal static RhinoObject Find(uint serial)
        {
            int type, group;
            bool selected;
            return NativeMethods.rhc_Doc_ObjectInfo(serial, out type, out group, out selected) ? new RhinoObject(serial) : null;
        }

        public uint RuntimeSerialNumber { get; private set; }

        public ObjectAttributes Attributes
        {
            get
            {
                int type, group;
                bool selected;
                NativeMethods.rhc_Doc_ObjectInfo(RuntimeSerialNumber, out type, out group, out selected);
                IntPtr s = NativeMethods.rhc_Doc_ObjectName(RuntimeSerialNumber);
                string name = NativeMethods.ReadString(s);
                if (s != IntPtr.Zero) NativeMethods.rhc_String_Delete(s);
                return new ObjectAttributes(name, group);
            }
        }

        public ObjectType ObjectType
        {
            get
            {
                int type, group;
                bool selected;
                return NativeMethods.rhc_Doc_ObjectInfo(RuntimeSerialNumber, out type, out group, out selected) ? (ObjectType)(uint)type : ObjectType.None;
            }
        }

        public bool IsSelected
        {
            get
            {
                int type, group;
                bool selected;
                return NativeMethods.rhc_Doc_ObjectInfo(RuntimeSerialNumber, out type, out group, out selected) && selected;
            }
        }

        /// <summary>A copy of the object's geometry, or null.</summary>
        public GeometryBase Geometry { get { return GeometryBase.Wrap(NativeMethods.rhc_Doc_ObjectGeometryCopy(RuntimeSerialNumber)); } }

        public bool Select(bool on) { return NativeMethods.rhc_Doc_Select(RuntimeSerialNumber, on); }
    }

    /// <summary>Name and group of a document object (a snapshot).</summary>
    public class ObjectAttributes
    {
        internal ObjectAttributes(string name, int groupIndex)
        {
            Name = name ?? string.Empty;
            GroupIndex = groupIndex;
        }

        /// <summary>The object's name; "" when it has none.</summary>
        public string Name { get; private set; }
        /// <summary>Index of the object's group, -1 when it is in none.</summary>
        public int GroupIndex { get; private set; }
    }
}

namespace Rhino.DocObjects.Tables
{
    /// <summary>The document's objects, in the order they were added.</summary>
    public class ObjectTable : IEnumerable<RhinoObject>
    {
        internal ObjectTable() { }

        /// <summary>Adds a named point object; returns its serial number.</summary>
        public uint AddPoint(Point3d point, string name)
        {
            return NativeMethods.rhc_Doc_AddPoint(ref point, name ?? string.Empty, -1);
        }

        public bool Select(uint runtimeSerialNumber) { return Select(runtimeSerialNumber, true); }
        public bool Select(uint runtimeSerialNumber, bool select) { return NativeMethods.rhc_Doc_Select(runtimeSerialNumber, select); }

        public bool Delete(uint runtimeSerialNumber) { return NativeMethods.rhc_Doc_Delete(runtimeSerialNumber); }

        /// <summary>Deletes every object.</summary>
        public void Clear() { NativeMethods.rhc_Doc_Clear(); }

        public IEnumerator<RhinoObject> GetEnumerator()
        {
            // A snapshot of the serial numbers, so the table may change while enumerating.
            int n = NativeMethods.rhc_Doc_Serials(null, 0);
            uint[] serials = new uint[n];
            n = Math.Min(n, NativeMethods.rhc_Doc_Serials(serials, n));
            for (int i = 0; i < n; i++)
            {
                RhinoObject o = RhinoObject.Find(serials[i]);
                if (o != null) yield return o;
            }
        }

        IEnumerator IEnumerable.GetEnumerator() { return GetEnumerator(); }
    }
}
