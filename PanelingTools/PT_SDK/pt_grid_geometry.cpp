// PT_SDK: grid operations with an optional base brep: centre grid, density, offset and trim.
// Grids keep their structure: a point that is Unset in, or rejected, is Unset out.
#include "pt_grid.h"
#include "rhino_brep_ops.h"

#include <vector>

using namespace pt;

namespace
{
// One term of a weighted blend of grid nodes.
struct Term
{
  int r, k;
  double w;
};

// The blend of the nodes; with a base brep it is placed on the brep: evaluated on the face at the
// blend of the nodes' (u,v) when all nodes lie nearest to the same face, else the closest brep
// point of the blend. A single node is returned as it is. Unset when a node is Unset.
ON_3dPoint Blend(const PointGrid& g, const std::vector<std::vector<RhBrepPoint>>& on, const ON_Brep* base,
                 const Term* terms, int n)
{
  ON_3dPoint p(0, 0, 0);
  double u = 0, v = 0;
  int face = -2;
  for (int i = 0; i < n; i++)
  {
    const ON_3dPoint& q = g[terms[i].r][terms[i].k];
    if (!q.IsValid()) return UnsetPoint();
    if (n == 1) return q;
    p = p + q * terms[i].w;
    if (!base) continue;
    const RhBrepPoint& c = on[terms[i].r][terms[i].k];
    face = (face == -2 || face == c.face) ? c.face : -1;
    u += c.u * terms[i].w;
    v += c.v * terms[i].w;
  }
  if (!base) return p;
  if (face >= 0) return base->m_F[face]->PointAt(u, v);
  RhBrepPoint c;
  return RhBrepClosestPoint(base, p, &c) ? c.point : p;
}

bool Offset(const PointGrid* grid, const ON_Brep* brep, const DoubleGrid* dis, double fixed, PointGrid* out)
{
  if (!grid || !brep || !out || !brep->IsValid() || grid->Count() < 1) return false;
  PointGrid res;
  for (int i = 0; i < grid->Count(); i++)
  {
    const PointRow& src = (*grid)[i];
    if (dis && (i >= dis->Count() || (*dis)[i].Count() < src.Count())) return false;
    PointRow& row = res.AppendNew();
    for (int j = 0; j < src.Count(); j++)
    {
      RhBrepPoint c;
      if (!src[j].IsValid()) { row.Append(UnsetPoint()); continue; }
      if (!RhBrepClosestPoint(brep, src[j], &c)) return false;
      row.Append(src[j] + c.normal * (dis ? (*dis)[i][j] : fixed));
    }
  }
  out->m_a.swap(res.m_a);
  return true;
}
}  // namespace

// Grid of cell centres: row r holds the centres of the cells between rows r and r+1 (columns up to
// the shorter row), each the average of its 4 corners; a cell with an Unset corner gives Unset.
// With a base brep the average is moved to its closest point on the brep. Fails when the grid has
// no whole cell. base_srf may be null (no base).
RH_C_FUNCTION bool PTC_ExtractCenterGrid(const PointGrid* grid, PointGrid* center_grid, const ON_Brep* base_srf)
{
  if (!grid || !center_grid) return false;
  PointGrid out;
  bool any = false;
  for (int r = 0; r + 1 < grid->Count(); r++)
  {
    PointRow& row = out.AppendNew();
    for (int k = 0; k < CellCountInStrip(*grid, r); k++)
    {
      ON_3dPoint c[4];
      if (!GetCell(*grid, r, k, c)) { row.Append(UnsetPoint()); continue; }
      ON_3dPoint p = CellCentre(c);
      RhBrepPoint cp;
      if (base_srf && RhBrepClosestPoint(base_srf, p, &cp)) p = cp.point;
      row.Append(p);
      any = true;
    }
  }
  if (!any) return false;
  center_grid->m_a.swap(out.m_a);
  return true;
}

// Subdivides every span: unum parts between neighbouring rows (the i index, the component's Di
// "row density", as PTC_GridDir's u_reverse is the row order) and vnum parts between neighbouring
// points of a row (the j index, Dj). 1 keeps that direction; counts < 1 fail. Original points stay
// as they are. New points are bilinear blends of the cell corners (along a row: of the two ends);
// between rows only up to the shorter row. With a base brep the blend is taken in the face's (u,v)
// of the corners' closest points and evaluated on the face (see Blend). Unset corners give Unset.
RH_C_FUNCTION bool PTC_GridDensity(PointGrid* grid, const ON_Brep* base_brep, int unum, int vnum)
{
  if (!grid || grid->Count() < 1 || unum < 1 || vnum < 1) return false;
  const PointGrid& g = *grid;
  std::vector<std::vector<RhBrepPoint>> on(g.Count());
  for (int r = 0; base_brep && r < g.Count(); r++)
  {
    on[r].resize(g[r].Count());
    for (int k = 0; k < g[r].Count(); k++)
      if (!g[r][k].IsValid() || !RhBrepClosestPoint(base_brep, g[r][k], &on[r][k])) on[r][k].face = -1;
  }
  PointGrid out;
  for (int r = 0; r < g.Count(); r++)
  {
    const int subrows = r + 1 < g.Count() ? unum : 1;
    for (int a = 0; a < subrows; a++)
    {
      const double s = (double)a / unum;
      const int n = a == 0 ? g[r].Count() : std::min(g[r].Count(), g[r + 1].Count());
      PointRow& row = out.AppendNew();
      for (int k = 0; k < n; k++)
        for (int b = 0; b < (k + 1 < n ? vnum : 1); b++)
        {
          const double t = (double)b / vnum;
          const Term all[4] = {{r, k, (1 - s) * (1 - t)}, {r, k + 1, (1 - s) * t}, {r + 1, k, s * (1 - t)}, {r + 1, k + 1, s * t}};
          Term terms[4];
          int m = 0;
          for (const Term& x : all)
            if (x.w > 0) terms[m++] = x;
          row.Append(Blend(g, on, base_brep, terms, m));
        }
    }
  }
  grid->m_a.swap(out.m_a);
  return true;
}

// Each point moved by dis along the normal of the brep face at the point's closest brep point
// (positive = the face's normal direction, Su x Sv). Unset points stay Unset. Fails for a null or
// invalid brep.
RH_C_FUNCTION bool PTC_OffsetGridFixed(const PointGrid* grid, const ON_Brep* brep, double dis, PointGrid* out_grid)
{
  return Offset(grid, brep, nullptr, dis, out_grid);
}

// As PTC_OffsetGridFixed with each point's own distance dis_grid[i][j] (used as given; the
// component's distance factor does not reach here). Fails when a point has no distance.
RH_C_FUNCTION bool PTC_OffsetGridVariable(const PointGrid* grid, const ON_Brep* brep, const DoubleGrid* dis_grid,
                                          PointGrid* out_grid)
{
  return dis_grid && Offset(grid, brep, dis_grid, 0.0, out_grid);
}

// Trims the grid by the brep; mode is TrimMode: 0 Inside keeps the points inside, 1 Outside keeps
// the others, 2 Edge keeps the inside points and moves every outside point of a cell that crosses
// the boundary (a cell with an inside corner) onto the boundary (its closest brep point).
// Rejected points become Unset so the grid keeps its structure (Clean Grid compacts it).
// Inside: for a closed brep, contained in the solid; for an open brep, lying over a face (the
// point projects onto the face region along its normal; points in the face's plane inside its
// boundary). Points within tolerance of the boundary count as inside. Fails for a null or invalid
// brep, another mode, or when no point is kept.
RH_C_FUNCTION bool PTC_TrimGrid(PointGrid* grid, const ON_Brep* srf_brep, int mode)
{
  if (!grid || !srf_brep || !srf_brep->IsValid() || mode < 0 || mode > 2) return false;
  const double tol = RhDocTolerance();
  const bool solid = RhBrepIsSolid(srf_brep, tol);
  PointGrid& g = *grid;
  std::vector<std::vector<char>> in(g.Count());
  for (int r = 0; r < g.Count(); r++)
    for (int k = 0; k < g[r].Count(); k++)
      in[r].push_back(g[r][k].IsValid() && (solid ? RhBrepIsPointInside(srf_brep, g[r][k], tol)
                                                  : RhBrepPointOverFace(srf_brep, g[r][k], tol)));
  PointGrid out;
  bool any = false;
  for (int r = 0; r < g.Count(); r++)
  {
    PointRow& row = out.AppendNew();
    for (int k = 0; k < g[r].Count(); k++)
    {
      ON_3dPoint p = g[r][k];
      bool keep = p.IsValid() && (mode == 1 ? !in[r][k] : in[r][k]);
      if (mode == 2 && p.IsValid() && !keep)
      {
        // The cells (r-1..r) x (k-1..k) that have this node as a corner.
        for (int cr = r - 1; cr <= r && !keep; cr++)
          for (int ck = k - 1; ck <= k && !keep; ck++)
          {
            if (ck < 0 || ck >= CellCountInStrip(g, cr)) continue;
            keep = in[cr][ck] || in[cr][ck + 1] || in[cr + 1][ck] || in[cr + 1][ck + 1];
          }
        RhBrepPoint c;
        if (keep && RhBrepClosestPoint(srf_brep, p, &c)) p = c.point;
      }
      row.Append(keep ? p : UnsetPoint());
      any = any || keep;
    }
  }
  if (!any) return false;
  grid->m_a.swap(out.m_a);
  return true;
}
