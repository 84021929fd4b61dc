// Part of the stand-in for the CAD host's native geometry SDK: curve-curve intersection. Each curve
// is split into its Bezier pieces (one per knot span); pairs of pieces whose control-point boxes
// meet are halved until both are flat, then the closest approach of the two curves from the pair's
// middles is refined by Newton steps and kept when it is within tolerance.
#include "rhc_internal.h"
#include "rhino_intersect.h"
#include <algorithm>
#include <cmath>

namespace
{
// A piece of a curve on [t0, t1] in Bernstein form: homogeneous control points (wx, wy, wz, w).
struct Piece
{
  double t0 = 0, t1 = 0;
  std::vector<double> h;
  int Count() const { return (int)h.size() / 4; }
  ON_3dPoint CV(int i) const
  {
    const double* q = &h[4 * i];
    return ON_3dPoint(q[0] / q[3], q[1] / q[3], q[2] / q[3]);
  }
};

// One Bezier piece per non-empty knot span: the span's homogeneous polynomial from its derivatives
// at the span start (Taylor coefficients in the normalized span parameter), in the Bernstein basis.
std::vector<Piece> BezierPieces(const ON_NurbsCurve& c)
{
  const int n = c.CVCount(), order = c.m_order, p = order - 1;
  const double* K = c.m_knot.data();
  const bool rat = c.IsRational();
  std::vector<Piece> out;
  std::vector<double> N((p + 1) * order);
  for (int idx = p - 1; idx <= n - 2; idx++)
  {
    const double a = K[idx], b = K[idx + 1];
    if (!(b > a)) continue;
    const int k = idx + 1;  // span [K[k-1], K[k])
    rhc::BasisDerivatives(k, a, order, p, K, N.data());
    std::vector<double> m(4 * (p + 1), 0.0);
    double scale = 1.0;  // (b-a)^d / d!
    for (int d = 0; d <= p; d++)
    {
      for (int j = 0; j < order; j++)
      {
        const ON_3dPoint& P = c.m_cv[k - p + j];
        const double w = rat ? c.m_w[k - p + j] : 1.0;
        const double f = N[d * order + j] * w * scale;
        m[4 * d] += f * P.x;
        m[4 * d + 1] += f * P.y;
        m[4 * d + 2] += f * P.z;
        m[4 * d + 3] += f;
      }
      scale *= (b - a) / (d + 1);
    }
    Piece pc;
    pc.t0 = a;
    pc.t1 = b;
    pc.h.assign(4 * (p + 1), 0.0);
    for (int i = 0; i <= p; i++)
      for (int d = 0; d <= i; d++)
      {
        const double f = rhc::Binomial(i, d) / rhc::Binomial(p, d);
        for (int q = 0; q < 4; q++) pc.h[4 * i + q] += f * m[4 * d + q];
      }
    out.push_back(pc);
  }
  return out;
}

// Halves a piece at its middle parameter (de Casteljau on the homogeneous points).
void Split(const Piece& P, Piece& L, Piece& R)
{
  const int n = P.Count();
  std::vector<double> w = P.h;
  L.h.assign(4 * n, 0.0);
  R.h.assign(4 * n, 0.0);
  L.t0 = P.t0;
  L.t1 = R.t0 = 0.5 * (P.t0 + P.t1);
  R.t1 = P.t1;
  for (int r = 0; r < n; r++)
  {
    for (int q = 0; q < 4; q++)
    {
      L.h[4 * r + q] = w[q];
      R.h[4 * (n - 1 - r) + q] = w[4 * (n - 1 - r) + q];
    }
    for (int i = 0; i < n - 1 - r; i++)
      for (int q = 0; q < 4; q++) w[4 * i + q] = 0.5 * (w[4 * i + q] + w[4 * (i + 1) + q]);
  }
}

// Box of the control points: it holds the piece (convex hull, positive weights).
ON_BoundingBox Box(const Piece& P)
{
  ON_BoundingBox b;
  for (int i = 0; i < P.Count(); i++) b.Set(P.CV(i), i > 0);
  return b;
}

bool Meet(const ON_BoundingBox& a, const ON_BoundingBox& b, double tol)
{
  return a.m_min.x <= b.m_max.x + tol && b.m_min.x <= a.m_max.x + tol && a.m_min.y <= b.m_max.y + tol &&
         b.m_min.y <= a.m_max.y + tol && a.m_min.z <= b.m_max.z + tol && b.m_min.z <= a.m_max.z + tol;
}

// Largest distance of a control point from the chord between the end control points.
double Bulge(const Piece& P)
{
  const int n = P.Count();
  const ON_3dPoint a = P.CV(0), b = P.CV(n - 1);
  const ON_3dVector d = b - a;
  const double dd = d * d;
  double m = 0.0;
  for (int i = 1; i < n - 1; i++)
  {
    const ON_3dPoint c = P.CV(i);
    double s = dd > 0 ? ((c - a) * d) / dd : 0.0;
    s = std::min(1.0, std::max(0.0, s));
    m = std::max(m, c.DistanceTo(a + d * s));
  }
  return m;
}

struct Hit
{
  double ta, tb;
  ON_3dPoint p;
};

struct Search
{
  const ON_NurbsCurve& a;
  const ON_NurbsCurve& b;
  double tol;
  std::vector<Hit> hits;

  // Closest approach of the curves near the two pieces (Gauss-Newton steps from their middles over
  // the whole domains, so a crossing at a piece's edge is reached from either side).
  void Refine(const Piece& A, const Piece& B)
  {
    auto fn = [this](double s, double t, rhc::Objective2& ob) -> bool {
      ON_3dVector va[2], vb[2];
      if (!a.Evaluate(s, 1, va) || !b.Evaluate(t, 1, vb)) return false;
      const ON_3dVector r = va[0] - vb[0];
      ob.f = 0.5 * (r * r);
      ob.g[0] = va[1] * r;
      ob.g[1] = -(vb[1] * r);
      ob.h[0] = va[1] * va[1];
      ob.h[1] = -(va[1] * vb[1]);
      ob.h[2] = vb[1] * vb[1];
      ob.hessian_ok = ob.h[0] * ob.h[2] - ob.h[1] * ob.h[1] > 1e-14 * ob.h[0] * ob.h[2];
      return true;
    };
    double s = 0.5 * (A.t0 + A.t1), t = 0.5 * (B.t0 + B.t1);
    const ON_Interval da = a.Domain(), db = b.Domain();
    rhc::Minimize2(fn, da.m_t[0], da.m_t[1], db.m_t[0], db.m_t[1], &s, &t);
    const ON_3dPoint pa = a.PointAt(s), pb = b.PointAt(t);
    if (!(pa.DistanceTo(pb) <= tol)) return;
    for (const Hit& h : hits)
      if (h.p.DistanceTo(pa) <= tol) return;
    hits.push_back({s, t, pa});
  }

  void Pair(const Piece& A, const Piece& B, int depth)
  {
    const ON_BoundingBox ba = Box(A), bb = Box(B);
    if (!Meet(ba, bb, tol)) return;
    const bool flat_a = Bulge(A) <= 0.1 * tol, flat_b = Bulge(B) <= 0.1 * tol;
    if ((flat_a && flat_b) || depth >= 60)
    {
      Refine(A, B);
      return;
    }
    Piece L, R;
    if (!flat_a && (flat_b || ba.Diagonal().Length() >= bb.Diagonal().Length()))
    {
      Split(A, L, R);
      Pair(L, B, depth + 1);
      Pair(R, B, depth + 1);
    }
    else
    {
      Split(B, L, R);
      Pair(A, L, depth + 1);
      Pair(A, R, depth + 1);
    }
  }
};
}  // namespace

bool ON_IntersectCurves(const ON_Curve& a, const ON_Curve& b, double tol, ON_SimpleArray<ON_3dPoint>& points,
                        ON_SimpleArray<double>* ta, ON_SimpleArray<double>* tb)
{
  if (!a.IsValid() || !b.IsValid() || !(tol > 0.0)) return false;
  Search search{a, b, tol, {}};
  const std::vector<Piece> pa = BezierPieces(a), pb = BezierPieces(b);
  for (const Piece& A : pa)
    for (const Piece& B : pb) search.Pair(A, B, 0);
  std::sort(search.hits.begin(), search.hits.end(), [](const Hit& x, const Hit& y) { return x.ta < y.ta; });
  for (const Hit& h : search.hits)
  {
    points.Append(h.p);
    if (ta) ta->Append(h.ta);
    if (tb) tb->Append(h.tb);
  }
  return true;
}
