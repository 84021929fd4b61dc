// PT_SDK: borders, faces and flat faces of grid cells (PTC_PanelGrid, PTC_PanelGrid_Faces,
// PTC_PanelGrid_FlatFaces). Cells follow pt_grid.h: rows r, r+1 and columns k, k+1 up to the
// shorter row, corners c0 (r,k), c1 (r,k+1), c2 (r+1,k+1), c3 (r+1,k), cells with an Unset corner
// skipped, row-major order. Panel shapes: 0 straight, 1 pull, 2 iso, 3 shortest path (the edge
// kinds of pt_edges.h).
#include "pt_edges.h"
#include "rhino_fitting.h"

#include <cmath>

using namespace pt;

namespace
{
// The bilinear face with c0 at (0,0), c1 at (1,0), c2 at (1,1), c3 at (0,1).
ON_NurbsSurface* CornerFace(const ON_3dPoint c[4])
{
  const ON_3dPoint net[4] = {c[0], c[3], c[1], c[2]};
  return RhSurfaceFromControlPoints(net, 2, 2, 1, 1);
}

// A (u,v) polyline parametrized by its normalized length on the surface (chord lengths).
struct Boundary
{
  std::vector<UV> uv;
  std::vector<double> s;
  Boundary(const ON_NurbsSurface& S, std::vector<UV> run, bool reverse) : uv(run)
  {
    if (reverse) std::reverse(uv.begin(), uv.end());
    s.push_back(0);
    for (size_t i = 1; i < uv.size(); i++)
      s.push_back(s.back() + S.PointAt(uv[i - 1].u, uv[i - 1].v).DistanceTo(S.PointAt(uv[i].u, uv[i].v)));
    for (size_t i = 0; i < s.size(); i++) s[i] = s.back() > 0 ? s[i] / s.back() : (double)i / (s.size() - 1);
  }
  UV At(double t) const
  {
    size_t i = 1;
    while (i + 1 < s.size() && s[i] < t) i++;
    const double d = s[i] - s[i - 1], a = d > 0 ? (t - s[i - 1]) / d : 0.0;
    return {uv[i - 1].u + (uv[i].u - uv[i - 1].u) * a, uv[i - 1].v + (uv[i].v - uv[i - 1].v) * a};
  }
};

// The part of the base surface bounded by the cell's edges of the given shape, on the face
// nearest to the corners. The stand-in brep has no trims, so: when the four edges run along
// iso-lines (iso edges between corners on iso-lines; pulled or shortest edges where they
// coincide with iso-lines, as on planes, cylinders and extrusions), the face is the exact
// sub-surface over that (u,v) rectangle; otherwise it is the surface over the Coons patch that the edges' (u,v) polylines
// bound, as a degree-1 net of surface points dense enough to stay within tol of the surface
// (its pieces checked at half tol).
ON_NurbsSurface* CellPatch(const ON_Brep& brep, const ON_3dPoint c[4], int shape, double tol)
{
  UV cuv[4];
  const int f = BestFace(brep, c, 4, cuv);
  if (f < 0) return nullptr;
  const ON_NurbsSurface& S = *brep.m_F[f];
  std::vector<UV> runs[4];
  for (int e = 0; e < 4; e++)
  {
    ON_NurbsCurve* crv = BuildEdge(&brep, f, c[e], c[(e + 1) % 4], shape, &runs[e]);
    // A collapsed edge (two corners at one surface point) stays a (u,v) segment between them.
    if (!crv) runs[e] = {cuv[e], cuv[(e + 1) % 4]};
    delete crv;
  }
  // Edge e follows the iso-line of u (which 0) or v (which 1) through its start; mean: that value.
  auto follows = [&](int e, int which) {
    for (const UV& q : runs[e])
      if (!SameParam(S, runs[e].front(), q, which, tol)) return false;
    return true;
  };
  auto mean = [&](int e, int which) {
    double m = 0;
    for (const UV& q : runs[e]) m += which == 0 ? q.u : q.v;
    return m / runs[e].size();
  };
  if (follows(0, 1) && follows(2, 1) && follows(1, 0) && follows(3, 0))
    return RhSrf::SubSurface(S, ON_Interval(mean(3, 0), mean(1, 0)), ON_Interval(mean(0, 1), mean(2, 1)));
  if (follows(0, 0) && follows(2, 0) && follows(1, 1) && follows(3, 1))
    return RhSrf::SubSurface(S, ON_Interval(mean(0, 0), mean(2, 0)), ON_Interval(mean(1, 1), mean(3, 1)));

  // Coons patch in (u,v): bottom c0->c1, right c1->c2, top c3->c2, left c0->c3.
  const Boundary B(S, runs[0], false), R(S, runs[1], false), T(S, runs[2], true), L(S, runs[3], true);
  const ON_Interval du = S.Domain(0), dv = S.Domain(1);
  auto at = [&](double s, double t) {
    const UV b = B.At(s), tp = T.At(s), l = L.At(t), r = R.At(t), c = Bilinear(cuv, s, t);
    double u = (1 - t) * b.u + t * tp.u + (1 - s) * l.u + s * r.u - c.u;
    double v = (1 - t) * b.v + t * tp.v + (1 - s) * l.v + s * r.v - c.v;
    u = std::min(std::max(u, du.Min()), du.Max());
    v = std::min(std::max(v, dv.Min()), dv.Max());
    return S.PointAt(u, v);
  };
  int ns = 2, nt = 2;
  std::vector<ON_3dPoint> P;
  for (;;)
  {
    P.clear();
    for (int i = 0; i <= ns; i++)
      for (int j = 0; j <= nt; j++) P.push_back(at((double)i / ns, (double)j / nt));
    auto net = [&](int i, int j) { return P[i * (nt + 1) + j]; };
    double err_s = 0, err_t = 0, err_c = 0;
    for (int i = 0; i <= ns; i++)
      for (int j = 0; j <= nt; j++)
      {
        const double s = (i + 0.5) / ns, t = (j + 0.5) / nt;
        if (i < ns) err_s = std::max(err_s, at(s, (double)j / nt).DistanceTo((net(i, j) + net(i + 1, j)) * 0.5));
        if (j < nt) err_t = std::max(err_t, at((double)i / ns, t).DistanceTo((net(i, j) + net(i, j + 1)) * 0.5));
        if (i < ns && j < nt)
          err_c = std::max(err_c, at(s, t).DistanceTo((net(i, j) + net(i + 1, j) + net(i, j + 1) + net(i + 1, j + 1)) * 0.25));
      }
    const bool more_s = (err_s > 0.5 * tol || err_c > 0.5 * tol) && ns < 128;
    const bool more_t = (err_t > 0.5 * tol || err_c > 0.5 * tol) && nt < 128;
    if (!more_s && !more_t) break;
    if (more_s) ns *= 2;
    if (more_t) nt *= 2;
  }
  return RhSurfaceFromControlPoints(P.data(), ns + 1, nt + 1, 1, 1);
}

// Least-squares plane through the points: their centroid and the direction of least spread
// (eigenvector of the smallest eigenvalue of the scatter matrix, by Jacobi rotations).
bool FitPlane(const ON_3dPoint* p, int n, ON_3dPoint& origin, ON_3dVector& normal)
{
  origin = ON_3dPoint(0, 0, 0);
  for (int i = 0; i < n; i++) origin = origin + p[i];
  origin = origin / n;
  double A[3][3] = {{0, 0, 0}, {0, 0, 0}, {0, 0, 0}}, V[3][3] = {{1, 0, 0}, {0, 1, 0}, {0, 0, 1}};
  for (int i = 0; i < n; i++)
  {
    const double d[3] = {p[i].x - origin.x, p[i].y - origin.y, p[i].z - origin.z};
    for (int a = 0; a < 3; a++)
      for (int b = 0; b < 3; b++) A[a][b] += d[a] * d[b];
  }
  for (int sweep = 0; sweep < 50; sweep++)
  {
    const double off = std::fabs(A[0][1]) + std::fabs(A[0][2]) + std::fabs(A[1][2]);
    if (off <= 1e-15 * (std::fabs(A[0][0]) + std::fabs(A[1][1]) + std::fabs(A[2][2])) || off == 0) break;
    for (int p0 = 0; p0 < 2; p0++)
      for (int q = p0 + 1; q < 3; q++)
      {
        if (A[p0][q] == 0) continue;
        const double theta = (A[q][q] - A[p0][p0]) / (2 * A[p0][q]);
        const double t = (theta >= 0 ? 1 : -1) / (std::fabs(theta) + std::sqrt(theta * theta + 1));
        const double c = 1 / std::sqrt(t * t + 1), s = t * c;
        for (int k = 0; k < 3; k++)
        {
          const double akp = A[k][p0], akq = A[k][q];
          A[k][p0] = c * akp - s * akq;
          A[k][q] = s * akp + c * akq;
        }
        for (int k = 0; k < 3; k++)
        {
          const double apk = A[p0][k], aqk = A[q][k];
          A[p0][k] = c * apk - s * aqk;
          A[q][k] = s * apk + c * aqk;
        }
        for (int k = 0; k < 3; k++)
        {
          const double vkp = V[k][p0], vkq = V[k][q];
          V[k][p0] = c * vkp - s * vkq;
          V[k][q] = s * vkp + c * vkq;
        }
      }
  }
  int m = 0;
  for (int i = 1; i < 3; i++)
    if (A[i][i] < A[m][m]) m = i;
  normal = ON_3dVector(V[0][m], V[1][m], V[2][m]);
  return normal.Unitize();
}

// False when the grid cannot give cells (null or fewer than 2 rows).
bool HasStrip(const PointGrid* grid) { return grid && grid->Count() >= 2; }
}  // namespace

// Border of every cell as one closed curve c0 -> c1 -> c2 -> c3 -> c0: shape 0 the closed
// polyline through the corners (srf may be null); shapes 1-3 the pulled / iso / shortest edges
// of pt_edges.h on srf, joined (a collapsed edge is left out). Cells whose border cannot be made
// are skipped. False for a bad shape, a missing surface for shapes 1-3, or no strip.
RH_C_FUNCTION bool PTC_PanelGrid(const PointGrid* grid, int panel_shape, const ON_Brep* srf,
                                 ON_SimpleArray<ON_Curve*>* borders)
{
  if (!HasStrip(grid) || !borders || panel_shape < kStraight || panel_shape > kShort) return false;
  if (panel_shape != kStraight && (!srf || !srf->IsValid())) return false;
  const double tol = Tolerance();
  for (int r = 0; r + 1 < grid->Count(); r++)
    for (int k = 0; k < CellCountInStrip(*grid, r); k++)
    {
      ON_3dPoint c[5];
      if (!GetCell(*grid, r, k, c)) continue;
      c[4] = c[0];
      if (panel_shape == kStraight)
      {
        borders->Append(new ON_NurbsCurve(c, 5));
        continue;
      }
      std::vector<ON_NurbsCurve*> edges;
      for (int e = 0; e < 4; e++)
        if (ON_NurbsCurve* crv = BuildEdge(srf, -1, c[e], c[e + 1], panel_shape, nullptr)) edges.push_back(crv);
      ON_NurbsCurve* border = edges.empty() ? nullptr : RhSrf::JoinCurves(edges.data(), (int)edges.size(), 2 * tol);
      for (ON_NurbsCurve* crv : edges) delete crv;
      if (border) borders->Append(border);
    }
  return true;
}

// One face per cell: shape 0 the bilinear face through the corners (planar when they are; srf may
// be null); shapes 1-3 the part of srf the cell's edges bound (CellPatch above). Cells that give
// no face are skipped. False for a bad shape, a missing surface for shapes 1-3, or no strip.
RH_C_FUNCTION bool PTC_PanelGrid_Faces(const PointGrid* grid, int panel_shape, const ON_Brep* srf,
                                       ON_SimpleArray<ON_Brep*>* faces)
{
  if (!HasStrip(grid) || !faces || panel_shape < kStraight || panel_shape > kShort) return false;
  if (panel_shape != kStraight && (!srf || !srf->IsValid())) return false;
  const double tol = Tolerance();
  for (int r = 0; r + 1 < grid->Count(); r++)
    for (int k = 0; k < CellCountInStrip(*grid, r); k++)
    {
      ON_3dPoint c[4];
      if (!GetCell(*grid, r, k, c)) continue;
      ON_NurbsSurface* s = panel_shape == kStraight ? CornerFace(c) : CellPatch(*srf, c, panel_shape, tol);
      if (s) faces->Append(BrepOf({s}));
    }
  return true;
}

// A flat face per cell: method 0 fits the least-squares plane through the 4 corners; method
// m = 1..4 takes the plane through the three corners other than corner m (corners numbered 1..4
// as c0..c3 above). The face is the bilinear face through the corners projected onto the plane;
// its deviation (same index in dev_arr) is its largest distance from the round base brep (at its
// corners and centre), or without a base (null) the largest distance of a corner from the plane.
// Cells whose plane is undefined (corners in line) are skipped in both lists. False for a bad
// method or no strip.
RH_C_FUNCTION bool PTC_PanelGrid_FlatFaces(const ON_Brep* brep, const PointGrid* grid,
                                           ON_SimpleArray<ON_Brep*>* flat_faces, int method,
                                           ON_SimpleArray<double>* dev_arr)
{
  if (!HasStrip(grid) || !flat_faces || !dev_arr || method < 0 || method > 4) return false;
  for (int r = 0; r + 1 < grid->Count(); r++)
    for (int k = 0; k < CellCountInStrip(*grid, r); k++)
    {
      ON_3dPoint c[4];
      if (!GetCell(*grid, r, k, c)) continue;
      ON_3dPoint o;
      ON_3dVector n;
      if (method == 0)
      {
        if (!FitPlane(c, 4, o, n)) continue;
      }
      else
      {
        const ON_3dPoint& a = c[method % 4];
        const ON_3dPoint& b = c[(method + 1) % 4];
        const ON_3dPoint& d = c[(method + 2) % 4];
        o = a;
        n = ON_CrossProduct(b - a, d - a);
        if (n.Length() <= ON_ZERO_TOLERANCE * (1.0 + (b - a).Length() * (d - a).Length()) || !n.Unitize()) continue;
      }
      ON_3dPoint q[4];
      double dev = 0;
      for (int i = 0; i < 4; i++)
      {
        const double h = (c[i] - o) * n;
        dev = std::max(dev, std::fabs(h));
        q[i] = c[i] - n * h;
      }
      if (brep && brep->IsValid())
      {
        dev = 0;
        for (const ON_3dPoint& p : {q[0], q[1], q[2], q[3], CellCentre(q)})
        {
          RhBrepPoint b;
          if (RhBrepClosestPoint(brep, p, &b)) dev = std::max(dev, b.point.DistanceTo(p));
        }
      }
      flat_faces->Append(BrepOf({CornerFace(q)}));
      dev_arr->Append(dev);
    }
  return true;
}
