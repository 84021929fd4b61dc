// PT_SDK: grid builders from a row of points (planar and polar extrusion). Output GRID rows are
// the copies of the input row, so the input points run along each row (item j = input point j).
#include "pt_grid.h"

using namespace pt;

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
