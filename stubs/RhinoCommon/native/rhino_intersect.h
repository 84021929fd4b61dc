// Part of the stand-in for the CAD host's native geometry SDK: curve-curve intersection.
#pragma once
#include "rhino_native.h"

#pragma GCC visibility push(default)

// Points where curves a and b meet within tol (closest approach no farther apart than tol), sorted
// by parameter on a; each point is the one on a. ta / tb, when given, receive the parameters on a
// and b. Hits closer than tol to each other are one hit, so an overlap gives a few points along it.
// False only for invalid input; no intersection is true with nothing appended.
bool ON_IntersectCurves(const ON_Curve& a, const ON_Curve& b, double tol, ON_SimpleArray<ON_3dPoint>& points,
                        ON_SimpleArray<double>* ta = nullptr, ON_SimpleArray<double>* tb = nullptr);

#pragma GCC visibility pop
