// PT_SDK: 3D morphs, pattern objects mapped into the boxes between two grids (Morph 3D, 3D Map,
// 3D List, 3D Mean), and the space morph of any geometry shared with Orient. Readings: see
// pt_morph.h, and:
//  - Box cell (r,k): its bottom is cell (r,k) of grid0, its top cell (r,k) of grid1; a cell missing
//    or with a hole in either grid is skipped (grids of unequal shape morph where both have cells).
//  - A pattern point is normalized in the pattern box to (s,t,w) in [0,1]^3 (an axis of zero
//    extent gives 0) and goes to (1-w)*bottom(s,t) + w*top(s,t), each side the bilinear patch of
//    its cell corners. With pull, a side whose surface is given is that surface instead: the
//    cell's corners are carried onto it by closest point and (s,t) blends their (u,v)
//    ("smooth morphing").
//  - A pattern box that is not valid (Unset, empty) is replaced by the union box of the objects
//    it belongs to. Tolerance: the document's, or the tol argument of the List variant.
#include "pt_morph.h"

using namespace pt;

namespace pt
{
ON_NurbsSurface* MorphSurface(const ON_NurbsSurface& s, const PointMap& map, double tol)
{
  if (!s.IsValid()) return nullptr;
  ON_NurbsSurface work(s);
  for (int iter = 0;; iter++)
  {
    ON_NurbsSurface* out = new ON_NurbsSurface(work);
    for (ON_3dPoint& p : out->m_cv) p = map(p);
    if (iter == kMaxRefinements || (int)work.m_cv.size() > kMaxRefinedCVs) return out;
    std::vector<double> br[2];
    std::vector<char> split[2];
    for (int dir = 0; dir < 2; dir++)
    {
      br[dir] = rhc::SpanBreaks(work.m_knot[dir], work.Domain(dir).m_t[0], work.Domain(dir).m_t[1]);
      split[dir].assign(br[dir].size() - 1, 0);
    }
    // Each patch is tested at 3 x 3 inner points; a patch off by more than tol splits both ways.
    bool any = false;
    for (size_t i = 0; i + 1 < br[0].size(); i++)
      for (size_t j = 0; j + 1 < br[1].size(); j++)
      {
        bool off = false;
        for (int a = 1; a <= 3 && !off; a++)
          for (int b = 1; b <= 3 && !off; b++)
          {
            const double u = br[0][i] + (br[0][i + 1] - br[0][i]) * a / 4;
            const double v = br[1][j] + (br[1][j + 1] - br[1][j]) * b / 4;
            off = out->PointAt(u, v).DistanceTo(map(s.PointAt(u, v))) > tol;
          }
        if (off) split[0][i] = split[1][j] = 1, any = true;
      }
    if (!any) return out;
    delete out;
    for (int dir = 0; dir < 2; dir++)
      for (size_t i = 0; i < split[dir].size(); i++)
        if (split[dir][i]) RhSurfaceInsertKnot(work, dir, 0.5 * (br[dir][i] + br[dir][i + 1]));
  }
}

ON_Geometry* MorphGeometry(const ON_Geometry* g, const PointMap& map, double tol)
{
  if (!g) return nullptr;
  switch (g->GeometryType())
  {
    case ON_GEOMETRY_POINT:
      return new ON_Point(map(static_cast<const ON_Point*>(g)->point));
    case ON_GEOMETRY_CURVE:
      return MorphCurve(*static_cast<const ON_NurbsCurve*>(g), map, tol);
    case ON_GEOMETRY_SURFACE:
      return MorphSurface(*static_cast<const ON_NurbsSurface*>(g), map, tol);
    case ON_GEOMETRY_BREP:
    {
      std::vector<ON_NurbsSurface*> faces;
      for (const ON_NurbsSurface* f : static_cast<const ON_Brep*>(g)->m_F)
        faces.push_back(f ? MorphSurface(*f, map, tol) : nullptr);
      return BrepOf(faces);
    }
    case ON_GEOMETRY_MESH:
    {
      ON_Mesh* m = new ON_Mesh(*static_cast<const ON_Mesh*>(g));
      for (int i = 0; i < m->VertexCount(); i++) m->m_V[i] = map(m->m_V[i]);
      return m;
    }
  }
  return nullptr;
}
}  // namespace pt

namespace
{
double Normalized(double x, double lo, double hi) { return hi > lo ? (x - lo) / (hi - lo) : 0.0; }

// One box cell between the two grids, with its sides carried onto the pull surfaces when given.
struct BoxCell
{
  ON_3dPoint bottom[4], top[4];
  CellOnSurface on0, on1;

  PointMap Map(const ON_BoundingBox& box) const
  {
    const BoxCell cell = *this;
    return [cell, box](const ON_3dPoint& p) {
      const double s = Normalized(p.x, box.m_min.x, box.m_max.x);
      const double t = Normalized(p.y, box.m_min.y, box.m_max.y);
      const double w = Normalized(p.z, box.m_min.z, box.m_max.z);
      const ON_3dPoint b = cell.on0.srf ? cell.on0.At(s, t) : Bilinear(cell.bottom, s, t);
      const ON_3dPoint u = cell.on1.srf ? cell.on1.At(s, t) : Bilinear(cell.top, s, t);
      return b * (1 - w) + u * w;
    };
  }
};

// Calls fn(r, k, cell) for every selected cell present in both grids. False for bad arguments.
template <class Fn>
bool ForEachBoxCell(const PointGrid* grid0, const PointGrid* grid1, int shift_x, int shift_y, int base_x, int base_y,
                    bool pull, const ON_NurbsSurface* srf0, const ON_NurbsSurface* srf1, Fn fn)
{
  if (!grid0 || !grid1) return false;
  return ForEachSelectedCell(*grid0, shift_x, shift_y, base_x, base_y, [&](int r, int k) {
    BoxCell cell;
    if (!GetCell(*grid0, r, k, cell.bottom) || !GetCell(*grid1, r, k, cell.top)) return;
    if (pull)
    {
      cell.on0.Set(srf0, cell.bottom);
      cell.on1.Set(srf1, cell.top);
    }
    fn(r, k, cell);
  });
}

// The given box when valid, else the union box of the objects.
ON_BoundingBox PatternBox(const ON_BoundingBox* given, const ConstGeometryArray& objs)
{
  if (given && given->IsValid()) return *given;
  ON_BoundingBox box;
  for (int i = 0; i < objs.Count(); i++)
    if (objs[i]) box.Union(objs[i]->BoundingBox());
  return box;
}

// Morphs the objects into a cell and appends the results; returns how many were added.
int AppendMorphed(const ConstGeometryArray& objs, const BoxCell& cell, const ON_BoundingBox& box, double tol,
                  ON_SimpleArray<ON_Geometry*>* out)
{
  if (!box.IsValid()) return 0;
  const PointMap map = cell.Map(box);
  int made = 0;
  for (int i = 0; i < objs.Count(); i++)
  {
    ON_Geometry* m = MorphGeometry(objs[i], map, tol);
    if (m) out->Append(m), made++;
  }
  return made;
}

ON_NurbsSurface* TweenSurface(const ON_NurbsSurface& a, const ON_NurbsSurface& b, double w)
{
  if (!a.IsValid() || !b.IsValid() || a.m_order[0] != b.m_order[0] || a.m_order[1] != b.m_order[1]) return nullptr;
  ON_NurbsSurface A(a), B(b);
  for (int dir = 0; dir < 2; dir++)
  {
    NormalizeKnots(A.m_knot[dir], a.Domain(dir));
    NormalizeKnots(B.m_knot[dir], b.Domain(dir));
    std::vector<double> to_a, to_b;
    KnotDifferences(A.m_knot[dir], B.m_knot[dir], to_a, to_b);
    for (double t : to_a) RhSurfaceInsertKnot(A, dir, t);
    for (double t : to_b) RhSurfaceInsertKnot(B, dir, t);
    if (A.m_cv_count[dir] != B.m_cv_count[dir] || !SameKnots(A.m_knot[dir], B.m_knot[dir])) return nullptr;
  }
  ON_NurbsSurface* r = new ON_NurbsSurface(A);
  const bool rational = !A.m_w.empty() || !B.m_w.empty();
  if (rational) r->m_w.assign(A.m_cv.size(), 1.0);
  for (size_t i = 0; i < A.m_cv.size(); i++)
  {
    r->m_cv[i] = A.m_cv[i] * (1 - w) + B.m_cv[i] * w;
    if (rational) r->m_w[i] = (A.m_w.empty() ? 1.0 : A.m_w[i]) * (1 - w) + (B.m_w.empty() ? 1.0 : B.m_w[i]) * w;
  }
  return r;
}

// In-between of two objects at w (0 = a, 1 = b): points blend; curves as TweenCurve; surfaces and
// the faces of breps with equal face counts when their orders match (knots merged, control points
// blended); meshes with equal vertex and face counts blend their vertices (faces of a). Pairs that
// cannot be tweened (other types, orders or topology) give a copy of the nearer object.
ON_Geometry* TweenGeometry(const ON_Geometry* a, const ON_Geometry* b, double w)
{
  ON_Geometry* r = nullptr;
  if (a->GeometryType() == b->GeometryType())
  {
    switch (a->GeometryType())
    {
      case ON_GEOMETRY_POINT:
        r = new ON_Point(static_cast<const ON_Point*>(a)->point * (1 - w) + static_cast<const ON_Point*>(b)->point * w);
        break;
      case ON_GEOMETRY_CURVE:
        r = TweenCurve(*static_cast<const ON_NurbsCurve*>(a), *static_cast<const ON_NurbsCurve*>(b), w);
        break;
      case ON_GEOMETRY_SURFACE:
        r = TweenSurface(*static_cast<const ON_NurbsSurface*>(a), *static_cast<const ON_NurbsSurface*>(b), w);
        break;
      case ON_GEOMETRY_BREP:
      {
        const ON_Brep *ba = static_cast<const ON_Brep*>(a), *bb = static_cast<const ON_Brep*>(b);
        if (ba->m_F.size() != bb->m_F.size()) break;
        std::vector<ON_NurbsSurface*> faces;
        for (size_t i = 0; i < ba->m_F.size(); i++)
          faces.push_back(ba->m_F[i] && bb->m_F[i] ? TweenSurface(*ba->m_F[i], *bb->m_F[i], w) : nullptr);
        r = BrepOf(faces);
        break;
      }
      case ON_GEOMETRY_MESH:
      {
        const ON_Mesh *ma = static_cast<const ON_Mesh*>(a), *mb = static_cast<const ON_Mesh*>(b);
        if (ma->VertexCount() != mb->VertexCount() || ma->FaceCount() != mb->FaceCount()) break;
        ON_Mesh* t = new ON_Mesh(*ma);
        for (int i = 0; i < t->VertexCount(); i++) t->m_V[i] = ma->m_V[i] * (1 - w) + mb->m_V[i] * w;
        r = t;
        break;
      }
    }
  }
  return r ? r : (w < 0.5 ? a : b)->DuplicateGeometry();
}

ON_BoundingBox TweenBox(const ON_BoundingBox& a, const ON_BoundingBox& b, double w)
{
  return ON_BoundingBox(a.m_min * (1 - w) + b.m_min * w, a.m_max * (1 - w) + b.m_max * w);
}

// Box i of a box array (the last one past its end), or the object's own box when that is not valid.
ON_BoundingBox BoxAt(int count, const ON_BoundingBox* boxes, int i, const ON_Geometry* g)
{
  const ON_BoundingBox* given = (boxes && count > 0) ? &boxes[std::min(i, count - 1)] : nullptr;
  ConstGeometryArray one;
  one.Append(g);
  return PatternBox(given, one);
}
}  // namespace

// Every object into every selected box cell, all with the one pattern box.
RH_C_FUNCTION bool PTC_GenerateCustom3DPattern_List(const ConstGeometryArray* geom_list, const ON_BoundingBox* bbox,
                                                    const PointGrid* grid0, const PointGrid* grid1, int shift_x,
                                                    int shift_y, int base_x, int base_y, bool pull,
                                                    const ON_NurbsSurface* srf0, const ON_NurbsSurface* srf1,
                                                    ON_SimpleArray<ON_Geometry*>* out_geoms)
{
  if (!geom_list || !out_geoms) return false;
  const ON_BoundingBox box = PatternBox(bbox, *geom_list);
  const double tol = RhDocTolerance();
  int made = 0;
  bool ok = ForEachBoxCell(grid0, grid1, shift_x, shift_y, base_x, base_y, pull, srf0, srf1,
                           [&](int, int, const BoxCell& cell) { made += AppendMorphed(*geom_list, cell, box, tol, out_geoms); });
  return ok && made > 0;
}

// Per selected box cell, the module chosen by the cell's weight (as the 2D List: round(w*(n-1)))
// with its own box (bboxs[m]; the last box past the end; the module's union box when not valid).
RH_C_FUNCTION bool PTC_GenerateCustom3DPatternVar_List(const GeometryList* geom_tree, int boxCount,
                                                       const ON_BoundingBox* bboxs, const PointGrid* grid0,
                                                       const PointGrid* grid1, const DoubleGrid* w_grid, int shift_x,
                                                       int shift_y, int base_x, int base_y, bool pull,
                                                       const ON_NurbsSurface* srf0, const ON_NurbsSurface* srf1,
                                                       ON_SimpleArray<ON_Geometry*>* out_geoms, double tol)
{
  if (!geom_tree || geom_tree->Count() < 1 || !w_grid || !out_geoms) return false;
  if (!(tol > 0.0)) tol = RhDocTolerance();
  const int n = geom_tree->Count();
  std::vector<ON_BoundingBox> boxes(n);
  for (int m = 0; m < n; m++)
    boxes[m] = PatternBox(bboxs && boxCount > 0 ? &bboxs[std::min(m, boxCount - 1)] : nullptr, (*geom_tree)[m]);
  int made = 0;
  bool ok = ForEachBoxCell(grid0, grid1, shift_x, shift_y, base_x, base_y, pull, srf0, srf1,
                           [&](int r, int k, const BoxCell& cell) {
                             const int m = ModuleIndex(CellWeight(w_grid, r, k), n);
                             made += AppendMorphed((*geom_tree)[m], cell, boxes[m], tol, out_geoms);
                           });
  return ok && made > 0;
}

// Per selected box cell, every pair (start i, end i) up to the shorter list is tweened by the
// cell's weight, object and box alike (start box i / end box i, the last box past the end, the
// object's own box when not valid), then morphed into the cell. Pairs with a null object are
// skipped.
RH_C_FUNCTION bool PTC_GenerateCustom3DPatternVar_Mean(const ConstGeometryArray* geom_start_list,
                                                       const ConstGeometryArray* geom_end_list, int sboxCount,
                                                       const ON_BoundingBox* start_bboxs, int eboxCount,
                                                       const ON_BoundingBox* end_bboxs, const PointGrid* grid0,
                                                       const PointGrid* grid1, const DoubleGrid* w_grid, int shift_x,
                                                       int shift_y, int base_x, int base_y, bool pull,
                                                       const ON_NurbsSurface* srf0, const ON_NurbsSurface* srf1,
                                                       ON_SimpleArray<ON_Geometry*>* out_geoms)
{
  if (!geom_start_list || !geom_end_list || !w_grid || !out_geoms) return false;
  const int pairs = std::min(geom_start_list->Count(), geom_end_list->Count());
  const double tol = RhDocTolerance();
  int made = 0;
  bool ok = ForEachBoxCell(grid0, grid1, shift_x, shift_y, base_x, base_y, pull, srf0, srf1,
                           [&](int r, int k, const BoxCell& cell) {
                             const double w = CellWeight(w_grid, r, k);
                             for (int i = 0; i < pairs; i++)
                             {
                               const ON_Geometry *a = (*geom_start_list)[i], *b = (*geom_end_list)[i];
                               if (!a || !b) continue;
                               ConstGeometryArray tween;
                               tween.Append(TweenGeometry(a, b, w));
                               const ON_BoundingBox box = TweenBox(BoxAt(sboxCount, start_bboxs, i, a),
                                                                   BoxAt(eboxCount, end_bboxs, i, b), w);
                               made += AppendMorphed(tween, cell, box, tol, out_geoms);
                               delete tween[0];
                             }
                           });
  return ok && made > 0;
}
