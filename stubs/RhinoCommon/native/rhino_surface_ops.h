// Part of the stand-in for the CAD host's native geometry SDK: NURBS curve and surface operations
// beyond rhino_native.h (knot insertion, knot spans, iso-curves, sub-curves and sub-surfaces, curve
// joining).
#pragma once
#include "rhino_native.h"

#pragma GCC visibility push(default)

// Inserts the knot t once, keeping the curve's shape and parameterization. False when t is not
// strictly inside the domain or already has multiplicity = degree there.
bool RhCurveInsertKnot(ON_NurbsCurve& curve, double t);

// The same for a surface in direction dir (0 = u, 1 = v).
bool RhSurfaceInsertKnot(ON_NurbsSurface& surface, int dir, double t);

namespace rhc
{
// a, the distinct knots inside (a, b) in increasing order, and b: the pieces of [a, b] on which a
// curve or surface direction with these knots is a single polynomial (or rational).
std::vector<double> SpanBreaks(const std::vector<double>& knots, double a, double b);
}  // namespace rhc

namespace RhSrf
{
// The iso-curve at parameter c: dir 0 = the curve along u at v = c, dir 1 = along v at u = c.
// Exact (same degree, knots and weights as the surface in that direction); a c outside the domain
// gives the iso-curve of the extrapolated surface, as evaluation there does. Null when invalid.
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
