namespace PTComponentLibrary.Properties {
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "4.0.0.0")]
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    internal class Resources {
        
        private static global::System.Resources.ResourceManager resourceMan;
        
        private static global::System.Globalization.CultureInfo resourceCulture;
        
        [global::System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        internal Resources() {
        }
        
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        internal static global::System.Resources.ResourceManager ResourceManager {
            get {
                if ((resourceMan == null)) {
                    global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager("PTComponentLibrary.Properties.Resources", typeof(Resources).Assembly);
                    resourceMan = temp;
                }
                return resourceMan;
            }
        }
        
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        internal static global::System.Globalization.CultureInfo Culture {
            get {
                return resourceCulture;
            }
            set {
                resourceCulture = value;
            }
        }
        
        internal static System.Drawing.Bitmap att_crv {
            get {
                object obj = ResourceManager.GetObject("att_crv", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        internal static System.Drawing.Bitmap att_dir {
            get {
                object obj = ResourceManager.GetObject("att_dir", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        internal static System.Drawing.Bitmap att_draft {
            get {
                object obj = ResourceManager.GetObject("att_draft", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        internal static System.Drawing.Bitmap att_pt {
            get {
                object obj = ResourceManager.GetObject("att_pt", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        internal static System.Drawing.Bitmap att_rand {
            get {
                object obj = ResourceManager.GetObject("att_rand", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        internal static System.Drawing.Bitmap att_srfg {
            get {
                object obj = ResourceManager.GetObject("att_srfg", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        internal static System.Drawing.Bitmap att_srfm {
            get {
                object obj = ResourceManager.GetObject("att_srfm", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        internal static System.Drawing.Bitmap att_w {
            get {
                object obj = ResourceManager.GetObject("att_w", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        internal static System.Drawing.Bitmap grid_compose {
            get {
                object obj = ResourceManager.GetObject("grid_compose", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        internal static System.Drawing.Bitmap grid_composenum {
            get {
                object obj = ResourceManager.GetObject("grid_composenum", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        internal static System.Drawing.Bitmap grid_extrude {
            get {
                object obj = ResourceManager.GetObject("grid_extrude", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        internal static System.Drawing.Bitmap grid_extrude_polar {
            get {
                object obj = ResourceManager.GetObject("grid_extrude_polar", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        internal static System.Drawing.Bitmap grid_flatten {
            get {
                object obj = ResourceManager.GetObject("grid_flatten", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        internal static System.Drawing.Bitmap grid_flatten3d {
            get {
                object obj = ResourceManager.GetObject("grid_flatten3d", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        internal static System.Drawing.Bitmap grid_planar {
            get {
                object obj = ResourceManager.GetObject("grid_planar", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        internal static System.Drawing.Bitmap grid_polar {
            get {
                object obj = ResourceManager.GetObject("grid_polar", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        internal static System.Drawing.Bitmap grid_polar3d {
            get {
                object obj = ResourceManager.GetObject("grid_polar3d", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        internal static System.Drawing.Bitmap grid_srfdis {
            get {
                object obj = ResourceManager.GetObject("grid_srfdis", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        internal static System.Drawing.Bitmap grid_srfparam {
            get {
                object obj = ResourceManager.GetObject("grid_srfparam", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        internal static System.Drawing.Bitmap grid_uvchord {
            get {
                object obj = ResourceManager.GetObject("grid_uvchord", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        internal static System.Drawing.Bitmap grid_uvcrvs {
            get {
                object obj = ResourceManager.GetObject("grid_uvcrvs", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        internal static System.Drawing.Bitmap grid_uvdis {
            get {
                object obj = ResourceManager.GetObject("grid_uvdis", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        internal static System.Drawing.Bitmap grid_uvnum {
            get {
                object obj = ResourceManager.GetObject("grid_uvnum", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        internal static System.Drawing.Bitmap gu_close {
            get {
                object obj = ResourceManager.GetObject("gu_close", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        internal static System.Drawing.Bitmap PT_3dListVar {
            get {
                object obj = ResourceManager.GetObject("PT_3dListVar", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        internal static System.Drawing.Bitmap PT_3dMeanVar {
            get {
                object obj = ResourceManager.GetObject("PT_3dMeanVar", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        internal static System.Drawing.Bitmap PT_AttCurve {
            get {
                object obj = ResourceManager.GetObject("PT_AttCurve", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        internal static System.Drawing.Bitmap PT_AttDir {
            get {
                object obj = ResourceManager.GetObject("PT_AttDir", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        internal static System.Drawing.Bitmap PT_AttGauss {
            get {
                object obj = ResourceManager.GetObject("PT_AttGauss", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        internal static System.Drawing.Bitmap PT_AttMean {
            get {
                object obj = ResourceManager.GetObject("PT_AttMean", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        internal static System.Drawing.Bitmap PT_AttPoint {
            get {
                object obj = ResourceManager.GetObject("PT_AttPoint", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        internal static System.Drawing.Bitmap PT_AttRandom {
            get {
                object obj = ResourceManager.GetObject("PT_AttRandom", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        internal static System.Drawing.Bitmap PT_AttWeight {
            get {
                object obj = ResourceManager.GetObject("PT_AttWeight", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        internal static System.Drawing.Bitmap PT_BakeGrid {
            get {
                object obj = ResourceManager.GetObject("PT_BakeGrid", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        internal static System.Drawing.Bitmap PT_BakeSelectedGrid {
            get {
                object obj = ResourceManager.GetObject("PT_BakeSelectedGrid", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        internal static System.Drawing.Bitmap PT_Borders {
            get {
                object obj = ResourceManager.GetObject("PT_Borders", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        internal static System.Drawing.Bitmap PT_Cellulate {
            get {
                object obj = ResourceManager.GetObject("PT_Cellulate", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        internal static System.Drawing.Bitmap PT_Center {
            get {
                object obj = ResourceManager.GetObject("PT_Center", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        internal static System.Drawing.Bitmap PT_Clean {
            get {
                object obj = ResourceManager.GetObject("PT_Clean", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        internal static System.Drawing.Bitmap PT_ComposeGrid {
            get {
                object obj = ResourceManager.GetObject("PT_ComposeGrid", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        internal static System.Drawing.Bitmap PT_ComposeNum {
            get {
                object obj = ResourceManager.GetObject("PT_ComposeNum", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        internal static System.Drawing.Bitmap PT_Coordinate {
            get {
                object obj = ResourceManager.GetObject("PT_Coordinate", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        internal static System.Drawing.Bitmap PT_Coordinate2D {
            get {
                object obj = ResourceManager.GetObject("PT_Coordinate2D", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        internal static System.Drawing.Bitmap PT_Custom2d {
            get {
                object obj = ResourceManager.GetObject("PT_Custom2d", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        internal static System.Drawing.Bitmap PT_Custom2dMean {
            get {
                object obj = ResourceManager.GetObject("PT_Custom2dMean", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        internal static System.Drawing.Bitmap PT_Custom3d {
            get {
                object obj = ResourceManager.GetObject("PT_Custom3d", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        internal static System.Drawing.Bitmap PT_DCCDR {
            get {
                object obj = ResourceManager.GetObject("PT_DCCDR", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        internal static System.Drawing.Bitmap PT_DCLR {
            get {
                object obj = ResourceManager.GetObject("PT_DCLR", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        internal static System.Drawing.Bitmap PT_Default {
            get {
                object obj = ResourceManager.GetObject("PT_Default", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        internal static System.Drawing.Bitmap PT_Density {
            get {
                object obj = ResourceManager.GetObject("PT_Density", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        internal static System.Drawing.Bitmap PT_Diagrid {
            get {
                object obj = ResourceManager.GetObject("PT_Diagrid", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        internal static System.Drawing.Bitmap PT_Dir {
            get {
                object obj = ResourceManager.GetObject("PT_Dir", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        internal static System.Drawing.Bitmap PT_DivideDis {
            get {
                object obj = ResourceManager.GetObject("PT_DivideDis", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        internal static System.Drawing.Bitmap PT_DivideLength {
            get {
                object obj = ResourceManager.GetObject("PT_DivideLength", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        internal static System.Drawing.Bitmap PT_DivideNum {
            get {
                object obj = ResourceManager.GetObject("PT_DivideNum", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        internal static System.Drawing.Bitmap PT_DivideParam {
            get {
                object obj = ResourceManager.GetObject("PT_DivideParam", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        internal static System.Drawing.Bitmap PT_Extracij {
            get {
                object obj = ResourceManager.GetObject("PT_Extracij", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        internal static System.Drawing.Bitmap PT_ExtractCol {
            get {
                object obj = ResourceManager.GetObject("PT_ExtractCol", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        internal static System.Drawing.Bitmap PT_ExtractItem {
            get {
                object obj = ResourceManager.GetObject("PT_ExtractItem", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        internal static System.Drawing.Bitmap PT_ExtractRow {
            get {
                object obj = ResourceManager.GetObject("PT_ExtractRow", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        internal static System.Drawing.Bitmap PT_ExtrudePanarGrid {
            get {
                object obj = ResourceManager.GetObject("PT_ExtrudePanarGrid", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        internal static System.Drawing.Bitmap PT_ExtrudePolarGrid {
            get {
                object obj = ResourceManager.GetObject("PT_ExtrudePolarGrid", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        internal static System.Drawing.Bitmap PT_Faces {
            get {
                object obj = ResourceManager.GetObject("PT_Faces", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        internal static System.Drawing.Bitmap PT_FlatFaces {
            get {
                object obj = ResourceManager.GetObject("PT_FlatFaces", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        internal static System.Drawing.Bitmap PT_GridSrfLen {
            get {
                object obj = ResourceManager.GetObject("PT_GridSrfLen", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        internal static System.Drawing.Bitmap PT_GridUV {
            get {
                object obj = ResourceManager.GetObject("PT_GridUV", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        internal static System.Drawing.Icon pt_icon {
            get {
                object obj = ResourceManager.GetObject("pt_icon", resourceCulture);
                return ((System.Drawing.Icon)(obj));
            }
        }
        
        internal static System.Drawing.Bitmap PT_InsertItem {
            get {
                object obj = ResourceManager.GetObject("PT_InsertItem", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        internal static System.Drawing.Bitmap PT_IsoEdge {
            get {
                object obj = ResourceManager.GetObject("PT_IsoEdge", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        internal static System.Drawing.Bitmap PT_MPanel {
            get {
                object obj = ResourceManager.GetObject("PT_MPanel", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        internal static System.Drawing.Bitmap PT_MPanel3D {
            get {
                object obj = ResourceManager.GetObject("PT_MPanel3D", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        internal static System.Drawing.Bitmap PT_OffsetGrid {
            get {
                object obj = ResourceManager.GetObject("PT_OffsetGrid", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        internal static System.Drawing.Bitmap PT_Orient {
            get {
                object obj = ResourceManager.GetObject("PT_Orient", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        internal static System.Drawing.Bitmap PT_PanarGrid {
            get {
                object obj = ResourceManager.GetObject("PT_PanarGrid", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        internal static System.Drawing.Bitmap PT_Panel3D {
            get {
                object obj = ResourceManager.GetObject("PT_Panel3D", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        internal static System.Drawing.Bitmap PT_Panel3DMorphMap {
            get {
                object obj = ResourceManager.GetObject("PT_Panel3DMorphMap", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        internal static System.Drawing.Bitmap PT_PanelList {
            get {
                object obj = ResourceManager.GetObject("PT_PanelList", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        internal static System.Drawing.Bitmap PT_PanelMorphMap {
            get {
                object obj = ResourceManager.GetObject("PT_PanelMorphMap", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        internal static System.Drawing.Bitmap PT_Polar3dGrid {
            get {
                object obj = ResourceManager.GetObject("PT_Polar3dGrid", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        internal static System.Drawing.Bitmap PT_PolarGrid {
            get {
                object obj = ResourceManager.GetObject("PT_PolarGrid", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        internal static System.Drawing.Bitmap PT_PullEdge {
            get {
                object obj = ResourceManager.GetObject("PT_PullEdge", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        internal static System.Drawing.Bitmap PT_SelectGrid {
            get {
                object obj = ResourceManager.GetObject("PT_SelectGrid", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        internal static System.Drawing.Bitmap PT_SelectGridAction {
            get {
                object obj = ResourceManager.GetObject("PT_SelectGridAction", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        internal static System.Drawing.Bitmap PT_ShortEdge {
            get {
                object obj = ResourceManager.GetObject("PT_ShortEdge", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        internal static System.Drawing.Bitmap PT_Square {
            get {
                object obj = ResourceManager.GetObject("PT_Square", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        internal static System.Drawing.Bitmap PT_SrfDis {
            get {
                object obj = ResourceManager.GetObject("PT_SrfDis", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        internal static System.Drawing.Bitmap PT_SrfFromGrid {
            get {
                object obj = ResourceManager.GetObject("PT_SrfFromGrid", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        internal static System.Drawing.Bitmap PT_SrfLength {
            get {
                object obj = ResourceManager.GetObject("PT_SrfLength", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        internal static System.Drawing.Bitmap PT_SrfNum {
            get {
                object obj = ResourceManager.GetObject("PT_SrfNum", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        internal static System.Drawing.Bitmap PT_SrfParam {
            get {
                object obj = ResourceManager.GetObject("PT_SrfParam", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        internal static System.Drawing.Bitmap PT_SubGrid {
            get {
                object obj = ResourceManager.GetObject("PT_SubGrid", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        internal static System.Drawing.Bitmap PT_TrimGrid {
            get {
                object obj = ResourceManager.GetObject("PT_TrimGrid", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        internal static System.Drawing.Bitmap util_srfbygrid {
            get {
                object obj = ResourceManager.GetObject("util_srfbygrid", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
    }
}
