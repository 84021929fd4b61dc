// PT_SDK: weights of grid nodes from attractors (no surface involved).
#include "pt_grid.h"

#include <limits>

using namespace pt;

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

  // distance of every node to its nearest attractor (negative = hole)
  DoubleGrid dist;
  ShapeWeights(*in_grid, dist, -1.0);
  double d_near = std::numeric_limits<double>::max(), d_far = -1.0;
  for (int i = 0; i < in_grid->Count(); i++)
  {
    for (int j = 0; j < (*in_grid)[i].Count(); j++)
    {
      const ON_3dPoint& p = (*in_grid)[i][j];
      if (!p.IsValid()) continue;
      double d = std::numeric_limits<double>::max();
      for (const ON_3dPoint& a : atts) d = std::min(d, p.DistanceTo(a));
      dist[i][j] = d;
      d_near = std::min(d_near, d);
      d_far = std::max(d_far, d);
    }
  }
  if (d_far < 0.0) return false;

  const double range = d_far - d_near;
  ShapeWeights(*in_grid, *weight_grid, 0.0);
  for (int i = 0; i < dist.Count(); i++)
  {
    for (int j = 0; j < dist[i].Count(); j++)
    {
      const double d = dist[i][j];
      if (d < 0.0) continue;
      const double t = range > 0.0 ? (d - d_near) / range : 0.0;
      (*weight_grid)[i][j] = dis_max - t * (dis_max - dis_min);
    }
  }
  return true;
}
