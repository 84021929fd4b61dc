// PT_SDK: the library's own list containers, handed to the managed side as opaque handles.
//   PT_PolylineArray*  ON_ClassArray<ON_SimpleArray<ON_3dPoint>>   one inner array per polyline
//   PT_PointList_*     ON_ClassArray<ON_SimpleArray<ON_3dPoint>>   a grid: one inner array per row
//   PT_DoubleList_*    ON_ClassArray<ON_SimpleArray<double>>       a weight grid
//   PT_CurveList_*     ON_ClassArray<ON_SimpleArray<const ON_Curve*>>     curve modules
//   PT_GeometryList_*  ON_ClassArray<ON_SimpleArray<const ON_Geometry*>>  geometry modules
// The curve and geometry lists copy the pointer lists they are given; the objects themselves stay
// owned by the caller and must outlive the list's use.
#include "pt_grid.h"

using namespace pt;

// ---- polylines ----------------------------------------------------------------------------------

RH_C_FUNCTION PointGrid* PT_PolylineArrayNew()
{
  return new PointGrid();
}

RH_C_FUNCTION void PT_PolylineArrayAdd(PointGrid* polylines, int count, const ON_3dPoint* points)
{
  if (!polylines) return;
  PointRow& row = polylines->AppendNew();
  if (count > 0 && points) row.Append(count, points);
}

RH_C_FUNCTION void PT_PolylineArrayDelete(PointGrid* polylines)
{
  delete polylines;
}

// ---- point lists (grids) -------------------------------------------------------------------------

RH_C_FUNCTION PointGrid* PT_PointList_New()
{
  return new PointGrid();
}

// Appends one row (a copy); a count of 0 appends an empty row so row indices stay aligned.
RH_C_FUNCTION void PT_PointList_Append(PointGrid* grid, int count, const ON_3dPoint* points)
{
  if (!grid) return;
  PointRow& row = grid->AppendNew();
  if (count > 0 && points) row.Append(count, points);
}

RH_C_FUNCTION void PT_PointList_Delete(PointGrid* grid)
{
  delete grid;
}

RH_C_FUNCTION int PT_PointList_Count(const PointGrid* grid)
{
  return grid ? grid->Count() : 0;
}

// Length of row index; 0 when index is out of range.
RH_C_FUNCTION int PT_PointList_ItemCount(const PointGrid* grid, int index)
{
  return grid ? ColCount(*grid, index) : 0;
}

// Copies min(value_length, row length) points of row index into the caller's buffer.
RH_C_FUNCTION void PT_PointList_CopyValues(const PointGrid* grid, int index, int value_length, ON_3dPoint* points)
{
  if (!grid || !points || index < 0 || index >= grid->Count()) return;
  const PointRow& row = (*grid)[index];
  int n = std::min(value_length, row.Count());
  for (int i = 0; i < n; i++) points[i] = row[i];
}

// ---- double lists (weight grids) -------------------------------------------------------------------

RH_C_FUNCTION DoubleGrid* PT_DoubleList_New()
{
  return new DoubleGrid();
}

// Appends one inner list of the first count values. A count of 0 appends an empty inner list, so
// weight rows stay aligned with grid rows.
RH_C_FUNCTION void PT_DoubleList_Append(DoubleGrid* list, int count, const double* values)
{
  if (!list) return;
  DoubleRow& row = list->AppendNew();
  if (count > 0 && values) row.Append(count, values);
}

RH_C_FUNCTION void PT_DoubleList_Delete(DoubleGrid* list)
{
  delete list;
}

RH_C_FUNCTION int PT_DoubleList_Count(const DoubleGrid* list)
{
  return list ? list->Count() : 0;
}

RH_C_FUNCTION int PT_DoubleList_ItemCount(const DoubleGrid* list, int index)
{
  if (!list || index < 0 || index >= list->Count()) return 0;
  return (*list)[index].Count();
}

RH_C_FUNCTION void PT_DoubleList_CopyValues(const DoubleGrid* list, int index, int value_length, double* values)
{
  if (!list || !values || index < 0 || index >= list->Count()) return;
  const DoubleRow& row = (*list)[index];
  int n = std::min(value_length, row.Count());
  for (int i = 0; i < n; i++) values[i] = row[i];
}

// ---- curve lists ------------------------------------------------------------------------------------

RH_C_FUNCTION CurveList* PT_CurveList_New()
{
  return new CurveList();
}

// Appends one module: a copy of the pointer list behind curves (an ON_SimpleArray<ON_Curve*>, as the
// managed curve-pointer array holds it). A null handle appends an empty module.
RH_C_FUNCTION void PT_CurveList_Append(CurveList* list, const ON_SimpleArray<ON_Curve*>* curves)
{
  if (!list) return;
  ConstCurveArray& module = list->AppendNew();
  if (!curves) return;
  for (int i = 0; i < curves->Count(); i++) module.Append((*curves)[i]);
}

RH_C_FUNCTION void PT_CurveList_Delete(CurveList* list)
{
  delete list;
}

// ---- geometry lists ---------------------------------------------------------------------------------

RH_C_FUNCTION GeometryList* PT_GeometryList_New()
{
  return new GeometryList();
}

// Appends one module: a copy of the pointer list, null slots kept so positions stay aligned.
RH_C_FUNCTION void PT_GeometryList_Append(GeometryList* list, const ON_SimpleArray<ON_Geometry*>* geometry)
{
  if (!list) return;
  ConstGeometryArray& module = list->AppendNew();
  if (!geometry) return;
  for (int i = 0; i < geometry->Count(); i++) module.Append((*geometry)[i]);
}

RH_C_FUNCTION void PT_GeometryList_Delete(GeometryList* list)
{
  delete list;
}
