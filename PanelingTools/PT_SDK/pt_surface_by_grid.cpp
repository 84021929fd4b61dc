// PT_SDK: a NURBS surface from a paneling grid.
#include "pt_grid.h"
#include "rhino_fitting.h"

using namespace pt;

// Returns a new ON_NurbsSurface (ownership passes to the caller) made from a grid of rows of equal
// length: through = false uses the grid points as control points (clamped uniform knots),
// through = true interpolates them (chord-length parameters); degree 3 each way, lowered to
// count - 1 for a direction with fewer than 4 points (2 points: degree 1, i.e. ruled that way).
// u runs along a row (column index j), v across the rows (row index i), as in the grid builders;
// so a grid whose rows go +x and follow each other +y gets the normal +z.
// Null for a null or ragged grid, fewer than 2 rows or columns, an Unset point, or (through) a
// direction in which the points do not advance.
RH_C_FUNCTION ON_NurbsSurface* PTC_SurfaceByGrid(const PointGrid* grid, bool through)
{
  if (!grid) return nullptr;
  const int rows = grid->Count();
  if (rows < 2) return nullptr;
  const int cols = (*grid)[0].Count();
  if (cols < 2) return nullptr;
  std::vector<ON_3dPoint> pts(rows * cols);
  for (int i = 0; i < rows; i++)
  {
    if ((*grid)[i].Count() != cols) return nullptr;
    for (int j = 0; j < cols; j++)
    {
      if (!(*grid)[i][j].IsValid()) return nullptr;
      pts[j * rows + i] = (*grid)[i][j];
    }
  }
  return through ? RhSurfaceThroughPoints(pts.data(), cols, rows, 3, 3)
                 : RhSurfaceFromControlPoints(pts.data(), cols, rows, 3, 3);
}
