// Part of the stand-in for the CAD host's native geometry SDK: NURBS curves and surfaces through
// points (global interpolation), surfaces with a grid of control points, and surface curvature.
#include "rhino_fitting.h"
#include "rhc_internal.h"
#include <cmath>
#include <functional>

RH_C_FUNCTION ON_NurbsSurface* rhc_Surface_NewFromPoints(const ON_3dPoint* pts, int u_count, int v_count,
                                                         int u_degree, int v_degree);

namespace
{
typedef std::function<const ON_3dPoint&(int line, int k)> LinePoint;

// Parameters in [0,1] of the count points of a direction: chord length along each of the lines,
// averaged over the lines that have a length. False when no line has a length or the parameters
// do not increase.
bool AveragedChordParameters(const LinePoint& at, int line_count, int count, std::vector<double>& t)
{
  t.assign(count, 0.0);
  int used = 0;
  for (int l = 0; l < line_count; l++)
  {
    double total = 0.0;
    for (int k = 1; k < count; k++) total += at(l, k).DistanceTo(at(l, k - 1));
    if (!(total > 0.0)) continue;
    double acc = 0.0;
    for (int k = 1; k < count; k++)
    {
      acc += at(l, k).DistanceTo(at(l, k - 1));
      t[k] += acc / total;
    }
    used++;
  }
  if (used == 0) return false;
  for (int k = 1; k < count; k++) t[k] /= used;
  t[count - 1] = 1.0;
  for (int k = 1; k < count; k++)
    if (!(t[k] > t[k - 1])) return false;
  return true;
}

// Knots (without the end phantom knots) for interpolation at parameters t with degree p: each
// interior knot is the mean of p consecutive parameters, so every span holds a parameter.
std::vector<double> AveragedKnots(const std::vector<double>& t, int p)
{
  const int n = (int)t.size();
  std::vector<double> k(p, 0.0);
  for (int j = 1; j <= n - p - 1; j++)
  {
    double s = 0.0;
    for (int i = j; i < j + p; i++) s += t[i];
    k.push_back(s / p);
  }
  for (int i = 0; i < p; i++) k.push_back(1.0);
  return k;
}

// The collocation matrix A[k][i] = N_i(t_k), factored with partial pivoting, to solve A x = b for
// several right-hand sides of points.
class Collocation
{
public:
  bool Factor(const std::vector<double>& t, const std::vector<double>& knots, int order)
  {
    n = (int)t.size();
    a.assign(n * n, 0.0);
    piv.resize(n);
    std::vector<double> N(order);
    for (int k = 0; k < n; k++)
    {
      const int span = rhc::FindSpan(n, order, knots.data(), t[k]);
      rhc::BasisDerivatives(span, t[k], order, 0, knots.data(), N.data());
      for (int j = 0; j < order; j++) a[k * n + span - (order - 1) + j] = N[j];
    }
    for (int c = 0; c < n; c++)
    {
      int best = c;
      for (int r = c + 1; r < n; r++)
        if (std::fabs(a[r * n + c]) > std::fabs(a[best * n + c])) best = r;
      if (!(std::fabs(a[best * n + c]) > 1e-14)) return false;
      piv[c] = best;
      if (best != c)
        for (int j = 0; j < n; j++) std::swap(a[c * n + j], a[best * n + j]);
      for (int r = c + 1; r < n; r++)
      {
        const double f = a[r * n + c] / a[c * n + c];
        a[r * n + c] = f;
        for (int j = c + 1; j < n; j++) a[r * n + j] -= f * a[c * n + j];
      }
    }
    return true;
  }

  // b: n points, overwritten by the solution.
  void Solve(std::vector<ON_3dVector>& b) const
  {
    for (int c = 0; c < n; c++)
      if (piv[c] != c) std::swap(b[c], b[piv[c]]);
    for (int r = 1; r < n; r++)
      for (int c = 0; c < r; c++) b[r] = b[r] - b[c] * a[r * n + c];
    for (int r = n - 1; r >= 0; r--)
    {
      for (int c = r + 1; c < n; c++) b[r] = b[r] - b[c] * a[r * n + c];
      b[r] = b[r] / a[r * n + r];
    }
  }

private:
  int n = 0;
  std::vector<double> a;
  std::vector<int> piv;
};
}  // namespace

ON_NurbsSurface* RhSurfaceFromControlPoints(const ON_3dPoint* pts, int u_count, int v_count, int u_degree,
                                            int v_degree)
{
  return rhc_Surface_NewFromPoints(pts, u_count, v_count, u_degree, v_degree);
}

ON_NurbsSurface* RhSurfaceThroughPoints(const ON_3dPoint* pts, int u_count, int v_count, int u_degree,
                                        int v_degree)
{
  if (!pts || u_count < 2 || v_count < 2 || u_degree < 1 || v_degree < 1) return nullptr;
  for (int i = 0; i < u_count * v_count; i++)
    if (!pts[i].IsValid()) return nullptr;
  const int ou = std::min(u_degree, u_count - 1) + 1, ov = std::min(v_degree, v_count - 1) + 1;
  std::vector<double> tu, tv;
  // u lines run along i at fixed j, v lines along j at fixed i.
  if (!AveragedChordParameters([&](int j, int i) -> const ON_3dPoint& { return pts[i * v_count + j]; }, v_count,
                               u_count, tu) ||
      !AveragedChordParameters([&](int i, int j) -> const ON_3dPoint& { return pts[i * v_count + j]; }, u_count,
                               v_count, tv))
    return nullptr;
  ON_NurbsSurface* s = new ON_NurbsSurface();
  s->m_order[0] = ou;
  s->m_order[1] = ov;
  s->m_cv_count[0] = u_count;
  s->m_cv_count[1] = v_count;
  s->m_knot[0] = AveragedKnots(tu, ou - 1);
  s->m_knot[1] = AveragedKnots(tv, ov - 1);
  Collocation cu, cv;
  if (!cu.Factor(tu, s->m_knot[0], ou) || !cv.Factor(tv, s->m_knot[1], ov))
  {
    delete s;
    return nullptr;
  }
  // Curves through each u line first, then through their control points along v.
  std::vector<ON_3dVector> r(u_count * v_count), b;
  for (int j = 0; j < v_count; j++)
  {
    b.resize(u_count);
    for (int i = 0; i < u_count; i++) b[i] = pts[i * v_count + j] - ON_3dPoint::Origin;
    cu.Solve(b);
    for (int i = 0; i < u_count; i++) r[i * v_count + j] = b[i];
  }
  s->m_cv.resize(u_count * v_count);
  for (int i = 0; i < u_count; i++)
  {
    b.assign(r.begin() + i * v_count, r.begin() + (i + 1) * v_count);
    cv.Solve(b);
    for (int j = 0; j < v_count; j++) s->CV(i, j) = ON_3dPoint(b[j].x, b[j].y, b[j].z);
  }
  return s;
}

ON_NurbsCurve* RhCurveInterpolate(const ON_3dPoint* pts, int count, int degree)
{
  if (!pts || count < 2 || degree < 1) return nullptr;
  const int order = std::min(degree, count - 1) + 1;
  std::vector<double> t;
  if (!AveragedChordParameters([pts](int, int k) -> const ON_3dPoint& { return pts[k]; }, 1, count, t))
  {
    double length = 0.0;
    for (int k = 1; k < count; k++) length += pts[k].DistanceTo(pts[k - 1]);
    if (length > 0.0) return nullptr;
    for (int k = 1; k < count; k++) t[k] = (double)k / (count - 1);
  }
  ON_NurbsCurve* c = new ON_NurbsCurve();
  c->m_order = order;
  c->m_knot = AveragedKnots(t, order - 1);
  Collocation col;
  if (!col.Factor(t, c->m_knot, order))
  {
    delete c;
    return nullptr;
  }
  std::vector<ON_3dVector> b(count);
  for (int k = 0; k < count; k++) b[k] = pts[k] - ON_3dPoint::Origin;
  col.Solve(b);
  for (int k = 0; k < count; k++) c->m_cv.push_back(ON_3dPoint(b[k].x, b[k].y, b[k].z));
  return c;
}

bool RhSurfaceCurvature(const ON_NurbsSurface& s, double u, double v, double* gaussian, double* mean)
{
  ON_3dVector d[6];
  if (!rhc::EvaluateSurface(s, u, v, 2, d)) return false;
  ON_3dVector n = ON_CrossProduct(d[1], d[2]);
  const double len = n.Length();
  if (!(len > 1e-12 * d[1].Length() * d[2].Length()) || !n.Unitize()) return false;
  // First (E, F, G) and second (L, M, N) fundamental forms.
  const double E = d[1] * d[1], F = d[1] * d[2], G = d[2] * d[2];
  const double L = d[3] * n, M = d[4] * n, N = d[5] * n;
  const double det = E * G - F * F;
  if (gaussian) *gaussian = (L * N - M * M) / det;
  if (mean) *mean = (E * N - 2.0 * F * M + G * L) / (2.0 * det);
  return true;
}
