// Part of the stand-in for the CAD host's native geometry SDK: knot insertion (in homogeneous
// coordinates), iso-curves, sub-curves and sub-surfaces, curve reversal and joining (with degree
// raising). Declared in rhino_surface_ops.h.
#include "rhino_surface_ops.h"
#include "rhc_internal.h"
#include <algorithm>
#include <cmath>

namespace
{
// A control point in homogeneous form (x*w, y*w, z*w, w).
struct H
{
  double x, y, z, w;
};
H operator*(double a, const H& h) { return {a * h.x, a * h.y, a * h.z, a * h.w}; }
H operator+(const H& a, const H& b) { return {a.x + b.x, a.y + b.y, a.z + b.z, a.w + b.w}; }
H ToH(const ON_3dPoint& p, double w) { return {p.x * w, p.y * w, p.z * w, w}; }
ON_3dPoint FromH(const H& h) { return ON_3dPoint(h.x / h.w, h.y / h.w, h.z / h.w); }

// Control polygons that share one knot vector (a curve is one line, a surface one line per row).
typedef std::vector<std::vector<H>> Lines;

// An existing knot within a relative 1e-12 of t, else t (keeps sliver spans out).
double Snap(const std::vector<double>& K, double t)
{
  const double eps = 1e-12 * (1.0 + std::fabs(K.front()) + std::fabs(K.back()));
  for (double k : K)
    if (std::fabs(k - t) <= eps) return k;
  return t;
}

int Multiplicity(const std::vector<double>& K, double t) { return (int)std::count(K.begin(), K.end(), t); }

// Inserts t once (knots K without end phantoms, U(i) = K[i-1]).
void InsertKnot(std::vector<double>& K, int order, Lines& lines, double t)
{
  const int p = order - 1, n = (int)lines[0].size();
  int k = p;  // span: K[k-1] <= t < K[k]
  while (k < n - 1 && K[k] <= t) k++;
  for (std::vector<H>& L : lines)
  {
    std::vector<H> Q(n + 1);
    for (int i = 0; i <= n; i++)
    {
      if (i <= k - p) Q[i] = L[i];
      else if (i >= k + 1) Q[i] = L[i - 1];
      else
      {
        const double den = K[i + p - 1] - K[i - 1];
        const double a = den > 0 ? (t - K[i - 1]) / den : 0.0;
        Q[i] = a * L[i] + (1.0 - a) * L[i - 1];
      }
    }
    L.swap(Q);
  }
  K.insert(K.begin() + k, t);
}

// Keeps the part over [a, b] (a < b, inside the domain), clamped: both ends get multiplicity
// degree, then the knots and control points outside are dropped.
bool Extract(std::vector<double>& K, int order, Lines& lines, double a, double b)
{
  const int p = order - 1;
  a = Snap(K, a);
  b = Snap(K, b);
  if (!(a < b)) return false;
  while (Multiplicity(K, a) < p) InsertKnot(K, order, lines, a);
  while (Multiplicity(K, b) < p) InsertKnot(K, order, lines, b);
  const int s = (int)(std::find(K.begin(), K.end(), a) - K.begin());
  const int e = (int)(K.rend() - std::find(K.rbegin(), K.rend(), b)) - 1;
  const int n = e - s - p + 2;
  if (n < order) return false;
  K = std::vector<double>(K.begin() + s, K.begin() + e + 1);
  for (std::vector<H>& L : lines) L = std::vector<H>(L.begin() + s, L.begin() + s + n);
  return true;
}

bool CurveToLine(const ON_NurbsCurve& c, std::vector<double>& K, std::vector<H>& L)
{
  if (!c.IsValid()) return false;
  K = c.m_knot;
  L.clear();
  for (int i = 0; i < c.CVCount(); i++) L.push_back(ToH(c.m_cv[i], c.IsRational() ? c.m_w[i] : 1.0));
  return true;
}

void SetCurve(ON_NurbsCurve& c, int order, const std::vector<double>& K, const std::vector<H>& L, bool rational)
{
  c.m_order = order;
  c.m_knot = K;
  c.m_cv.clear();
  c.m_w.clear();
  for (const H& h : L)
  {
    c.m_cv.push_back(FromH(h));
    if (rational) c.m_w.push_back(h.w);
  }
}

ON_NurbsCurve* LineToCurve(int order, const std::vector<double>& K, const std::vector<H>& L, bool rational)
{
  ON_NurbsCurve* c = new ON_NurbsCurve();
  SetCurve(*c, order, K, L, rational);
  return c;
}

// Control points of the surface as lines along direction dir (one line per index of the other).
Lines SurfaceLines(const ON_NurbsSurface& s, int dir)
{
  const int n0 = s.m_cv_count[0], n1 = s.m_cv_count[1];
  Lines lines(dir == 0 ? n1 : n0);
  for (int i = 0; i < n0; i++)
    for (int j = 0; j < n1; j++)
    {
      const double w = s.m_w.empty() ? 1.0 : s.m_w[i * n1 + j];
      lines[dir == 0 ? j : i].push_back(ToH(s.CV(i, j), w));
    }
  return lines;
}

void SetSurfaceLines(ON_NurbsSurface& s, int dir, const Lines& lines, bool rational)
{
  const int nd = (int)lines[0].size(), no = (int)lines.size();
  const int n0 = dir == 0 ? nd : no, n1 = dir == 0 ? no : nd;
  s.m_cv_count[0] = n0;
  s.m_cv_count[1] = n1;
  s.m_cv.assign(n0 * n1, ON_3dPoint());
  s.m_w.clear();
  if (rational) s.m_w.assign(n0 * n1, 1.0);
  for (int i = 0; i < n0; i++)
    for (int j = 0; j < n1; j++)
    {
      const H& h = dir == 0 ? lines[j][i] : lines[i][j];
      s.CV(i, j) = FromH(h);
      if (rational) s.m_w[i * n1 + j] = h.w;
    }
}

// Raises a Bezier segment's degree by one.
std::vector<H> ElevateBezier(const std::vector<H>& P)
{
  const int p = (int)P.size() - 1;
  std::vector<H> Q(p + 2);
  Q[0] = P[0];
  Q[p + 1] = P[p];
  for (int i = 1; i <= p; i++)
  {
    const double a = (double)i / (p + 1);
    Q[i] = a * P[i - 1] + (1.0 - a) * P[i];
  }
  return Q;
}

// Raises a clamped curve (knots K, control points L, order) to order new_order: split into Bezier
// segments at every interior knot, raise each, rejoin with C0 joints.
void ElevateClamped(std::vector<double>& K, std::vector<H>& L, int order, int new_order)
{
  const int p = order - 1, P = new_order - 1;
  Lines lines(1, L);
  const std::vector<double> params = rhc::SpanBreaks(K, K.front(), K.back());
  for (size_t m = 1; m + 1 < params.size(); m++)
    while (Multiplicity(K, params[m]) < p) InsertKnot(K, order, lines, params[m]);
  const std::vector<H>& C = lines[0];
  std::vector<double> NK;
  std::vector<H> NL;
  for (size_t m = 0; m + 1 < params.size(); m++)
  {
    std::vector<H> seg(C.begin() + m * p, C.begin() + m * p + p + 1);
    for (int d = p; d < P; d++) seg = ElevateBezier(seg);
    NL.insert(NL.end(), seg.begin() + (m == 0 ? 0 : 1), seg.end());
    for (int r = 0; r < P; r++) NK.push_back(params[m]);
  }
  for (int r = 0; r < P; r++) NK.push_back(params.back());
  K.swap(NK);
  L.swap(NL);
}
}  // namespace

bool RhCurveInsertKnot(ON_NurbsCurve& c, double t)
{
  if (!c.IsValid()) return false;
  const ON_Interval d = c.Domain();
  if (!(t > d.m_t[0] && t < d.m_t[1]) || Multiplicity(c.m_knot, t) >= c.m_order - 1) return false;
  std::vector<double> K;
  Lines lines(1);
  CurveToLine(c, K, lines[0]);
  InsertKnot(K, c.m_order, lines, t);
  SetCurve(c, c.m_order, K, lines[0], c.IsRational());
  return true;
}

bool RhSurfaceInsertKnot(ON_NurbsSurface& s, int dir, double t)
{
  if ((dir != 0 && dir != 1) || !s.IsValid()) return false;
  const ON_Interval d = s.Domain(dir);
  if (!(t > d.m_t[0] && t < d.m_t[1]) || Multiplicity(s.m_knot[dir], t) >= s.m_order[dir] - 1) return false;
  Lines lines = SurfaceLines(s, dir);
  InsertKnot(s.m_knot[dir], s.m_order[dir], lines, t);
  SetSurfaceLines(s, dir, lines, !s.m_w.empty());
  return true;
}

namespace RhSrf
{
ON_NurbsCurve* IsoCurve(const ON_NurbsSurface& s, int dir, double c)
{
  if ((dir != 0 && dir != 1) || !s.IsValid()) return nullptr;
  const int other = 1 - dir;
  const int order = s.m_order[other];
  const int k = rhc::FindSpan(s.m_cv_count[other], order, s.m_knot[other].data(), c);
  std::vector<double> N(order);
  rhc::BasisDerivatives(k, c, order, 0, s.m_knot[other].data(), N.data());
  const Lines lines = SurfaceLines(s, other);  // lines[i along dir][j along other]
  std::vector<H> L;
  for (const std::vector<H>& line : lines)
  {
    H acc = {0, 0, 0, 0};
    for (int r = 0; r < order; r++) acc = acc + N[r] * line[k - (order - 1) + r];
    L.push_back(acc);
  }
  return LineToCurve(s.m_order[dir], s.m_knot[dir], L, !s.m_w.empty());
}

ON_NurbsCurve* SubCurve(const ON_NurbsCurve& c, double t0, double t1)
{
  std::vector<double> K;
  Lines lines(1);
  if (!CurveToLine(c, K, lines[0])) return nullptr;
  const ON_Interval d = c.Domain();
  const bool reversed = t0 > t1;
  double a = std::min(std::max(std::min(t0, t1), d.m_t[0]), d.m_t[1]);
  double b = std::min(std::max(std::max(t0, t1), d.m_t[0]), d.m_t[1]);
  if (!Extract(K, c.m_order, lines, a, b)) return nullptr;
  ON_NurbsCurve* r = LineToCurve(c.m_order, K, lines[0], c.IsRational());
  if (reversed) ReverseCurve(*r);
  return r;
}

void ReverseCurve(ON_NurbsCurve& c)
{
  std::reverse(c.m_cv.begin(), c.m_cv.end());
  std::reverse(c.m_w.begin(), c.m_w.end());
  std::reverse(c.m_knot.begin(), c.m_knot.end());
  for (double& k : c.m_knot) k = -k;
}

ON_NurbsSurface* SubSurface(const ON_NurbsSurface& s, ON_Interval u, ON_Interval v)
{
  if (!s.IsValid()) return nullptr;
  ON_NurbsSurface* r = new ON_NurbsSurface(s);
  const bool rational = !s.m_w.empty();
  const ON_Interval want[2] = {u, v};
  for (int dir = 0; dir < 2; dir++)
  {
    const ON_Interval d = r->Domain(dir);
    const double a = std::min(std::max(want[dir].Min(), d.m_t[0]), d.m_t[1]);
    const double b = std::min(std::max(want[dir].Max(), d.m_t[0]), d.m_t[1]);
    Lines lines = SurfaceLines(*r, dir);
    if (!Extract(r->m_knot[dir], r->m_order[dir], lines, a, b))
    {
      delete r;
      return nullptr;
    }
    SetSurfaceLines(*r, dir, lines, rational);
  }
  return r;
}

ON_NurbsCurve* JoinCurves(const ON_NurbsCurve* const* curves, int count, double tol)
{
  if (!curves || count < 1) return nullptr;
  int order = 2;
  bool rational = false;
  for (int i = 0; i < count; i++)
  {
    if (!curves[i] || !curves[i]->IsValid()) return nullptr;
    order = std::max(order, curves[i]->m_order);
    rational = rational || curves[i]->IsRational();
  }
  std::vector<double> K;
  std::vector<H> L;
  for (int i = 0; i < count; i++)
  {
    const ON_NurbsCurve& c = *curves[i];
    std::vector<double> k;
    Lines lines(1);
    CurveToLine(c, k, lines[0]);
    const ON_Interval d = c.Domain();
    if (!Extract(k, c.m_order, lines, d.m_t[0], d.m_t[1])) return nullptr;
    if (c.m_order < order) ElevateClamped(k, lines[0], c.m_order, order);
    std::vector<H>& l = lines[0];
    if (i == 0)
    {
      K = k;
      L = l;
      continue;
    }
    if (FromH(L.back()).DistanceTo(FromH(l.front())) > tol) return nullptr;
    // Scale the next curve's homogeneous points so that the shared point keeps one weight.
    const double f = L.back().w / l.front().w;
    const double shift = K.back() - k.front();
    for (size_t j = order - 1; j < k.size(); j++) K.push_back(k[j] + shift);
    for (size_t j = 1; j < l.size(); j++) L.push_back(f * l[j]);
  }
  if (count > 1 && FromH(L.back()).DistanceTo(FromH(L.front())) <= tol)
    L.back() = (L.back().w / L.front().w) * L.front();
  return LineToCurve(order, K, L, rational);
}
}  // namespace RhSrf
