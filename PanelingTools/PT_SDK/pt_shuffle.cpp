// PT_SDK: attractors. Weights of grid nodes (0..1, attracted = 1) and the shuffle that moves the
// nodes over a surface towards (or away from) the high weights.
//
// Shuffle rule, shared by every PTC_ShuffleGrid_*: each valid node gets its (u,v) on the surface
// by closest point. Along every row and every column (each run of consecutive valid nodes, its
// two end nodes fixed) the nodes are redistributed so that the spacing between neighbours k and
// k+1 becomes proportional to 1 / (rho_k + rho_k+1), rho = 1 + magnitude * w (towards) or
// 1 + magnitude * (1 - w) (away): nodes crowd where the weights are high (towards) or low (away),
// keep their order, and magnitude 0 or equal weights leave them in place. The new position along a
// line is read off the line's (u,v) polyline; the row and column moves are added, the result
// clamped to the domain and evaluated on the surface. Unset nodes stay Unset, rows keep their
// lengths, and the weight grid output has the grid's shape (Unset nodes weigh 0).
// A null surface makes every shuffle fail (false): the nodes can only move over a surface, and
// curvature, normals and draft angles need one.
#include "pt_grid.h"
#include "rhino_fitting.h"

#include <cmath>
#include <functional>
#include <limits>
#include <random>

using namespace pt;

namespace
{
typedef ON_SimpleArray<ON_Curve*> CurveArray;

struct Node
{
  int i, j;
};

// Surface parameters of the grid nodes; ok is false for Unset nodes and failed closest points.
struct NodeParams
{
  std::vector<std::vector<UV>> p;
  std::vector<std::vector<char>> ok;
};

NodeParams FindNodeParams(const PointGrid& g, const ON_NurbsSurface& s)
{
  NodeParams np;
  np.p.resize(g.Count());
  np.ok.resize(g.Count());
  for (int i = 0; i < g.Count(); i++)
  {
    np.p[i].resize(g[i].Count());
    np.ok[i].assign(g[i].Count(), 0);
    for (int j = 0; j < g[i].Count(); j++)
      if (g[i][j].IsValid()) np.ok[i][j] = s.GetClosestPoint(g[i][j], &np.p[i][j].u, &np.p[i][j].v);
  }
  return np;
}

// Every row and every column of the grid as runs of consecutive nodes that have parameters.
std::vector<std::vector<Node>> Lines(const NodeParams& np)
{
  std::vector<std::vector<Node>> lines;
  auto add = [&](std::vector<Node>& run) {
    if (run.size() > 1) lines.push_back(run);
    run.clear();
  };
  std::vector<Node> run;
  size_t cols = 0;
  for (size_t i = 0; i < np.ok.size(); i++)
  {
    cols = std::max(cols, np.ok[i].size());
    for (size_t j = 0; j < np.ok[i].size(); j++)
      if (np.ok[i][j]) run.push_back({(int)i, (int)j});
      else add(run);
    add(run);
  }
  for (size_t j = 0; j < cols; j++)
  {
    for (size_t i = 0; i < np.ok.size(); i++)
      if (j < np.ok[i].size() && np.ok[i][j]) run.push_back({(int)i, (int)j});
      else add(run);
    add(run);
  }
  return lines;
}

// Target index positions (0 .. n-1) of the nodes of one line.
typedef std::function<std::vector<double>(const std::vector<Node>& line)> LineTargets;

// Moves every node to its targets along its row and its column (see the rule at the top).
void MoveNodes(PointGrid& g, const ON_NurbsSurface& s, const NodeParams& np, const LineTargets& targets)
{
  std::vector<std::vector<UV>> d(np.p.size());
  for (size_t i = 0; i < np.p.size(); i++) d[i].resize(np.p[i].size());
  for (const std::vector<Node>& line : Lines(np))
  {
    const int n = (int)line.size();
    const std::vector<double> t = targets(line);
    for (int k = 0; k < n; k++)
    {
      const double sk = std::min(std::max(t[k], 0.0), (double)(n - 1));
      const int k0 = std::min((int)sk, n - 2);
      const double f = sk - k0;
      const UV& a = np.p[line[k0].i][line[k0].j];
      const UV& b = np.p[line[k0 + 1].i][line[k0 + 1].j];
      const UV& p = np.p[line[k].i][line[k].j];
      UV& dk = d[line[k].i][line[k].j];
      dk.u += (1.0 - f) * a.u + f * b.u - p.u;
      dk.v += (1.0 - f) * a.v + f * b.v - p.v;
    }
  }
  const ON_Interval du = s.Domain(0), dv = s.Domain(1);
  for (size_t i = 0; i < d.size(); i++)
    for (size_t j = 0; j < d[i].size(); j++)
    {
      if (!np.ok[i][j] || (d[i][j].u == 0.0 && d[i][j].v == 0.0)) continue;
      const double u = std::min(std::max(np.p[i][j].u + d[i][j].u, du.Min()), du.Max());
      const double v = std::min(std::max(np.p[i][j].v + d[i][j].v, dv.Min()), dv.Max());
      const ON_3dPoint q = s.PointAt(u, v);
      if (q.IsValid()) g[(int)i][(int)j] = q;
    }
}

// The shuffle by weights w (0..1, shape of the grid).
bool Shuffle(PointGrid* grid, const ON_NurbsSurface* srf, const DoubleGrid& w, bool towards, double magnitude)
{
  if (!grid || !srf || !std::isfinite(magnitude) || magnitude < 0.0) return false;
  const NodeParams np = FindNodeParams(*grid, *srf);
  MoveNodes(*grid, *srf, np, [&](const std::vector<Node>& line) {
    const int n = (int)line.size();
    std::vector<double> rho(n), c(n, 0.0);
    for (int k = 0; k < n; k++)
    {
      const double wk = w[line[k].i][line[k].j];
      rho[k] = 1.0 + magnitude * (towards ? wk : 1.0 - wk);
    }
    for (int k = 1; k < n; k++) c[k] = c[k - 1] + 2.0 / (rho[k - 1] + rho[k]);
    for (int k = 0; k < n; k++) c[k] *= (n - 1) / c[n - 1];
    return c;
  });
  return true;
}

bool SameShape(const PointGrid& g, const DoubleGrid& w)
{
  if (w.Count() != g.Count()) return false;
  for (int i = 0; i < g.Count(); i++)
    if (w[i].Count() != g[i].Count()) return false;
  return true;
}

// Weights from a per-node value (raw >= 0), divided by the largest so they run 0..1; all 0 when
// the largest is not above `negligible` (or 0). Unset nodes and nodes without a value weigh 0.
bool WeightsByMax(const PointGrid& g, const ON_NurbsSurface* srf, DoubleGrid* w, double negligible,
                  const std::function<bool(const UV&, double*)>& value)
{
  if (!srf || !w) return false;
  const NodeParams np = FindNodeParams(g, *srf);
  ShapeWeights(g, *w, 0.0);
  double top = 0.0;
  for (int i = 0; i < g.Count(); i++)
    for (int j = 0; j < g[i].Count(); j++)
    {
      double x = 0.0;
      if (np.ok[i][j] && value(np.p[i][j], &x) && std::isfinite(x)) (*w)[i][j] = std::fabs(x);
      top = std::max(top, (*w)[i][j]);
    }
  for (int i = 0; i < w->Count(); i++)
    for (int j = 0; j < (*w)[i].Count(); j++) (*w)[i][j] = top > std::max(negligible, 0.0) ? (*w)[i][j] / top : 0.0;
  return true;
}

// Diagonal of the grid's bounding box (the length scale for "negligible" curvature).
double GridSize(const PointGrid& g)
{
  ON_BoundingBox box;
  for (int i = 0; i < g.Count(); i++)
    for (int j = 0; j < g[i].Count(); j++)
      if (g[i][j].IsValid()) box.Set(g[i][j], box.IsValid());
  return box.IsValid() ? box.Diagonal().Length() : 0.0;
}

// Weight from the angle between the surface normal line and dir: 1 parallel, 0 perpendicular,
// linear in the angle. draft = true gives the complement, 1 - draft angle / 90 degrees, where the
// draft angle is the angle between the surface and dir (0 on walls along dir, 90 on faces across).
bool DirectionWeights(const PointGrid& g, const ON_NurbsSurface* srf, const ON_3dVector* dir, bool draft, DoubleGrid* w)
{
  if (!dir) return false;
  ON_3dVector d = *dir;
  if (!d.IsValid() || !d.Unitize()) return false;
  return WeightsByMax(g, srf, w, -1.0, [&](const UV& p, double* x) {
    const ON_3dVector n = srf->NormalAt(p.u, p.v);
    if (!n.IsValid() || n.IsTiny()) return false;
    const double angle = std::acos(std::min(1.0, std::fabs(n * d)));   // 0 .. pi/2
    const double parallel = 1.0 - angle / (0.5 * kPi);
    *x = draft ? 1.0 - parallel : parallel;
    return true;
  });
}

// Weights from each node's distance to the nearest attractor (distance < 0: none), mapped onto
// [dis_min, dis_max] with the nearest node at dis_max and the farthest at dis_min (all dis_max
// when equally far); Unset nodes weigh 0. False when no node has a distance.
bool DistanceWeights(const PointGrid& g, const std::function<double(const ON_3dPoint&)>& distance, double dis_min,
                     double dis_max, DoubleGrid* w)
{
  DoubleGrid dist;
  ShapeWeights(g, dist, -1.0);
  double d_near = std::numeric_limits<double>::max(), d_far = -1.0;
  for (int i = 0; i < g.Count(); i++)
    for (int j = 0; j < g[i].Count(); j++)
    {
      if (!g[i][j].IsValid()) continue;
      const double d = distance(g[i][j]);
      if (!(d >= 0.0)) continue;
      dist[i][j] = d;
      d_near = std::min(d_near, d);
      d_far = std::max(d_far, d);
    }
  if (d_far < 0.0) return false;
  ShapeWeights(g, *w, 0.0);
  for (int i = 0; i < g.Count(); i++)
    for (int j = 0; j < g[i].Count(); j++)
    {
      const double d = dist[i][j];
      if (d < 0.0) continue;
      const double t = d_far > d_near ? (d - d_near) / (d_far - d_near) : 0.0;
      (*w)[i][j] = dis_max - t * (dis_max - dis_min);
    }
  return true;
}

// Distance to the nearest valid curve; -1 without one.
double CurveDistance(const CurveArray& crvs, const ON_3dPoint& p)
{
  double best = -1.0;
  for (int k = 0; k < crvs.Count(); k++)
  {
    double t;
    if (!crvs[k] || !crvs[k]->IsValid() || !crvs[k]->GetClosestPoint(p, &t)) continue;
    const double d = crvs[k]->PointAt(t).DistanceTo(p);
    if (best < 0.0 || d < best) best = d;
  }
  return best;
}
}  // namespace

// Fills weight_grid (cleared first; same shape as the grid) with each node's attraction weight
// from the nearest attractor point; the grid itself is unchanged.
// Weight convention (shared with the point-attractor shuffle, where points move towards high
// weights): the node nearest to an attractor gets dis_max, the farthest node dis_min, linearly in
// between by its distance to the nearest attractor point:
//   w = dis_max - (d - d_near) / (d_far - d_near) * (dis_max - dis_min)
// The component passes dis_min = 0, dis_max = 1, so near = 1 and far = 0 ("normalized weights").
// When all nodes are equally far, every weight is dis_max. Unset nodes get weight 0, as the
// components' grid matching inserts for holes. Fails without attractor points, or when neither the
// grid nor the attractors have a valid point.
RH_C_FUNCTION bool PTC_FindNormalizedGrid_Points(const PointGrid* in_grid, DoubleGrid* weight_grid, int count,
                                                 const ON_3dPoint* points, double dis_min, double dis_max)
{
  if (!in_grid || !weight_grid || !points || count < 1) return false;
  std::vector<ON_3dPoint> atts;
  for (int i = 0; i < count; i++)
    if (points[i].IsValid()) atts.push_back(points[i]);
  if (atts.empty()) return false;
  auto distance = [&atts](const ON_3dPoint& p) {
    double d = std::numeric_limits<double>::max();
    for (const ON_3dPoint& a : atts) d = std::min(d, p.DistanceTo(a));
    return d;
  };
  return DistanceWeights(*in_grid, distance, dis_min, dis_max, weight_grid);
}

// Weights from attractor curves: each node's distance to the nearest curve mapped onto
// [dis_min, dis_max], nearest node dis_max (the component passes 0, 1: near = 1, far = 0), as
// PTC_FindNormalizedGrid_Points; the grid is unchanged. Fails without a valid curve or node.
RH_C_FUNCTION bool PTC_FindNormalizedGrid_Curves(const PointGrid* in_grid, DoubleGrid* weight_grid, const CurveArray* crvs,
                                                 double dis_min, double dis_max)
{
  if (!in_grid || !weight_grid || !crvs) return false;
  return DistanceWeights(*in_grid, [&](const ON_3dPoint& p) { return CurveDistance(*crvs, p); }, dis_min, dis_max,
                         weight_grid);
}

// Shuffle by a given weight grid (input only, the grid's shape, else false). The weights are
// mapped onto 0..1 by their smallest and largest value (all equal: nothing moves). The call has no
// towards flag: a negative magnitude moves away from the high weights by |magnitude|, as the other
// attractor components read a negative magnitude.
RH_C_FUNCTION bool PTC_ShuffleGrid_Weights(PointGrid* grid, const ON_NurbsSurface* srf, const DoubleGrid* w_grid,
                                           double magnitude)
{
  if (!grid || !w_grid || !SameShape(*grid, *w_grid)) return false;
  DoubleGrid w = *w_grid;
  double lo = std::numeric_limits<double>::max(), hi = -lo;
  for (int i = 0; i < w.Count(); i++)
    for (int j = 0; j < w[i].Count(); j++)
      if (std::isfinite(w[i][j])) lo = std::min(lo, w[i][j]), hi = std::max(hi, w[i][j]);
  for (int i = 0; i < w.Count(); i++)
    for (int j = 0; j < w[i].Count(); j++)
      w[i][j] = hi > lo && std::isfinite(w[i][j]) ? (w[i][j] - lo) / (hi - lo) : 0.0;
  return Shuffle(grid, srf, w, magnitude >= 0.0, std::fabs(magnitude));
}

// Weights: |Gaussian curvature| at each node, divided by the largest (a surface without curvature
// at this grid's scale weighs 0 everywhere and nothing moves).
RH_C_FUNCTION bool PTC_ShuffleGrid_Gauss(PointGrid* grid, const ON_NurbsSurface* srf, bool towards, double magnitude,
                                         DoubleGrid* w_grid)
{
  if (!grid) return false;
  const double size = GridSize(*grid);
  return WeightsByMax(*grid, srf, w_grid, 1e-9 / (size * size),
                      [&](const UV& p, double* k) { return RhSurfaceCurvature(*srf, p.u, p.v, k, nullptr); }) &&
         Shuffle(grid, srf, *w_grid, towards, magnitude);
}

// Weights: |mean curvature| at each node, divided by the largest (as PTC_ShuffleGrid_Gauss).
RH_C_FUNCTION bool PTC_ShuffleGrid_Mean(PointGrid* grid, const ON_NurbsSurface* srf, bool towards, double magnitude,
                                        DoubleGrid* w_grid)
{
  if (!grid) return false;
  const double size = GridSize(*grid);
  return WeightsByMax(*grid, srf, w_grid, 1e-9 / size,
                      [&](const UV& p, double* h) { return RhSurfaceCurvature(*srf, p.u, p.v, nullptr, h); }) &&
         Shuffle(grid, srf, *w_grid, towards, magnitude);
}

// Weights from the nearest attractor point as PTC_FindNormalizedGrid_Points with 0..1 (near = 1).
RH_C_FUNCTION bool PTC_ShuffleGrid_Points(PointGrid* grid, const ON_NurbsSurface* srf, int count, const ON_3dPoint* points,
                                          bool towards, double magnitude, DoubleGrid* w_grid)
{
  if (!grid || !srf) return false;
  return PTC_FindNormalizedGrid_Points(grid, w_grid, count, points, 0.0, 1.0) &&
         Shuffle(grid, srf, *w_grid, towards, magnitude);
}

// Weights from the nearest attractor curve as PTC_FindNormalizedGrid_Curves with 0..1 (near = 1).
RH_C_FUNCTION bool PTC_ShuffleGrid_Curves(PointGrid* grid, const ON_NurbsSurface* srf, const CurveArray* a_crvs,
                                          bool towards, double magnitude, DoubleGrid* w_grid)
{
  if (!grid || !srf) return false;
  return PTC_FindNormalizedGrid_Curves(grid, w_grid, a_crvs, 0.0, 1.0) &&
         Shuffle(grid, srf, *w_grid, towards, magnitude);
}

// Weights from the direction: 1 where the surface normal is parallel to dir (either sense), 0
// where it is perpendicular, linear in the angle between them. Fails for a zero dir.
RH_C_FUNCTION bool PTC_ShuffleGrid_Vector(PointGrid* grid, const ON_NurbsSurface* srf, const ON_3dVector* dir,
                                          bool towards, double magnitude, DoubleGrid* w_grid)
{
  return grid && DirectionWeights(*grid, srf, dir, false, w_grid) && Shuffle(grid, srf, *w_grid, towards, magnitude);
}

// Weights from the draft angle to dir (the plane normal): 1 - draft angle / 90 degrees, so walls
// along dir weigh 1 and faces across it 0; the nodes always move towards the high weights (the call
// has no towards flag). Fails for a zero dir.
RH_C_FUNCTION bool PTC_ShuffleGrid_DraftAngle(PointGrid* grid, const ON_NurbsSurface* srf, const ON_3dVector* dir,
                                              double magnitude, DoubleGrid* w_grid)
{
  return grid && DirectionWeights(*grid, srf, dir, true, w_grid) && Shuffle(grid, srf, *w_grid, true, magnitude);
}

// Random weights 0..1 (fixed seed, so a re-solve gives the same grid). Each node is jittered in a
// random direction by weight * |magnitude| * half the spacing to its neighbours (at most half),
// along its row and its column, so it stays within its own cells; the end nodes of a row or column
// only move inwards.
RH_C_FUNCTION bool PTC_ShuffleGrid_Random(PointGrid* grid, const ON_NurbsSurface* srf, double magnitude, DoubleGrid* w_grid)
{
  if (!grid || !srf || !w_grid || !std::isfinite(magnitude)) return false;
  std::mt19937 rng(1);
  auto uniform = [&rng]() { return rng() / 4294967296.0; };
  ShapeWeights(*grid, *w_grid, 0.0);
  std::vector<std::vector<UV>> offset(grid->Count());
  for (int i = 0; i < grid->Count(); i++)
  {
    offset[i].resize((*grid)[i].Count());
    for (int j = 0; j < (*grid)[i].Count(); j++)
    {
      const double w = uniform(), angle = 2.0 * kPi * uniform();
      if (!(*grid)[i][j].IsValid()) continue;
      (*w_grid)[i][j] = w;
      const double r = std::min(0.5, 0.5 * w * std::fabs(magnitude));
      offset[i][j].u = r * std::cos(angle);
      offset[i][j].v = r * std::sin(angle);
    }
  }
  const NodeParams np = FindNodeParams(*grid, *srf);
  MoveNodes(*grid, *srf, np, [&](const std::vector<Node>& line) {
    // a row line has one row index, a column line one column index
    const bool row = line.front().i == line.back().i;
    std::vector<double> t(line.size());
    for (size_t k = 0; k < line.size(); k++)
    {
      const UV& o = offset[line[k].i][line[k].j];
      t[k] = k + (row ? o.u : o.v);
    }
    return t;
  });
  return true;
}
