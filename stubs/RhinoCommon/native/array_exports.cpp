// Part of the stand-in for the CAD host's native SDK: the native arrays behind the managed interop
// wrappers (points, lines, doubles, curve/mesh/brep/geometry pointers, object references) and the
// wide string behind StringWrapper.
#include "rhc_internal.h"
#include <cstring>

namespace
{
template <class T>
int CopyOut(const ON_SimpleArray<T>* a, T* out, int capacity)
{
  if (!a) return 0;
  int n = a->Count();
  if (out && n > 0) std::memcpy(out, a->Array(), sizeof(T) * (size_t)(n < capacity ? n : capacity));
  return n;
}

template <class T>
T* PointerAt(const ON_SimpleArray<T*>* a, int i)
{
  return a && i >= 0 && i < a->Count() ? (*a)[i] : nullptr;
}

template <class T>
void DeletePointers(ON_SimpleArray<T*>* a, bool delete_elements)
{
  if (!a) return;
  if (delete_elements)
    for (int i = 0; i < a->Count(); i++) delete (*a)[i];
  delete a;
}
}  // namespace

// ---- values -------------------------------------------------------------------------------------

RH_C_FUNCTION ON_SimpleArray<ON_3dPoint>* rhc_PointArray_New() { return new ON_SimpleArray<ON_3dPoint>(); }
RH_C_FUNCTION void rhc_PointArray_Delete(ON_SimpleArray<ON_3dPoint>* a) { delete a; }
RH_C_FUNCTION int rhc_PointArray_Count(const ON_SimpleArray<ON_3dPoint>* a) { return a ? a->Count() : 0; }
RH_C_FUNCTION int rhc_PointArray_CopyOut(const ON_SimpleArray<ON_3dPoint>* a, ON_3dPoint* out, int capacity) { return CopyOut(a, out, capacity); }

RH_C_FUNCTION ON_SimpleArray<ON_Line>* rhc_LineArray_New() { return new ON_SimpleArray<ON_Line>(); }
RH_C_FUNCTION void rhc_LineArray_Delete(ON_SimpleArray<ON_Line>* a) { delete a; }
RH_C_FUNCTION int rhc_LineArray_Count(const ON_SimpleArray<ON_Line>* a) { return a ? a->Count() : 0; }
RH_C_FUNCTION int rhc_LineArray_CopyOut(const ON_SimpleArray<ON_Line>* a, ON_Line* out, int capacity) { return CopyOut(a, out, capacity); }

RH_C_FUNCTION ON_SimpleArray<double>* rhc_DoubleArray_New() { return new ON_SimpleArray<double>(); }
RH_C_FUNCTION void rhc_DoubleArray_Delete(ON_SimpleArray<double>* a) { delete a; }
RH_C_FUNCTION int rhc_DoubleArray_Count(const ON_SimpleArray<double>* a) { return a ? a->Count() : 0; }
RH_C_FUNCTION int rhc_DoubleArray_CopyOut(const ON_SimpleArray<double>* a, double* out, int capacity) { return CopyOut(a, out, capacity); }

// ---- pointers (Delete's flag says whether the elements are deleted too) --------------------------

RH_C_FUNCTION ON_SimpleArray<ON_NurbsCurve*>* rhc_CurveArray_New() { return new ON_SimpleArray<ON_NurbsCurve*>(); }
RH_C_FUNCTION void rhc_CurveArray_Delete(ON_SimpleArray<ON_NurbsCurve*>* a, bool delete_elements) { DeletePointers(a, delete_elements); }
RH_C_FUNCTION int rhc_CurveArray_Count(const ON_SimpleArray<ON_NurbsCurve*>* a) { return a ? a->Count() : 0; }
RH_C_FUNCTION ON_NurbsCurve* rhc_CurveArray_Get(const ON_SimpleArray<ON_NurbsCurve*>* a, int i) { return PointerAt(a, i); }
RH_C_FUNCTION void rhc_CurveArray_Append(ON_SimpleArray<ON_NurbsCurve*>* a, ON_NurbsCurve* c) { if (a) a->Append(c); }
RH_C_FUNCTION void rhc_CurveArray_Empty(ON_SimpleArray<ON_NurbsCurve*>* a) { if (a) a->Empty(); }

RH_C_FUNCTION ON_SimpleArray<ON_Mesh*>* rhc_MeshArray_New() { return new ON_SimpleArray<ON_Mesh*>(); }
RH_C_FUNCTION void rhc_MeshArray_Delete(ON_SimpleArray<ON_Mesh*>* a, bool delete_elements) { DeletePointers(a, delete_elements); }
RH_C_FUNCTION int rhc_MeshArray_Count(const ON_SimpleArray<ON_Mesh*>* a) { return a ? a->Count() : 0; }
RH_C_FUNCTION ON_Mesh* rhc_MeshArray_Get(const ON_SimpleArray<ON_Mesh*>* a, int i) { return PointerAt(a, i); }
RH_C_FUNCTION void rhc_MeshArray_Empty(ON_SimpleArray<ON_Mesh*>* a) { if (a) a->Empty(); }

RH_C_FUNCTION ON_SimpleArray<ON_Brep*>* rhc_BrepArray_New() { return new ON_SimpleArray<ON_Brep*>(); }
RH_C_FUNCTION void rhc_BrepArray_Delete(ON_SimpleArray<ON_Brep*>* a, bool delete_elements) { DeletePointers(a, delete_elements); }
RH_C_FUNCTION int rhc_BrepArray_Count(const ON_SimpleArray<ON_Brep*>* a) { return a ? a->Count() : 0; }
RH_C_FUNCTION ON_Brep* rhc_BrepArray_Get(const ON_SimpleArray<ON_Brep*>* a, int i) { return PointerAt(a, i); }
RH_C_FUNCTION void rhc_BrepArray_Empty(ON_SimpleArray<ON_Brep*>* a) { if (a) a->Empty(); }

RH_C_FUNCTION ON_SimpleArray<ON_Geometry*>* rhc_GeometryArray_New() { return new ON_SimpleArray<ON_Geometry*>(); }
RH_C_FUNCTION void rhc_GeometryArray_Delete(ON_SimpleArray<ON_Geometry*>* a, bool delete_elements) { DeletePointers(a, delete_elements); }
RH_C_FUNCTION int rhc_GeometryArray_Count(const ON_SimpleArray<ON_Geometry*>* a) { return a ? a->Count() : 0; }
RH_C_FUNCTION ON_Geometry* rhc_GeometryArray_Get(const ON_SimpleArray<ON_Geometry*>* a, int i) { return PointerAt(a, i); }
RH_C_FUNCTION void rhc_GeometryArray_Append(ON_SimpleArray<ON_Geometry*>* a, ON_Geometry* g) { if (a) a->Append(g); }
RH_C_FUNCTION void rhc_GeometryArray_Empty(ON_SimpleArray<ON_Geometry*>* a) { if (a) a->Empty(); }

// ---- object references --------------------------------------------------------------------------

RH_C_FUNCTION ON_ClassArray<RhObjRef>* rhc_ObjRefArray_New() { return new ON_ClassArray<RhObjRef>(); }
RH_C_FUNCTION void rhc_ObjRefArray_Delete(ON_ClassArray<RhObjRef>* a) { delete a; }
RH_C_FUNCTION int rhc_ObjRefArray_Count(const ON_ClassArray<RhObjRef>* a) { return a ? a->Count() : 0; }
RH_C_FUNCTION void rhc_ObjRefArray_Append(ON_ClassArray<RhObjRef>* a, unsigned int serial)
{
  if (!a) return;
  RhObjRef r;
  r.serial = serial;
  a->Append(r);
}

// ---- strings ------------------------------------------------------------------------------------

RH_C_FUNCTION ON_wString* rhc_String_New(const char16_t* s) { return new ON_wString(rhc::FromUtf16(s)); }
RH_C_FUNCTION void rhc_String_Delete(ON_wString* s) { delete s; }

// Copies the string as UTF-16 (up to capacity units, no terminator); returns its UTF-16 length.
RH_C_FUNCTION int rhc_String_CopyOut(const ON_wString* s, char16_t* out, int capacity)
{
  if (!s) return 0;
  std::u16string u = rhc::ToUtf16(s->m_s);
  int n = (int)u.size();
  if (out)
    for (int i = 0; i < n && i < capacity; i++) out[i] = u[i];
  return n;
}
