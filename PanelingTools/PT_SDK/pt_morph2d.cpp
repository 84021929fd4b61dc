// PT_SDK: 2D morphs, pattern curves mapped into grid cells (Morph 2D, 2D Map, 2D List, 2D Mean),
// and the curve morph and tween they share with the 3D morphs. Readings: see pt_morph.h.
//
// The 2D pattern: curves drawn in the unit square [0,1] x [0,1] of the XY plane (not their own
// bounding rectangle: modules of a list and start/end curves of a tween keep their relative sizes,
// and a single straight line has no area to span). A pattern point (x,y,z) maps to the bilinear
// point (x,y) of the cell; z is ignored. Points outside the square follow the same bilinear
// formula, so a pattern drawn over [0,2] x [0,1] spans two cells of a regular grid.
#include "pt_morph.h"

using namespace pt;

namespace pt
{
ON_NurbsCurve* MorphCurve(const ON_NurbsCurve& c, const PointMap& map, double tol)
{
  if (!c.IsValid()) return nullptr;
  ON_NurbsCurve work(c);
  const int samples = 2 * c.m_order - 1;  // test points inside each span
  for (int iter = 0;; iter++)
  {
    ON_NurbsCurve* out = new ON_NurbsCurve(work);
    for (ON_3dPoint& p : out->m_cv) p = map(p);
    if (iter == kMaxRefinements || work.CVCount() > kMaxRefinedCVs) return out;
    const std::vector<double> breaks = rhc::SpanBreaks(work.m_knot, work.Domain().m_t[0], work.Domain().m_t[1]);
    std::vector<double> split;
    for (size_t i = 0; i + 1 < breaks.size(); i++)
    {
      const double a = breaks[i], b = breaks[i + 1];
      for (int j = 1; j <= samples; j++)
      {
        const double t = a + (b - a) * j / (samples + 1);
        if (out->PointAt(t).DistanceTo(map(c.PointAt(t))) > tol)
        {
          split.push_back(0.5 * (a + b));
          break;
        }
      }
    }
    if (split.empty()) return out;
    delete out;
    for (double t : split) RhCurveInsertKnot(work, t);
  }
}

ON_NurbsCurve* TweenCurve(const ON_NurbsCurve& a, const ON_NurbsCurve& b, double w)
{
  if (!a.IsValid() || !b.IsValid()) return nullptr;
  if (a.m_order == b.m_order)
  {
    ON_NurbsCurve A(a), B(b);
    NormalizeKnots(A.m_knot, a.Domain());
    NormalizeKnots(B.m_knot, b.Domain());
    std::vector<double> to_a, to_b;
    KnotDifferences(A.m_knot, B.m_knot, to_a, to_b);
    for (double t : to_a) RhCurveInsertKnot(A, t);
    for (double t : to_b) RhCurveInsertKnot(B, t);
    if (A.CVCount() == B.CVCount() && SameKnots(A.m_knot, B.m_knot))
    {
      ON_NurbsCurve* r = new ON_NurbsCurve(A);
      const bool rational = A.IsRational() || B.IsRational();
      if (rational) r->m_w.assign(A.CVCount(), 1.0);
      for (int i = 0; i < A.CVCount(); i++)
      {
        r->m_cv[i] = A.m_cv[i] * (1 - w) + B.m_cv[i] * w;
        if (rational)
          r->m_w[i] = (A.IsRational() ? A.m_w[i] : 1.0) * (1 - w) + (B.IsRational() ? B.m_w[i] : 1.0) * w;
      }
      return r;
    }
  }
  // Different orders (or knots that cannot be matched): blend samples at equal length fractions.
  const int n = std::max(32, 4 * std::max(a.CVCount(), b.CVCount()));
  const double la = a.Length(), lb = b.Length();
  std::vector<ON_3dPoint> pts(n);
  for (int i = 0; i < n; i++)
  {
    const double f = (double)i / (n - 1);
    double ta = a.Domain().ParameterAt(f), tb = b.Domain().ParameterAt(f);
    a.LengthParameter(f * la, &ta);
    b.LengthParameter(f * lb, &tb);
    pts[i] = a.PointAt(ta) * (1 - w) + b.PointAt(tb) * w;
  }
  return RhCurveInterpolate(pts.data(), n, 3);
}
}  // namespace pt

namespace
{
// The map of pattern points into a cell.
PointMap CellMap(const ON_3dPoint c[4])
{
  const ON_3dPoint q[4] = {c[0], c[1], c[2], c[3]};
  return [q](const ON_3dPoint& p) { return Bilinear(q, p.x, p.y); };
}

// Morphs a curve into a cell and appends it to out; true when a curve was added.
bool AppendMorphed(const ON_NurbsCurve* crv, const ON_3dPoint c[4], ON_SimpleArray<ON_NurbsCurve*>* out)
{
  if (!crv) return false;
  ON_NurbsCurve* m = MorphCurve(*crv, CellMap(c), RhDocTolerance());
  if (m) out->Append(m);
  return m != nullptr;
}
}  // namespace

// Every pattern curve into every selected cell.
RH_C_FUNCTION bool PTC_GenerateCustomPanels(const PointGrid* grid, const ON_SimpleArray<ON_NurbsCurve*>* custom_2d_crvs,
                                            int shift_x, int shift_y, int base_x, int base_y,
                                            ON_SimpleArray<ON_NurbsCurve*>* mapped_3d_crvs)
{
  if (!grid || !custom_2d_crvs || !mapped_3d_crvs) return false;
  int made = 0;
  bool ok = ForEachSelectedCell(*grid, shift_x, shift_y, base_x, base_y, [&](int r, int k) {
    ON_3dPoint c[4];
    if (!GetCell(*grid, r, k, c)) return;
    for (int i = 0; i < custom_2d_crvs->Count(); i++) made += AppendMorphed((*custom_2d_crvs)[i], c, mapped_3d_crvs);
  });
  return ok && made > 0;
}

// Per selected cell, start curve i tweened towards end curve i by the cell's weight (0 = start,
// 1 = end), then morphed into the cell. Pairs run up to the shorter list; a pair with a null curve
// is skipped.
RH_C_FUNCTION bool PTC_GenerateCustomPanelsVar_Mean(const PointGrid* grid, const DoubleGrid* weight_grid,
                                                    const ON_SimpleArray<ON_NurbsCurve*>* start_crvs,
                                                    const ON_SimpleArray<ON_NurbsCurve*>* end_crvs, int shift_x,
                                                    int shift_y, int base_x, int base_y,
                                                    ON_SimpleArray<ON_NurbsCurve*>* mapped_3d_crvs)
{
  if (!grid || !weight_grid || !start_crvs || !end_crvs || !mapped_3d_crvs) return false;
  const int pairs = std::min(start_crvs->Count(), end_crvs->Count());
  int made = 0;
  bool ok = ForEachSelectedCell(*grid, shift_x, shift_y, base_x, base_y, [&](int r, int k) {
    ON_3dPoint c[4];
    if (!GetCell(*grid, r, k, c)) return;
    const double w = CellWeight(weight_grid, r, k);
    for (int i = 0; i < pairs; i++)
    {
      const ON_NurbsCurve *a = (*start_crvs)[i], *b = (*end_crvs)[i];
      if (!a || !b) continue;
      ON_NurbsCurve* tween = TweenCurve(*a, *b, w);
      made += AppendMorphed(tween, c, mapped_3d_crvs);
      delete tween;
    }
  });
  return ok && made > 0;
}

// Per selected cell, the module chosen by the cell's weight (ModuleIndex: round(w * (n - 1)), so
// weight 0 takes the first module and 1 the last) is morphed into the cell; null curves skipped.
RH_C_FUNCTION bool PTC_GenerateCustomPanelsVar_List(const PointGrid* grid, const DoubleGrid* weight_grid,
                                                    const CurveList* crvs3d, int shift_x, int shift_y, int base_x,
                                                    int base_y, ON_SimpleArray<ON_NurbsCurve*>* mapped_3d_crvs)
{
  if (!grid || !weight_grid || !crvs3d || crvs3d->Count() < 1 || !mapped_3d_crvs) return false;
  int made = 0;
  bool ok = ForEachSelectedCell(*grid, shift_x, shift_y, base_x, base_y, [&](int r, int k) {
    ON_3dPoint c[4];
    if (!GetCell(*grid, r, k, c)) return;
    const ConstCurveArray& module = (*crvs3d)[ModuleIndex(CellWeight(weight_grid, r, k), crvs3d->Count())];
    for (int i = 0; i < module.Count(); i++) made += AppendMorphed(module[i], c, mapped_3d_crvs);
  });
  return ok && made > 0;
}
