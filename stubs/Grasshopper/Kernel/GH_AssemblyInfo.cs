// Part of the stand-in for the node editor: the description a plug-in gives of itself (Grasshopper.Kernel).
namespace Grasshopper.Kernel
{
    /// <summary>
    /// A plug-in's description, read by the host before it creates the plug-in's objects. A plug-in
    /// subclasses it and overrides what it wants to tell; the defaults come from its assembly.
    /// </summary>
    public abstract class GH_AssemblyInfo
    {
        public virtual string Name { get { return GetType().Assembly.GetName().Name; } }
        public virtual string Version { get { return GetType().Assembly.GetName().Version.ToString(); } }
    }
}
