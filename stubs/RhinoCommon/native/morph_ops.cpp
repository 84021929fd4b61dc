// Part of the stand-in for the CAD host's native geometry SDK: knot insertion for NURBS curves and
// surfaces, and global interpolation of a curve through points.
#include "rhino_morph_ops.h"
#include "rhc_internal.h"
#include <algorithm>
#include <cmath>

namespace
{
struct Homogeneous
{
  double x, y, z, w;
};

// For inserting t once into a control polygon of n points of the given order with knots K: the
// span k (full-vector index, K[k-1] <= t < K[k]) and the p blend factors of the points
// k-p+1 .. k. -1 when t cannot be inserted.
int InsertionSpan(int n, int order, const std::vector<double>& K, double t, std::vector<double>& alpha)
{
  const int p = order - 1;
  if ((int)K.size() != n + order - 2 || !(t > K[p - 1] && t < K[n - 1])) return -1;
  if ((int)std::count(K.begin(), K.end(), t) >= p) return -1;
  const int k = rhc::FindSpan(n, order, K.data(), t);
  alpha.resize(p);
  for (int i = k - p + 1; i <= k; i++)
    alpha[i - (k - p + 1)] = (t - K[i - 1]) / (K[i + p - 1] - K[i - 1]);
  return k;
}

// One row of control points P (n of them) becomes Q (n + 1) after the insertion.
void InsertIntoRow(int k, int p, const std::vector<double>& alpha, const std::vector<Homogeneous>& P,
                   std::vector<Homogeneous>& Q)
{
  const int n = (int)P.size();
  Q.resize(n + 1);
  for (int i = 0; i <= k - p; i++) Q[i] = P[i];
  for (int i = k - p + 1; i <= k; i++)
  {
    const double a = alpha[i - (k - p + 1)];
    Q[i] = {a * P[i].x + (1 - a) * P[i - 1].x, a * P[i].y + (1 - a) * P[i - 1].y,
            a * P[i].z + (1 - a) * P[i - 1].z, a * P[i].w + (1 - a) * P[i - 1].w};
  }
  for (int i = k + 1; i <= n; i++) Q[i] = P[i - 1];
}

Homogeneous ToH(const ON_3dPoint& p, double w) { return {p.x * w, p.y * w, p.z * w, w}; }
ON_3dPoint FromH(const Homogeneous& h) { return ON_3dPoint(h.x / h.w, h.y / h.w, h.z / h.w); }
}  // namespace

bool RhCurveInsertKnot(ON_NurbsCurve& c, double t)
{
  if (!c.IsValid()) return false;
  std::vector<double> alpha;
  const int n = c.CVCount(), p = c.m_order - 1;
  const int k = InsertionSpan(n, c.m_order, c.m_knot, t, alpha);
  if (k < 0) return false;
  const bool rat = c.IsRational();
  std::vector<Homogeneous> P(n), Q;
  for (int i = 0; i < n; i++) P[i] = ToH(c.m_cv[i], rat ? c.m_w[i] : 1.0);
  InsertIntoRow(k, p, alpha, P, Q);
  c.m_cv.resize(n + 1);
  if (rat) c.m_w.resize(n + 1);
  for (int i = 0; i <= n; i++)
  {
    c.m_cv[i] = FromH(Q[i]);
    if (rat) c.m_w[i] = Q[i].w;
  }
  c.m_knot.insert(c.m_knot.begin() + k, t);
  return true;
}

bool RhSurfaceInsertKnot(ON_NurbsSurface& s, int dir, double t)
{
  if ((dir != 0 && dir != 1) || !s.IsValid()) return false;
  std::vector<double> alpha;
  const int n = s.m_cv_count[dir], m = s.m_cv_count[1 - dir], p = s.m_order[dir] - 1;
  const int k = InsertionSpan(n, s.m_order[dir], s.m_knot[dir], t, alpha);
  if (k < 0) return false;
  const bool rat = !s.m_w.empty();
  // index of CV (a along dir, b across) in a surface with cv counts (count_dir, count_other)
  auto index = [dir](int a, int b, int count_other, int count_dir) {
    return dir == 0 ? a * count_other + b : b * count_dir + a;
  };
  std::vector<ON_3dPoint> cv((n + 1) * m);
  std::vector<double> w(rat ? (n + 1) * m : 0);
  std::vector<Homogeneous> P(n), Q;
  for (int b = 0; b < m; b++)
  {
    for (int a = 0; a < n; a++)
    {
      const int i = index(a, b, m, n);
      P[a] = ToH(s.m_cv[i], rat ? s.m_w[i] : 1.0);
    }
    InsertIntoRow(k, p, alpha, P, Q);
    for (int a = 0; a <= n; a++)
    {
      const int i = index(a, b, m, n + 1);
      cv[i] = FromH(Q[a]);
      if (rat) w[i] = Q[a].w;
    }
  }
  s.m_cv.swap(cv);
  s.m_w.swap(w);
  s.m_cv_count[dir] = n + 1;
  s.m_knot[dir].insert(s.m_knot[dir].begin() + k, t);
  return true;
}

ON_NurbsCurve* RhCurveInterpolate(const ON_3dPoint* pts, int count, int degree)
{
  if (!pts || count < 2 || degree < 1) return nullptr;
  const int n = count, p = std::min(degree, count - 1), order = p + 1;
  // chord-length parameters on [0,1]
  std::vector<double> u(n, 0.0);
  for (int i = 1; i < n; i++) u[i] = u[i - 1] + pts[i].DistanceTo(pts[i - 1]);
  for (int i = 1; i < n; i++) u[i] = u[n - 1] > 0.0 ? u[i] / u[n - 1] : (double)i / (n - 1);
  // clamped knots: p zeros, averages of p consecutive parameters, p ones
  std::vector<double> K(p, 0.0);
  for (int j = 1; j <= n - p - 1; j++)
  {
    double s = 0.0;
    for (int i = j; i < j + p; i++) s += u[i];
    K.push_back(s / p);
  }
  K.insert(K.end(), p, 1.0);
  // A x = points, A[i][j] = N_j(u_i), solved by elimination with partial pivoting
  std::vector<double> A(n * n, 0.0), X(n * 3);
  std::vector<double> N(order);
  for (int i = 0; i < n; i++)
  {
    const int k = rhc::FindSpan(n, order, K.data(), u[i]);
    rhc::BasisDerivatives(k, u[i], order, 0, K.data(), N.data());
    for (int j = 0; j < order; j++) A[i * n + k - p + j] = N[j];
    X[3 * i] = pts[i].x;
    X[3 * i + 1] = pts[i].y;
    X[3 * i + 2] = pts[i].z;
  }
  for (int c = 0; c < n; c++)
  {
    int piv = c;
    for (int r = c + 1; r < n; r++)
      if (std::fabs(A[r * n + c]) > std::fabs(A[piv * n + c])) piv = r;
    if (A[piv * n + c] == 0.0) return nullptr;
    if (piv != c)
    {
      for (int j = 0; j < n; j++) std::swap(A[c * n + j], A[piv * n + j]);
      for (int d = 0; d < 3; d++) std::swap(X[3 * c + d], X[3 * piv + d]);
    }
    for (int r = c + 1; r < n; r++)
    {
      const double f = A[r * n + c] / A[c * n + c];
      if (f == 0.0) continue;
      for (int j = c; j < n; j++) A[r * n + j] -= f * A[c * n + j];
      for (int d = 0; d < 3; d++) X[3 * r + d] -= f * X[3 * c + d];
    }
  }
  for (int r = n - 1; r >= 0; r--)
    for (int d = 0; d < 3; d++)
    {
      double s = X[3 * r + d];
      for (int j = r + 1; j < n; j++) s -= A[r * n + j] * X[3 * j + d];
      X[3 * r + d] = s / A[r * n + r];
    }
  ON_NurbsCurve* c = new ON_NurbsCurve();
  c->m_order = order;
  for (int i = 0; i < n; i++) c->m_cv.push_back(ON_3dPoint(X[3 * i], X[3 * i + 1], X[3 * i + 2]));
  c->m_knot = K;
  return c;
}
