// Part of the stand-in for the CAD host's native geometry SDK: brep queries (closest point with the
// face normal, a line meeting the brep, solid test, point containment, point over a face).
#pragma once
#include "rhino_native.h"

#pragma GCC visibility push(default)

// A point on a brep face: the face index, its surface parameters, the point and the face's unit
// normal there (Su x Sv, so the face's orientation is kept).
struct RhBrepPoint
{
  int face = -1;
  double u = 0, v = 0;
  ON_3dPoint point;
  ON_3dVector normal;
};

// The brep point closest to p (over all faces). False for a null/invalid brep or an unset p.
bool RhBrepClosestPoint(const ON_Brep* brep, const ON_3dPoint& p, RhBrepPoint* out);

// Where the line through p along dir meets the brep: of the points found within tol of the line,
// the one nearest to p. False for a null brep or when the line misses every face.
bool RhBrepLineHit(const ON_Brep* brep, const ON_3dPoint& p, const ON_3dVector& dir, double tol, RhBrepPoint* hit);

// True when the brep is closed: every face edge that is not collapsed to a point lies, within tol,
// on another face edge (of another face, or the opposite edge of the same face, as on a seam).
bool RhBrepIsSolid(const ON_Brep* brep, double tol);

// Containment in a closed brep whose face normals point outward (as the host keeps its solids):
// true when p is inside or within tol of the boundary. Only meaningful when RhBrepIsSolid.
bool RhBrepIsPointInside(const ON_Brep* brep, const ON_3dPoint& p, double tol);

// True when p lies over a face of the brep: its closest face point is reached along the face normal
// (the offset has no component along the face beyond tol), so p projects onto the face region.
// Points within tol of the brep count as over it.
bool RhBrepPointOverFace(const ON_Brep* brep, const ON_3dPoint& p, double tol);

#pragma GCC visibility pop
