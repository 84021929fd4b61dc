// Part of the stand-in for the node editor: the description, document object and active object bases
// of components and parameters, with the kernel enums (Grasshopper.Kernel).
using System;
using System.Collections.Generic;
using System.Drawing;
using GH_IO.Serialization;
using Grasshopper.Kernel.Attributes;

namespace Grasshopper.Kernel
{
    /// <summary>How an input reads its data: one item, a list, or the whole tree.</summary>
    public enum GH_ParamAccess { item = 0, list = 1, tree = 2 }

    /// <summary>Severity of a runtime message, lowest first.</summary>
    public enum GH_RuntimeMessageLevel { Blank = 0, Remark = 1, Warning = 2, Error = 3 }

    /// <summary>What an object did with a canvas mouse event.</summary>
    public enum GH_ObjectResponse { Ignore = 0, Capture = 1, Release = 2, Handled = 3 }

    /// <summary>Names and menu placement of an object.</summary>
    public class GH_InstanceDescription
    {
        public GH_InstanceDescription(string name, string nickname, string description, string category, string subcategory)
        {
            Name = name;
            NickName = nickname;
            Description = description;
            Category = category;
            SubCategory = subcategory;
        }

        public GH_InstanceDescription(GH_InstanceDescription other)
            : this(other.Name, other.NickName, other.Description, other.Category, other.SubCategory) { }

        public string Name { get; set; }
        public string NickName { get; set; }
        public string Description { get; set; }
        public string Category { get; set; }
        public string SubCategory { get; set; }
    }

    /// <summary>An object that can live in a document: components and parameters.</summary>
    public abstract class GH_DocumentObject : GH_InstanceDescription
    {
        protected IGH_Attributes m_attributes;

        protected GH_DocumentObject(GH_InstanceDescription tag) : base(tag) { }

        protected GH_DocumentObject(string name, string nickname, string description, string category, string subCategory)
            : base(name, nickname, description, category, subCategory) { }

        /// <summary>The id of the object's type; never changes between releases.</summary>
        public abstract Guid ComponentGuid { get; }

        /// <summary>The 24x24 icon; null when the object has none.</summary>
        protected virtual Bitmap Icon { get { return null; } }

        /// <summary>The icon, for the host to read.</summary>
        public Bitmap Icon_24x24 { get { return Icon; } }

        /// <summary>The canvas attributes; made on first use when the host has not made them.</summary>
        public IGH_Attributes Attributes
        {
            get
            {
                if (m_attributes == null) CreateAttributes();
                return m_attributes;
            }
        }

        /// <summary>Makes the canvas attributes (plain ones unless overridden).</summary>
        public virtual void CreateAttributes()
        {
            m_attributes = new GH_PlainAttributes(this);
        }

        public virtual bool Write(GH_IWriter writer) { return true; }

        public virtual bool Read(GH_IReader reader) { return true; }

        /// <summary>Records an undo step; the stand-in keeps no undo history.</summary>
        public Guid RecordUndoEvent(string name)
        {
            return Guid.NewGuid();
        }

        /// <summary>Marks the solution as out of date; with recompute, computes this object again at once.</summary>
        public void ExpireSolution(bool recompute)
        {
            var active = this as GH_ActiveObject;
            if (recompute && active != null) active.ComputeData();
        }

        public override string ToString() { return Name + " (" + NickName + ")"; }
    }

    /// <summary>A document object that computes and reports runtime messages.</summary>
    public abstract class GH_ActiveObject : GH_DocumentObject
    {
        private readonly List<KeyValuePair<GH_RuntimeMessageLevel, string>> m_messages =
            new List<KeyValuePair<GH_RuntimeMessageLevel, string>>();

        protected GH_ActiveObject(GH_InstanceDescription tag) : base(tag) { }

        protected GH_ActiveObject(string name, string nickname, string description, string category, string subCategory)
            : base(name, nickname, description, category, subCategory) { }

        public bool Locked { get; set; }

        public void AddRuntimeMessage(GH_RuntimeMessageLevel level, string text)
        {
            m_messages.Add(new KeyValuePair<GH_RuntimeMessageLevel, string>(level, text));
        }

        /// <summary>The texts of the messages of one level, in the order they were added.</summary>
        public IList<string> RuntimeMessages(GH_RuntimeMessageLevel level)
        {
            var texts = new List<string>();
            foreach (var m in m_messages)
                if (m.Key == level) texts.Add(m.Value);
            return texts;
        }

        /// <summary>The highest level among the messages (Blank when there are none).</summary>
        public GH_RuntimeMessageLevel RuntimeMessageLevel
        {
            get
            {
                var level = GH_RuntimeMessageLevel.Blank;
                foreach (var m in m_messages)
                    if (m.Key > level) level = m.Key;
                return level;
            }
        }

        public void ClearRuntimeMessages() { m_messages.Clear(); }

        /// <summary>
        /// Computes this object once: clears its messages, then runs the object's own work (which
        /// first computes the objects its inputs are wired to).
        /// </summary>
        public void ComputeData()
        {
            ClearRuntimeMessages();
            ComputeDataCore();
        }

        /// <summary>The object's own work for ComputeData.</summary>
        internal virtual void ComputeDataCore() { }
    }
}
