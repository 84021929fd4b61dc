// PT_SDK: grid builders from a row of points (planar and polar extrusion), and the array grids
// (planar, polar), which extrude a row of points along a line. Output GRID rows are the copies of
// the input row, so the input points run along each row (item j = input point j).
#include "pt_grid.h"

using namespace pt;

namespace
{
// count points from p stepping dis along the unitized dir; false for an invalid point, count < 1
// or a zero direction.
bool LineRow(const ON_3dPoint* p, const ON_3dVector* dir, int count, double dis, PointRow& row)
{
  if (!p || !dir || !p->IsValid() || count < 1) return false;
  ON_3dVector d = *dir;
  if (!d.IsValid() || !d.Unitize()) return false;
  for (int j = 0; j < count; j++) row.Append(*p + d * (j * dis));
  return true;
}
}  // namespace

// Planar extrude: num rows; row k is the input row moved by k*dis along the unitized dir, so the
// input row is row 0 and the default 10 rows at distance 1 span 9 units. Unset input points stay
// Unset. Fails for no points, num < 1 or a zero/unset direction.
RH_C_FUNCTION bool PTC_GridByExtrudePlanar(int count, const ON_3dPoint* points, const ON_3dVector* dir, int num,
                                           double dis, PointGrid* grid)
{
  if (!grid || !points || !dir || count < 1 || num < 1) return false;
  ON_3dVector d = *dir;
  if (!d.IsValid() || !d.Unitize()) return false;

  grid->Empty();
  for (int k = 0; k < num; k++)
  {
    const ON_3dVector step = d * (k * dis);
    PointRow& row = grid->AppendNew();
    for (int j = 0; j < count; j++) row.Append(points[j].IsValid() ? points[j] + step : UnsetPoint());
  }
  return true;
}

// Polar extrude: row k is the input row rotated about the axis through base_pt along dir by
// k*angle, angle in degrees (as the polar components use), k = 0..num-1; row 0 is the input row.
// full_circle: the row count is recomputed from the angle (num is ignored, as in the managed polar
// grid builder): one row per step while the rotation stays below 360 degrees, so the circle closes
// without a duplicate of row 0 (angle 90 gives 4 rows at 0, 90, 180, 270).
// Fails for no points, num < 1 (without full_circle), a zero axis, or angle 0 with full_circle.
RH_C_FUNCTION bool PTC_GridByExtrudePolar(int count, const ON_3dPoint* points, const ON_3dPoint* base_pt,
                                          const ON_3dVector* dir, int num, double angle, bool full_circle,
                                          PointGrid* grid)
{
  if (!grid || !points || !base_pt || !dir || count < 1) return false;
  if (!base_pt->IsValid() || !std::isfinite(angle)) return false;
  ON_Xform probe;
  if (!RotationXform(0.0, *dir, *base_pt, probe)) return false;

  int rows = num;
  if (full_circle)
  {
    const double step = std::fabs(angle);
    if (!(step > 1e-9)) return false;
    rows = 0;
    while (rows * step < 360.0 - 1e-9) rows++;
  }
  if (rows < 1) return false;

  grid->Empty();
  for (int k = 0; k < rows; k++)
  {
    ON_Xform xf;
    RotationXform(DegreesToRadians(k * angle), *dir, *base_pt, xf);
    PointRow& row = grid->AppendNew();
    for (int j = 0; j < count; j++) row.Append(points[j].IsValid() ? xf * points[j] : UnsetPoint());
  }
  return true;
}

// Planar array: v_num rows of u_num points, point (i,j) = base + j*u_spacing*unit(u_dir) +
// i*v_spacing*unit(v_dir), as the managed planar grid: the row along u_dir extruded as above.
// Fails for a count < 1 or a zero direction.
RH_C_FUNCTION bool PTC_GridByArray(const ON_3dPoint* base_pt, int u_num, double u_spacing, const ON_3dVector* u_dir,
                                   int v_num, double v_spacing, const ON_3dVector* v_dir, PointGrid* grid)
{
  PointRow row;
  return LineRow(base_pt, u_dir, u_num, u_spacing, row) &&
         PTC_GridByExtrudePlanar(u_num, row.Array(), v_dir, v_num, v_spacing, grid);
}

// Polar array, as the managed polar grid: row 0 is r_num points from g_base_pt stepping r_dis along
// unit p_dir, extruded as above: row k is row 0 rotated by k*p_angle degrees about the axis through
// base_pt along axis, k = 0..p_num-1 (full_circle: p_num recomputed). Fails for r_num < 1, a zero
// p_dir, or where the polar extrude fails.
RH_C_FUNCTION bool PTC_GridByPolarArray(const ON_3dPoint* base_pt, const ON_3dPoint* g_base_pt, const ON_3dVector* axis,
                                        const ON_3dVector* p_dir, double r_dis, double p_angle, int r_num, int p_num,
                                        bool full_circle, PointGrid* grid)
{
  PointRow row;
  return LineRow(g_base_pt, p_dir, r_num, r_dis, row) &&
         PTC_GridByExtrudePolar(r_num, row.Array(), base_pt, axis, p_num, p_angle, full_circle, grid);
}
