// PT_SDK: linear edges laid on a brep (PTC_CalcEdges) and the edge builders the panel borders and
// faces share (pt_edges.h). Curves on the surface are degree-1 curves through surface points,
// dense enough that every chord stays within the document tolerance of the surface; iso edges are
// exact iso-curve pieces.
#include "pt_edges.h"

#include <cmath>

using namespace pt;

namespace
{
double DistanceToSegment(const ON_3dPoint& p, const ON_3dPoint& a, const ON_3dPoint& b)
{
  const ON_3dVector d = b - a;
  const double l2 = d * d;
  double t = l2 > 0 ? ((p - a) * d) / l2 : 0.0;
  t = std::min(1.0, std::max(0.0, t));
  return p.DistanceTo(a + d * t);
}

// Drops interior samples that lie on the segment between their neighbours.
std::vector<EdgeSample> DropInLine(const std::vector<EdgeSample>& run)
{
  if (run.size() < 3) return run;
  std::vector<EdgeSample> r(1, run.front());
  for (size_t i = 1; i + 1 < run.size(); i++)
  {
    const ON_3dPoint& a = r.back().p;
    const ON_3dPoint& b = run[i + 1].p;
    if (DistanceToSegment(run[i].p, a, b) > 1e-9 * (1.0 + a.DistanceTo(b))) r.push_back(run[i]);
  }
  r.push_back(run.back());
  return r;
}

EdgeSample Sample(const EdgeMap& map, double t)
{
  EdgeSample s;
  s.t = t;
  s.face = -1;
  s.uv = {0, 0};
  s.ok = map(t, s);
  return s;
}

// A brep point as an edge sample.
bool Take(bool found, const RhBrepPoint& c, EdgeSample& s)
{
  if (!found) return false;
  s.face = c.face;
  s.uv = {c.u, c.v};
  s.p = c.point;
  return true;
}

// Appends the samples after a up to b, halving [a, b] while its chord is off the mapped midpoint
// or map fails at one end or the midpoint (so a run ends where map stops succeeding).
void Refine(const EdgeMap& map, const EdgeSample& a, const EdgeSample& b, double tol, int depth,
            std::vector<EdgeSample>& out)
{
  if (depth < 14 && (a.ok || b.ok))
  {
    const EdgeSample m = Sample(map, 0.5 * (a.t + b.t));
    if (a.ok != b.ok || !m.ok || ((a.p + b.p) * 0.5).DistanceTo(m.p) > 0.5 * tol)
    {
      Refine(map, a, m, tol, depth + 1, out);
      Refine(map, m, b, tol, depth + 1, out);
      return;
    }
  }
  out.push_back(b);
}

// The iso-curve piece between the ends when they share u or v (moving one end onto the other's
// u or v changes it by at most tol); otherwise the straight segment in (u,v) mapped onto the
// surface. The (u,v) run is the piece's two ends.
ON_NurbsCurve* IsoEdge(const ON_NurbsSurface& S, UV e0, UV e1, double tol, std::vector<UV>* run)
{
  const bool same_u = SameParam(S, e0, e1, 0, tol);
  const bool same_v = !same_u && SameParam(S, e0, e1, 1, tol);
  if (same_u || same_v)
  {
    const double c = same_u ? 0.5 * (e0.u + e1.u) : 0.5 * (e0.v + e1.v);
    const double t0 = same_u ? e0.v : e0.u, t1 = same_u ? e1.v : e1.u;
    ON_NurbsCurve* iso = RhSrf::IsoCurve(S, same_u ? 1 : 0, c);
    ON_NurbsCurve* piece = iso ? RhSrf::SubCurve(*iso, t0, t1) : nullptr;
    delete iso;
    if (piece && run)
    {
      if (same_u) *run = {{c, t0}, {c, t1}};
      else *run = {{t0, c}, {t1, c}};
    }
    return piece;
  }
  EdgeMap map = [&](double t, EdgeSample& s) {
    s.uv = {e0.u + (e1.u - e0.u) * t, e0.v + (e1.v - e0.v) * t};
    s.p = S.PointAt(s.uv.u, s.uv.v);
    return s.p.IsValid();
  };
  std::vector<std::vector<EdgeSample>> runs;
  SampleRuns(map, 4, tol, runs);
  if (runs.size() != 1) return nullptr;
  if (run) *run = {e0, e1};
  return PolylineFromRun(runs[0]);
}

// Shortest path on the surface between two (u,v) points: a polyline of surface points relaxed
// until each interior point is the surface point nearest to the middle of its neighbours (the
// discrete geodesic, evenly spaced), refined by halving all pieces until every chord is within
// tol of the surface.
ON_NurbsCurve* ShortEdge(const ON_NurbsSurface& S, UV e0, UV e1, double tol, std::vector<UV>* run)
{
  int n = 4;
  std::vector<UV> uv;
  std::vector<ON_3dPoint> P;
  for (int i = 0; i <= n; i++)
  {
    const double t = (double)i / n;
    uv.push_back({e0.u + (e1.u - e0.u) * t, e0.v + (e1.v - e0.v) * t});
    P.push_back(S.PointAt(uv.back().u, uv.back().v));
  }
  for (;;)
  {
    for (int sweep = 0; sweep < 300; sweep++)
    {
      double moved = 0;
      for (int i = 1; i < n; i++)
      {
        UV q = uv[i];
        S.GetLocalClosestPoint((P[i - 1] + P[i + 1]) * 0.5, q.u, q.v, &q.u, &q.v);
        const ON_3dPoint p = S.PointAt(q.u, q.v);
        moved = std::max(moved, p.DistanceTo(P[i]));
        uv[i] = q;
        P[i] = p;
      }
      if (moved <= 1e-3 * tol) break;
    }
    // Chord midpoints projected onto the surface: the check and the next level's new points.
    std::vector<UV> mid_uv;
    std::vector<ON_3dPoint> mid_p;
    double worst = 0;
    for (int i = 0; i < n; i++)
    {
      UV q = {0.5 * (uv[i].u + uv[i + 1].u), 0.5 * (uv[i].v + uv[i + 1].v)};
      const ON_3dPoint m = (P[i] + P[i + 1]) * 0.5;
      S.GetLocalClosestPoint(m, q.u, q.v, &q.u, &q.v);
      mid_uv.push_back(q);
      mid_p.push_back(S.PointAt(q.u, q.v));
      worst = std::max(worst, m.DistanceTo(mid_p.back()));
    }
    if (worst <= 0.5 * tol || n >= 256) break;
    std::vector<UV> nuv;
    std::vector<ON_3dPoint> nP;
    for (int i = 0; i < n; i++)
    {
      nuv.push_back(uv[i]);
      nP.push_back(P[i]);
      nuv.push_back(mid_uv[i]);
      nP.push_back(mid_p[i]);
    }
    nuv.push_back(uv[n]);
    nP.push_back(P[n]);
    uv.swap(nuv);
    P.swap(nP);
    n *= 2;
  }
  std::vector<EdgeSample> samples;
  for (int i = 0; i <= n; i++) samples.push_back({(double)i / n, P[i], 0, uv[i], true});
  samples = DropInLine(samples);
  if (run)
  {
    run->clear();
    for (const EdgeSample& s : samples) run->push_back(s.uv);
  }
  return PolylineFromRun(samples);
}
}  // namespace

namespace pt
{
double Tolerance()
{
  const double t = RhDocTolerance();
  return t > 0 ? t : 0.001;
}

bool SameParam(const ON_NurbsSurface& S, UV a, UV b, int which, double tol)
{
  const ON_3dPoint moved = which == 0 ? S.PointAt(a.u, b.v) : S.PointAt(b.u, a.v);
  return moved.DistanceTo(S.PointAt(b.u, b.v)) <= tol;
}

int BestFace(const ON_Brep& brep, const ON_3dPoint* pts, int count, UV* uv)
{
  int best = -1;
  double best_d = 0;
  std::vector<UV> tmp(count);
  for (int f = 0; f < (int)brep.m_F.size(); f++)
  {
    const ON_NurbsSurface* S = brep.m_F[f];
    if (!S || !S->IsValid()) continue;
    double d = 0;
    bool ok = true;
    for (int i = 0; i < count && ok; i++)
    {
      ok = S->GetClosestPoint(pts[i], &tmp[i].u, &tmp[i].v);
      if (ok) d = std::max(d, S->PointAt(tmp[i].u, tmp[i].v).DistanceTo(pts[i]));
    }
    if (ok && (best < 0 || d < best_d))
    {
      best = f;
      best_d = d;
      for (int i = 0; i < count; i++) uv[i] = tmp[i];
    }
  }
  return best;
}

void SampleRuns(const EdgeMap& map, int pieces, double tol, std::vector<std::vector<EdgeSample>>& runs)
{
  std::vector<EdgeSample> all(1, Sample(map, 0.0));
  for (int i = 1; i <= pieces; i++)
  {
    const EdgeSample prev = all.back();
    Refine(map, prev, Sample(map, (double)i / pieces), tol, 0, all);
  }
  runs.clear();
  std::vector<EdgeSample> cur;
  for (size_t i = 0; i <= all.size(); i++)
  {
    if (i < all.size() && all[i].ok)
    {
      cur.push_back(all[i]);
      continue;
    }
    if (cur.size() >= 2) runs.push_back(DropInLine(cur));
    cur.clear();
  }
}

ON_NurbsCurve* PolylineFromRun(const std::vector<EdgeSample>& run)
{
  std::vector<ON_3dPoint> pts;
  for (const EdgeSample& s : run) pts.push_back(s.p);
  return new ON_NurbsCurve(pts.data(), (int)pts.size());
}

ON_NurbsCurve* BuildEdge(const ON_Brep* brep, int face, const ON_3dPoint& a, const ON_3dPoint& b, int kind,
                         std::vector<UV>* run)
{
  if (run) run->clear();
  if (!a.IsValid() || !b.IsValid() || a.DistanceTo(b) <= ON_ZERO_TOLERANCE) return nullptr;
  if (kind == kStraight)
  {
    const ON_3dPoint p[2] = {a, b};
    return new ON_NurbsCurve(p, 2);
  }
  if (!brep || kind < kPull || kind > kShort) return nullptr;
  if (face >= (int)brep->m_F.size() || (face >= 0 && (!brep->m_F[face] || !brep->m_F[face]->IsValid())))
    return nullptr;
  const double tol = Tolerance();
  if (kind == kPull)
  {
    // Each point of the line goes to its closest point on the brep (or on the given face).
    EdgeMap map = [&](double t, EdgeSample& s) {
      const ON_3dPoint q = a + (b - a) * t;
      RhBrepPoint c;
      if (face < 0) return Take(RhBrepClosestPoint(brep, q, &c), c, s);
      const ON_NurbsSurface& S = *brep->m_F[face];
      if (!S.GetClosestPoint(q, &s.uv.u, &s.uv.v)) return false;
      s.face = face;
      s.p = S.PointAt(s.uv.u, s.uv.v);
      return true;
    };
    std::vector<std::vector<EdgeSample>> runs;
    SampleRuns(map, 4, tol, runs);
    if (runs.size() != 1) return nullptr;
    // A line wholly off the brep collapses onto one point: no edge.
    double spread = 0.0;
    for (const EdgeSample& s : runs[0]) spread = std::max(spread, s.p.DistanceTo(runs[0][0].p));
    if (spread <= tol) return nullptr;
    if (run)
      for (const EdgeSample& s : runs[0]) run->push_back(s.uv);
    return PolylineFromRun(runs[0]);
  }
  // Iso and shortest path stay on one face.
  const ON_3dPoint ends[2] = {a, b};
  UV e[2];
  int f = face;
  if (f < 0) f = BestFace(*brep, ends, 2, e);
  else
    for (int i = 0; i < 2; i++)
      if (!brep->m_F[f]->GetClosestPoint(ends[i], &e[i].u, &e[i].v)) return nullptr;
  if (f < 0) return nullptr;
  const ON_NurbsSurface& S = *brep->m_F[f];
  if (S.PointAt(e[0].u, e[0].v).DistanceTo(S.PointAt(e[1].u, e[1].v)) <= tol) return nullptr;
  return kind == kIso ? IsoEdge(S, e[0], e[1], tol, run) : ShortEdge(S, e[0], e[1], tol, run);
}
}  // namespace pt

// Lays each line on the brep: pull_mode 0 keeps the line, 1 pulls it (closest points), 2 takes
// the iso-curve between its ends, 3 the shortest path, 4 projects it along dir (the part of the
// line whose projection meets the brep; a line leaving the brep gives one curve per part).
// Curves go to edges in line order; lines that give nothing are skipped, so the output is not
// paired with the input. True when some curve was made.
RH_C_FUNCTION bool PTC_CalcEdges(const ON_Brep* brep, int line_count, const ON_Line* lines, int pull_mode,
                                 ON_SimpleArray<ON_Curve*>* edges, ON_3dVector dir)
{
  if (!lines || !edges || line_count < 1 || pull_mode < kStraight || pull_mode > kProject) return false;
  if (pull_mode != kStraight && (!brep || !brep->IsValid())) return false;
  if (pull_mode == kProject && (!dir.IsValid() || dir.IsTiny())) return false;
  const double tol = Tolerance();
  bool made = false;
  for (int i = 0; i < line_count; i++)
  {
    const ON_Line& line = lines[i];
    if (pull_mode != kProject)
    {
      ON_NurbsCurve* c = BuildEdge(brep, -1, line.from, line.to, pull_mode, nullptr);
      if (c) edges->Append(c);
      made = made || c;
      continue;
    }
    if (!line.from.IsValid() || !line.to.IsValid() || line.Length() <= ON_ZERO_TOLERANCE) continue;
    // A hit lies in the brep's box and projects along dir onto the line at its own t, so only the
    // box's span of t is sampled: a brep narrower than a step of the whole line is still met.
    const ON_3dVector d = line.to - line.from, w = d - dir * ((d * dir) / (dir * dir));
    const ON_BoundingBox box = brep->BoundingBox();
    double t0 = w.IsTiny() ? 0.0 : 1.0, t1 = 1.0 - t0;
    for (int k = 0; k < 8 && !w.IsTiny(); k++)
    {
      const ON_3dPoint c(k & 1 ? box.m_max.x : box.m_min.x, k & 2 ? box.m_max.y : box.m_min.y, k & 4 ? box.m_max.z : box.m_min.z);
      t0 = std::min(t0, ((c - line.from) * w) / (w * w));
      t1 = std::max(t1, ((c - line.from) * w) / (w * w));
    }
    t0 = std::max(t0, 0.0);
    t1 = std::min(t1, 1.0);
    if (t0 >= t1) continue;
    EdgeMap map = [&](double t, EdgeSample& s) {
      RhBrepPoint c;
      return Take(RhBrepLineHit(brep, line.PointAt(t0 + (t1 - t0) * t), dir, tol, &c), c, s);
    };
    std::vector<std::vector<EdgeSample>> runs;
    SampleRuns(map, 16, tol, runs);
    for (const std::vector<EdgeSample>& run : runs)
    {
      edges->Append(PolylineFromRun(run));
      made = true;
    }
  }
  return made;
}
