// Part of the stand-in for the CAD host's native geometry SDK: NURBS basis functions, knot vectors,
// validity and transforms of control points, a small 2-parameter minimizer and string conversion
// shared by the curve, surface and array code.
#include "rhc_internal.h"
#include <algorithm>
#include <cmath>

namespace rhc
{
int FindSpan(int n, int order, const double* K, double t)
{
  const int p = order - 1;
  // Domain [U(p), U(n)] = [K[p-1], K[n-1]]; the span k satisfies K[k-1] <= t < K[k].
  if (t >= K[n - 1])
  {
    int k = n - 1;
    while (k > p && !(K[k - 1] < K[k])) k--;
    return k;
  }
  if (t <= K[p - 1])
  {
    int k = p;
    while (k < n - 1 && !(K[k - 1] < K[k])) k++;
    return k;
  }
  int idx = (int)(std::upper_bound(K + p - 1, K + n, t) - K);  // first knot greater than t
  if (idx < p) idx = p;
  if (idx > n - 1) idx = n - 1;
  return idx;
}

void BasisDerivatives(int k, double t, int order, int der, const double* K, double* out)
{
  const int p = order - 1;
  // U(i) = K[i-1]
  auto U = [K](int i) { return K[i - 1]; };
  // Small orders (all practical ones) use stack buffers; evaluation is called very often.
  const int kStack = 16;
  double left_s[kStack], right_s[kStack], ndu_s[kStack * kStack], a_s[2 * kStack];
  std::vector<double> left_h, right_h, ndu_h, a_h;
  double *left = left_s, *right = right_s, *ndu = ndu_s, *a = a_s;
  if (order > kStack)
  {
    left_h.resize(order); right_h.resize(order); ndu_h.resize(order * order); a_h.resize(2 * order);
    left = left_h.data(); right = right_h.data(); ndu = ndu_h.data(); a = a_h.data();
  }
  // ndu[j*order + r]: basis values (upper triangle) and knot differences (lower triangle)
  auto NDU = [&](int r, int c) -> double& { return ndu[r * order + c]; };
  NDU(0, 0) = 1.0;
  for (int j = 1; j <= p; j++)
  {
    left[j] = t - U(k + 1 - j);
    right[j] = U(k + j) - t;
    double saved = 0.0;
    for (int r = 0; r < j; r++)
    {
      NDU(j, r) = right[r + 1] + left[j - r];
      double temp = NDU(r, j - 1) / NDU(j, r);
      NDU(r, j) = saved + right[r + 1] * temp;
      saved = left[j - r] * temp;
    }
    NDU(j, j) = saved;
  }
  for (int d = 0; d <= der; d++)
    for (int j = 0; j <= p; j++) out[d * order + j] = 0.0;
  for (int j = 0; j <= p; j++) out[j] = NDU(j, p);
  const int dmax = std::min(der, p);
  for (int r = 0; r <= p; r++)
  {
    double* a0 = &a[0];
    double* a1 = &a[order];
    a0[0] = 1.0;
    for (int d = 1; d <= dmax; d++)
    {
      double val = 0.0;
      int rk = r - d, pk = p - d;
      if (r >= d)
      {
        a1[0] = a0[0] / NDU(pk + 1, rk);
        val = a1[0] * NDU(rk, pk);
      }
      int j1 = rk >= -1 ? 1 : -rk;
      int j2 = (r - 1 <= pk) ? d - 1 : p - r;
      for (int j = j1; j <= j2; j++)
      {
        a1[j] = (a0[j] - a0[j - 1]) / NDU(pk + 1, rk + j);
        val += a1[j] * NDU(rk + j, pk);
      }
      if (r <= pk)
      {
        a1[d] = -a0[d - 1] / NDU(pk + 1, r);
        val += a1[d] * NDU(r, pk);
      }
      out[d * order + r] = val;
      std::swap(a0, a1);
    }
  }
  double f = p;
  for (int d = 1; d <= dmax; d++)
  {
    for (int j = 0; j <= p; j++) out[d * order + j] *= f;
    f *= (p - d);
  }
}

std::vector<double> SpanBreaks(const std::vector<double>& K, double a, double b)
{
  std::vector<double> r(1, a);
  // Knots are sorted: visit only those strictly inside (a, b).
  for (auto it = std::upper_bound(K.begin(), K.end(), a); it != K.end() && *it < b; ++it)
    if (*it > r.back()) r.push_back(*it);
  r.push_back(b);
  return r;
}

std::vector<double> ClampedUniformKnots(int n, int order)
{
  // n + order - 2 knots: (order-1) copies of 0, interior 1..n-order, (order-1) copies of n-order+1.
  std::vector<double> k;
  const int p = order - 1;
  const int last = n - order + 1;
  for (int i = 0; i < p; i++) k.push_back(0.0);
  for (int i = 1; i < last; i++) k.push_back((double)i);
  for (int i = 0; i < p; i++) k.push_back((double)last);
  return k;
}

double Binomial(int n, int k)
{
  double r = 1.0;
  for (int i = 1; i <= k; i++) r = r * (n - k + i) / i;
  return r;
}

bool KnotsValid(const std::vector<double>& k, int n, int order)
{
  if (order < 2 || n < order || (int)k.size() != n + order - 2) return false;
  for (size_t i = 0; i < k.size(); i++)
  {
    if (!std::isfinite(k[i]) || k[i] == ON_UNSET_VALUE) return false;
    if (i > 0 && k[i] < k[i - 1]) return false;
  }
  return k[order - 2] < k[n - 1];
}

bool ControlPointsValid(const std::vector<ON_3dPoint>& cv, const std::vector<double>& w)
{
  for (const ON_3dPoint& p : cv)
    if (!p.IsValid()) return false;
  if (w.empty()) return true;
  if (w.size() != cv.size()) return false;
  for (double x : w)
    if (!(x > 0.0) || !std::isfinite(x)) return false;
  return true;
}

bool TransformControlPoints(const ON_Xform& xf, std::vector<ON_3dPoint>& cv, std::vector<double>& w)
{
  const double(&m)[4][4] = xf.m_xform;
  const bool affine = m[3][0] == 0.0 && m[3][1] == 0.0 && m[3][2] == 0.0 && m[3][3] == 1.0;
  if (affine && w.empty())
  {
    for (ON_3dPoint& p : cv) p = xf * p;
    return true;
  }
  // Rational (or projective): transform homogeneous control points.
  if (w.empty()) w.assign(cv.size(), 1.0);
  for (size_t i = 0; i < cv.size(); i++)
  {
    const double h[4] = {cv[i].x * w[i], cv[i].y * w[i], cv[i].z * w[i], w[i]};
    double r[4];
    for (int a = 0; a < 4; a++) r[a] = m[a][0] * h[0] + m[a][1] * h[1] + m[a][2] * h[2] + m[a][3] * h[3];
    if (r[3] == 0.0) return false;
    cv[i] = ON_3dPoint(r[0] / r[3], r[1] / r[3], r[2] / r[3]);
    w[i] = r[3];
  }
  return true;
}

bool EvaluateCurve(const ON_NurbsCurve& c, double t, int der, ON_3dVector* out)
{
  const int n = c.CVCount(), order = c.m_order;
  if (order < 2 || n < order || (int)c.m_knot.size() != n + order - 2 || der < 0) return false;
  const bool rat = c.IsRational() && (int)c.m_w.size() == n;
  const int k = FindSpan(n, order, c.m_knot.data(), t);
  double N_s[4 * 16];
  std::vector<double> N_h;
  double* N = N_s;
  if (order > 16 || der > 3) { N_h.resize((der + 1) * order); N = N_h.data(); }
  BasisDerivatives(k, t, order, der, c.m_knot.data(), N);
  const int first = k - (order - 1);
  ON_3dVector A_s[4];
  double W_s[4];
  std::vector<ON_3dVector> A_h;
  std::vector<double> W_h;
  ON_3dVector* A = A_s;
  double* W = W_s;
  if (der > 3) { A_h.resize(der + 1); W_h.resize(der + 1); A = A_h.data(); W = W_h.data(); }
  for (int d = 0; d <= der; d++)
  {
    ON_3dVector a(0, 0, 0);
    double w = 0.0;
    for (int j = 0; j < order; j++)
    {
      const ON_3dPoint& P = c.m_cv[first + j];
      double wj = rat ? c.m_w[first + j] : 1.0;
      double b = N[d * order + j] * wj;
      a = a + ON_3dVector(P.x, P.y, P.z) * b;
      w += b;
    }
    A[d] = a;
    W[d] = w;
  }
  if (!rat)
  {
    for (int d = 0; d <= der; d++) out[d] = A[d];
    return true;
  }
  if (W[0] == 0.0) return false;
  for (int d = 0; d <= der; d++)
  {
    ON_3dVector v = A[d];
    for (int i = 1; i <= d; i++) v = v - out[d - i] * (Binomial(d, i) * W[i]);
    out[d] = v / W[0];
  }
  return true;
}

bool EvaluateSurface(const ON_NurbsSurface& s, double u, double v, int der, ON_3dVector* out)
{
  const int nu = s.m_cv_count[0], nv = s.m_cv_count[1];
  const int ou = s.m_order[0], ov = s.m_order[1];
  if (ou < 2 || ov < 2 || nu < ou || nv < ov || (int)s.m_cv.size() != nu * nv) return false;
  if ((int)s.m_knot[0].size() != nu + ou - 2 || (int)s.m_knot[1].size() != nv + ov - 2) return false;
  if (der < 0 || der > 2) return false;
  const bool rat = !s.m_w.empty() && (int)s.m_w.size() == nu * nv;
  const int ku = FindSpan(nu, ou, s.m_knot[0].data(), u);
  const int kv = FindSpan(nv, ov, s.m_knot[1].data(), v);
  double Nu_s[3 * 16], Nv_s[3 * 16];
  std::vector<double> Nu_h, Nv_h;
  double* Nu = Nu_s;
  double* Nv = Nv_s;
  if (ou > 16) { Nu_h.resize((der + 1) * ou); Nu = Nu_h.data(); }
  if (ov > 16) { Nv_h.resize((der + 1) * ov); Nv = Nv_h.data(); }
  BasisDerivatives(ku, u, ou, der, s.m_knot[0].data(), Nu);
  BasisDerivatives(kv, v, ov, der, s.m_knot[1].data(), Nv);
  const int fu = ku - (ou - 1), fv = kv - (ov - 1);
  // A[a][b], W[a][b]: homogeneous derivatives, a in u, b in v, a + b <= der.
  ON_3dVector A[3][3];
  double W[3][3] = {{0, 0, 0}, {0, 0, 0}, {0, 0, 0}};
  for (int a = 0; a <= der; a++)
    for (int b = 0; a + b <= der; b++)
    {
      ON_3dVector acc(0, 0, 0);
      double w = 0.0;
      for (int i = 0; i < ou; i++)
      {
        double bu = Nu[a * ou + i];
        if (bu == 0.0) continue;
        for (int j = 0; j < ov; j++)
        {
          int idx = (fu + i) * nv + (fv + j);
          double wij = rat ? s.m_w[idx] : 1.0;
          double bb = bu * Nv[b * ov + j] * wij;
          const ON_3dPoint& P = s.m_cv[idx];
          acc = acc + ON_3dVector(P.x, P.y, P.z) * bb;
          w += bb;
        }
      }
      A[a][b] = acc;
      W[a][b] = w;
    }
  ON_3dVector S[3][3];
  if (!rat)
  {
    for (int a = 0; a <= der; a++)
      for (int b = 0; a + b <= der; b++) S[a][b] = A[a][b];
  }
  else
  {
    if (W[0][0] == 0.0) return false;
    for (int a = 0; a <= der; a++)
      for (int b = 0; a + b <= der; b++)
      {
        ON_3dVector x = A[a][b];
        for (int j = 1; j <= b; j++) x = x - S[a][b - j] * (Binomial(b, j) * W[0][j]);
        for (int i = 1; i <= a; i++)
        {
          x = x - S[a - i][b] * (Binomial(a, i) * W[i][0]);
          ON_3dVector y(0, 0, 0);
          for (int j = 1; j <= b; j++) y = y + S[a - i][b - j] * (Binomial(b, j) * W[i][j]);
          x = x - y * Binomial(a, i);
        }
        S[a][b] = x / W[0][0];
      }
  }
  out[0] = S[0][0];
  if (der >= 1) { out[1] = S[1][0]; out[2] = S[0][1]; }
  if (der >= 2) { out[3] = S[2][0]; out[4] = S[1][1]; out[5] = S[0][2]; }
  return true;
}

void Minimize2(const ObjectiveFn& fn, double u0, double u1, double v0, double v1, double* pu, double* pv)
{
  double u = std::min(std::max(*pu, u0), u1), v = std::min(std::max(*pv, v0), v1);
  const double du_len = u1 - u0, dv_len = v1 - v0;
  const double step_tol = 1e-15 * (std::fabs(du_len) + std::fabs(dv_len) + 1.0);
  Objective2 ob;
  if (!fn(u, v, ob)) return;
  for (int iter = 0; iter < 100; iter++)
  {
    // A coordinate at a bound whose descent direction leaves the box is held.
    bool fix_u = (u <= u0 && ob.g[0] > 0) || (u >= u1 && ob.g[0] < 0) || du_len <= 0;
    bool fix_v = (v <= v0 && ob.g[1] > 0) || (v >= v1 && ob.g[1] < 0) || dv_len <= 0;
    double su = 0, sv = 0;
    const double huu = ob.h[0], huv = ob.h[1], hvv = ob.h[2];
    if (fix_u && fix_v) break;
    if (ob.hessian_ok)
    {
      if (fix_u) { if (hvv > 0) sv = -ob.g[1] / hvv; }
      else if (fix_v) { if (huu > 0) su = -ob.g[0] / huu; }
      else
      {
        double det = huu * hvv - huv * huv;
        if (huu > 0 && det > 0)
        {
          su = -(hvv * ob.g[0] - huv * ob.g[1]) / det;
          sv = -(huu * ob.g[1] - huv * ob.g[0]) / det;
        }
      }
    }
    if (su == 0 && sv == 0)
    {
      // Scaled gradient step: a tenth of the domain along the descent direction.
      double gu = fix_u ? 0 : ob.g[0], gv = fix_v ? 0 : ob.g[1];
      double gl = std::sqrt(gu * gu * du_len * du_len + gv * gv * dv_len * dv_len);
      if (!(gl > 0)) break;
      su = -0.1 * gu * du_len * du_len / gl;
      sv = -0.1 * gv * dv_len * dv_len / gl;
    }
    if (fix_u) su = 0;
    if (fix_v) sv = 0;
    bool moved = false;
    for (int half = 0; half < 60; half++)
    {
      double nu = std::min(std::max(u + su, u0), u1);
      double nv = std::min(std::max(v + sv, v0), v1);
      if (std::fabs(nu - u) + std::fabs(nv - v) <= step_tol) break;
      Objective2 nob;
      if (!fn(nu, nv, nob)) { su *= 0.5; sv *= 0.5; continue; }
      // Near the minimum f stops decreasing in floating point; a full step that still lowers
      // the gradient is then taken as well.
      bool lower = nob.f < ob.f;
      bool flat_but_better = half == 0 && nob.f <= ob.f + 1e-14 * std::fabs(ob.f) &&
                             (nob.g[0] * nob.g[0] + nob.g[1] * nob.g[1]) < (ob.g[0] * ob.g[0] + ob.g[1] * ob.g[1]);
      if (lower || flat_but_better)
      {
        u = nu; v = nv; ob = nob;
        moved = true;
        break;
      }
      su *= 0.5; sv *= 0.5;
    }
    if (!moved) break;
  }
  *pu = u;
  *pv = v;
}

std::wstring FromUtf16(const char16_t* s)
{
  std::wstring r;
  if (!s) return r;
  for (const char16_t* p = s; *p; p++)
  {
    unsigned int c = *p;
    if (c >= 0xD800 && c <= 0xDBFF && p[1] >= 0xDC00 && p[1] <= 0xDFFF)
    {
      c = 0x10000 + ((c - 0xD800) << 10) + (p[1] - 0xDC00);
      p++;
    }
    r.push_back((wchar_t)c);
  }
  return r;
}

std::u16string ToUtf16(const std::wstring& s)
{
  std::u16string r;
  for (wchar_t wc : s)
  {
    unsigned int c = (unsigned int)wc;
    if (c >= 0x10000 && c <= 0x10FFFF)
    {
      c -= 0x10000;
      r.push_back((char16_t)(0xD800 + (c >> 10)));
      r.push_back((char16_t)(0xDC00 + (c & 0x3FF)));
    }
    else
      r.push_back((char16_t)c);
  }
  return r;
}
}  // namespace rhc
