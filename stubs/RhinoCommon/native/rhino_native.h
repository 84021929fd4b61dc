// Stand-in for the CAD host's native geometry SDK (the C++ layer under its .NET SDK).
// Plain model: value types laid out as the managed structs, arrays over std::vector, every curve a
// NURBS curve, every surface a NURBS surface, a Brep a list of untrimmed NURBS faces, a mesh
// vertices with triangle and quad faces, a point object one point, and a document object table.
// PT_SDK includes this header and links against librhcommon_c.so, as a plug-in does with its host.
#pragma once
#include <vector>
#include <string>
#include <cmath>

// Everything declared here is part of the library's interface (classes, their vtables and type
// information, static members, document functions), whatever -fvisibility the library is built with.
#pragma GCC visibility push(default)

#define RH_C_FUNCTION extern "C" __attribute__((visibility("default")))

// The host's "unset" marker: the value of Point3d.Unset's coordinates on the managed side.
#define ON_UNSET_VALUE -1.23432101234321e+308
#define ON_ZERO_TOLERANCE 2.3283064365386963e-10

struct ON_3dVector;

struct ON_3dPoint
{
  double x, y, z;
  ON_3dPoint() : x(0), y(0), z(0) {}
  ON_3dPoint(double a, double b, double c) : x(a), y(b), z(c) {}
  static const ON_3dPoint UnsetPoint;
  static const ON_3dPoint Origin;
  bool IsValid() const
  {
    return x != ON_UNSET_VALUE && y != ON_UNSET_VALUE && z != ON_UNSET_VALUE &&
           std::isfinite(x) && std::isfinite(y) && std::isfinite(z);
  }
  double DistanceTo(const ON_3dPoint& p) const
  {
    return std::sqrt((x - p.x) * (x - p.x) + (y - p.y) * (y - p.y) + (z - p.z) * (z - p.z));
  }
  ON_3dPoint operator+(const ON_3dVector& v) const;
  ON_3dPoint operator-(const ON_3dVector& v) const;
  ON_3dVector operator-(const ON_3dPoint& p) const;
  ON_3dPoint operator+(const ON_3dPoint& p) const { return ON_3dPoint(x + p.x, y + p.y, z + p.z); }
  ON_3dPoint operator*(double s) const { return ON_3dPoint(x * s, y * s, z * s); }
  ON_3dPoint operator/(double s) const { return ON_3dPoint(x / s, y / s, z / s); }
  bool operator==(const ON_3dPoint& p) const { return x == p.x && y == p.y && z == p.z; }
  bool operator!=(const ON_3dPoint& p) const { return !(*this == p); }
};

struct ON_3dVector
{
  double x, y, z;
  ON_3dVector() : x(0), y(0), z(0) {}
  ON_3dVector(double a, double b, double c) : x(a), y(b), z(c) {}
  static const ON_3dVector UnsetVector;
  bool IsValid() const
  {
    return x != ON_UNSET_VALUE && y != ON_UNSET_VALUE && z != ON_UNSET_VALUE &&
           std::isfinite(x) && std::isfinite(y) && std::isfinite(z);
  }
  double Length() const { return std::sqrt(x * x + y * y + z * z); }
  bool IsTiny(double tol = ON_ZERO_TOLERANCE) const { return Length() <= tol; }
  bool Unitize()
  {
    double l = Length();
    if (!(l > 0.0)) return false;
    x /= l; y /= l; z /= l;
    return true;
  }
  ON_3dVector operator+(const ON_3dVector& v) const { return ON_3dVector(x + v.x, y + v.y, z + v.z); }
  ON_3dVector operator-(const ON_3dVector& v) const { return ON_3dVector(x - v.x, y - v.y, z - v.z); }
  ON_3dVector operator-() const { return ON_3dVector(-x, -y, -z); }
  ON_3dVector operator*(double s) const { return ON_3dVector(x * s, y * s, z * s); }
  ON_3dVector operator/(double s) const { return ON_3dVector(x / s, y / s, z / s); }
  double operator*(const ON_3dVector& v) const { return x * v.x + y * v.y + z * v.z; }
};

inline ON_3dVector operator*(double s, const ON_3dVector& v) { return v * s; }
inline ON_3dVector ON_CrossProduct(const ON_3dVector& a, const ON_3dVector& b)
{
  return ON_3dVector(a.y * b.z - a.z * b.y, a.z * b.x - a.x * b.z, a.x * b.y - a.y * b.x);
}
inline ON_3dPoint ON_3dPoint::operator+(const ON_3dVector& v) const { return ON_3dPoint(x + v.x, y + v.y, z + v.z); }
inline ON_3dPoint ON_3dPoint::operator-(const ON_3dVector& v) const { return ON_3dPoint(x - v.x, y - v.y, z - v.z); }
inline ON_3dVector ON_3dPoint::operator-(const ON_3dPoint& p) const { return ON_3dVector(x - p.x, y - p.y, z - p.z); }

struct ON_Line
{
  ON_3dPoint from, to;
  ON_Line() {}
  ON_Line(const ON_3dPoint& a, const ON_3dPoint& b) : from(a), to(b) {}
  double Length() const { return from.DistanceTo(to); }
  ON_3dPoint PointAt(double t) const { return from + (to - from) * t; }
};

struct ON_Interval
{
  double m_t[2];
  ON_Interval() { m_t[0] = m_t[1] = ON_UNSET_VALUE; }
  ON_Interval(double a, double b) { m_t[0] = a; m_t[1] = b; }
  double Min() const { return m_t[0] < m_t[1] ? m_t[0] : m_t[1]; }
  double Max() const { return m_t[0] < m_t[1] ? m_t[1] : m_t[0]; }
  double Length() const { return m_t[1] - m_t[0]; }
  double ParameterAt(double s) const { return (1.0 - s) * m_t[0] + s * m_t[1]; }
};

struct ON_BoundingBox
{
  ON_3dPoint m_min, m_max;
  ON_BoundingBox() : m_min(1, 0, 0), m_max(-1, 0, 0) {}   // empty: min.x > max.x
  ON_BoundingBox(const ON_3dPoint& a, const ON_3dPoint& b) : m_min(a), m_max(b) {}
  bool IsValid() const
  {
    return m_min.IsValid() && m_max.IsValid() && m_min.x <= m_max.x && m_min.y <= m_max.y && m_min.z <= m_max.z;
  }
  void Set(const ON_3dPoint& p, bool grow)
  {
    if (!grow || !IsValid()) { m_min = m_max = p; return; }
    if (p.x < m_min.x) m_min.x = p.x;
    if (p.y < m_min.y) m_min.y = p.y;
    if (p.z < m_min.z) m_min.z = p.z;
    if (p.x > m_max.x) m_max.x = p.x;
    if (p.y > m_max.y) m_max.y = p.y;
    if (p.z > m_max.z) m_max.z = p.z;
  }
  void Union(const ON_BoundingBox& b)
  {
    if (!b.IsValid()) return;
    Set(b.m_min, true);
    Set(b.m_max, true);
  }
  ON_3dVector Diagonal() const { return m_max - m_min; }
};

// 4x4 transformation, row-major, acting on column vectors (as the managed Transform).
struct ON_Xform
{
  double m_xform[4][4];
  ON_Xform()
  {
    for (int i = 0; i < 4; i++)
      for (int j = 0; j < 4; j++) m_xform[i][j] = i == j ? 1.0 : 0.0;
  }
  ON_3dPoint operator*(const ON_3dPoint& p) const
  {
    const double(&m)[4][4] = m_xform;
    double w = m[3][0] * p.x + m[3][1] * p.y + m[3][2] * p.z + m[3][3];
    if (w == 0.0) w = 1.0;
    return ON_3dPoint((m[0][0] * p.x + m[0][1] * p.y + m[0][2] * p.z + m[0][3]) / w,
                      (m[1][0] * p.x + m[1][1] * p.y + m[1][2] * p.z + m[1][3]) / w,
                      (m[2][0] * p.x + m[2][1] * p.y + m[2][2] * p.z + m[2][3]) / w);
  }
  ON_3dVector operator*(const ON_3dVector& v) const
  {
    const double(&m)[4][4] = m_xform;
    return ON_3dVector(m[0][0] * v.x + m[0][1] * v.y + m[0][2] * v.z,
                       m[1][0] * v.x + m[1][1] * v.y + m[1][2] * v.z,
                       m[2][0] * v.x + m[2][1] * v.y + m[2][2] * v.z);
  }
};

// Arrays: ON_SimpleArray holds plain values or pointers, ON_ClassArray holds objects.
template <class T>
class ON_SimpleArray
{
public:
  std::vector<T> m_a;
  ON_SimpleArray() {}
  int Count() const { return (int)m_a.size(); }
  void Append(const T& x) { m_a.push_back(x); }
  void Append(int count, const T* p) { if (count > 0 && p) m_a.insert(m_a.end(), p, p + count); }
  T& AppendNew() { m_a.push_back(T()); return m_a.back(); }
  void Empty() { m_a.clear(); }
  void Reverse() { std::vector<T>(m_a.rbegin(), m_a.rend()).swap(m_a); }
  T* Array() { return m_a.empty() ? nullptr : m_a.data(); }
  const T* Array() const { return m_a.empty() ? nullptr : m_a.data(); }
  T& operator[](int i) { return m_a[i]; }
  const T& operator[](int i) const { return m_a[i]; }
  T* Last() { return m_a.empty() ? nullptr : &m_a.back(); }
};

template <class T>
class ON_ClassArray : public ON_SimpleArray<T>
{
public:
  ON_ClassArray() {}
};

typedef ON_SimpleArray<ON_3dPoint> ON_3dPointArray;

class ON_wString
{
public:
  std::wstring m_s;
  ON_wString() {}
  ON_wString(const wchar_t* s) : m_s(s ? s : L"") {}
  ON_wString(const std::wstring& s) : m_s(s) {}
  const wchar_t* Array() const { return m_s.c_str(); }
  int Length() const { return (int)m_s.size(); }
};

// ---- geometry objects -------------------------------------------------------------------------

enum ON_GeometryType
{
  ON_GEOMETRY_POINT = 1,
  ON_GEOMETRY_CURVE = 4,
  ON_GEOMETRY_SURFACE = 8,
  ON_GEOMETRY_BREP = 16,
  ON_GEOMETRY_MESH = 32,
};

class ON_Object
{
public:
  virtual ~ON_Object() {}
};

class ON_Geometry : public ON_Object
{
public:
  virtual ON_GeometryType GeometryType() const = 0;
  virtual ON_BoundingBox BoundingBox() const = 0;
  virtual bool Transform(const ON_Xform& xform) = 0;
  virtual ON_Geometry* DuplicateGeometry() const = 0;
  virtual bool IsValid() const = 0;
};

class ON_Point : public ON_Geometry
{
public:
  ON_3dPoint point;
  ON_Point() {}
  explicit ON_Point(const ON_3dPoint& p) : point(p) {}
  ON_GeometryType GeometryType() const override { return ON_GEOMETRY_POINT; }
  ON_BoundingBox BoundingBox() const override { return ON_BoundingBox(point, point); }
  bool Transform(const ON_Xform& xf) override { point = xf * point; return true; }
  ON_Geometry* DuplicateGeometry() const override { return new ON_Point(*this); }
  bool IsValid() const override { return point.IsValid(); }
};

// A non-rational or rational NURBS curve in 3d. Lines and polylines are degree 1.
// The knot vector holds cv_count + order - 2 values (no end "phantom" knots).
class ON_NurbsCurve : public ON_Geometry
{
public:
  int m_order = 2;                          // degree + 1
  std::vector<ON_3dPoint> m_cv;             // control points (Euclidean)
  std::vector<double> m_w;                  // weights; empty = non-rational
  std::vector<double> m_knot;               // cv_count + order - 2 knots

  ON_NurbsCurve() {}
  ON_NurbsCurve(const ON_3dPoint* pts, int count);   // degree-1 polyline through the points
  int Degree() const { return m_order - 1; }
  int CVCount() const { return (int)m_cv.size(); }
  bool IsRational() const { return !m_w.empty(); }
  ON_Interval Domain() const;
  // Evaluates the point and derivative_count derivatives at t into v (point first).
  bool Evaluate(double t, int derivative_count, ON_3dVector* v) const;
  ON_3dPoint PointAt(double t) const;
  ON_3dPoint PointAtStart() const { return PointAt(Domain().m_t[0]); }
  ON_3dPoint PointAtEnd() const { return PointAt(Domain().m_t[1]); }
  bool IsClosed() const;
  double Length(double t0, double t1) const;          // arc length between two parameters
  double Length() const { ON_Interval d = Domain(); return Length(d.m_t[0], d.m_t[1]); }
  bool LengthParameter(double s, double* t) const;    // parameter at arc length s from start
  bool GetClosestPoint(const ON_3dPoint& p, double* t) const;

  ON_GeometryType GeometryType() const override { return ON_GEOMETRY_CURVE; }
  ON_BoundingBox BoundingBox() const override;
  bool Transform(const ON_Xform& xform) override;
  ON_Geometry* DuplicateGeometry() const override { return new ON_NurbsCurve(*this); }
  bool IsValid() const override;
};
typedef ON_NurbsCurve ON_Curve;

// A non-rational or rational NURBS surface. CV (i,j): i along u, j along v, stored at i*cv_count[1]+j.
class ON_NurbsSurface : public ON_Geometry
{
public:
  int m_order[2] = {2, 2};
  int m_cv_count[2] = {0, 0};
  std::vector<ON_3dPoint> m_cv;
  std::vector<double> m_w;                  // empty = non-rational
  std::vector<double> m_knot[2];            // cv_count + order - 2 knots per direction

  ON_3dPoint& CV(int i, int j) { return m_cv[i * m_cv_count[1] + j]; }
  const ON_3dPoint& CV(int i, int j) const { return m_cv[i * m_cv_count[1] + j]; }
  ON_Interval Domain(int dir) const;
  // Point and first derivatives at (u,v): v[0]=P, v[1]=Su, v[2]=Sv.
  bool Evaluate(double u, double v, ON_3dVector* d) const;
  ON_3dPoint PointAt(double u, double v) const;
  ON_3dVector NormalAt(double u, double v) const;
  bool GetClosestPoint(const ON_3dPoint& p, double* u, double* v) const;
  // Closest point found by a local search from (s0, t0).
  bool GetLocalClosestPoint(const ON_3dPoint& p, double s0, double t0, double* u, double* v) const;

  ON_GeometryType GeometryType() const override { return ON_GEOMETRY_SURFACE; }
  ON_BoundingBox BoundingBox() const override;
  bool Transform(const ON_Xform& xform) override;
  ON_Geometry* DuplicateGeometry() const override { return new ON_NurbsSurface(*this); }
  bool IsValid() const override;
};
typedef ON_NurbsSurface ON_Surface;

// A Brep is a list of untrimmed NURBS faces (owned).
class ON_Brep : public ON_Geometry
{
public:
  std::vector<ON_NurbsSurface*> m_F;
  ON_Brep() {}
  ON_Brep(const ON_Brep& b);
  ON_Brep& operator=(const ON_Brep&) = delete;
  ~ON_Brep() override;
  ON_GeometryType GeometryType() const override { return ON_GEOMETRY_BREP; }
  ON_BoundingBox BoundingBox() const override;
  bool Transform(const ON_Xform& xform) override;
  ON_Geometry* DuplicateGeometry() const override { return new ON_Brep(*this); }
  bool IsValid() const override;
};

struct ON_MeshFace
{
  int vi[4];   // a triangle repeats its third index: vi[2] == vi[3]
  bool IsTriangle() const { return vi[2] == vi[3]; }
};

class ON_Mesh : public ON_Geometry
{
public:
  ON_SimpleArray<ON_3dPoint> m_V;
  ON_SimpleArray<ON_MeshFace> m_F;
  int VertexCount() const { return m_V.Count(); }
  int FaceCount() const { return m_F.Count(); }
  int AddVertex(const ON_3dPoint& p) { m_V.Append(p); return m_V.Count() - 1; }
  void AddTriangle(int a, int b, int c) { ON_MeshFace f = {{a, b, c, c}}; m_F.Append(f); }
  void AddQuad(int a, int b, int c, int d) { ON_MeshFace f = {{a, b, c, d}}; m_F.Append(f); }
  ON_GeometryType GeometryType() const override { return ON_GEOMETRY_MESH; }
  ON_BoundingBox BoundingBox() const override
  {
    ON_BoundingBox b;
    for (int i = 0; i < m_V.Count(); i++) b.Set(m_V[i], i > 0);
    return b;
  }
  bool Transform(const ON_Xform& xf) override
  {
    for (int i = 0; i < m_V.Count(); i++) m_V[i] = xf * m_V[i];
    return true;
  }
  ON_Geometry* DuplicateGeometry() const override { return new ON_Mesh(*this); }
  bool IsValid() const override { return m_V.Count() > 0 && m_F.Count() > 0; }
};

// ---- document -----------------------------------------------------------------------------------

// One object of the active document: its geometry (owned), name, group and selection state.
struct RhDocObject
{
  unsigned int serial = 0;
  ON_Geometry* geometry = nullptr;
  ON_wString name;
  int group = -1;
  bool selected = false;
};

// A reference to a document object, as the managed ObjRef holds it: the object's serial number.
struct RhObjRef
{
  unsigned int serial = 0;
};

// The active document's object table.
double RhDocTolerance();
unsigned int RhDocAddObject(ON_Geometry* geometry, const ON_wString& name, int group);  // takes ownership
int RhDocNewGroup();
const RhDocObject* RhDocFindObject(unsigned int serial);

#pragma GCC visibility pop
