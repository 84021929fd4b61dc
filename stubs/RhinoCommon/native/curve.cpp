// Part of the stand-in for the CAD host's native geometry SDK: the NURBS curve (every curve of the
// plain model): evaluation, domain, arc length, parameter at length, closest point, box, transform.
#include "rhc_internal.h"
#include <algorithm>
#include <cmath>

ON_NurbsCurve::ON_NurbsCurve(const ON_3dPoint* pts, int count)
{
  // Degree 1 through the points; knots 0,1,2,... so that parameter i is at point i.
  m_order = 2;
  if (pts && count > 0) m_cv.assign(pts, pts + count);
  for (int i = 0; i < count; i++) m_knot.push_back((double)i);
}

ON_Interval ON_NurbsCurve::Domain() const
{
  const int n = CVCount(), p = m_order - 1;
  if (m_order < 2 || n < m_order || (int)m_knot.size() != n + m_order - 2) return ON_Interval();
  return ON_Interval(m_knot[p - 1], m_knot[n - 1]);
}

bool ON_NurbsCurve::Evaluate(double t, int derivative_count, ON_3dVector* v) const
{
  return rhc::EvaluateCurve(*this, t, derivative_count, v);
}

ON_3dPoint ON_NurbsCurve::PointAt(double t) const
{
  ON_3dVector v;
  if (!Evaluate(t, 0, &v)) return ON_3dPoint::UnsetPoint;
  return ON_3dPoint(v.x, v.y, v.z);
}

bool ON_NurbsCurve::IsClosed() const
{
  if (!IsValid() || CVCount() < 3) return false;
  ON_Interval d = Domain();
  return PointAt(d.m_t[0]).DistanceTo(PointAt(d.m_t[1])) <= ON_ZERO_TOLERANCE;
}

bool ON_NurbsCurve::IsValid() const
{
  return rhc::KnotsValid(m_knot, CVCount(), m_order) && rhc::ControlPointsValid(m_cv, m_w);
}

static double Speed(const ON_NurbsCurve& c, double t)
{
  ON_3dVector v[2];
  if (!c.Evaluate(t, 1, v)) return 0.0;
  return v[1].Length();
}

// 5-point Gauss-Legendre rule on [a,b].
static double Gauss5(const ON_NurbsCurve& c, double a, double b)
{
  static const double x[5] = {0.0, -0.5384693101056831, 0.5384693101056831, -0.9061798459386640, 0.9061798459386640};
  static const double w[5] = {0.5688888888888889, 0.4786286704993665, 0.4786286704993665, 0.2369268850561891, 0.2369268850561891};
  const double m = 0.5 * (a + b), h = 0.5 * (b - a);
  double s = 0.0;
  for (int i = 0; i < 5; i++) s += w[i] * Speed(c, m + h * x[i]);
  return s * h;
}

static double AdaptiveLength(const ON_NurbsCurve& c, double a, double b, double whole, int depth)
{
  const double m = 0.5 * (a + b);
  const double left = Gauss5(c, a, m), right = Gauss5(c, m, b);
  if (depth >= 40 || std::fabs(left + right - whole) <= 1e-13 * std::max(1.0, std::fabs(left + right)))
    return left + right;
  return AdaptiveLength(c, a, m, left, depth + 1) + AdaptiveLength(c, m, b, right, depth + 1);
}

// Arc length on [t0, t1] (t0 <= t1) of a curve already known to be valid.
static double ArcLength(const ON_NurbsCurve& c, double t0, double t1)
{
  if (!(t1 > t0)) return 0.0;
  std::vector<double> br = rhc::SpanBreaks(c.m_knot, t0, t1);
  double L = 0.0;
  if (c.m_order == 2 && !c.IsRational())
  {
    // Piecewise linear: the pieces' chords are exact.
    for (size_t i = 0; i + 1 < br.size(); i++) L += c.PointAt(br[i]).DistanceTo(c.PointAt(br[i + 1]));
    return L;
  }
  for (size_t i = 0; i + 1 < br.size(); i++)
  {
    if (!(br[i + 1] > br[i])) continue;
    L += AdaptiveLength(c, br[i], br[i + 1], Gauss5(c, br[i], br[i + 1]), 0);
  }
  return L;
}

double ON_NurbsCurve::Length(double t0, double t1) const
{
  if (!IsValid()) return 0.0;
  if (t1 < t0) std::swap(t0, t1);
  return ArcLength(*this, t0, t1);
}

bool ON_NurbsCurve::LengthParameter(double s, double* t) const
{
  if (!t || !IsValid()) return false;
  const ON_Interval dom = Domain();
  std::vector<double> br = rhc::SpanBreaks(m_knot, dom.m_t[0], dom.m_t[1]);
  std::vector<double> piece(br.size() - 1);
  double total = 0.0;
  for (size_t i = 0; i + 1 < br.size(); i++)
  {
    piece[i] = ArcLength(*this, br[i], br[i + 1]);
    total += piece[i];
  }
  const double tol = 1e-12 * std::max(1.0, total);
  if (s < -tol || s > total + tol) return false;
  if (s <= 0.0) { *t = dom.m_t[0]; return true; }
  if (s >= total) { *t = dom.m_t[1]; return true; }
  size_t i = 0;
  double before = 0.0;
  while (i + 1 < piece.size() && before + piece[i] < s) { before += piece[i]; i++; }
  double a = br[i], b = br[i + 1], rem = s - before;
  if (piece[i] <= 0.0) { *t = a; return true; }
  if (m_order == 2 && !IsRational())
  {
    // A linear piece: arc length is proportional to the parameter.
    *t = a + (b - a) * std::min(1.0, std::max(0.0, rem / piece[i]));
    return true;
  }
  // Safeguarded Newton on Length(a, x) = rem within [a, b].
  double lo = a, hi = b;
  double x = a + (b - a) * std::min(1.0, std::max(0.0, rem / piece[i]));
  for (int iter = 0; iter < 100; iter++)
  {
    double f = ArcLength(*this, a, x) - rem;
    if (std::fabs(f) <= tol) break;
    if (f > 0) hi = x; else lo = x;
    double sp = Speed(*this, x);
    double nx = sp > 0 ? x - f / sp : 0.5 * (lo + hi);
    if (!(nx > lo && nx < hi)) nx = 0.5 * (lo + hi);
    if (std::fabs(nx - x) <= 1e-15 * std::max(1.0, std::fabs(x))) { x = nx; break; }
    x = nx;
  }
  *t = x;
  return true;
}

bool ON_NurbsCurve::GetClosestPoint(const ON_3dPoint& P, double* t) const
{
  if (!t || !IsValid() || !P.IsValid()) return false;
  const ON_Interval dom = Domain();
  std::vector<double> br = rhc::SpanBreaks(m_knot, dom.m_t[0], dom.m_t[1]);
  const int samples = std::max(8, 4 * m_order);
  double best_t = dom.m_t[0], best_d = PointAt(best_t).DistanceTo(P);
  auto objective = [&](double x, double, rhc::Objective2& ob) -> bool {
    ON_3dVector v[3];
    if (!Evaluate(x, 2, v)) return false;
    ON_3dVector r = v[0] - ON_3dVector(P.x, P.y, P.z);
    ob.f = 0.5 * (r * r);
    ob.g[0] = v[1] * r;
    ob.g[1] = 0.0;
    ob.h[0] = v[1] * v[1] + v[2] * r;
    if (!(ob.h[0] > 0)) ob.h[0] = v[1] * v[1];  // Gauss-Newton when the Hessian is not positive
    ob.h[1] = 0.0;
    ob.h[2] = 1.0;
    ob.hessian_ok = ob.h[0] > 0;
    return true;
  };
  for (size_t i = 0; i + 1 < br.size(); i++)
  {
    const double a = br[i], b = br[i + 1];
    if (!(b > a)) continue;
    double st = a, sd = 1e300;
    for (int k = 0; k <= samples; k++)
    {
      double x = a + (b - a) * k / samples;
      double d = PointAt(x).DistanceTo(P);
      if (d < sd) { sd = d; st = x; }
    }
    double u = st, v = 0.0;
    rhc::Minimize2(objective, a, b, 0.0, 0.0, &u, &v);
    double d = PointAt(u).DistanceTo(P);
    if (d < best_d) { best_d = d; best_t = u; }
  }
  *t = best_t;
  return true;
}

ON_BoundingBox ON_NurbsCurve::BoundingBox() const
{
  ON_BoundingBox box;
  if (!IsValid()) return box;
  if (m_order == 2 && !IsRational())
  {
    // A degree-1 curve passes through its control points and is their hull.
    for (size_t i = 0; i < m_cv.size(); i++) box.Set(m_cv[i], i > 0);
    return box;
  }
  const ON_Interval dom = Domain();
  std::vector<double> br = rhc::SpanBreaks(m_knot, dom.m_t[0], dom.m_t[1]);
  const int samples = 8 * m_order;
  bool first = true;
  for (size_t i = 0; i + 1 < br.size(); i++)
  {
    const double a = br[i], b = br[i + 1];
    if (!(b > a)) continue;
    std::vector<double> ts(samples + 1);
    std::vector<ON_3dPoint> ps(samples + 1);
    for (int k = 0; k <= samples; k++)
    {
      ts[k] = a + (b - a) * k / samples;
      ps[k] = PointAt(ts[k]);
      box.Set(ps[k], !first);
      first = false;
    }
    // Refine interior extremes of each coordinate: Newton on the coordinate's derivative.
    for (int c = 0; c < 3; c++)
      for (int k = 1; k < samples; k++)
      {
        double y0 = (&ps[k - 1].x)[c], y1 = (&ps[k].x)[c], y2 = (&ps[k + 1].x)[c];
        if (!((y1 >= y0 && y1 >= y2) || (y1 <= y0 && y1 <= y2))) continue;
        double lo = ts[k - 1], hi = ts[k + 1], x = ts[k];
        for (int iter = 0; iter < 30; iter++)
        {
          ON_3dVector v[3];
          if (!Evaluate(x, 2, v)) break;
          double d1 = (&v[1].x)[c], d2 = (&v[2].x)[c];
          if (d2 == 0.0) break;
          double nx = x - d1 / d2;
          if (!(nx >= lo && nx <= hi)) break;
          if (std::fabs(nx - x) <= 1e-15 * std::max(1.0, std::fabs(x))) { x = nx; break; }
          x = nx;
        }
        box.Set(PointAt(x), true);
      }
  }
  return box;
}

bool ON_NurbsCurve::Transform(const ON_Xform& xf) { return rhc::TransformControlPoints(xf, m_cv, m_w); }
