// PT_SDK: curve division (by length, chord distance, parameter lists; from the start or from a
// reference parameter) and the grid from the intersections of two curve lists.
// Every division writes its points, in curve direction (start to end), into a fresh SA_PT; a
// curve pointer that is null or an invalid curve is a failure (false).
#include "pt_grid.h"
#include "rhino_intersect.h"

#include <algorithm>
#include <cmath>
#include <vector>

using namespace pt;

namespace
{
const int kMaxPoints = 1000000;  // guard against a distance tiny against the curve length

bool Usable(const ON_Curve* c) { return c && c->IsValid(); }

double Clamp(double x, double lo, double hi) { return std::min(hi, std::max(lo, x)); }

// The point at arc length s from the curve start (s clamped to the curve).
ON_3dPoint PointAtLength(const ON_Curve& c, double s, double length)
{
  double t = c.Domain().m_t[0];
  c.LengthParameter(Clamp(s, 0.0, length), &t);
  return c.PointAt(t);
}

// Samples of a curve for chord searches: every knot, and inside a curved span enough parameters
// that no piece between samples is longer than a quarter of the distance searched for (a straight
// span needs only its ends: along a segment the distance from a point falls, then grows).
struct Samples
{
  std::vector<double> t;
  std::vector<ON_3dPoint> p;

  Samples(const ON_Curve& c, double distance)
  {
    const int n = c.CVCount(), p_deg = c.Degree();
    const bool straight = p_deg == 1 && !c.IsRational();
    const std::vector<double>& K = c.m_knot;
    Add(c, K[p_deg - 1]);
    for (int i = p_deg - 1; i <= n - 2; i++)
    {
      const double a = K[i], b = K[i + 1];
      if (!(b > a)) continue;
      int m = 1;
      if (!straight)
      {
        const double len = c.Length(a, b);
        m = (int)Clamp(std::ceil(4.0 * len / distance), 8.0, 4096.0);
      }
      for (int k = 1; k <= m; k++) Add(c, k == m ? b : a + (b - a) * k / m);
    }
  }

  void Add(const ON_Curve& c, double x)
  {
    t.push_back(x);
    p.push_back(c.PointAt(x));
  }
};

}  // namespace

// By regula falsi with the Illinois modification.
double pt::ChordRoot(const ON_Curve& c, const ON_3dPoint& P, double d, double lo, double hi)
{
  double flo = c.PointAt(lo).DistanceTo(P) - d, fhi = c.PointAt(hi).DistanceTo(P) - d;
  int side = 0;
  for (int iter = 0; iter < 200; iter++)
  {
    if (fhi == 0.0) return hi;
    double x = (flo * hi - fhi * lo) / (flo - fhi);
    if (!(x > std::min(lo, hi) && x < std::max(lo, hi))) x = 0.5 * (lo + hi);
    const double fx = c.PointAt(x).DistanceTo(P) - d;
    if (std::fabs(fx) <= 1e-12 * std::max(1.0, d)) return x;
    if (fx < 0)
    {
      lo = x;
      flo = fx;
      if (side == -1) fhi *= 0.5;
      side = -1;
    }
    else
    {
      hi = x;
      fhi = fx;
      if (side == 1) flo *= 0.5;
      side = 1;
    }
    if (std::fabs(hi - lo) <= 1e-15 * std::max(1.0, std::fabs(hi))) break;
  }
  return hi;
}

namespace
{
// The next division at chord distance d from the point at t0, walking toward the curve end
// (dir = +1) or start (dir = -1): the first parameter where the distance from C(t0) reaches d.
// When the rest of the curve stays closer, its end still counts if it is within tol of d.
bool NextChord(const ON_Curve& c, const Samples& s, double t0, double d, double tol, int dir, double* t)
{
  const ON_3dPoint P = c.PointAt(t0);
  const int n = (int)s.t.size();
  double prev = t0;
  // First sample past t0 in the walking direction.
  int i = dir > 0 ? (int)(std::upper_bound(s.t.begin(), s.t.end(), t0) - s.t.begin())
                  : (int)(std::lower_bound(s.t.begin(), s.t.end(), t0) - s.t.begin()) - 1;
  if (i < 0 || i >= n) return false;
  for (; i >= 0 && i < n; i += dir)
  {
    if (s.p[i].DistanceTo(P) >= d)
    {
      *t = ChordRoot(c, P, d, prev, s.t[i]);
      return true;
    }
    prev = s.t[i];
  }
  const int end = dir > 0 ? n - 1 : 0;
  if (s.p[end].DistanceTo(P) >= d - tol)
  {
    *t = s.t[end];
    return true;
  }
  return false;
}

}  // namespace

bool pt::ChordWalk(const ON_Curve& c, double u, double d, double tol, int dir, std::vector<double>& out)
{
  const Samples s(c, d);
  double t = u, next = u;
  while (NextChord(c, s, t, d, tol, dir, &next))
  {
    if ((int)out.size() >= kMaxPoints) return false;
    out.push_back(next);
    t = next;
  }
  return true;
}

// Points every `distance` of arc length from the curve start, the start included. Without rounding
// the last point is the last whole step (a shorter rest is left, no end point is added); a step that
// lands within tolerance of the end puts the last point on the end.
// With rounding, the curve is split into equal spans whose count is the length over the distance
// rounded up (round_method true: more, shorter spans) or down (false: fewer, longer spans), as the
// RoundUp / RoundDn inputs set it; a count within tolerance of a whole number is taken as it is.
// The points then run from start to end. Nothing fits (distance not positive, rounding down to no
// span, or more than kMaxPoints steps): true with no points, as the component does not check for
// null and reports "No divide points found" for an empty result.
RH_C_FUNCTION bool PT_DivideCurveByDistance(const ON_Curve* curve, ON_SimpleArray<ON_3dPoint>* points,
                                            double distance, bool round, bool round_method, double tolerance)
{
  if (!Usable(curve) || !points) return false;
  points->Empty();
  if (!(distance > 0.0) || !std::isfinite(distance)) return true;
  const double tol = tolerance > 0.0 ? tolerance : RhDocTolerance();
  const double L = curve->Length();
  if (L / distance > kMaxPoints) return true;
  if (round)
  {
    const double q = L / distance;
    double spans = std::floor(q + 0.5);
    if (std::fabs(L - spans * distance) > tol) spans = round_method ? std::ceil(q) : std::floor(q);
    if (spans < 1) return true;
    const int n = (int)spans;
    for (int k = 0; k <= n; k++) points->Append(k == n ? curve->PointAtEnd() : PointAtLength(*curve, L * k / n, L));
    return true;
  }
  const int n = (int)std::floor((L + tol) / distance);
  for (int k = 0; k <= n; k++)
    points->Append(k * distance >= L - tol ? curve->PointAtEnd() : PointAtLength(*curve, k * distance, L));
  return true;
}

// Points every `distance` of arc length, one of them at parameter u (clamped to the domain): the
// division runs both ways from the reference, to both ends, so the reference needs not be the
// start; points are output from the start side to the end side. A step landing within tolerance of
// an end puts a point on that end. False for a distance that is not positive.
RH_C_FUNCTION bool PTC_DivideCurveByLength_ref(const ON_Curve* curve, double distance, double u,
                                               ON_SimpleArray<ON_3dPoint>* points, double tolerance)
{
  if (!Usable(curve) || !points || !(distance > 0.0) || !std::isfinite(distance) || !std::isfinite(u)) return false;
  points->Empty();
  const double tol = tolerance > 0.0 ? tolerance : RhDocTolerance();
  const ON_Interval dom = curve->Domain();
  const double L = curve->Length();
  if (L / distance > kMaxPoints) return false;
  const double s0 = curve->Length(dom.m_t[0], Clamp(u, dom.m_t[0], dom.m_t[1]));
  const int kmin = (int)std::ceil((-s0 - tol) / distance), kmax = (int)std::floor((L - s0 + tol) / distance);
  for (int k = kmin; k <= kmax; k++)
  {
    const double s = s0 + k * distance;
    points->Append(s <= tol ? curve->PointAtStart() : s >= L - tol ? curve->PointAtEnd() : PointAtLength(*curve, s, L));
  }
  return true;
}

// Points at straight-line distance `distance` one from the next, one of them at parameter u
// (clamped to the domain); each next point is the first place along the curve where the distance
// from the previous one reaches `distance`. As for the length division the steps run both ways from
// the reference and the points are output from the start side to the end side. A last step that
// ends within tolerance of the distance short of an end puts a point on that end. False for a
// distance that is not positive.
RH_C_FUNCTION bool PTC_DivideCurveByChordDistance_ref(const ON_Curve* curve, double distance, double u,
                                                      ON_SimpleArray<ON_3dPoint>* points, double tolerance)
{
  if (!Usable(curve) || !points || !(distance > 0.0) || !std::isfinite(distance) || !std::isfinite(u)) return false;
  points->Empty();
  const double tol = tolerance > 0.0 ? tolerance : RhDocTolerance();
  const ON_Interval dom = curve->Domain();
  const double t0 = Clamp(u, dom.m_t[0], dom.m_t[1]);
  std::vector<double> back, ahead;
  if (!ChordWalk(*curve, t0, distance, tol, -1, back) || !ChordWalk(*curve, t0, distance, tol, 1, ahead))
    return false;
  for (int i = (int)back.size() - 1; i >= 0; i--) points->Append(curve->PointAt(back[i]));
  points->Append(curve->PointAt(t0));
  for (double t : ahead) points->Append(curve->PointAt(t));
  return true;
}

// Points at straight-line distance `dis` one from the next, from the curve start (always a point)
// toward the end. No tolerance is passed: the document tolerance is used (a last step within it of
// the distance ends on the curve end). add_end ("Add end points") appends the curve end when the
// last point is not on it already; the start is a point either way. A distance that is not positive
// (or one giving more than kMaxPoints steps) finds nothing: true with no points, as the component
// does not check for null and reports "No divide points found" for an empty result.
RH_C_FUNCTION bool PTC_DivideCurveByChordLength(const ON_Curve* curve, double dis, ON_SimpleArray<ON_3dPoint>* points,
                                                bool add_end)
{
  if (!Usable(curve) || !points) return false;
  points->Empty();
  if (!(dis > 0.0) || !std::isfinite(dis)) return true;
  const double tol = RhDocTolerance();
  const ON_Interval dom = curve->Domain();
  std::vector<double> ahead;
  if (!ChordWalk(*curve, dom.m_t[0], dis, tol, 1, ahead)) return true;  // too many: nothing found
  points->Append(curve->PointAtStart());
  for (double t : ahead) points->Append(curve->PointAt(t));
  const ON_3dPoint end = curve->PointAtEnd();
  if (add_end && points->Last()->DistanceTo(end) > tol)
    points->Append(end);
  return true;
}

// One point per entry of the list, in list order. Entries are normalized (0-1) and clamped to that
// range. With normalize they are fractions of the curve's arc length ("normalized distances for
// more even distribution"), otherwise fractions of its parameter domain. False for an empty list
// or an entry that is not a number.
RH_C_FUNCTION bool PTC_DivideCurveByVariableDistance(const ON_Curve* curve, int list_length, const double* parameters,
                                                     ON_SimpleArray<ON_3dPoint>* points, bool normalize)
{
  if (!Usable(curve) || !points || !parameters || list_length < 1) return false;
  for (int i = 0; i < list_length; i++)
    if (!std::isfinite(parameters[i])) return false;
  points->Empty();
  const ON_Interval dom = curve->Domain();
  const double L = normalize ? curve->Length() : 0.0;
  for (int i = 0; i < list_length; i++)
  {
    const double f = Clamp(parameters[i], 0.0, 1.0);
    points->Append(normalize ? PointAtLength(*curve, f * L, L) : curve->PointAt(dom.ParameterAt(f)));
  }
  return true;
}

// Grid of the intersections of two ordered curve lists: row i follows u-curve i, column j is its
// intersection with v-curve j (rows follow the lists' order, not space). The tolerance is the
// document's. A pair that does not meet (or a missing/invalid curve) leaves a hole (Unset) so the
// grid stays rectangular; a pair meeting more than once gives the first point along the u-curve.
// False when a list is missing or empty, or no pair meets at all.
RH_C_FUNCTION bool PTC_GridBy2DCurves(const ON_SimpleArray<ON_Curve*>* u_curves,
                                      const ON_SimpleArray<ON_Curve*>* v_curves, PointGrid* grid)
{
  if (!u_curves || !v_curves || !grid || u_curves->Count() < 1 || v_curves->Count() < 1) return false;
  const double tol = RhDocTolerance();
  grid->Empty();
  bool any = false;
  for (int i = 0; i < u_curves->Count(); i++)
  {
    PointRow& row = grid->AppendNew();
    const ON_Curve* cu = (*u_curves)[i];
    for (int j = 0; j < v_curves->Count(); j++)
    {
      const ON_Curve* cv = (*v_curves)[j];
      ON_SimpleArray<ON_3dPoint> hits;
      if (Usable(cu) && Usable(cv) && ON_IntersectCurves(*cu, *cv, tol, hits) && hits.Count() > 0)
      {
        row.Append(hits[0]);
        any = true;
      }
      else
        row.Append(UnsetPoint());
    }
  }
  if (!any) grid->Empty();
  return any;
}
