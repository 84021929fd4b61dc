// Part of the stand-in for the CAD host's native geometry SDK: helpers shared by its own .cpp files
// (NURBS basis functions, a small 2-parameter minimizer, UTF-16 <-> wide string). Not for PT_SDK.
#pragma once
#include "rhino_native.h"
#include <functional>
#include <string>

namespace rhc
{
// Index k (in the full knot vector with the two end "phantom" knots, so that U(i) = knot[i-1])
// of the non-empty span [U(k), U(k+1)) holding t; t outside the domain gives the first/last span.
int FindSpan(int cv_count, int order, const double* knot, double t);

// Values and derivatives 0..der of the order-many basis functions that are non-zero on span k:
// out[d * order + j] is the d-th derivative of the basis function of control point k - degree + j.
void BasisDerivatives(int k, double t, int order, int der, const double* knot, double* out);

// Clamped uniform knots (no phantom knots) for cv_count control points of the given order,
// parameters 0 .. cv_count - order + 1.
std::vector<double> ClampedUniformKnots(int cv_count, int order);

// Surface point and derivatives up to order 2 at (u,v):
// out[0]=S, [1]=Su, [2]=Sv, [3]=Suu, [4]=Suv, [5]=Svv (only up to [2] when der == 1).
bool EvaluateSurface(const ON_NurbsSurface& s, double u, double v, int der, ON_3dVector* out);

// Curve point and derivatives 0..der at t into out (point first).
bool EvaluateCurve(const ON_NurbsCurve& c, double t, int der, ON_3dVector* out);

// Function value, gradient and Hessian of an objective in (u,v); returns false when it cannot be
// evaluated. hessian_ok false asks the minimizer to take a scaled gradient step.
struct Objective2
{
  double f = 0, g[2] = {0, 0}, h[3] = {0, 0, 0};  // h = {huu, huv, hvv}
  bool hessian_ok = true;
};
typedef std::function<bool(double, double, Objective2&)> ObjectiveFn;

// Minimizes an objective over the box [u0,u1] x [v0,v1] from a start point (projected Newton with
// line search; a coordinate at a bound whose gradient points outward is held there).
void Minimize2(const ObjectiveFn& fn, double u0, double u1, double v0, double v1, double* u, double* v);

std::wstring FromUtf16(const char16_t* s);
std::u16string ToUtf16(const std::wstring& s);
}  // namespace rhc
