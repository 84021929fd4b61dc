// PT_SDK: shared pieces of the morph and orient functions (pt_morph2d.cpp, pt_morph3d.cpp,
// pt_orient.cpp).
//
// Readings taken for what the code leaves open (used by every morph and orient function):
//  - Cells: cell (r,k) has the corners of pt_grid.h, (r,k), (r,k+1), (r+1,k+1), (r+1,k), which
//    take the pattern's unit-square corners (0,0), (1,0), (1,1), (0,1): pattern x runs along a row
//    (column index j, the grid's u), pattern y across the rows (row index i, the grid's v).
//  - Selection: shift_x (the components' Shift_i) steps the rows and shift_y (Shift_j) the
//    columns; base_x / base_y are the first selected row / column. Every caller passes base 0,0,
//    so cells (0,0), (0,shift_y), ... (shift_x,0) ... get a module. Shifts below 1 or negative
//    bases fail. Cells with an Unset corner are skipped.
//  - A cell's weight is the mean of its corners' weights in the weight grid (same shape as the
//    grid); corners without a weight are left out, a cell with none weighs 0; clamped to [0,1].
//  - Results: one fresh object per selected cell and pattern object, cells in row-major order
//    (r outer, k inner), pattern objects in input order within a cell. A call that produces
//    nothing fails (false / 0), which the components report as "Failed to morph to grid.".
//  - Non-affine maps (bilinear cells, trilinear boxes, surface-guided maps) are applied to NURBS
//    curves and surfaces by mapping their control points after refining them by knot insertion
//    (spans halved where the mapped control net is off the mapped geometry by more than the
//    tolerance at sample points); affine cells need no refinement. Meshes and points have their
//    vertices mapped; a brep's faces are mapped one by one.
#pragma once

#include "pt_grid.h"
#include "rhino_fitting.h"
#include "rhino_surface_ops.h"

#include <functional>

namespace pt
{
typedef std::function<ON_3dPoint(const ON_3dPoint&)> PointMap;

const int kMaxRefinements = 8;     // refinement halves a span at most this many times
const int kMaxRefinedCVs = 40000;  // and stops past this many control points

// Partial derivatives at (s,t) of the bilinear patch over the corners c (Bilinear in pt_grid.h).
inline void BilinearDerivatives(const ON_3dPoint c[4], double s, double t, ON_3dVector& ds, ON_3dVector& dt)
{
  ds = (c[1] - c[0]) * (1 - t) + (c[2] - c[3]) * t;
  dt = (c[3] - c[0]) * (1 - s) + (c[2] - c[1]) * s;
}

// Unit normal of that patch at (s,t) (zero vector where it degenerates).
inline ON_3dVector BilinearNormal(const ON_3dPoint c[4], double s, double t)
{
  ON_3dVector ds, dt;
  BilinearDerivatives(c, s, t, ds, dt);
  ON_3dVector n = ON_CrossProduct(ds, dt);
  if (!n.Unitize()) return ON_3dVector(0, 0, 0);
  return n;
}

// Calls fn(r, k) for every selected cell (see the readings above). False for bad shifts/bases.
template <class Fn>
bool ForEachSelectedCell(const PointGrid& g, int shift_x, int shift_y, int base_x, int base_y, Fn fn)
{
  if (shift_x < 1 || shift_y < 1 || base_x < 0 || base_y < 0) return false;
  for (int r = base_x; r + 1 < g.Count(); r += shift_x)
    for (int k = base_y; k < CellCountInStrip(g, r); k += shift_y) fn(r, k);
  return true;
}

// Mean weight of cell (r,k) (corners as in GetCell), clamped to [0,1].
inline double CellWeight(const DoubleGrid* w, int r, int k)
{
  double sum = 0.0;
  int n = 0;
  for (const auto& o : kCellCorner)
  {
    const int i = r + o[0], j = k + o[1];
    if (!w || i >= w->Count() || j >= (*w)[i].Count()) continue;
    sum += (*w)[i][j];
    n++;
  }
  const double m = n > 0 ? sum / n : 0.0;
  return m < 0.0 ? 0.0 : (m > 1.0 ? 1.0 : m);
}

// Module index chosen by a weight in [0,1] out of n modules: round(w * (n - 1)).
inline int ModuleIndex(double w, int n)
{
  int i = (int)std::floor(w * (n - 1) + 0.5);
  return std::max(0, std::min(n - 1, i));
}

// The corners of a cell carried onto a surface: each corner's (u,v) is its closest point, and
// (s,t) in the cell maps to the surface point at the bilinear blend of the corners' (u,v).
struct CellOnSurface
{
  const ON_NurbsSurface* srf = nullptr;
  double u[4] = {0, 0, 0, 0}, v[4] = {0, 0, 0, 0};

  bool Set(const ON_NurbsSurface* s, const ON_3dPoint c[4])
  {
    srf = nullptr;
    if (!s || !s->IsValid()) return false;
    for (int i = 0; i < 4; i++)
      if (!s->GetClosestPoint(c[i], &u[i], &v[i])) return false;
    srf = s;
    return true;
  }
  void Param(double s, double t, double* pu, double* pv) const
  {
    *pu = Bilinear(u, s, t);
    *pv = Bilinear(v, s, t);
  }
  ON_3dPoint At(double s, double t) const
  {
    double a, b;
    Param(s, t, &a, &b);
    return srf->PointAt(a, b);
  }
};

// Maps knots affinely so that the domain d becomes [0,1].
inline void NormalizeKnots(std::vector<double>& knots, const ON_Interval& d)
{
  for (double& k : knots) k = (k - d.m_t[0]) / (d.m_t[1] - d.m_t[0]);
}

// For two sorted knot lists on [0,1]: the interior knots (inside (0,1)) that a lacks from b
// (to_a) and b lacks from a (to_b), multiplicities counted; values within 1e-10 are the same knot.
inline void KnotDifferences(const std::vector<double>& a, const std::vector<double>& b, std::vector<double>& to_a,
                            std::vector<double>& to_b)
{
  const double eps = 1e-10;
  std::vector<double> ka, kb;
  for (double k : a)
    if (k > eps && k < 1 - eps) ka.push_back(k);
  for (double k : b)
    if (k > eps && k < 1 - eps) kb.push_back(k);
  size_t i = 0, j = 0;
  while (i < ka.size() || j < kb.size())
  {
    if (j == kb.size() || (i < ka.size() && ka[i] < kb[j] - eps)) to_b.push_back(ka[i++]);
    else if (i == ka.size() || kb[j] < ka[i] - eps) to_a.push_back(kb[j++]);
    else i++, j++;
  }
}

// True when two knot lists match within 1e-10.
inline bool SameKnots(const std::vector<double>& a, const std::vector<double>& b)
{
  if (a.size() != b.size()) return false;
  for (size_t i = 0; i < a.size(); i++)
    if (std::fabs(a[i] - b[i]) > 1e-10) return false;
  return true;
}

// Morphed copy of a curve / surface / any geometry through a point map, within tol (see above).
// nullptr for invalid input or an unsupported type.
ON_NurbsCurve* MorphCurve(const ON_NurbsCurve& c, const PointMap& map, double tol);   // pt_morph2d.cpp
ON_NurbsSurface* MorphSurface(const ON_NurbsSurface& s, const PointMap& map, double tol);  // pt_morph3d.cpp
ON_Geometry* MorphGeometry(const ON_Geometry* g, const PointMap& map, double tol);     // pt_morph3d.cpp

// In-between of two curves at w (0 = a, 1 = b): curves of the same order are made compatible
// exactly (domains set to [0,1], each other's knots inserted) and their control points and weights
// blended; curves of different orders are sampled at the same fractions of their lengths, the
// samples blended and a cubic interpolated through them. nullptr for invalid input.
ON_NurbsCurve* TweenCurve(const ON_NurbsCurve& a, const ON_NurbsCurve& b, double w);  // pt_morph2d.cpp

}  // namespace pt
