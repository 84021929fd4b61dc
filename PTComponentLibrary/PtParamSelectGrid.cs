/*
 * A Grasshopper parameter with no inputs that lets the user pick point objects in Rhino. It groups
 * them into grids with PtUtility.PtSortGridsByGridName and passes those grids on as a point tree.
 * PtParamSelectGridAttributes draws the parameter as a capsule, with a button on the left and the
 * nickname on the right; a left mouse press on the button calls SelectGrid. SelectGrid stores the
 * tree in m_grid and expires the solution, after which CollectVolatileData_Custom copies m_grid
 * into the output data. m_grid is saved to and loaded from a "Points" chunk, and its points are
 * drawn in the viewport preview.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Drawing;
using System.Windows;
using System.Windows.Forms;

using GH_IO;
using GH_IO.Serialization;

using Grasshopper;
using Grasshopper.Kernel;
using Grasshopper.GUI;
using Grasshopper.GUI.Canvas;
using Grasshopper.GUI.HTML;
using Grasshopper.Kernel.Attributes;
using Grasshopper.Kernel.Data;
using Grasshopper.Kernel.Parameters;
using Grasshopper.Kernel.Parameters.Hints;
using Grasshopper.Kernel.Special;
using Grasshopper.Kernel.Types;
using Grasshopper.Kernel.Types.Transforms;

using Rhino.Geometry;
using Rhino.Commands;
using Rhino.Collections;
using Rhino.DocObjects;
using Rhino.Display;
using Rhino.Input;
using Rhino;

using PanelingTools;

namespace PTComponentLibrary
{
    // this is custom attributes I added to display a button to select points from rhino viewport
    public class PtParamSelectGridAttributes : GH_Attributes<PtParamSelectGrid>
    {
        /// <summary>
        /// True while the cursor is over the button, so mouse moves repaint the canvas only when
        /// the cursor enters or leaves it.
        /// </summary>
        private bool m_overAction;

        public PtParamSelectGridAttributes(PtParamSelectGrid owner) :
          base(owner)
        {
        }

        /// <summary>
        /// There is no input grip, because the data comes only from picking points in Rhino.
        /// </summary>
        public override bool HasInputGrip
        {
            get { return false; }
        }

        public override bool HasOutputGrip
        {
            get { return true; }
        }

        /// <summary>
        /// The width is the nickname width plus 38 units and the height is fixed at 30;
        /// ActionRegion and TextRegion are both derived from these bounds.
        /// </summary>
        protected override void Layout()
        {
            int width = GH_FontServer.StringWidth(this.Owner.NickName, GH_FontServer.Standard);
            Bounds = new RectangleF(Pivot, new Size(width + 38, 30));
        }

        /// <summary>
        /// A shrunken square at the left of Bounds. With height 30, the 30 by 30 square becomes 18
        /// wide and 22 high after Inflate(-6,-4), with its left edge 9 units and its right edge 27
        /// units in from Bounds.
        /// </summary>
        private RectangleF ActionRegion
        {
            get
            {
                var bounds = Bounds;
                bounds.Width = bounds.Height;
                bounds.X += 3;
                bounds.Inflate(-6, -4);
                return bounds;
            }
        }

        /// <summary>
        /// The strip to the right of the button. For a nickname width w, Bounds width w+38 minus 18
        /// gives w+20, starting at 27. Inflate(-10,-3) then leaves x from 37 with width w, which is
        /// exactly the measured nickname width, and a height of 24.
        /// </summary>
        private RectangleF TextRegion
        {
            get
            {
                var bounds = Bounds;
                var actionRegion = ActionRegion;
                bounds.Width -= actionRegion.Width;
                bounds.X = actionRegion.Right;
                bounds.Inflate(-10, -3);
                return bounds;
            }
        }

        /// <summary>
        /// The custom title and text apply only over the button; everywhere else the default
        /// tooltip is shown.
        /// </summary>
        public override void SetupTooltip(PointF point, GH_TooltipDisplayEventArgs e)
        {
            if (ActionRegion.Contains(e.Point))
            {
                e.Title = "PanelingTools Select Grid";
                e.Text = "Double click here to select a new grid";
            }
            else
                base.SetupTooltip(point, e);
        }

        public override GH_ObjectResponse RespondToMouseMove(GH_Canvas sender, GH_CanvasMouseEvent e)
        {
            if (ActionRegion.Contains(e.CanvasLocation))
            {
                if (!m_overAction)
                {
                    m_overAction = true;
                    sender.Invalidate();
                }
            }
            else if (m_overAction)
            {
                m_overAction = false;
                sender.Invalidate();
            }
            return base.RespondToMouseMove(sender, e);
        }

        /// <summary>
        /// Only a left press inside the button is consumed. Any other press goes to the base
        /// handling, so selecting and dragging the capsule still work.
        /// </summary>
        public override GH_ObjectResponse RespondToMouseDown(GH_Canvas sender, GH_CanvasMouseEvent e)
        {
            if (e.Button == MouseButtons.Left)
            {
                if (ActionRegion.Contains(e.CanvasLocation))
                {
                    this.Owner.SelectGrid();
                    return GH_ObjectResponse.Handled;
                }
            }
            return base.RespondToMouseDown(sender, e);
        }

        /// <summary>
        /// Everything is drawn in the Wires channel only, and nothing is drawn when the bounds,
        /// padded by 10, are off screen.
        /// </summary>
        protected override void Render(GH_Canvas canvas, Graphics graphics, GH_CanvasChannel channel)
        {
            if (channel == GH_CanvasChannel.Wires)
            {
                var bounds = Bounds;
                if (!canvas.Viewport.IsVisible(ref bounds, 10))
                    return;
                //capsule
                GH_Capsule capsule = GH_Capsule.CreateCapsule(bounds, GH_Palette.Normal);
                capsule.AddOutputGrip(OutputGrip);
                capsule.Render(graphics, Selected, Owner.Locked, Owner.Hidden);
                capsule.Dispose();
                capsule = null;

                var actionRegion = ActionRegion;
                var textRegion = TextRegion;

                // The highlight uses the live cursor position, converted from screen to canvas
                // coordinates, rather than m_overAction.
                PointF mousePositionWorld = canvas.PointToClient(Cursor.Position);
                mousePositionWorld = canvas.Viewport.UnprojectPoint(mousePositionWorld);

                if (actionRegion.Contains(mousePositionWorld))
                {
                    GH_GraphicsUtil.RenderHighlightBox(graphics, GH_Convert.ToRectangle(actionRegion), 0);
                }
                //button
                var bmp = Properties.Resources.PT_SelectGridAction;
                // The icon bitmap is disposed as soon as it has been drawn.
                GH_GraphicsUtil.RenderIcon(graphics, actionRegion, bmp);
                bmp.Dispose();

                //text
                Brush brush = new SolidBrush(GH_CapsuleRenderEngine.GetImpliedStyle(GH_Palette.Normal, this).Text);
                // The nickname is drawn right-aligned and vertically centred on one line, with an
                // ellipsis if it does not fit.
                var stringFormat = new StringFormat(StringFormatFlags.NoWrap);
                stringFormat.Alignment = StringAlignment.Far;
                stringFormat.LineAlignment = StringAlignment.Center;
                stringFormat.Trimming = StringTrimming.EllipsisCharacter;
                graphics.DrawString(this.Owner.NickName, GH_FontServer.Standard, brush, textRegion, stringFormat);

                stringFormat.Dispose();
                brush.Dispose();
            }
        }
    }

    public class PtParamSelectGrid : GH_Param<GH_Point>, IGH_PreviewObject
    {
        /// <summary>
        /// The picked grid; null until a selection is made or a file with a Points chunk is read.
        /// It feeds the output, serialization and preview.
        /// </summary>
        private GH_Structure<GH_Point> m_grid;

        public PtParamSelectGrid()
            : base(new GH_InstanceDescription("Select Grids", "ptSelGrids", "Select PanelingTools grids of points that have distinct names", "PanelingTools", "Param"))
        {
            
        }

        // this is to add custom attributes
        public override void CreateAttributes()
        {
            m_attributes = new PtParamSelectGridAttributes(this);
        }

        public override System.Guid ComponentGuid
        {
            get { return new Guid("{A3B3A4C5-FE0C-42FB-AA8A-0FA5B23B411A}"); }
        }


        protected override Bitmap Icon
        {
            get
            {
                return Properties.Resources.PT_SelectGridAction;
            }
        }

        // this is the actual list of point data that is passed to other components
        protected override void CollectVolatileData_Custom()
        {
            // The output is cleared first, so with no grid the parameter outputs nothing.
            // Otherwise it outputs a duplicate of m_grid rather than m_grid itself.
            m_data.Clear();

            if (m_grid == null)
                return;
            m_data = m_grid.Duplicate();
        }

        // use this function to select the points
        public bool SelectGrid()
        {
            ObjRef[] refs;
            // Only point objects can be picked. Cancel, failure or an empty pick returns false and
            // leaves the current grid unchanged.
            var rc = RhinoGet.GetMultipleObjects("Select paneling grid points", false, ObjectType.Point, out refs);
            if (rc != Result.Success)
                return false;

            if (refs == null)
                return false;
            if (refs.Length == 0)
                return false;

            var objRefs = new List<ObjRef>();
            foreach (var objRef in refs)
            {
                // Refs whose point is null or invalid are dropped before sorting.
                var objRefPoint = objRef.Point();
                if (objRefPoint != null && objRefPoint.IsValid)
                    objRefs.Add(objRef);

            }

            // Undo is recorded before m_grid is replaced, so the previous grid can be restored.
            RecordUndoEvent("Select Grid");
            // m_grid is reset before sorting. If sorting fails it stays an empty tree, and the
            // method still returns true.
            m_grid = new GH_Structure<GH_Point>();

            List<List<Point3d[]>> gridList;
            if (PtUtility.PtSortGridsByGridName(objRefs, out gridList))
            {
                PtUtility.PtListOfListArrayToGhTreePoint(gridList, ref m_grid);
            }

            // Recomputes this parameter, so CollectVolatileData_Custom publishes the new grid
            // downstream.
            ExpireSolution(true);

            return true;
        }

        /// <summary>
        /// The Points chunk is written only when a grid exists.
        /// </summary>
        public override bool Write(GH_IO.Serialization.GH_IWriter writer)
        {
            if (m_grid != null)
                m_grid.Write(writer.CreateChunk("Points"));
            return base.Write(writer);
        }
        public override bool Read(GH_IO.Serialization.GH_IReader reader)
        {
            // The grid is read back from the "Points" chunk that Write adds; without one there is
            // no grid.
            m_grid = null;

            var pointsChunk = reader.FindChunk("Points");
            if (pointsChunk != null)
            {
                m_grid = new GH_Structure<GH_Point>();
                m_grid.Read(pointsChunk);
            }
            return base.Read(reader);
        }

        // preview
        public BoundingBox ClippingBox
        {
            get { return BoundingBox.Empty; }
        }

        public void DrawViewportMeshes(IGH_PreviewArgs args)
        {
            
        }

        /// <summary>
        /// Each branch is drawn as X marks of size 4, joined by dotted lines in item order; a
        /// branch of 3 points gives 3 marks and 2 segments. The selected wire colour is used while
        /// the parameter is selected.
        /// </summary>
        public void DrawViewportWires(IGH_PreviewArgs args)
        {
            if (m_grid == null)
                return;

            var c = args.WireColour;
            if (Attributes.Selected)
                c = args.WireColour_Selected;
            
            foreach (var branch in m_grid.Branches)
            {
                for (int i = 0; i < branch.Count; i++)
                {
                    args.Display.DrawPoint(branch[i].Value, PointStyle.X, 4, c);
                    if (i > 0)
                    {
                        args.Display.DrawDottedLine(branch[i - 1].Value, branch[i].Value, c);
                    }
                }
            }
        }

        public bool IsPreviewCapable
        {
            get { return true; }
        }

        public bool Hidden { get; set; }

    }
}
