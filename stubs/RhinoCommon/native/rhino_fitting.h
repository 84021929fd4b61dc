// Part of the stand-in for the CAD host's native geometry SDK: NURBS surfaces from a grid of points
// (as control points, or interpolating them), second derivatives and curvature of a surface.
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

// Point and derivatives up to order 2 at (u,v): d[0]=S, d[1]=Su, d[2]=Sv, d[3]=Suu, d[4]=Suv, d[5]=Svv.
bool RhSurfaceEvaluate2(const ON_NurbsSurface& s, double u, double v, ON_3dVector d[6]);

// Gaussian and mean curvature at (u,v) (the mean curvature's sign follows the normal Su x Sv).
// False where the surface is singular (Su x Sv vanishes).
bool RhSurfaceCurvature(const ON_NurbsSurface& s, double u, double v, double* gaussian, double* mean);

#pragma GCC visibility pop
