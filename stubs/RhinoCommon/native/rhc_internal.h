// Part of the stand-in for the CAD host's native geometry SDK: helpers shared by its own .cpp files
// (NURBS basis functions, validity, transforms and sampling, a small 2-parameter minimizer, UTF-16 <->
// wide string). Not for PT_SDK.
#pragma once
#include "rhino_surface_ops.h"
#include <functional>
#include <string>
#include <utility>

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

// Binomial coefficient n over k.
double Binomial(int n, int k);

// True when the knots (no phantom knots) fit cv_count control points of the given order: the right
// count, finite, set, non-decreasing, over a non-empty domain.
bool KnotsValid(const std::vector<double>& knots, int cv_count, int order);

// True when every control point is valid and the weights (empty = non-rational) are positive and
// finite, one per control point.
bool ControlPointsValid(const std::vector<ON_3dPoint>& cv, const std::vector<double>& w);

// Transforms control points (and weights; a projective transform makes them rational) in place.
// False where a transformed weight is 0.
bool TransformControlPoints(const ON_Xform& xf, std::vector<ON_3dPoint>& cv, std::vector<double>& w);

// Parameters sampling one direction of a surface: the distinct knots of the domain, each span cut
// into `per_span` pieces (fewer on surfaces with very many spans, about max_count values at most).
std::vector<double> SurfaceSamples(const ON_NurbsSurface& s, int dir, int per_span, int max_count);

// The `keep` samples (u,v) of the grid us x vs of the surface with the least dist(point), nearest first.
std::vector<std::pair<double, double>> NearestSamples(const ON_NurbsSurface& s, const std::vector<double>& us,
                                                      const std::vector<double>& vs, size_t keep,
                                                      const std::function<double(const ON_3dPoint&)>& dist);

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
