// Part of the stand-in for the CAD host's .NET SDK: Rhino.Input. Picking in a viewport is the host's;
// here the request is answered with the document's selected objects.
using System.Collections.Generic;
using Rhino.Commands;
using Rhino.DocObjects;

namespace Rhino.Input
{
    public static class RhinoGet
    {
        /// <summary>
        /// The document's selected objects of the filtered kinds, in the order they were added:
        /// Success when there are some; otherwise Nothing (empty array) when acceptNothing, else
        /// Cancel (null).
        /// </summary>
        public static Result GetMultipleObjects(string prompt, bool acceptNothing, ObjectType filter, out ObjRef[] rhObjects)
        {
            var refs = new List<ObjRef>();
            foreach (RhinoObject o in RhinoDoc.ActiveDoc.Objects)
            {
                if (!o.IsSelected) continue;
                ObjectType t = o.ObjectType;
                if (filter != ObjectType.None && (filter & t) == 0) continue;
                refs.Add(new ObjRef(o));
            }
            if (refs.Count > 0)
            {
                rhObjects = refs.ToArray();
                return Result.Success;
            }
            if (acceptNothing)
            {
                rhObjects = new ObjRef[0];
                return Result.Nothing;
            }
            rhObjects = null;
            return Result.Cancel;
        }
    }
}
