// Part of the stand-in for the CAD host's native geometry SDK: the surface, curve and brep
// operations that panel borders, faces and edges on surfaces need (closest points on breps, a
// line meeting a brep, iso-curves, sub-curves and sub-surfaces by knot insertion, curve joining).
#pragma once
#include "rhino_native.h"

#pragma GCC visibility push(default)

namespace RhSrf
{
// Closest point to p on any face of the brep: the face index, its (u,v) and the point.
// False for an invalid point or a brep without valid faces.
bool BrepClosestPoint(const ON_Brep& brep, const ON_3dPoint& p, int* face, double* u, double* v, ON_3dPoint* q);

// Closest point to p on the surface found by a local search from (*u,*v), which it updates.
bool ClosestPointNear(const ON_NurbsSurface& s, const ON_3dPoint& p, double* u, double* v);

// Where the line through p along dir meets the brep: of the points found within tol of the line,
// the one nearest to p. False when the line misses every face.
bool BrepLineHit(const ON_Brep& brep, const ON_3dPoint& p, const ON_3dVector& dir, double tol, int* face,
                 double* u, double* v, ON_3dPoint* hit);

// The iso-curve at parameter c: dir 0 = the curve along u at v = c, dir 1 = along v at u = c.
// Exact (same degree, knots and weights as the surface in that direction). Null when invalid.
ON_NurbsCurve* IsoCurve(const ON_NurbsSurface& s, int dir, double c);

// The part of the curve from t0 to t1 (reversed when t0 > t1), clamped at both ends; the
// parameters are clipped to the domain. Null when the part is empty.
ON_NurbsCurve* SubCurve(const ON_NurbsCurve& c, double t0, double t1);

// Reverses the curve's direction in place (domain [-t1, -t0]).
void ReverseCurve(ON_NurbsCurve& c);

// The part of the surface over u x v (each clipped to the domain), clamped on all sides.
// Null when either interval is empty.
ON_NurbsSurface* SubSurface(const ON_NurbsSurface& s, ON_Interval u, ON_Interval v);

// Joins the curves in order, each starting where the previous one ends (within tol), into one
// curve of the highest degree among them (lower-degree ones are raised; joints are C0). When the
// last end meets the first start within tol, the result is closed exactly. Null on a gap.
ON_NurbsCurve* JoinCurves(const ON_NurbsCurve* const* curves, int count, double tol);
}  // namespace RhSrf

#pragma GCC visibility pop
