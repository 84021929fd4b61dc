// PT_SDK: edges laid on a brep, shared by PTC_CalcEdges (pt_edges.cpp) and the panel borders and
// faces (pt_panels.cpp).
//
// Edge kinds are the managed PullMode values plus the two the callers pass directly:
//   0 straight (the line itself, no brep needed), 1 pull (PullMode.Pull), 2 iso (PullMode.Iso),
//   3 shortest path (PullMode.Bridge), 4 projection along a direction (CalculateProjectedEdges).
// The panel shape input "0=Straight, 1=Pull, 2=Iso, 3=Short" uses the same numbers.
#pragma once

#include "pt_grid.h"
#include "rhino_brep_ops.h"
#include "rhino_surface_ops.h"

#include <functional>
#include <vector>

namespace pt
{
enum EdgeKind { kStraight = 0, kPull = 1, kIso = 2, kShort = 3, kProject = 4 };

// The document tolerance (0.001 when the document gives none).
double Tolerance();

// True when a and b share u (which 0) or v (which 1): moving b onto a's value moves it by <= tol.
bool SameParam(const ON_NurbsSurface& S, UV a, UV b, int which, double tol);

// The face of the brep nearest to all the points (least largest distance) and the points' (u,v)
// on it; -1 when the brep has no usable face.
int BestFace(const ON_Brep& brep, const ON_3dPoint* pts, int count, UV* uv);

// One sample of an edge: its point, and the face and (u,v) it lies on (face -1 for none).
struct EdgeSample
{
  double t;
  ON_3dPoint p;
  int face;
  UV uv;
  bool ok;
};
typedef std::function<bool(double, EdgeSample&)> EdgeMap;

// Samples map(t) over t in [0,1], starting from `pieces` equal pieces and halving each piece until
// its chord is within tol of the mapped midpoint. Samples where map fails split the result into
// separate runs (each of at least 2 samples), each ending where map stops succeeding (found by
// halving). Points in line with their neighbours are dropped.
void SampleRuns(const EdgeMap& map, int pieces, double tol, std::vector<std::vector<EdgeSample>>& runs);

// A degree-1 curve through the samples' points.
ON_NurbsCurve* PolylineFromRun(const std::vector<EdgeSample>& run);

// The edge from a to b of kind 0..3 (a new curve, or null when it cannot be made). Pull works on
// the whole brep, iso and shortest path on the face nearest to both ends; with face >= 0 all kinds
// stay on that face. When run is given it receives the edge's (u,v) on that face, start to end
// (the two ends for an iso-curve or a straight-in-(u,v) segment).
ON_NurbsCurve* BuildEdge(const ON_Brep* brep, int face, const ON_3dPoint& a, const ON_3dPoint& b, int kind,
                         std::vector<UV>* run);
}  // namespace pt
