// Part of the stand-in for the CAD host's native geometry SDK: the NURBS surface (every surface of
// the plain model) and the Brep as a list of untrimmed NURBS faces.
#include "rhc_internal.h"
#include <algorithm>
#include <cmath>

ON_Interval ON_NurbsSurface::Domain(int dir) const
{
  if (dir != 0 && dir != 1) return ON_Interval();
  const int n = m_cv_count[dir], o = m_order[dir];
  if (o < 2 || n < o || (int)m_knot[dir].size() != n + o - 2) return ON_Interval();
  return ON_Interval(m_knot[dir][o - 2], m_knot[dir][n - 1]);
}

bool ON_NurbsSurface::Evaluate(double u, double v, ON_3dVector* d) const
{
  return rhc::EvaluateSurface(*this, u, v, 1, d);
}

ON_3dPoint ON_NurbsSurface::PointAt(double u, double v) const
{
  ON_3dVector d[3];
  if (!rhc::EvaluateSurface(*this, u, v, 0, d)) return ON_3dPoint::UnsetPoint;
  return ON_3dPoint(d[0].x, d[0].y, d[0].z);
}

ON_3dVector ON_NurbsSurface::NormalAt(double u, double v) const
{
  const ON_Interval du = Domain(0), dv = Domain(1);
  ON_3dVector d[3];
  // Where the partial derivatives are parallel (a pole or a collapsed edge), the normal is taken
  // a little way towards the middle of the domain.
  for (int attempt = 0; attempt < 8; attempt++)
  {
    if (!Evaluate(u, v, d)) return ON_3dVector::UnsetVector;
    ON_3dVector n = ON_CrossProduct(d[1], d[2]);
    if (n.Length() > 1e-14 * std::max(1.0, d[1].Length() * d[2].Length()) && n.Unitize()) return n;
    const double s = 1e-8 * std::pow(10.0, attempt);
    u += (du.ParameterAt(0.5) - u) * s;
    v += (dv.ParameterAt(0.5) - v) * s;
  }
  return ON_3dVector(0, 0, 0);
}

bool ON_NurbsSurface::IsValid() const
{
  return rhc::KnotsValid(m_knot[0], m_cv_count[0], m_order[0]) && rhc::KnotsValid(m_knot[1], m_cv_count[1], m_order[1]) &&
         (int)m_cv.size() == m_cv_count[0] * m_cv_count[1] && rhc::ControlPointsValid(m_cv, m_w);
}

std::vector<double> rhc::SurfaceSamples(const ON_NurbsSurface& s, int dir, int per_span, int max_count)
{
  const ON_Interval d = s.Domain(dir);
  const std::vector<double> br = rhc::SpanBreaks(s.m_knot[dir], d.m_t[0], d.m_t[1]);
  const int spans = (int)br.size() - 1;
  if (spans * per_span > max_count) per_span = std::max(1, max_count / spans);
  std::vector<double> r;
  for (int i = 0; i < spans; i++)
    for (int k = 0; k < per_span; k++) r.push_back(br[i] + (br[i + 1] - br[i]) * k / per_span);
  r.push_back(br.back());
  return r;
}

std::vector<std::pair<double, double>> rhc::NearestSamples(const ON_NurbsSurface& s, const std::vector<double>& us,
                                                           const std::vector<double>& vs, size_t keep,
                                                           const std::function<double(const ON_3dPoint&)>& dist)
{
  struct Cand { double d, u, v; };
  std::vector<Cand> cands;
  for (double u : us)
    for (double v : vs) cands.push_back({dist(s.PointAt(u, v)), u, v});
  keep = std::min(keep, cands.size());
  std::partial_sort(cands.begin(), cands.begin() + keep, cands.end(),
                    [](const Cand& a, const Cand& b) { return a.d < b.d; });
  std::vector<std::pair<double, double>> r;
  for (size_t i = 0; i < keep; i++) r.push_back({cands[i].u, cands[i].v});
  return r;
}

bool ON_NurbsSurface::GetLocalClosestPoint(const ON_3dPoint& P, double s0, double t0, double* pu, double* pv) const
{
  if (!pu || !pv || !P.IsValid() || !IsValid()) return false;
  const ON_Interval du = Domain(0), dv = Domain(1);
  const ON_3dVector pv3(P.x, P.y, P.z);
  auto objective = [&](double u, double v, rhc::Objective2& ob) -> bool {
    ON_3dVector d[6];
    if (!rhc::EvaluateSurface(*this, u, v, 2, d)) return false;
    ON_3dVector r = d[0] - pv3;
    ob.f = 0.5 * (r * r);
    ob.g[0] = d[1] * r;
    ob.g[1] = d[2] * r;
    ob.h[0] = d[1] * d[1] + d[3] * r;
    ob.h[1] = d[1] * d[2] + d[4] * r;
    ob.h[2] = d[2] * d[2] + d[5] * r;
    if (!(ob.h[0] > 0 && ob.h[0] * ob.h[2] - ob.h[1] * ob.h[1] > 0))
    {
      // Gauss-Newton matrix when the Hessian is not positive definite.
      ob.h[0] = d[1] * d[1];
      ob.h[1] = d[1] * d[2];
      ob.h[2] = d[2] * d[2];
    }
    ob.hessian_ok = true;
    return true;
  };
  *pu = s0;
  *pv = t0;
  rhc::Minimize2(objective, du.m_t[0], du.m_t[1], dv.m_t[0], dv.m_t[1], pu, pv);
  return true;
}

bool ON_NurbsSurface::GetClosestPoint(const ON_3dPoint& P, double* pu, double* pv) const
{
  if (!pu || !pv || !IsValid() || !P.IsValid()) return false;
  // Local searches from the samples nearest to P; the best result wins.
  const std::vector<std::pair<double, double>> starts = rhc::NearestSamples(
      *this, rhc::SurfaceSamples(*this, 0, std::max(2, m_order[0] - 1), 100),
      rhc::SurfaceSamples(*this, 1, std::max(2, m_order[1] - 1), 100), 4,
      [&P](const ON_3dPoint& q) { return q.DistanceTo(P); });
  double best = 1e300, bu = starts[0].first, bv = starts[0].second;
  for (const auto& st : starts)
  {
    double u, v;
    GetLocalClosestPoint(P, st.first, st.second, &u, &v);
    double d = PointAt(u, v).DistanceTo(P);
    if (d < best) { best = d; bu = u; bv = v; }
  }
  *pu = bu;
  *pv = bv;
  return true;
}

ON_BoundingBox ON_NurbsSurface::BoundingBox() const
{
  ON_BoundingBox box;
  if (!IsValid()) return box;
  if (m_order[0] == 2 && m_order[1] == 2 && m_w.empty())
  {
    // Degree 1 both ways: every control point is on the surface and the patches lie in their hull.
    for (size_t i = 0; i < m_cv.size(); i++) box.Set(m_cv[i], i > 0);
    return box;
  }
  const ON_Interval du = Domain(0), dv = Domain(1);
  const std::vector<double> us = rhc::SurfaceSamples(*this, 0, 2 * m_order[0], 200);
  const std::vector<double> vs = rhc::SurfaceSamples(*this, 1, 2 * m_order[1], 200);
  // For each coordinate and side, the extreme sample, refined by a local search.
  double ext_val[6], ext_u[6], ext_v[6];
  for (int i = 0; i < 6; i++) ext_val[i] = 1e300;
  bool first = true;
  for (double u : us)
    for (double v : vs)
    {
      ON_3dPoint p = PointAt(u, v);
      box.Set(p, !first);
      first = false;
      for (int c = 0; c < 3; c++)
        for (int side = 0; side < 2; side++)
        {
          double val = side == 0 ? (&p.x)[c] : -(&p.x)[c];
          int k = 2 * c + side;
          if (val < ext_val[k]) { ext_val[k] = val; ext_u[k] = u; ext_v[k] = v; }
        }
    }
  for (int c = 0; c < 3; c++)
    for (int side = 0; side < 2; side++)
    {
      const double sg = side == 0 ? 1.0 : -1.0;
      auto objective = [&](double u, double v, rhc::Objective2& ob) -> bool {
        ON_3dVector d[6];
        if (!rhc::EvaluateSurface(*this, u, v, 2, d)) return false;
        ob.f = sg * (&d[0].x)[c];
        ob.g[0] = sg * (&d[1].x)[c];
        ob.g[1] = sg * (&d[2].x)[c];
        ob.h[0] = sg * (&d[3].x)[c];
        ob.h[1] = sg * (&d[4].x)[c];
        ob.h[2] = sg * (&d[5].x)[c];
        ob.hessian_ok = ob.h[0] > 0 && ob.h[0] * ob.h[2] - ob.h[1] * ob.h[1] > 0;
        return true;
      };
      int k = 2 * c + side;
      double u = ext_u[k], v = ext_v[k];
      rhc::Minimize2(objective, du.m_t[0], du.m_t[1], dv.m_t[0], dv.m_t[1], &u, &v);
      box.Set(PointAt(u, v), true);
    }
  return box;
}

bool ON_NurbsSurface::Transform(const ON_Xform& xf) { return rhc::TransformControlPoints(xf, m_cv, m_w); }

// ---- Brep ---------------------------------------------------------------------------------------

ON_Brep::ON_Brep(const ON_Brep& b) : ON_Geometry(b)
{
  for (const ON_NurbsSurface* f : b.m_F) m_F.push_back(f ? new ON_NurbsSurface(*f) : nullptr);
}

ON_Brep::~ON_Brep()
{
  for (ON_NurbsSurface* f : m_F) delete f;
  m_F.clear();
}

ON_BoundingBox ON_Brep::BoundingBox() const
{
  ON_BoundingBox box;
  for (const ON_NurbsSurface* f : m_F)
    if (f) box.Union(f->BoundingBox());
  return box;
}

bool ON_Brep::Transform(const ON_Xform& xf)
{
  bool ok = true;
  for (ON_NurbsSurface* f : m_F)
    if (f && !f->Transform(xf)) ok = false;
  return ok;
}

bool ON_Brep::IsValid() const
{
  if (m_F.empty()) return false;
  for (const ON_NurbsSurface* f : m_F)
    if (!f || !f->IsValid()) return false;
  return true;
}
