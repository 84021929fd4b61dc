// Part of the stand-in for the CAD host's native geometry SDK: NURBS curves and surfaces through
// points (global interpolation), surfaces with a grid of control points, and surface curvature.
// Point (i,j) of a grid given here is at index i * v_count + j, i along u (as ON_NurbsSurface::CV).
#pragma once
#include "rhino_native.h"

#pragma GCC visibility push(default)

// Non-rational surface with the points as control points, clamped uniform knots; degrees lowered
// to count - 1 when there are too few points. Null when a count is below 2. Made with `new`.
ON_NurbsSurface* RhSurfaceFromControlPoints(const ON_3dPoint* pts, int u_count, int v_count, int u_degree,
                                            int v_degree);

// Non-rational surface through the points (global interpolation): parameters by chord length
// averaged over the grid lines of each direction, domain [0,1] x [0,1], knots by averaging the
// parameters; degrees lowered to count - 1. Null when a count is below 2, a point is not valid or
// the parameters of a direction do not increase. Made with `new`.
ON_NurbsSurface* RhSurfaceThroughPoints(const ON_3dPoint* pts, int u_count, int v_count, int u_degree,
                                        int v_degree);

// A new non-rational curve of the given degree (lowered to count - 1 when needed) through the
// points: global interpolation at chord-length parameters (uniform when all points coincide),
// knots by averaging, domain [0,1]. nullptr for fewer than 2 points, a degree below 1 or
// consecutive points that coincide.
ON_NurbsCurve* RhCurveInterpolate(const ON_3dPoint* points, int count, int degree);

// Gaussian and mean curvature at (u,v) (the mean curvature's sign follows the normal Su x Sv).
// False where the surface is singular (Su x Sv vanishes).
bool RhSurfaceCurvature(const ON_NurbsSurface& s, double u, double v, double* gaussian, double* mean);

#pragma GCC visibility pop
