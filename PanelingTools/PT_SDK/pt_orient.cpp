// PT_SDK: Orient to Grid, copies of pattern objects placed on grid cells by four reference points.
// Readings (with those of pt_morph.h):
//  - The reference: base_pt -> x_pt is the reference x direction, base_pt -> y_pt the y side,
//    ref_pt the fourth corner (opposite base_pt; base + (x - base) + (y - base) when Unset); the
//    reference normal Z is x-direction x y-direction. A pattern point has a height h = its
//    distance along Z from the reference plane.
//  - The target cell spans x_Length columns and y_Length rows (the callers pass 1 and 1): corners
//    (r,k), (r,k+xl), (r+yl,k+xl), (r+yl,k) take base_pt, x_pt, ref_pt, y_pt.
//  - Rigid: one rotation + translation per cell, no scaling: base_pt goes to corner (r,k), the
//    reference x direction along the cell's first edge (r,k)->(r,k+xl) (made normal to the cell
//    normal), Z onto the cell normal (the diagonals' cross product (c2-c0) x (c3-c1)), or, with
//    base_brep, the normal of the nearest brep face at corner (r,k).
//  - Not rigid: the reference quad maps onto the cell quad (a pattern point's (s,t) in the
//    reference quad, inverse-bilinear, goes to the cell's bilinear point at (s,t), or with
//    base_brep to the nearest face at the blend of the corners' closest-point (u,v)), and h is
//    kept along the cell's (or face's) unit normal there, unscaled.
//  - flip reverses the normal side: heights go along the negative normal (a mirror in the
//    normal, rigid or not), so flat patterns on the reference plane are not changed by it.
//  - Return: the number of objects made; 0 (failure) for bad input or when nothing was placed.
#include "pt_morph.h"
#include "rhino_brep_ops.h"

using namespace pt;

namespace
{
// Nearest face of a brep to a point (nullptr when there is none).
const ON_NurbsSurface* NearestFace(const ON_Brep* brep, const ON_3dPoint& p)
{
  RhBrepPoint c;
  return RhBrepClosestPoint(brep, p, &c) ? brep->m_F[c.face] : nullptr;
}

// (s,t) with Bilinear(q, s, t) = (a, b) for a quad q of plane coordinates (z = 0), by Newton steps
// from the parallelogram guess.
void InverseBilinear(const ON_3dPoint q[4], double a, double b, double* ps, double* pt)
{
  double s = 0.0, t = 0.0;
  {
    const ON_3dVector ex = q[1] - q[0], ey = q[3] - q[0];
    const double det = ex.x * ey.y - ex.y * ey.x;
    const double dx = a - q[0].x, dy = b - q[0].y;
    if (det != 0.0) s = (dx * ey.y - dy * ey.x) / det, t = (ex.x * dy - ex.y * dx) / det;
  }
  for (int iter = 0; iter < 30; iter++)
  {
    const ON_3dVector f = Bilinear(q, s, t) - ON_3dPoint(a, b, 0);
    ON_3dVector ds, dt;
    BilinearDerivatives(q, s, t, ds, dt);
    const double det = ds.x * dt.y - ds.y * dt.x;
    if (det == 0.0) break;
    const double step_s = (f.x * dt.y - f.y * dt.x) / det, step_t = (ds.x * f.y - ds.y * f.x) / det;
    s -= step_s;
    t -= step_t;
    if (std::fabs(step_s) + std::fabs(step_t) < 1e-14) break;
  }
  *ps = s;
  *pt = t;
}
}  // namespace

RH_C_FUNCTION int PTC_OrientToGrid(const ConstGeometryArray* objs, ON_SimpleArray<ON_Geometry*>* out_objs,
                                   const ON_3dPoint* base_pt, const ON_3dPoint* x_pt, const ON_3dPoint* y_pt,
                                   const ON_3dPoint* ref_pt, const PointGrid* grid, bool regid, int shift_x,
                                   int shift_y, int base_x, int base_y, const ON_Brep* base_brep, bool flip,
                                   int x_Length, int y_Length)
{
  if (!objs || !out_objs || !base_pt || !x_pt || !y_pt || !grid) return 0;
  if (shift_x < 1 || shift_y < 1 || base_x < 0 || base_y < 0 || x_Length < 1 || y_Length < 1) return 0;
  if (!base_pt->IsValid() || !x_pt->IsValid() || !y_pt->IsValid()) return 0;
  const ON_3dPoint O = *base_pt;
  const ON_3dPoint R = (ref_pt && ref_pt->IsValid()) ? *ref_pt : *x_pt + (*y_pt - O);
  ON_3dVector X = *x_pt - O, Z = ON_CrossProduct(X, *y_pt - O);
  if (!X.Unitize() || !Z.Unitize()) return 0;
  const ON_3dVector Y = ON_CrossProduct(Z, X);
  // the reference quad in plane coordinates along X, Y
  const ON_3dPoint ref[4] = {O, *x_pt, R, *y_pt};
  ON_3dPoint q[4];
  for (int i = 0; i < 4; i++) q[i] = ON_3dPoint((ref[i] - O) * X, (ref[i] - O) * Y, 0);
  const double side = flip ? -1.0 : 1.0;
  const double tol = RhDocTolerance();

  int made = 0;
  for (int r = base_x; r + y_Length < grid->Count(); r += shift_x)
  {
    const PointRow &row0 = (*grid)[r], &row1 = (*grid)[r + y_Length];
    for (int k = base_y; k + x_Length < std::min(row0.Count(), row1.Count()); k += shift_y)
    {
      ON_3dPoint c[4];
      if (!GetCell(*grid, r, k, c, y_Length, x_Length)) continue;
      ON_3dVector cell_n = ON_CrossProduct(c[2] - c[0], c[3] - c[1]);
      if (!cell_n.Unitize()) continue;
      if (regid)
      {
        ON_3dVector N = cell_n;
        RhBrepPoint cp;
        if (RhBrepClosestPoint(base_brep, c[0], &cp) && cp.normal.Unitize()) N = cp.normal;
        ON_3dVector Xc = c[1] - c[0];
        Xc = Xc - N * (Xc * N);
        if (!Xc.Unitize()) continue;
        const ON_3dVector Yc = ON_CrossProduct(N, Xc), Zc = N * side;
        // p -> c0 + Xc (p-O).X + Yc (p-O).Y + Zc (p-O).Z
        ON_Xform xf;
        const double* to[3] = {&Xc.x, &Yc.x, &Zc.x};
        const double* from[3] = {&X.x, &Y.x, &Z.x};
        for (int i = 0; i < 3; i++)
        {
          for (int j = 0; j < 3; j++)
            xf.m_xform[i][j] = to[0][i] * from[0][j] + to[1][i] * from[1][j] + to[2][i] * from[2][j];
          xf.m_xform[i][3] = (&c[0].x)[i] - (xf.m_xform[i][0] * O.x + xf.m_xform[i][1] * O.y + xf.m_xform[i][2] * O.z);
        }
        for (int i = 0; i < objs->Count(); i++)
        {
          if (!(*objs)[i]) continue;
          ON_Geometry* g = (*objs)[i]->DuplicateGeometry();
          if (g && g->Transform(xf)) out_objs->Append(g), made++;
          else delete g;
        }
        continue;
      }
      CellOnSurface on;
      on.Set(NearestFace(base_brep, Bilinear(c, 0.5, 0.5)), c);
      const ON_3dPoint cell[4] = {c[0], c[1], c[2], c[3]};
      const PointMap map = [&, cell, on, cell_n](const ON_3dPoint& p) {
        double s, t;
        InverseBilinear(q, (p - O) * X, (p - O) * Y, &s, &t);
        const double h = (p - O) * Z;
        ON_3dPoint at;
        ON_3dVector n;
        if (on.srf)
        {
          double u, v;
          on.Param(s, t, &u, &v);
          at = on.srf->PointAt(u, v);
          n = on.srf->NormalAt(u, v);
        }
        else
        {
          at = Bilinear(cell, s, t);
          n = BilinearNormal(cell, s, t);
        }
        if (!n.Unitize()) n = cell_n;
        return at + n * (h * side);
      };
      for (int i = 0; i < objs->Count(); i++)
      {
        ON_Geometry* g = MorphGeometry((*objs)[i], map, tol);
        if (g) out_objs->Append(g), made++;
      }
    }
  }
  return made;
}
