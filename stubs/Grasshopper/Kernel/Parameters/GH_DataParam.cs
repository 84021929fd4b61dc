// Part of the stand-in for the node editor: the parameter that components register for their inputs
// and outputs (Grasshopper.Kernel.Parameters).
using System;
using System.Security.Cryptography;
using System.Text;
using Grasshopper.Kernel.Types;

namespace Grasshopper.Kernel.Parameters
{
    /// <summary>A component's input or output holding items of type T.</summary>
    public class GH_DataParam<T> : GH_Param<T> where T : IGH_Goo
    {
        public GH_DataParam(string name, string nickname, string description)
            : base(new GH_InstanceDescription(name, nickname, description, "Params", "Primitive")) { }

        /// <summary>One id per data type, derived from the type's name.</summary>
        public override Guid ComponentGuid
        {
            get
            {
                using (var md5 = MD5.Create())
                    return new Guid(md5.ComputeHash(Encoding.UTF8.GetBytes("param:" + typeof(T).FullName)));
            }
        }
    }
}
