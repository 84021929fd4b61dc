// Part of the stand-in for the CAD host's native SDK: exports the managed geometry classes
// (GeometryBase, Point, Curve, PolylineCurve, Surface, NurbsSurface, Brep, Mesh) call.
// Points, vectors and boxes cross by pointer; bools are one byte.
#include "rhc_internal.h"

// ---- any geometry -------------------------------------------------------------------------------

RH_C_FUNCTION void rhc_Geometry_Delete(ON_Geometry* g) { delete g; }

RH_C_FUNCTION int rhc_Geometry_Type(const ON_Geometry* g) { return g ? (int)g->GeometryType() : 0; }

RH_C_FUNCTION bool rhc_Geometry_IsValid(const ON_Geometry* g) { return g && g->IsValid(); }

RH_C_FUNCTION void rhc_Geometry_BoundingBox(const ON_Geometry* g, ON_BoundingBox* box)
{
  if (!box) return;
  *box = g ? g->BoundingBox() : ON_BoundingBox();
}

RH_C_FUNCTION ON_Geometry* rhc_Geometry_Duplicate(const ON_Geometry* g) { return g ? g->DuplicateGeometry() : nullptr; }

// ---- point --------------------------------------------------------------------------------------

RH_C_FUNCTION ON_Point* rhc_Point_New(const ON_3dPoint* p) { return new ON_Point(p ? *p : ON_3dPoint::UnsetPoint); }

RH_C_FUNCTION void rhc_Point_Get(const ON_Point* g, ON_3dPoint* p)
{
  if (p) *p = g ? g->point : ON_3dPoint::UnsetPoint;
}

// ---- curve --------------------------------------------------------------------------------------

RH_C_FUNCTION ON_NurbsCurve* rhc_Curve_NewPolyline(int count, const ON_3dPoint* pts)
{
  return new ON_NurbsCurve(pts, count > 0 ? count : 0);
}

// Non-rational curve with the points as control points, clamped uniform knots; the degree is
// lowered to count - 1 when there are too few points.
RH_C_FUNCTION ON_NurbsCurve* rhc_Curve_NewControlPoint(int count, const ON_3dPoint* pts, int degree)
{
  if (!pts || count < 2 || degree < 1) return nullptr;
  if (degree > count - 1) degree = count - 1;
  ON_NurbsCurve* c = new ON_NurbsCurve();
  c->m_order = degree + 1;
  c->m_cv.assign(pts, pts + count);
  c->m_knot = rhc::ClampedUniformKnots(count, c->m_order);
  return c;
}

RH_C_FUNCTION void rhc_Curve_Domain(const ON_NurbsCurve* c, ON_Interval* d)
{
  if (d) *d = c ? c->Domain() : ON_Interval();
}

RH_C_FUNCTION void rhc_Curve_PointAt(const ON_NurbsCurve* c, double t, ON_3dPoint* p)
{
  if (p) *p = c ? c->PointAt(t) : ON_3dPoint::UnsetPoint;
}

RH_C_FUNCTION bool rhc_Curve_IsClosed(const ON_NurbsCurve* c) { return c && c->IsClosed(); }

RH_C_FUNCTION double rhc_Curve_Length(const ON_NurbsCurve* c) { return c ? c->Length() : 0.0; }

RH_C_FUNCTION bool rhc_Curve_ClosestPoint(const ON_NurbsCurve* c, const ON_3dPoint* p, double* t)
{
  return c && p && c->GetClosestPoint(*p, t);
}

// ---- surface ------------------------------------------------------------------------------------

// Non-rational surface with the points as control points: point (i,j) at index i * v_count + j,
// i along u; clamped uniform knots; degrees lowered to count - 1 when there are too few points.
RH_C_FUNCTION ON_NurbsSurface* rhc_Surface_NewFromPoints(const ON_3dPoint* pts, int u_count, int v_count,
                                                         int u_degree, int v_degree)
{
  if (!pts || u_count < 2 || v_count < 2 || u_degree < 1 || v_degree < 1) return nullptr;
  if (u_degree > u_count - 1) u_degree = u_count - 1;
  if (v_degree > v_count - 1) v_degree = v_count - 1;
  ON_NurbsSurface* s = new ON_NurbsSurface();
  s->m_order[0] = u_degree + 1;
  s->m_order[1] = v_degree + 1;
  s->m_cv_count[0] = u_count;
  s->m_cv_count[1] = v_count;
  s->m_cv.assign(pts, pts + u_count * v_count);
  s->m_knot[0] = rhc::ClampedUniformKnots(u_count, s->m_order[0]);
  s->m_knot[1] = rhc::ClampedUniformKnots(v_count, s->m_order[1]);
  return s;
}

RH_C_FUNCTION void rhc_Surface_Domain(const ON_NurbsSurface* s, int dir, ON_Interval* d)
{
  if (d) *d = s ? s->Domain(dir) : ON_Interval();
}

RH_C_FUNCTION void rhc_Surface_PointAt(const ON_NurbsSurface* s, double u, double v, ON_3dPoint* p)
{
  if (p) *p = s ? s->PointAt(u, v) : ON_3dPoint::UnsetPoint;
}

RH_C_FUNCTION void rhc_Surface_NormalAt(const ON_NurbsSurface* s, double u, double v, ON_3dVector* n)
{
  if (n) *n = s ? s->NormalAt(u, v) : ON_3dVector::UnsetVector;
}

RH_C_FUNCTION bool rhc_Surface_ClosestPoint(const ON_NurbsSurface* s, const ON_3dPoint* p, double* u, double* v)
{
  return s && p && s->GetClosestPoint(*p, u, v);
}

// ---- brep ---------------------------------------------------------------------------------------

// A one-face brep holding a copy of the surface.
RH_C_FUNCTION ON_Brep* rhc_Brep_NewFromSurface(const ON_NurbsSurface* s)
{
  if (!s) return nullptr;
  ON_Brep* b = new ON_Brep();
  b->m_F.push_back(new ON_NurbsSurface(*s));
  return b;
}

RH_C_FUNCTION int rhc_Brep_FaceCount(const ON_Brep* b) { return b ? (int)b->m_F.size() : 0; }

// A copy of face i's surface (the caller owns it), or null.
RH_C_FUNCTION ON_NurbsSurface* rhc_Brep_FaceSurfaceCopy(const ON_Brep* b, int i)
{
  if (!b || i < 0 || i >= (int)b->m_F.size() || !b->m_F[i]) return nullptr;
  return new ON_NurbsSurface(*b->m_F[i]);
}

// ---- mesh ---------------------------------------------------------------------------------------

RH_C_FUNCTION ON_Mesh* rhc_Mesh_New() { return new ON_Mesh(); }

RH_C_FUNCTION int rhc_Mesh_VertexCount(const ON_Mesh* m) { return m ? m->VertexCount() : 0; }

RH_C_FUNCTION int rhc_Mesh_FaceCount(const ON_Mesh* m) { return m ? m->FaceCount() : 0; }

RH_C_FUNCTION int rhc_Mesh_AddVertex(ON_Mesh* m, const ON_3dPoint* p) { return m && p ? m->AddVertex(*p) : -1; }

// Adds a face; d == c makes a triangle. Returns its index, or -1 for an index out of range.
RH_C_FUNCTION int rhc_Mesh_AddFace(ON_Mesh* m, int a, int b, int c, int d)
{
  if (!m) return -1;
  const int n = m->VertexCount();
  for (int i : {a, b, c, d})
    if (i < 0 || i >= n) return -1;
  if (c == d) m->AddTriangle(a, b, c);
  else m->AddQuad(a, b, c, d);
  return m->FaceCount() - 1;
}

RH_C_FUNCTION bool rhc_Mesh_GetVertex(const ON_Mesh* m, int i, ON_3dPoint* p)
{
  if (!m || !p || i < 0 || i >= m->VertexCount()) return false;
  *p = m->m_V[i];
  return true;
}

RH_C_FUNCTION bool rhc_Mesh_GetFace(const ON_Mesh* m, int i, int* vi)
{
  if (!m || !vi || i < 0 || i >= m->FaceCount()) return false;
  for (int k = 0; k < 4; k++) vi[k] = m->m_F[i].vi[k];
  return true;
}
