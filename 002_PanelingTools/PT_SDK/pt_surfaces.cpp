// PT_SDK: surface divisions (by parameter lists, by length or chord from a reference, by number or
// distance, by chord length) and the array grids (planar, polar).
// Surface grids follow the managed domain division: row i holds the points at the i-th v value,
// item j the j-th u value, so rows run along u. Parameters run from the domain minimum up.
#include "pt_grid.h"

#include <cmath>
#include <vector>

using namespace pt;

namespace
{
const int kMaxPerDir = 100000;  // more points than this along one direction is a failure

// An iso-curve of a surface: dir 0 runs along u at v = c, dir 1 along v at u = c.
struct Iso
{
  const ON_NurbsSurface* s;
  int dir;
  double c;
  ON_3dPoint At(double t) const { return dir == 0 ? s->PointAt(t, c) : s->PointAt(c, t); }
  double Speed(double t) const
  {
    ON_3dVector d[3];
    const bool ok = dir == 0 ? s->Evaluate(t, c, d) : s->Evaluate(c, t, d);
    return ok ? d[1 + dir].Length() : 0.0;
  }
  // Arc length between a and b (either order), 5-point Gauss-Legendre.
  double Piece(double a, double b) const
  {
    static const double x[5] = {0.0, -0.5384693101056831, 0.5384693101056831, -0.9061798459386640, 0.9061798459386640};
    static const double w[5] = {0.5688888888888889, 0.4786286704993665, 0.4786286704993665, 0.2369268850561891, 0.2369268850561891};
    const double m = 0.5 * (a + b), h = 0.5 * std::fabs(b - a);
    double sum = 0.0;
    for (int i = 0; i < 5; i++) sum += w[i] * Speed(m + h * x[i]);
    return sum * h;
  }
};

// Parameters from a to b (either order): the ends and the knots between, each span cut in 16.
std::vector<double> Samples(const Iso& iso, double a, double b)
{
  const double lo = std::min(a, b), hi = std::max(a, b);
  std::vector<double> br(1, lo);
  for (double k : iso.s->m_knot[iso.dir])
    if (k > br.back() && k < hi) br.push_back(k);
  br.push_back(hi);
  std::vector<double> r;
  for (size_t i = 0; i + 1 < br.size(); i++)
    for (int k = 0; k < 16; k++) r.push_back(br[i] + (br[i + 1] - br[i]) * k / 16.0);
  r.push_back(hi);
  if (a > b) std::reverse(r.begin(), r.end());
  return r;
}

// Arc length along an iso-curve from a toward b, sampled; ParamAt inverts it.
struct LengthTable
{
  const Iso& iso;
  std::vector<double> t, cum;
  LengthTable(const Iso& c, double a, double b) : iso(c), t(Samples(c, a, b)), cum(1, 0.0)
  {
    for (size_t i = 0; i + 1 < t.size(); i++) cum.push_back(cum.back() + iso.Piece(t[i], t[i + 1]));
  }
  double Total() const { return cum.back(); }
  double ParamAt(double s) const
  {
    if (s <= 0.0) return t.front();
    if (s >= Total()) return t.back();
    size_t i = 0;
    while (i + 2 < t.size() && cum[i + 1] < s) i++;
    double lo = t[i], hi = t[i + 1];
    for (int it = 0; it < 60; it++)
    {
      const double m = 0.5 * (lo + hi);
      if (cum[i] + iso.Piece(t[i], m) < s) lo = m; else hi = m;
    }
    return 0.5 * (lo + hi);
  }
};

// Parameters after t0 toward t1 at successive arc lengths `step` from t0; the end counts when
// the last step reaches it within tol (the remainder shorter than a step is left undivided).
bool LengthSteps(const Iso& iso, double t0, double t1, double step, double tol, std::vector<double>& out)
{
  out.clear();
  if (t0 == t1) return true;
  LengthTable tab(iso, t0, t1);
  const double L = tab.Total();
  if (L / step > kMaxPerDir) return false;
  for (int k = 1; k * step <= L + tol; k++) out.push_back(tab.ParamAt(k * step));
  return true;
}

// Parameters after t0 toward t1, each the first point along the curve at straight distance `step`
// from the one before. The end counts when it is within tol of a step. extend: when the steps stop
// short of the end, one more step is taken past it on the extrapolated surface.
bool ChordSteps(const Iso& iso, double t0, double t1, double step, double tol, bool extend, std::vector<double>& out)
{
  out.clear();
  if (t0 == t1) return true;
  const std::vector<double> ts = Samples(iso, t0, t1);
  double cur = t0, prev = t0;
  ON_3dPoint pc = iso.At(cur);
  for (size_t i = 1; i < ts.size();)
  {
    if (iso.At(ts[i]).DistanceTo(pc) < step) { prev = ts[i++]; continue; }
    double lo = prev, hi = ts[i];
    for (int it = 0; it < 60; it++)
    {
      const double m = 0.5 * (lo + hi);
      if (iso.At(m).DistanceTo(pc) < step) lo = m; else hi = m;
    }
    out.push_back(hi);
    if ((int)out.size() > kMaxPerDir) return false;
    cur = prev = hi;
    pc = iso.At(cur);
  }
  const double rest = iso.At(t1).DistanceTo(pc);
  if (rest > tol && step - rest <= tol) out.push_back(t1);
  else if (extend && rest > tol)
  {
    std::vector<double> more;
    const double reach = std::fabs(iso.s->Domain(iso.dir).Length());
    if (!ChordSteps(iso, cur, t1 + (t1 > t0 ? reach : -reach), step, tol, false, more)) return false;
    if (!more.empty()) out.push_back(more[0]);
  }
  return true;
}

// Ascending parameters over the iso-curve's domain: the anchor (clamped into the domain) and the
// steps from it toward both ends, by arc length or by chord.
bool AnchoredParams(const Iso& iso, double anchor, double step, bool chord, bool extend, std::vector<double>& out)
{
  const ON_Interval d = iso.s->Domain(iso.dir);
  const double tol = RhDocTolerance();
  anchor = std::min(std::max(anchor, d.Min()), d.Max());
  std::vector<double> below, above;
  const bool ok = chord ? ChordSteps(iso, anchor, d.Min(), step, tol, extend, below) &&
                              ChordSteps(iso, anchor, d.Max(), step, tol, extend, above)
                        : LengthSteps(iso, anchor, d.Min(), step, tol, below) &&
                              LengthSteps(iso, anchor, d.Max(), step, tol, above);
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
  if (!AnchoredParams(Iso{s, 0, v}, u, udis, chord, false, us)) return false;
  if (!AnchoredParams(Iso{s, 1, u}, v, vdis, chord, false, vs)) return false;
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
  if (!(dis > 0)) return false;
  const Iso iso{&s, dir, s.Domain(1 - dir).m_t[0]};
  if (!round)
  {
    if (!LengthSteps(iso, d.m_t[0], d.m_t[1], dis, RhDocTolerance(), out)) return false;
    out.insert(out.begin(), d.m_t[0]);
    return true;
  }
  LengthTable tab(iso, d.m_t[0], d.m_t[1]);
  const double q = tab.Total() / dis;
  if (!(q < kMaxPerDir)) return false;
  const int n = std::max(1, (int)(round_down ? std::floor(q + 1e-9) : std::ceil(q - 1e-9)));
  for (int k = 0; k <= n; k++) out.push_back(tab.ParamAt(tab.Total() * k / n));
  return true;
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
    const Iso iso{s, dir, s->Domain(1 - dir).ParameterAt(0.5)};
    LengthTable* tab = normalize ? new LengthTable(iso, d.m_t[0], d.m_t[1]) : nullptr;
    for (int k = 0; k < count[dir]; k++)
    {
      const double f = std::min(1.0, std::max(0.0, in[dir][k]));
      uv[dir].push_back(tab ? tab->ParamAt(f * tab->Total()) : d.ParameterAt(f));
    }
    delete tab;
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
  if (!AnchoredParams(Iso{s, 1, u}, v, vdis, true, extend, vs)) return false;
  std::vector<std::vector<double>> rows(vs.size());
  std::vector<int> lead(vs.size());
  int most = 0;
  for (size_t i = 0; i < vs.size(); i++)
  {
    if (!AnchoredParams(Iso{s, 0, vs[i]}, u, udis, true, extend, rows[i])) return false;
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

// Planar array: v_num rows of u_num points, point (i,j) = base + j*u_spacing*unit(u_dir) +
// i*v_spacing*unit(v_dir), as the managed planar grid. Fails for a count < 1 or a zero direction.
RH_C_FUNCTION bool PTC_GridByArray(const ON_3dPoint* base_pt, int u_num, double u_spacing, const ON_3dVector* u_dir,
                                   int v_num, double v_spacing, const ON_3dVector* v_dir, PointGrid* grid)
{
  if (!base_pt || !u_dir || !v_dir || !grid || !base_pt->IsValid() || u_num < 1 || v_num < 1) return false;
  ON_3dVector a = *u_dir, b = *v_dir;
  if (!a.IsValid() || !b.IsValid() || !a.Unitize() || !b.Unitize()) return false;
  grid->Empty();
  for (int i = 0; i < v_num; i++)
  {
    PointRow& row = grid->AppendNew();
    for (int j = 0; j < u_num; j++) row.Append(*base_pt + a * (j * u_spacing) + b * (i * v_spacing));
  }
  return true;
}

// Polar array, as the managed polar grid: row 0 is r_num points from g_base_pt stepping r_dis along
// unit p_dir; row k is row 0 rotated by k*p_angle (degrees, as the polar components) about the
// axis through base_pt along axis, k = 0..p_num-1. full_circle: p_num is recomputed as one row per
// step while the rotation stays below 360 degrees (no duplicate of row 0).
// Fails for r_num < 1, p_num < 1 (without full_circle), zero directions, or angle 0 with full_circle.
RH_C_FUNCTION bool PTC_GridByPolarArray(const ON_3dPoint* base_pt, const ON_3dPoint* g_base_pt, const ON_3dVector* axis,
                                        const ON_3dVector* p_dir, double r_dis, double p_angle, int r_num, int p_num,
                                        bool full_circle, PointGrid* grid)
{
  if (!base_pt || !g_base_pt || !axis || !p_dir || !grid || r_num < 1 || !std::isfinite(p_angle)) return false;
  if (!base_pt->IsValid() || !g_base_pt->IsValid()) return false;
  ON_3dVector d = *p_dir;
  ON_Xform xf;
  if (!d.IsValid() || !d.Unitize() || !RotationXform(0.0, *axis, *base_pt, xf)) return false;
  if (full_circle)
  {
    if (!(std::fabs(p_angle) > 1e-9)) return false;
    for (p_num = 0; p_num * std::fabs(p_angle) < 360.0 - 1e-9;) p_num++;
  }
  if (p_num < 1) return false;
  grid->Empty();
  for (int k = 0; k < p_num; k++)
  {
    RotationXform(DegreesToRadians(k * p_angle), *axis, *base_pt, xf);
    PointRow& row = grid->AppendNew();
    for (int j = 0; j < r_num; j++) row.Append(xf * (*g_base_pt + d * (j * r_dis)));
  }
  return true;
}
