// PT_SDK: surface divisions (by parameter lists, by length or chord from a reference, by number or
// distance, by chord length).
// Surface grids follow the managed domain division: row i holds the points at the i-th v value,
// item j the j-th u value, so rows run along u. Parameters run from the domain minimum up.
#include "pt_grid.h"
#include "rhino_surface_ops.h"

#include <cmath>
#include <vector>

using namespace pt;

namespace
{
const int kMaxPerDir = 100000;  // more points than this along one direction is a failure

// Parameters of c at successive arc lengths `step` from the length s0 (from the curve start) toward
// the end (dir = +1) or the start (dir = -1), s0 itself not included; the end counts when the last
// step reaches it within tol (the remainder shorter than a step is left undivided).
bool LengthSteps(const ON_Curve& c, double s0, double step, double tol, int dir, std::vector<double>& out)
{
  const double L = c.Length(), room = dir > 0 ? L - s0 : s0;
  if (!(room > 0)) return true;
  if (room / step > kMaxPerDir) return false;
  for (int k = 1; k * step <= room + tol; k++)
  {
    double t = 0;
    c.LengthParameter(std::min(std::max(s0 + dir * k * step, 0.0), L), &t);
    out.push_back(t);
  }
  return true;
}

// Parameters of c from t0 toward the end (dir = +1) or the start (dir = -1), t0 not included, each
// the first point along the curve at straight distance `step` from the one before (ChordWalk).
// extend: when the steps stop short of the end, one more step is taken past it on the curve
// extrapolated over a domain length.
bool ChordSteps(const ON_Curve& c, double t0, double step, double tol, int dir, bool extend, std::vector<double>& out)
{
  if (!ChordWalk(c, t0, step, tol, dir, out) || (int)out.size() > kMaxPerDir) return false;
  const ON_Interval d = c.Domain();
  const double end = d.m_t[dir > 0 ? 1 : 0], last = out.empty() ? t0 : out.back();
  const ON_3dPoint P = c.PointAt(last);
  if (!extend || last == end || c.PointAt(end).DistanceTo(P) <= tol) return true;
  double prev = end;
  for (int k = 1; k <= 16; k++)
  {
    const double x = end + dir * d.Length() * k / 16, dist = c.PointAt(x).DistanceTo(P);
    if (dist >= step || (k == 16 && dist >= step - tol))
    {
      out.push_back(dist >= step ? ChordRoot(c, P, step, prev, x) : x);
      break;
    }
    prev = x;
  }
  return true;
}

// Ascending parameters over the curve's domain: the anchor (clamped into the domain) and the
// steps from it toward both ends, by arc length or by chord.
bool AnchoredParams(const ON_Curve& c, double anchor, double step, bool chord, bool extend, std::vector<double>& out)
{
  const ON_Interval d = c.Domain();
  const double tol = RhDocTolerance();
  anchor = std::min(std::max(anchor, d.Min()), d.Max());
  const double s0 = chord ? 0.0 : c.Length(d.m_t[0], anchor);
  std::vector<double> below, above;
  const bool ok = chord ? ChordSteps(c, anchor, step, tol, -1, extend, below) &&
                              ChordSteps(c, anchor, step, tol, 1, extend, above)
                        : LengthSteps(c, s0, step, tol, -1, below) && LengthSteps(c, s0, step, tol, 1, above);
  if (!ok) return false;
  out.assign(below.rbegin(), below.rend());
  out.push_back(anchor);
  out.insert(out.end(), above.begin(), above.end());
  return true;
}

void EvaluateGrid(const ON_NurbsSurface& s, const std::vector<double>& us, const std::vector<double>& vs, PointGrid* grid)
{
  grid->Empty();
  for (double v : vs)
  {
    PointRow& row = grid->AppendNew();
    for (double u : us) row.Append(s.PointAt(u, v));
  }
}

bool DomainGrid(const ON_NurbsSurface* s, double udis, double vdis, double u, double v, bool chord, PointGrid* grid)
{
  if (!s || !grid || !s->IsValid() || !(udis > 0) || !(vdis > 0) || !std::isfinite(u) || !std::isfinite(v))
    return false;
  const ON_Interval du = s->Domain(0), dv = s->Domain(1);
  u = std::min(std::max(u, du.Min()), du.Max());
  v = std::min(std::max(v, dv.Min()), dv.Max());
  std::vector<double> us, vs;
  ON_NurbsCurve* iso[2] = {RhSrf::IsoCurve(*s, 0, v), RhSrf::IsoCurve(*s, 1, u)};
  const bool ok = iso[0] && iso[1] && AnchoredParams(*iso[0], u, udis, chord, false, us) &&
                  AnchoredParams(*iso[1], v, vdis, chord, false, vs);
  delete iso[0];
  delete iso[1];
  if (!ok) return false;
  EvaluateGrid(*s, us, vs, grid);
  return true;
}

// The parameters of one direction for PTC_DivideSurfaceByNymberAndDistance.
bool DirectionParams(const ON_NurbsSurface& s, int dir, bool by_dis, int num, double dis, bool round, bool round_down,
                     std::vector<double>& out)
{
  const ON_Interval d = s.Domain(dir);
  out.clear();
  if (!by_dis)
  {
    if (num < 1 || num > kMaxPerDir) return false;
    for (int k = 0; k <= num; k++) out.push_back(d.ParameterAt((double)k / num));
    return true;
  }
  ON_NurbsCurve* iso = dis > 0 ? RhSrf::IsoCurve(s, dir, s.Domain(1 - dir).m_t[0]) : nullptr;
  if (!iso) return false;
  const double L = iso->Length(), q = L / dis;
  const bool ok = round ? q < kMaxPerDir : LengthSteps(*iso, 0.0, dis, RhDocTolerance(), 1, out);
  if (!round) out.insert(out.begin(), d.m_t[0]);
  else if (ok)
  {
    const int n = std::max(1, (int)(round_down ? std::floor(q + 1e-9) : std::ceil(q - 1e-9)));
    for (int k = 0; k <= n; k++)
    {
      double t = 0;
      iso->LengthParameter(L * k / n, &t);
      out.push_back(t);
    }
  }
  delete iso;
  return ok;
}
}  // namespace

// Grid at the given parameter lists, read as fractions (0-1, clamped) of the u and v domains:
// v_list_length rows of u_list_length points, point (i,j) = S(u_j, v_i).
// normalize: the fractions are of arc length instead, measured on the middle iso-curves (the
// u-iso-curve at the middle of the v domain and the v-iso-curve at the middle of the u domain), so
// rows and columns stay iso-curves and spacing follows length rather than the parameterization.
RH_C_FUNCTION bool PTC_DivideSurfaceByVariableDistances(const ON_NurbsSurface* s, int u_list_length, const double* u_parameters,
                                                        int v_list_length, const double* v_parameters, bool normalize,
                                                        PointGrid* divide_points)
{
  if (!s || !divide_points || !s->IsValid() || u_list_length < 1 || v_list_length < 1 || !u_parameters || !v_parameters)
    return false;
  std::vector<double> uv[2];
  const double* in[2] = {u_parameters, v_parameters};
  const int count[2] = {u_list_length, v_list_length};
  for (int dir = 0; dir < 2; dir++)
  {
    const ON_Interval d = s->Domain(dir);
    ON_NurbsCurve* iso = normalize ? RhSrf::IsoCurve(*s, dir, s->Domain(1 - dir).ParameterAt(0.5)) : nullptr;
    const double L = iso ? iso->Length() : 0.0;
    for (int k = 0; k < count[dir]; k++)
    {
      const double f = std::min(1.0, std::max(0.0, in[dir][k]));
      double t = d.ParameterAt(f);
      if (iso) iso->LengthParameter(f * L, &t);
      uv[dir].push_back(t);
    }
    delete iso;
  }
  EvaluateGrid(*s, uv[0], uv[1], divide_points);
  return true;
}

// Grid from the domain by arc length: the u-iso-curve through v is divided every udis of length
// and the v-iso-curve through u every vdis, both starting at the reference (u,v) and running to
// both ends of the domain (a remainder shorter than a step at either end is left out; an end that
// a step reaches within tolerance is kept). Lengths are measured on those two iso-curves only; the
// grid is S(u_j, v_i). Fails for non-positive distances or an invalid surface.
RH_C_FUNCTION bool PTC_DivideSurfaceByDomainLength(const ON_NurbsSurface* srf, double udis, double vdis, double u, double v,
                                                   PointGrid* grid)
{
  return DomainGrid(srf, udis, vdis, u, v, false, grid);
}

// As PTC_DivideSurfaceByDomainLength with chord (straight) distances between neighbouring points
// of the two iso-curves: each step is the first point along the curve at that distance.
RH_C_FUNCTION bool PTC_DivideSurfaceByDomainCordDistance(const ON_NurbsSurface* srf, double udis, double vdis, double u,
                                                         double v, PointGrid* grid)
{
  return DomainGrid(srf, udis, vdis, u, v, true, grid);
}

// Each direction by number (u_mode/v_mode false: *_num equal parameter spans, so *_num + 1 points,
// as the managed domain division) or by distance (true: arc length *_dis measured on the
// iso-curve through the domain start, as the domain-length grid without a reference point).
// *_round: the distance is adjusted to the whole number of equal-length spans nearest below
// (*_round_method true, RoundMethod.Down) or above (false) the length / *_dis; both ends are kept.
RH_C_FUNCTION bool PTC_DivideSurfaceByNymberAndDistance(const ON_NurbsSurface* srf, bool u_mode, bool v_mode, int u_num,
                                                        int v_num, double u_dis, double v_dis, bool u_round, bool v_round,
                                                        bool u_round_method, bool v_round_method, PointGrid* divide_points)
{
  if (!srf || !divide_points || !srf->IsValid()) return false;
  std::vector<double> us, vs;
  if (!DirectionParams(*srf, 0, u_mode, u_num, u_dis, u_round, u_round_method, us)) return false;
  if (!DirectionParams(*srf, 1, v_mode, v_num, v_dis, v_round, v_round_method, vs)) return false;
  EvaluateGrid(*srf, us, vs, divide_points);
  return true;
}

// Chord grid from (u,v): the v-iso-curve through u is divided by chord vdis both ways from v, which
// gives the rows; each row's u-iso-curve is divided by chord udis both ways from u on its own, so
// neighbouring points of every row are udis apart. Rows are padded at their start with Unset so the
// reference column has the same index in every row. extend: a division that stops short of the
// surface edge takes one more step past it (on the extrapolated surface), so the grid covers the
// whole surface. preview only concerns drawing and is not used.
RH_C_FUNCTION bool PTC_DivideSurfaceByChordLength(const ON_NurbsSurface* s, double udis, double vdis, PointGrid* grid,
                                                  bool extend, bool preview, double u, double v)
{
  (void)preview;
  if (!s || !grid || !s->IsValid() || !(udis > 0) || !(vdis > 0) || !std::isfinite(u) || !std::isfinite(v)) return false;
  const ON_Interval du = s->Domain(0);
  u = std::min(std::max(u, du.Min()), du.Max());
  std::vector<double> vs;
  ON_NurbsCurve* iso = RhSrf::IsoCurve(*s, 1, u);
  bool ok = iso && AnchoredParams(*iso, v, vdis, true, extend, vs);
  delete iso;
  if (!ok) return false;
  std::vector<std::vector<double>> rows(vs.size());
  std::vector<int> lead(vs.size());
  int most = 0;
  for (size_t i = 0; i < vs.size(); i++)
  {
    iso = RhSrf::IsoCurve(*s, 0, vs[i]);
    ok = iso && AnchoredParams(*iso, u, udis, true, extend, rows[i]);
    delete iso;
    if (!ok) return false;
    for (double x : rows[i]) lead[i] += x < u;
    most = std::max(most, lead[i]);
  }
  grid->Empty();
  for (size_t i = 0; i < vs.size(); i++)
  {
    PointRow& row = grid->AppendNew();
    for (int k = lead[i]; k < most; k++) row.Append(UnsetPoint());
    for (double x : rows[i]) row.Append(s->PointAt(x, vs[i]));
  }
  return true;
}
