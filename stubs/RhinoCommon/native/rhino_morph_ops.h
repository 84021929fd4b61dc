// Part of the stand-in for the CAD host's native geometry SDK: the few NURBS operations the morph
// functions of PT_SDK need beyond rhino_native.h (knot insertion, a curve through points).
#pragma once
#include "rhino_native.h"

#pragma GCC visibility push(default)

// Inserts the knot t once, keeping the curve's shape and parameterization. False when t is not
// strictly inside the domain or already has multiplicity = degree there.
bool RhCurveInsertKnot(ON_NurbsCurve& curve, double t);

// The same for a surface in direction dir (0 = u, 1 = v).
bool RhSurfaceInsertKnot(ON_NurbsSurface& surface, int dir, double t);

// A new non-rational curve of the given degree (lowered to count - 1 when needed) through the
// points: global interpolation at chord-length parameters, clamped knots by averaging, domain
// [0,1]. nullptr for fewer than 2 points or a degree below 1.
ON_NurbsCurve* RhCurveInterpolate(const ON_3dPoint* points, int count, int degree);

#pragma GCC visibility pop
