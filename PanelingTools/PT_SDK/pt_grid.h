// PT_SDK: shared types and helpers for the paneling grid functions.
//
// Grid convention (used by every function of this library):
//   A grid is rows of points, native ON_ClassArray<ON_SimpleArray<ON_3dPoint>>.
//   Row i is tree branch i, item j of a row is column j. Rows may be ragged.
//   ON_3dPoint::UnsetPoint marks a hole.
//   A cell (r,k) is formed from rows r, r+1 and columns k, k+1, only up to the shorter of the
//   two rows; a cell with an Unset corner is skipped. Its corners run cyclically:
//   (r,k), (r,k+1), (r+1,k+1), (r+1,k).
#pragma once

#include "rhino_native.h"

#include <algorithm>
#include <set>
#include <utility>

namespace pt
{
typedef ON_SimpleArray<ON_3dPoint> PointRow;
typedef ON_ClassArray<PointRow> PointGrid;          // GRID handle, also the polyline array
typedef ON_SimpleArray<double> DoubleRow;
typedef ON_ClassArray<DoubleRow> DoubleGrid;        // weight grid handle
typedef ON_SimpleArray<const ON_Curve*> ConstCurveArray;
typedef ON_ClassArray<ConstCurveArray> CurveList;   // list of curve modules
typedef ON_SimpleArray<const ON_Geometry*> ConstGeometryArray;
typedef ON_ClassArray<ConstGeometryArray> GeometryList;  // list of geometry modules
typedef ON_SimpleArray<ON_Line> LineArray;
typedef ON_SimpleArray<ON_Mesh*> MeshArray;

// The hole marker (same value as ON_3dPoint::UnsetPoint, built here so no data symbol of the
// host library is needed).
inline ON_3dPoint UnsetPoint() { return ON_3dPoint(ON_UNSET_VALUE, ON_UNSET_VALUE, ON_UNSET_VALUE); }

inline int ColCount(const PointGrid& g, int row)
{
  return (row >= 0 && row < g.Count()) ? g[row].Count() : 0;
}

// Longest row length.
inline int MaxColCount(const PointGrid& g)
{
  int n = 0;
  for (int i = 0; i < g.Count(); i++) n = std::max(n, g[i].Count());
  return n;
}

// True when (row, col) exists in the grid and holds a valid (not Unset) point.
inline bool IsValidNode(const PointGrid& g, int row, int col)
{
  return row >= 0 && row < g.Count() && col >= 0 && col < g[row].Count() && g[row][col].IsValid();
}

// Number of cells between rows r and r+1 (columns up to the shorter row).
inline int CellCountInStrip(const PointGrid& g, int r)
{
  if (r < 0 || r + 1 >= g.Count()) return 0;
  int n = std::min(g[r].Count(), g[r + 1].Count());
  return n > 1 ? n - 1 : 0;
}

// Row and column offsets of a cell's corners from (r,k), in cyclic order.
const int kCellCorner[4][2] = {{0, 0}, {0, 1}, {1, 1}, {1, 0}};

// The four corners of cell (r,k) in cyclic order; false when the cell does not exist or one of
// its corners is Unset. A cell may span several rows and columns (corner offsets scaled).
inline bool GetCell(const PointGrid& g, int r, int k, ON_3dPoint c[4], int rows = 1, int cols = 1)
{
  if (r < 0 || k < 0 || r + rows >= g.Count() || k + cols >= std::min(g[r].Count(), g[r + rows].Count())) return false;
  bool ok = true;
  for (int i = 0; i < 4; i++)
  {
    c[i] = g[r + rows * kCellCorner[i][0]][k + cols * kCellCorner[i][1]];
    ok = ok && c[i].IsValid();
  }
  return ok;
}

// The average of a cell's four corners.
inline ON_3dPoint CellCentre(const ON_3dPoint c[4]) { return (c[0] + c[1] + c[2] + c[3]) * 0.25; }

// The bilinear blend at (s,t) of four values at the unit square's corners (0,0), (1,0), (1,1),
// (0,1), as a cell's corners in cyclic order take them (s along a row, t across the rows).
template <class T>
inline T Bilinear(const T c[4], double s, double t)
{
  return c[0] * ((1 - s) * (1 - t)) + c[1] * (s * (1 - t)) + c[2] * (s * t) + c[3] * ((1 - s) * t);
}

// A point in a surface's parameter plane.
struct UV
{
  double u = 0, v = 0;
  UV operator+(const UV& o) const { return {u + o.u, v + o.v}; }
  UV operator*(double f) const { return {u * f, v * f}; }
};

// Makes a weight grid of the same shape as the point grid, every value set to v.
inline void ShapeWeights(const PointGrid& g, DoubleGrid& w, double v)
{
  w.Empty();
  for (int i = 0; i < g.Count(); i++)
  {
    DoubleRow& row = w.AppendNew();
    row.m_a.assign(g[i].Count(), v);
  }
}

// A node of one of several grids: (grid, row, col). Used to key wires so each shared edge is
// emitted once.
struct NodeId
{
  int grid, row, col;
  bool operator<(const NodeId& o) const
  {
    if (grid != o.grid) return grid < o.grid;
    if (row != o.row) return row < o.row;
    return col < o.col;
  }
  bool operator==(const NodeId& o) const { return grid == o.grid && row == o.row && col == o.col; }
};

// Collects wires between grid nodes, each undirected edge once, in first-seen order.
class WireSet
{
public:
  explicit WireSet(LineArray* out) : m_out(out) {}
  // Adds the line a->b unless the same edge (either direction) was added before, or a == b.
  void Add(const NodeId& a, const NodeId& b, const ON_3dPoint& pa, const ON_3dPoint& pb)
  {
    if (a == b) return;
    std::pair<NodeId, NodeId> key = (a < b) ? std::make_pair(a, b) : std::make_pair(b, a);
    if (!m_seen.insert(key).second) return;
    if (m_out) m_out->Append(ON_Line(pa, pb));
  }

private:
  LineArray* m_out;
  std::set<std::pair<NodeId, NodeId>> m_seen;
};

// Rotation by angle (radians) about the axis through base along dir (dir need not be unit).
// Returns false for a zero axis.
inline bool RotationXform(double angle, const ON_3dVector& dir, const ON_3dPoint& base, ON_Xform& xf)
{
  ON_3dVector a = dir;
  if (!a.IsValid() || !a.Unitize()) return false;
  const double c = std::cos(angle), s = std::sin(angle), t = 1.0 - c;
  const double x = a.x, y = a.y, z = a.z;
  double r[3][3] = {{t * x * x + c, t * x * y - s * z, t * x * z + s * y},
                    {t * x * y + s * z, t * y * y + c, t * y * z - s * x},
                    {t * x * z - s * y, t * y * z + s * x, t * z * z + c}};
  xf = ON_Xform();
  for (int i = 0; i < 3; i++)
  {
    for (int j = 0; j < 3; j++) xf.m_xform[i][j] = r[i][j];
    // translation keeps base fixed: T = base - R*base
    xf.m_xform[i][3] = (i == 0 ? base.x : i == 1 ? base.y : base.z) -
                       (r[i][0] * base.x + r[i][1] * base.y + r[i][2] * base.z);
  }
  return true;
}

// A new brep holding the faces (it owns them); null, the faces deleted, when one of them is null.
inline ON_Brep* BrepOf(const std::vector<ON_NurbsSurface*>& faces)
{
  ON_Brep* b = new ON_Brep();
  b->m_F = faces;
  if (std::find(faces.begin(), faces.end(), nullptr) == faces.end()) return b;
  delete b;
  return nullptr;
}

const double kPi = 3.14159265358979323846;

inline double DegreesToRadians(double d) { return d * kPi / 180.0; }

// Chord walks on a curve (pt_curves.cpp), shared by the curve and surface divisions.
// Root of |C(x) - P| = d between lo (closer than d) and hi (not closer).
double ChordRoot(const ON_Curve& c, const ON_3dPoint& P, double d, double lo, double hi);
// Chord divisions from parameter u toward the curve end (dir = +1) or start (dir = -1), u itself
// not included, in walking order: each the first parameter where the distance from the one before
// reaches d; when the rest of the curve stays closer, its end counts if it is within tol of d.
// False past a million divisions.
bool ChordWalk(const ON_Curve& c, double u, double d, double tol, int dir, std::vector<double>& out);

}  // namespace pt
