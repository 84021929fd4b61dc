// Part of the stand-in for the node editor: the canvas attributes of an object (Grasshopper.Kernel,
// Grasshopper.Kernel.Attributes): layout, drawing with System.Drawing, tooltips and mouse responses.
using System.Drawing;
using Grasshopper.GUI;
using Grasshopper.GUI.Canvas;

namespace Grasshopper.Kernel
{
    /// <summary>How an object looks and behaves on the canvas.</summary>
    public interface IGH_Attributes
    {
        bool Selected { get; set; }
        PointF Pivot { get; set; }
        RectangleF Bounds { get; set; }
        bool HasInputGrip { get; }
        bool HasOutputGrip { get; }
        PointF InputGrip { get; }
        PointF OutputGrip { get; }
        void PerformLayout();
        void SetupTooltip(PointF point, GH_TooltipDisplayEventArgs e);
        GH_ObjectResponse RespondToMouseMove(GH_Canvas sender, GH_CanvasMouseEvent e);
        GH_ObjectResponse RespondToMouseDown(GH_Canvas sender, GH_CanvasMouseEvent e);
    }

    /// <summary>Base of attributes belonging to an owner of type T.</summary>
    public abstract class GH_Attributes<T> : IGH_Attributes where T : GH_DocumentObject
    {
        protected GH_Attributes(T owner)
        {
            Owner = owner;
        }

        public T Owner { get; private set; }

        public bool Selected { get; set; }

        public PointF Pivot { get; set; }

        public RectangleF Bounds { get; set; }

        public virtual bool HasInputGrip { get { return true; } }

        public virtual bool HasOutputGrip { get { return true; } }

        public PointF InputGrip { get { return new PointF(Bounds.Left, Bounds.Top + Bounds.Height / 2f); } }

        public PointF OutputGrip { get { return new PointF(Bounds.Right, Bounds.Top + Bounds.Height / 2f); } }

        /// <summary>Sets Bounds from Pivot (a 120 x 30 box unless overridden).</summary>
        protected virtual void Layout()
        {
            Bounds = new RectangleF(Pivot, new SizeF(120f, 30f));
        }

        public void PerformLayout() { Layout(); }

        /// <summary>Draws one channel (nothing unless overridden).</summary>
        protected virtual void Render(GH_Canvas canvas, Graphics graphics, GH_CanvasChannel channel) { }

        /// <summary>Shows the owner's name and description unless overridden.</summary>
        public virtual void SetupTooltip(PointF point, GH_TooltipDisplayEventArgs e)
        {
            e.Title = Owner.Name;
            e.Text = Owner.Description;
        }

        public virtual GH_ObjectResponse RespondToMouseMove(GH_Canvas sender, GH_CanvasMouseEvent e)
        {
            return GH_ObjectResponse.Ignore;
        }

        public virtual GH_ObjectResponse RespondToMouseDown(GH_Canvas sender, GH_CanvasMouseEvent e)
        {
            return GH_ObjectResponse.Ignore;
        }
    }
}

namespace Grasshopper.Kernel.Attributes
{
    /// <summary>The attributes an object gets when it makes no attributes of its own.</summary>
    internal sealed class GH_PlainAttributes : GH_Attributes<GH_DocumentObject>
    {
        public GH_PlainAttributes(GH_DocumentObject owner) : base(owner) { }
    }
}
