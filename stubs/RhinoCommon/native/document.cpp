// Part of the stand-in for the CAD host's native SDK: the active document's object table (objects
// with geometry, name, group and selection state), its tolerance, and the exports the managed
// RhinoDoc / ObjRef / RhinoGet use to read and change it.
#include "rhc_internal.h"
#include <map>
#include <memory>
#include <mutex>

namespace
{
struct Table
{
  std::recursive_mutex lock;
  std::map<unsigned int, std::unique_ptr<RhDocObject>> objects;  // by serial = order of addition
  unsigned int next_serial = 1;
  int next_group = 0;
};

Table& TheTable()
{
  static Table* t = new Table();  // never destroyed: finalizers may still reach it at exit
  return *t;
}

void Destroy(RhDocObject* o)
{
  if (!o) return;
  delete o->geometry;
  o->geometry = nullptr;
}
}  // namespace

double RhDocTolerance() { return 0.001; }

unsigned int RhDocAddObject(ON_Geometry* geometry, const ON_wString& name, int group)
{
  if (!geometry) return 0;
  Table& t = TheTable();
  std::lock_guard<std::recursive_mutex> g(t.lock);
  std::unique_ptr<RhDocObject> o(new RhDocObject());
  o->serial = t.next_serial++;
  o->geometry = geometry;
  o->name = name;
  o->group = group;
  o->selected = false;
  unsigned int serial = o->serial;
  t.objects[serial] = std::move(o);
  return serial;
}

int RhDocNewGroup()
{
  Table& t = TheTable();
  std::lock_guard<std::recursive_mutex> g(t.lock);
  return t.next_group++;
}

const RhDocObject* RhDocFindObject(unsigned int serial)
{
  Table& t = TheTable();
  std::lock_guard<std::recursive_mutex> g(t.lock);
  auto it = t.objects.find(serial);
  return it == t.objects.end() ? nullptr : it->second.get();
}

// ---- exports for the managed side ---------------------------------------------------------------

RH_C_FUNCTION double rhc_Doc_Tolerance() { return RhDocTolerance(); }

RH_C_FUNCTION unsigned int rhc_Doc_AddPoint(const ON_3dPoint* point, const char16_t* name, int group)
{
  if (!point) return 0;
  return RhDocAddObject(new ON_Point(*point), ON_wString(rhc::FromUtf16(name)), group);
}

// Copies up to `capacity` serial numbers, in order of addition; returns how many objects there are.
RH_C_FUNCTION int rhc_Doc_Serials(unsigned int* serials, int capacity)
{
  Table& t = TheTable();
  std::lock_guard<std::recursive_mutex> g(t.lock);
  int i = 0;
  for (auto& kv : t.objects)
  {
    if (serials && i < capacity) serials[i] = kv.first;
    i++;
  }
  return i;
}

// Geometry type (ON_GeometryType), group and selection state of an object; false when there is none.
RH_C_FUNCTION bool rhc_Doc_ObjectInfo(unsigned int serial, int* type, int* group, bool* selected)
{
  Table& t = TheTable();
  std::lock_guard<std::recursive_mutex> g(t.lock);
  auto it = t.objects.find(serial);
  if (it == t.objects.end()) return false;
  const RhDocObject* o = it->second.get();
  if (type) *type = o->geometry ? (int)o->geometry->GeometryType() : 0;
  if (group) *group = o->group;
  if (selected) *selected = o->selected;
  return true;
}

// A new ON_wString holding the object's name (the caller deletes it), or null when there is no object.
RH_C_FUNCTION ON_wString* rhc_Doc_ObjectName(unsigned int serial)
{
  Table& t = TheTable();
  std::lock_guard<std::recursive_mutex> g(t.lock);
  auto it = t.objects.find(serial);
  if (it == t.objects.end()) return nullptr;
  return new ON_wString(it->second->name);
}

// A copy of the object's geometry (the caller owns it), or null.
RH_C_FUNCTION ON_Geometry* rhc_Doc_ObjectGeometryCopy(unsigned int serial)
{
  Table& t = TheTable();
  std::lock_guard<std::recursive_mutex> g(t.lock);
  auto it = t.objects.find(serial);
  if (it == t.objects.end() || !it->second->geometry) return nullptr;
  return it->second->geometry->DuplicateGeometry();
}

RH_C_FUNCTION bool rhc_Doc_Select(unsigned int serial, bool select)
{
  Table& t = TheTable();
  std::lock_guard<std::recursive_mutex> g(t.lock);
  auto it = t.objects.find(serial);
  if (it == t.objects.end()) return false;
  it->second->selected = select;
  return true;
}

RH_C_FUNCTION bool rhc_Doc_Delete(unsigned int serial)
{
  Table& t = TheTable();
  std::lock_guard<std::recursive_mutex> g(t.lock);
  auto it = t.objects.find(serial);
  if (it == t.objects.end()) return false;
  Destroy(it->second.get());
  t.objects.erase(it);
  return true;
}

// Deletes every object (serial numbers and group indices keep counting).
RH_C_FUNCTION void rhc_Doc_Clear()
{
  Table& t = TheTable();
  std::lock_guard<std::recursive_mutex> g(t.lock);
  for (auto& kv : t.objects) Destroy(kv.second.get());
  t.objects.clear();
}
