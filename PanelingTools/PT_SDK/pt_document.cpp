// PT_SDK: paneling grids as named point objects of the active document.
// Name format shared by both functions: "<prefix>(<row>,<col>)", e.g. "roof0(2,5)", with the grid's
// row index i and column index j in decimal and no spaces. The text before the first "(" is the grid's
// family name (that is how the managed side groups picked points into grids).
#include "pt_grid.h"

#include <cwctype>
#include <map>
#include <string>

using namespace pt;

namespace
{
std::wstring PointName(const std::wstring& prefix, int row, int col)
{
  return prefix + L"(" + std::to_wstring(row) + L"," + std::to_wstring(col) + L")";
}

// Reads a non-negative decimal number at s[pos], moving pos past it; false when there is none.
bool ReadIndex(const std::wstring& s, size_t& pos, int& value)
{
  size_t start = pos;
  long long v = 0;
  while (pos < s.size() && std::iswdigit(s[pos]) && v <= 1000000000)
    v = v * 10 + (s[pos++] - L'0');
  if (pos == start || v > 1000000000) return false;
  value = (int)v;
  return true;
}

// Parses the "(<row>,<col>)" that ends a name (spaces around the numbers are allowed). The last "("
// is used, so a prefix that itself holds "(" still parses.
bool ParseIndices(const std::wstring& name, int& row, int& col)
{
  size_t open = name.rfind(L'(');
  if (open == std::wstring::npos) return false;
  size_t pos = open + 1;
  auto skip = [&]() { while (pos < name.size() && name[pos] == L' ') pos++; };
  skip();
  if (!ReadIndex(name, pos, row)) return false;
  skip();
  if (pos >= name.size() || name[pos++] != L',') return false;
  skip();
  if (!ReadIndex(name, pos, col)) return false;
  skip();
  return pos + 1 == name.size() && name[pos] == L')';
}
}  // namespace

// Adds every valid grid point to the active document as a point object named
// "<prefix>(<row>,<col>)" by its place in the grid; Unset points are not added (their indices are
// simply missing). With group, all points of this call go into one new group. A null prefix is an
// empty one. False when the grid is missing or holds no valid point (nothing is added then).
RH_C_FUNCTION bool PTC_AddGridToContext(const PointGrid* grid, const ON_wString* prefix, bool group)
{
  if (!grid) return false;
  const std::wstring pre = prefix ? prefix->m_s : std::wstring();

  int group_index = -1;
  bool added = false;
  for (int i = 0; i < grid->Count(); i++)
    for (int j = 0; j < (*grid)[i].Count(); j++)
    {
      const ON_3dPoint& p = (*grid)[i][j];
      if (!p.IsValid()) continue;
      if (group && group_index < 0) group_index = RhDocNewGroup();
      if (RhDocAddObject(new ON_Point(p), ON_wString(PointName(pre, i, j)), group_index) != 0) added = true;
    }
  return added;
}

// Rebuilds a grid from referenced point objects named "<...>(<row>,<col>)". Each point goes to
// (row, col); references that are missing, not points, or whose names do not end in "(row,col)" are
// skipped, and when two points name the same place the first one keeps it. Rows run 0..largest row
// index; each row is as long as its largest named column + 1, the places no point names are Unset,
// and a row that no point names is a row of Unset points as long as the longest row (so row i stays
// at index i). The caller passes the points of one family, so the prefix is not compared. The grid
// is replaced; false when no reference has a parseable name.
RH_C_FUNCTION bool PTC_OrderPointsByName(const ON_ClassArray<RhObjRef>* pts_refs, PointGrid* grid)
{
  if (!pts_refs || !grid) return false;

  std::map<std::pair<int, int>, ON_3dPoint> placed;
  for (int k = 0; k < pts_refs->Count(); k++)
  {
    const RhDocObject* obj = RhDocFindObject((*pts_refs)[k].serial);
    if (!obj || !obj->geometry || obj->geometry->GeometryType() != ON_GEOMETRY_POINT) continue;
    const ON_3dPoint& p = static_cast<const ON_Point*>(obj->geometry)->point;
    int row, col;
    if (!p.IsValid() || !ParseIndices(obj->name.m_s, row, col)) continue;
    placed.emplace(std::make_pair(row, col), p);  // keeps the first point at a place
  }
  if (placed.empty()) return false;

  const int rows = placed.rbegin()->first.first + 1;
  std::vector<int> widths(rows, 0);
  int max_width = 0;
  for (const auto& kv : placed)
  {
    int& w = widths[kv.first.first];
    w = std::max(w, kv.first.second + 1);
    max_width = std::max(max_width, w);
  }

  PointGrid out;
  for (int i = 0; i < rows; i++)
    out.AppendNew().m_a.assign(widths[i] > 0 ? widths[i] : max_width, UnsetPoint());
  for (const auto& kv : placed) out[kv.first.first][kv.first.second] = kv.second;

  grid->m_a.swap(out.m_a);
  return true;
}
