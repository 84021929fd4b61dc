// PT_SDK: cells, wires and meshes from grids (2D cells, connection patterns, 3D boxes between two
// grids). Cells follow the convention in pt_grid.h: rows r, r+1, columns k, k+1 up to the shorter
// row, corners (r,k), (r,k+1), (r+1,k+1), (r+1,k), cells with an Unset corner skipped, cells in
// row-major order (r outer, k inner). Wires are lines between grid nodes, each shared edge once,
// in the order the cells first reach them.
#include "pt_grid.h"

using namespace pt;

namespace
{
// Builds a mesh from one polygon: Unset points and consecutive repeats are dropped, as is a
// closing point equal to the first; 3 points give one triangle, 4 one quad, more a fan of
// triangles around the first point. Fewer than 3 distinct points give an empty mesh, so that the
// output stays aligned one mesh per polygon.
ON_Mesh* MeshFromPolygon(const PointRow& polygon)
{
  const double tol = ON_ZERO_TOLERANCE;
  std::vector<ON_3dPoint> p;
  for (int i = 0; i < polygon.Count(); i++)
  {
    const ON_3dPoint& q = polygon[i];
    if (!q.IsValid()) continue;
    if (!p.empty() && p.back().DistanceTo(q) <= tol) continue;
    p.push_back(q);
  }
  while (p.size() > 1 && p.front().DistanceTo(p.back()) <= tol) p.pop_back();

  ON_Mesh* mesh = new ON_Mesh();
  const int n = (int)p.size();
  if (n < 3) return mesh;
  for (int i = 0; i < n; i++) mesh->AddVertex(p[i]);
  if (n == 3)
    mesh->AddTriangle(0, 1, 2);
  else if (n == 4)
    mesh->AddQuad(0, 1, 2, 3);
  else
    for (int i = 1; i + 1 < n; i++) mesh->AddTriangle(0, i, i + 1);
  return mesh;
}

// Signed volume of a closed mesh (positive when its faces point outwards).
double SignedVolume(const ON_Mesh& m)
{
  double v = 0.0;
  for (int f = 0; f < m.FaceCount(); f++)
  {
    const ON_MeshFace& face = m.m_F[f];
    const int count = face.IsTriangle() ? 3 : 4;
    const ON_3dPoint& a = m.m_V[face.vi[0]];
    for (int k = 1; k + 1 < count; k++)
    {
      const ON_3dPoint& b = m.m_V[face.vi[k]];
      const ON_3dPoint& c = m.m_V[face.vi[k + 1]];
      v += ON_3dVector(a.x, a.y, a.z) * ON_CrossProduct(ON_3dVector(b.x, b.y, b.z), ON_3dVector(c.x, c.y, c.z));
    }
  }
  return v / 6.0;
}

// A pattern point of a connection string: row offset, column offset, grid index.
struct PatternNode
{
  int di, dj, g;
};

// Shared body of the 2D and 3D connection-string paneling. For every base node (i0, j0), i0 = 0,
// shift_x, 2*shift_x ... over the rows and j0 = 0, shift_y ... over the columns, pattern point k
// maps to node (i0 + di, j0 + dj) of grid g. When every mapped node exists and is valid, the node
// sequence becomes one cell (an open polyline; closed only when the pattern repeats its first
// point) and the lines between consecutive nodes become wires. Base nodes whose pattern leaves the
// grid or reaches a hole are skipped.
void ConnectorCells(const PointGrid* const* grids, int grid_count, const std::vector<PatternNode>& pattern,
                    int shift_x, int shift_y, LineArray* wires, PointGrid* cells)
{
  int rows = 0, cols = 0;
  for (int g = 0; g < grid_count; g++)
  {
    rows = std::max(rows, grids[g]->Count());
    cols = std::max(cols, MaxColCount(*grids[g]));
  }

  WireSet wire_set(wires);
  const int n = (int)pattern.size();
  std::vector<NodeId> ids(n);
  std::vector<ON_3dPoint> pts(n);
  for (int i0 = 0; i0 < rows; i0 += shift_x)
  {
    for (int j0 = 0; j0 < cols; j0 += shift_y)
    {
      bool ok = true;
      for (int k = 0; k < n && ok; k++)
      {
        const PatternNode& pn = pattern[k];
        ids[k] = NodeId{pn.g, i0 + pn.di, j0 + pn.dj};
        ok = IsValidNode(*grids[pn.g], ids[k].row, ids[k].col);
        if (ok) pts[k] = (*grids[pn.g])[ids[k].row][ids[k].col];
      }
      if (!ok) continue;
      if (cells) cells->AppendNew().m_a = pts;
      for (int k = 0; k + 1 < n; k++) wire_set.Add(ids[k], ids[k + 1], pts[k], pts[k + 1]);
    }
  }
}

bool ReadPattern(int count_x, const int* x_list, int count_y, const int* y_list, int count_z, const int* z_list,
                 int grid_count, std::vector<PatternNode>& pattern)
{
  if (count_x < 1 || !x_list || !y_list || count_y != count_x) return false;
  if (z_list && count_z != count_x) return false;
  pattern.resize(count_x);
  for (int k = 0; k < count_x; k++)
  {
    PatternNode& pn = pattern[k];
    pn.di = x_list[k];
    pn.dj = y_list[k];
    pn.g = z_list ? z_list[k] : 0;
    if (pn.g < 0 || pn.g >= grid_count) return false;
  }
  return true;
}
}  // namespace

// One mesh per input polyline, in the same order (see MeshFromPolygon). The meshes are new heap
// objects whose ownership passes to the caller. An empty polyline list succeeds with no meshes.
RH_C_FUNCTION bool PT_CalcMeshes2(const PointGrid* polylines, MeshArray* meshes)
{
  if (!polylines || !meshes) return false;
  for (int i = 0; i < polylines->Count(); i++) meshes->Append(MeshFromPolygon((*polylines)[i]));
  return true;
}

// Cells and wires of a grid. cells gets one entry per cell: its 4 corners in cyclic order
// (r,k), (r,k+1), (r+1,k+1), (r+1,k), not closed. wires gets the edges of those cells, each shared
// edge once. Fails for a grid with fewer than 2 rows; a grid whose cells are all holes succeeds
// with empty outputs.
RH_C_FUNCTION bool PTC_BoxPaneling(const PointGrid* grid, LineArray* wires, PointGrid* cells)
{
  if (!grid || grid->Count() < 2) return false;

  WireSet wire_set(wires);
  for (int r = 0; r + 1 < grid->Count(); r++)
  {
    for (int k = 0; k < CellCountInStrip(*grid, r); k++)
    {
      ON_3dPoint c[4];
      if (!GetCell(*grid, r, k, c)) continue;
      NodeId id[4];
      for (int q = 0; q < 4; q++) id[q] = NodeId{0, r + kCellCorner[q][0], k + kCellCorner[q][1]};
      if (cells) cells->AppendNew().Append(4, c);
      for (int e = 0; e < 4; e++) wire_set.Add(id[e], id[(e + 1) % 4], c[e], c[(e + 1) % 4]);
    }
  }
  return true;
}

// Connection-string paneling of one grid. Pattern point k is the offset (x_list[k], y_list[k]):
// x = row offset (i), y = column offset (j), either may be negative. The base node steps shift_x
// rows and shift_y columns. line_faces gets one open polyline (point list) per placed pattern,
// line_edges the lines between consecutive pattern points (each shared line once, zero-length
// steps skipped).
// Example: "(0,0)(0,1)(1,1)(0,0)" gives the triangle p(i,j), p(i,j+1), p(i+1,j+1), p(i,j).
// Fails for an empty grid, shifts < 1, or an empty or unequal-length pattern; a pattern that fits
// nowhere succeeds with empty outputs.
RH_C_FUNCTION bool PTC_ConnectorPaneling(const PointGrid* grid, bool bCalcEdges, LineArray* line_edges,
                                         bool bCalcFaces, PointGrid* line_faces, int shift_x, int shift_y,
                                         int count_x, const int* x_list, int count_y, const int* y_list)
{
  if (!grid || grid->Count() < 1 || shift_x < 1 || shift_y < 1) return false;
  std::vector<PatternNode> pattern;
  if (!ReadPattern(count_x, x_list, count_y, y_list, 0, nullptr, 1, pattern)) return false;
  const PointGrid* grids[1] = {grid};
  ConnectorCells(grids, 1, pattern, shift_x, shift_y, bCalcEdges ? line_edges : nullptr,
                 bCalcFaces ? line_faces : nullptr);
  return true;
}

// 3D cells (boxes) between two grids: grid1 is the bottom, grid2 the top. Cell (r,k) exists when
// both grids have cell (r,k) with all 8 corners valid. Outputs per box, in row-major order:
//   cells:  its 8 vertices - the bottom corners (r,k), (r,k+1), (r+1,k+1), (r+1,k) from grid1, then
//           the same corners from grid2;
//   meshes: a closed box mesh of those 8 vertices and 6 quads, faces turned outwards;
//   wires:  its 12 edges (4 bottom, 4 top, 4 vertical), each edge shared by two boxes once.
// Fails when either grid has fewer than 2 rows; boxes all skipped for holes give empty outputs.
RH_C_FUNCTION bool PTC_Box3DPaneling(const PointGrid* grid1, const PointGrid* grid2, LineArray* wires,
                                     PointGrid* cells, MeshArray* meshes)
{
  if (!grid1 || !grid2 || grid1->Count() < 2 || grid2->Count() < 2) return false;

  static const int kFaces[6][4] = {{0, 3, 2, 1}, {4, 5, 6, 7}, {0, 1, 5, 4},
                                   {1, 2, 6, 5}, {2, 3, 7, 6}, {3, 0, 4, 7}};
  static const int kEdges[12][2] = {{0, 1}, {1, 2}, {2, 3}, {3, 0}, {4, 5}, {5, 6},
                                    {6, 7}, {7, 4}, {0, 4}, {1, 5}, {2, 6}, {3, 7}};

  WireSet wire_set(wires);
  const int strips = std::min(grid1->Count(), grid2->Count()) - 1;
  for (int r = 0; r < strips; r++)
  {
    const int n = std::min(CellCountInStrip(*grid1, r), CellCountInStrip(*grid2, r));
    for (int k = 0; k < n; k++)
    {
      ON_3dPoint v[8];
      if (!GetCell(*grid1, r, k, v) || !GetCell(*grid2, r, k, v + 4)) continue;
      NodeId id[8];
      for (int q = 0; q < 8; q++) id[q] = NodeId{q / 4, r + kCellCorner[q % 4][0], k + kCellCorner[q % 4][1]};

      if (cells) cells->AppendNew().Append(8, v);
      for (int e = 0; e < 12; e++)
        wire_set.Add(id[kEdges[e][0]], id[kEdges[e][1]], v[kEdges[e][0]], v[kEdges[e][1]]);
      if (meshes)
      {
        ON_Mesh* box = new ON_Mesh();
        for (int q = 0; q < 8; q++) box->AddVertex(v[q]);
        for (int f = 0; f < 6; f++) box->AddQuad(kFaces[f][0], kFaces[f][1], kFaces[f][2], kFaces[f][3]);
        if (SignedVolume(*box) < 0.0)
          for (int f = 0; f < box->FaceCount(); f++) std::swap(box->m_F[f].vi[1], box->m_F[f].vi[3]);
        meshes->Append(box);
      }
    }
  }
  return true;
}

// Connection-string paneling between two grids. Pattern point k is (x_list[k], y_list[k],
// z_list[k]): row offset i, column offset j, and the grid it lies on - 0 = grid0 (bottom), 1 = grid1
// (top). Otherwise as PTC_ConnectorPaneling; the two grids' rows and columns are indexed together.
// Example: "(0,0,0)(0,1,1)(1,1,1)(0,0,0)" gives triangles from p0(i,j) up to p1(i,j+1), p1(i+1,j+1)
// and back. Fails also for unequal list lengths or a grid index other than 0 or 1.
RH_C_FUNCTION bool PTC_Connector3DPaneling(const PointGrid* grid0, const PointGrid* grid1, bool bCalcEdges,
                                           LineArray* line_edges, bool bCalcFaces, PointGrid* line_faces,
                                           int shift_x, int shift_y, int count_x, const int* x_list, int count_y,
                                           const int* y_list, int count_z, const int* z_list)
{
  if (!grid0 || !grid1 || grid0->Count() < 1 || grid1->Count() < 1 || shift_x < 1 || shift_y < 1) return false;
  if (!z_list) return false;
  std::vector<PatternNode> pattern;
  if (!ReadPattern(count_x, x_list, count_y, y_list, count_z, z_list, 2, pattern)) return false;
  const PointGrid* grids[2] = {grid0, grid1};
  ConnectorCells(grids, 2, pattern, shift_x, shift_y, bCalcEdges ? line_edges : nullptr,
                 bCalcFaces ? line_faces : nullptr);
  return true;
}
