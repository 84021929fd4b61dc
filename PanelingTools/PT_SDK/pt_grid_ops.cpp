// PT_SDK: grid-only operations (no geometry kernel). Each works in place on a GRID handle
// (ON_ClassArray<ON_SimpleArray<ON_3dPoint>>*, row i = branch i, item j = column j, Unset = hole).
#include "pt_grid.h"

using namespace pt;

// Reverses the grid directions. u_reverse reverses the row order (the i index: the component's
// I_Reverse), v_reverse reverses the points of every row (the j index: J_Reverse).
// Rows A=(a0,a1,a2), B=(b0,b1,b2): u_reverse gives B,A; v_reverse gives (a2,a1,a0),(b2,b1,b0).
RH_C_FUNCTION bool PTC_GridDir(PointGrid* grid, bool u_reverse, bool v_reverse)
{
  if (!grid || grid->Count() < 1) return false;
  if (u_reverse) grid->Reverse();
  if (v_reverse)
    for (int i = 0; i < grid->Count(); i++) (*grid)[i].Reverse();
  return true;
}

// Removes null rows and null columns. A row is null when it is empty or all its points are Unset.
// A column j is null when every row long enough to have an item j holds Unset there; it is removed
// from every row that has it. Partly null rows and columns are kept (their holes stay Unset).
// Ragged rows stay ragged. An empty result is a failure.
RH_C_FUNCTION bool PTC_CleanGrid(PointGrid* grid)
{
  if (!grid) return false;

  PointGrid rows;
  for (int i = 0; i < grid->Count(); i++)
  {
    const PointRow& row = (*grid)[i];
    bool any = false;
    for (int j = 0; j < row.Count() && !any; j++) any = row[j].IsValid();
    if (any) rows.Append(row);
  }

  const int cols = MaxColCount(rows);
  std::vector<bool> keep(cols, false);
  for (int i = 0; i < rows.Count(); i++)
    for (int j = 0; j < rows[i].Count(); j++)
      if (rows[i][j].IsValid()) keep[j] = true;

  PointGrid out;
  for (int i = 0; i < rows.Count(); i++)
  {
    PointRow& dst = out.AppendNew();
    for (int j = 0; j < rows[i].Count(); j++)
      if (keep[j]) dst.Append(rows[i][j]);
  }

  if (out.Count() < 1) return false;
  grid->m_a.swap(out.m_a);
  return true;
}

// Makes all rows the same length by padding the shorter rows at their end with Unset points up to
// the longest row (no point is dropped, and column j stays column j). Returns the column count;
// 0 when the grid is empty or has no points (failure).
RH_C_FUNCTION int PTC_SquareTheGrid(PointGrid* grid)
{
  if (!grid || grid->Count() < 1) return 0;
  const int cols = MaxColCount(*grid);
  if (cols < 1) return 0;
  const ON_3dPoint unset = UnsetPoint();
  for (int i = 0; i < grid->Count(); i++)
  {
    PointRow& row = (*grid)[i];
    while (row.Count() < cols) row.Append(unset);
  }
  return cols;
}

// Converts a rectangular grid into a diamond grid whose ordinary cells (rows r, r+1, columns k,
// k+1) are diamonds. Construction: the grid points plus the centre of every valid cell (average of
// its 4 corners) are re-indexed along the diagonals:
//   grid point (i,j)        -> row i+j,   column j-i+(n-1)
//   centre of cell (i,j)    -> row i+j+1, column j-i+(n-1)
// with n = input row count. Row a of the result therefore runs along the input diagonal i+j=a,
// alternating grid points and cell centres, padded with Unset in front (trailing Unset trimmed).
// Each diamond cell of the result joins the two ends of one interior edge of the input with the
// centres of the two cells beside it; edges on the boundary lack one centre, so their diamonds
// have an Unset corner and are skipped like any hole. Fails for a grid without any valid cell.
RH_C_FUNCTION bool PTC_ConvertToDiamondGrid(PointGrid* grid)
{
  if (!grid || grid->Count() < 2) return false;
  const int n = grid->Count();
  const int m = MaxColCount(*grid);
  if (m < 2) return false;

  const int size = n + m - 1;
  const ON_3dPoint unset = UnsetPoint();
  PointGrid out;
  for (int a = 0; a < size; a++) out.AppendNew().m_a.assign(size, unset);

  for (int i = 0; i < n; i++)
    for (int j = 0; j < (*grid)[i].Count(); j++)
      if ((*grid)[i][j].IsValid()) out[i + j][j - i + n - 1] = (*grid)[i][j];

  int centres = 0;
  for (int r = 0; r + 1 < n; r++)
  {
    for (int k = 0; k < CellCountInStrip(*grid, r); k++)
    {
      ON_3dPoint c[4];
      if (!GetCell(*grid, r, k, c)) continue;
      out[r + k + 1][k - r + n - 1] = CellCentre(c);
      centres++;
    }
  }
  if (centres < 1) return false;

  for (int a = 0; a < out.Count(); a++)
  {
    PointRow& row = out[a];
    while (row.Count() > 0 && !row.m_a.back().IsValid()) row.m_a.pop_back();
  }
  grid->m_a.swap(out.m_a);
  return true;
}

// Wraps (closes) the grid in one direction.
//   direction 0 ("x"): along each row (the j index) - every row is rotated so that item `start`
//                      comes first, then its first `overlap` items are repeated at its end.
//   direction 1 ("y"): across the rows (the i index) - the row order is rotated so that row
//                      `start` comes first, then the first `overlap` rows are repeated at the end.
// `start` is the seam: it counts modulo the length (negative values count from the end), so
// start 0 keeps the order. Example: a ring row p0..p3 with overlap 1, start 0 gives p0..p3,p0.
// An overlap larger than the length keeps wrapping around; 0 only moves the seam. Fails for a
// direction other than 0 or 1, or a negative overlap.
RH_C_FUNCTION bool PTC_CloseGrid(PointGrid* grid, int direction, int overlap, int start)
{
  if (!grid || grid->Count() < 1 || overlap < 0) return false;
  if (direction != 0 && direction != 1) return false;

  if (direction == 0)
  {
    for (int i = 0; i < grid->Count(); i++)
    {
      PointRow& row = (*grid)[i];
      const int len = row.Count();
      if (len < 1) continue;
      const int s = ((start % len) + len) % len;
      std::vector<ON_3dPoint> v;
      v.reserve(len + overlap);
      for (int k = 0; k < len + overlap; k++) v.push_back(row[(s + k) % len]);
      row.m_a.swap(v);
    }
  }
  else
  {
    const int len = grid->Count();
    const int s = ((start % len) + len) % len;
    std::vector<PointRow> v;
    v.reserve(len + overlap);
    for (int k = 0; k < len + overlap; k++) v.push_back((*grid)[(s + k) % len]);
    grid->m_a.swap(v);
  }
  return true;
}
