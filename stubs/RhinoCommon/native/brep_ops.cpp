// Part of the stand-in for the CAD host's native geometry SDK: brep queries over the plain model
// (a brep is a list of untrimmed NURBS faces): closest point with normal, a line meeting the brep,
// solid test, containment.
#include "rhino_brep_ops.h"
#include "rhc_internal.h"
#include <algorithm>
#include <cmath>

static bool FaceClosestPoint(const ON_NurbsSurface* f, int index, const ON_3dPoint& p, RhBrepPoint* out)
{
  if (!f || !f->GetClosestPoint(p, &out->u, &out->v)) return false;
  out->face = index;
  out->point = f->PointAt(out->u, out->v);
  out->normal = f->NormalAt(out->u, out->v);
  return out->point.IsValid();
}

bool RhBrepClosestPoint(const ON_Brep* brep, const ON_3dPoint& p, RhBrepPoint* out)
{
  if (!brep || !out || !p.IsValid() || !brep->IsValid()) return false;
  double best = 1e300;
  for (size_t i = 0; i < brep->m_F.size(); i++)
  {
    RhBrepPoint c;
    if (!FaceClosestPoint(brep->m_F[i], (int)i, p, &c)) continue;
    const double d = c.point.DistanceTo(p);
    if (d < best) { best = d; *out = c; }
  }
  return best < 1e300;
}

bool RhBrepLineHit(const ON_Brep* brep, const ON_3dPoint& p, const ON_3dVector& dir, double tol, RhBrepPoint* hit)
{
  ON_3dVector d = dir;
  if (!brep || !p.IsValid() || !d.IsValid() || !d.Unitize()) return false;
  const ON_3dVector p3(p.x, p.y, p.z);
  auto perp = [&](const ON_3dVector& x) { return x - d * (x * d); };
  double best = -1;
  RhBrepPoint found;
  for (int f = 0; f < (int)brep->m_F.size(); f++)
  {
    const ON_NurbsSurface* s = brep->m_F[f];
    if (!s || !s->IsValid()) continue;
    const ON_Interval du = s->Domain(0), dv = s->Domain(1);
    // Distance to the line squared, minimized by Gauss-Newton steps from the samples nearest to it.
    auto objective = [&](double u, double v, rhc::Objective2& ob) -> bool {
      ON_3dVector e[3];
      if (!rhc::EvaluateSurface(*s, u, v, 1, e)) return false;
      const ON_3dVector r = perp(e[0] - p3), a = perp(e[1]), b = perp(e[2]);
      ob.f = 0.5 * (r * r);
      ob.g[0] = a * r;
      ob.g[1] = b * r;
      ob.h[0] = a * a;
      ob.h[1] = a * b;
      ob.h[2] = b * b;
      ob.hessian_ok = true;
      return true;
    };
    for (const auto& st : rhc::NearestSamples(*s, rhc::SurfaceSamples(*s, 0, 4, 60), rhc::SurfaceSamples(*s, 1, 4, 60), 8,
                                              [&](const ON_3dPoint& q) { return perp(q - p).Length(); }))
    {
      double u = st.first, v = st.second;
      rhc::Minimize2(objective, du.m_t[0], du.m_t[1], dv.m_t[0], dv.m_t[1], &u, &v);
      const ON_3dPoint q = s->PointAt(u, v);
      if (perp(q - p).Length() > tol) continue;
      const double along = std::fabs((q - p) * d);
      if (best < 0 || along < best)
      {
        best = along;
        found.face = f;
        found.u = u;
        found.v = v;
        found.point = q;
      }
    }
  }
  if (best < 0) return false;
  found.normal = brep->m_F[found.face]->NormalAt(found.u, found.v);
  if (hit) *hit = found;
  return true;
}

// One side of a face's parameter rectangle: the fixed parameter `dir` (0 = u, 1 = v) at value c.
struct FaceEdge
{
  const ON_NurbsSurface* f;
  int dir;
  double c, t0, t1;
  ON_3dPoint At(double s) const  // s in [0,1] along the edge
  {
    const double t = t0 + (t1 - t0) * s;
    return dir == 0 ? f->PointAt(c, t) : f->PointAt(t, c);
  }
};

// Distance from p to the edge: the best of 48 samples, refined by golden-section search between
// the samples beside it.
static double EdgeDistance(const FaceEdge& e, const ON_3dPoint& p)
{
  const int n = 48;
  int best = 0;
  double bd = 1e300;
  for (int k = 0; k <= n; k++)
  {
    const double d = e.At((double)k / n).DistanceTo(p);
    if (d < bd) { bd = d; best = k; }
  }
  double a = std::max(0, best - 1) / (double)n, b = std::min(n, best + 1) / (double)n;
  const double g = 0.5 * (std::sqrt(5.0) - 1.0);
  for (int it = 0; it < 60; it++)
  {
    const double x1 = b - g * (b - a), x2 = a + g * (b - a);
    if (e.At(x1).DistanceTo(p) < e.At(x2).DistanceTo(p)) b = x2; else a = x1;
  }
  return std::min(bd, e.At(0.5 * (a + b)).DistanceTo(p));
}

bool RhBrepIsSolid(const ON_Brep* brep, double tol)
{
  if (!brep || !brep->IsValid()) return false;
  std::vector<FaceEdge> edges;
  for (const ON_NurbsSurface* f : brep->m_F)
  {
    const ON_Interval d[2] = {f->Domain(0), f->Domain(1)};
    for (int dir = 0; dir < 2; dir++)
      for (int side = 0; side < 2; side++)
        edges.push_back({f, dir, d[dir].m_t[side], d[1 - dir].m_t[0], d[1 - dir].m_t[1]});
  }
  const int samples = 8;
  std::vector<bool> collapsed(edges.size(), true);
  for (size_t i = 0; i < edges.size(); i++)
    for (int k = 1; k <= samples && collapsed[i]; k++)
      collapsed[i] = edges[i].At((double)k / samples).DistanceTo(edges[i].At(0)) <= tol;
  // Every sample of every real edge must lie on some other real edge.
  for (size_t i = 0; i < edges.size(); i++)
  {
    if (collapsed[i]) continue;
    for (int k = 0; k <= samples; k++)
    {
      const ON_3dPoint p = edges[i].At((double)k / samples);
      bool matched = false;
      for (size_t j = 0; j < edges.size() && !matched; j++)
        matched = j != i && !collapsed[j] && EdgeDistance(edges[j], p) <= tol;
      if (!matched) return false;
    }
  }
  return true;
}

bool RhBrepIsPointInside(const ON_Brep* brep, const ON_3dPoint& p, double tol)
{
  if (!brep || !p.IsValid() || !brep->IsValid()) return false;
  std::vector<RhBrepPoint> cps;
  double dmin = 1e300;
  for (size_t i = 0; i < brep->m_F.size(); i++)
  {
    RhBrepPoint c;
    if (!FaceClosestPoint(brep->m_F[i], (int)i, p, &c)) continue;
    cps.push_back(c);
    dmin = std::min(dmin, c.point.DistanceTo(p));
  }
  if (cps.empty()) return false;
  if (dmin <= tol) return true;
  // The offset from the nearest face points against their outward normals means inside. Where
  // several faces are nearest (p faces an edge), their signs are summed: outside a convex edge the
  // offset lies between the normals, so the sum is positive.
  double side = 0.0;
  for (const RhBrepPoint& c : cps)
    if (c.point.DistanceTo(p) <= dmin + tol) side += (p - c.point) * c.normal;
  return side < 0.0;
}

bool RhBrepPointOverFace(const ON_Brep* brep, const ON_3dPoint& p, double tol)
{
  if (!brep || !p.IsValid() || !brep->IsValid()) return false;
  for (size_t i = 0; i < brep->m_F.size(); i++)
  {
    RhBrepPoint c;
    if (!FaceClosestPoint(brep->m_F[i], (int)i, p, &c)) continue;
    const ON_3dVector w = p - c.point;
    const ON_3dVector along = w - c.normal * (w * c.normal);
    if (w.Length() <= tol || along.Length() <= tol) return true;
  }
  return false;
}
