// Part of the stand-in for the node editor: the host's part of loading a plug-in (Grasshopper.Kernel).
using System;
using System.Collections.Generic;
using System.Reflection;

namespace Grasshopper.Kernel
{
    /// <summary>
    /// A loaded plug-in: its description (read first), then one instance of every public,
    /// non-abstract document object type it holds that has a public parameterless constructor
    /// (components register their params when made; every object gets its attributes). Problems
    /// while loading are collected in LoadErrors, not thrown.
    /// </summary>
    public sealed class GH_Plugin
    {
        private readonly List<GH_DocumentObject> m_objects = new List<GH_DocumentObject>();
        private readonly List<string> m_errors = new List<string>();

        private GH_Plugin() { }

        /// <summary>Loads the plug-in assembly at a path.</summary>
        public static GH_Plugin Load(string path)
        {
            return FromAssembly(Assembly.LoadFrom(path));
        }

        /// <summary>Loads a plug-in from an assembly already loaded.</summary>
        public static GH_Plugin FromAssembly(Assembly assembly)
        {
            if (assembly == null) throw new ArgumentNullException("assembly");
            var plugin = new GH_Plugin();
            Type[] types;
            try
            {
                types = assembly.GetTypes();
            }
            catch (ReflectionTypeLoadException ex)
            {
                types = Array.FindAll(ex.Types, t => t != null);
                foreach (var le in ex.LoaderExceptions) plugin.m_errors.Add(le.Message);
            }

            foreach (var type in types)
            {
                if (!type.IsPublic || type.IsAbstract || type.ContainsGenericParameters) continue;
                if (!typeof(GH_AssemblyInfo).IsAssignableFrom(type) || type.GetConstructor(Type.EmptyTypes) == null) continue;
                try
                {
                    plugin.Info = (GH_AssemblyInfo)Activator.CreateInstance(type);
                }
                catch (Exception ex)
                {
                    plugin.m_errors.Add(type.FullName + ": " + Inner(ex).Message);
                }
                break;
            }

            foreach (var type in types)
            {
                if (!IsObjectType(type)) continue;
                GH_DocumentObject obj;
                try
                {
                    obj = plugin.Create(type);
                }
                catch (Exception ex)
                {
                    plugin.m_errors.Add(type.FullName + ": " + Inner(ex).Message);
                    continue;
                }
                plugin.m_objects.Add(obj);
            }
            return plugin;
        }

        private static bool IsObjectType(Type type)
        {
            return type.IsPublic && !type.IsAbstract && !type.ContainsGenericParameters
                && typeof(GH_DocumentObject).IsAssignableFrom(type)
                && type.GetConstructor(Type.EmptyTypes) != null;
        }

        private static Exception Inner(Exception ex)
        {
            while (ex is TargetInvocationException && ex.InnerException != null) ex = ex.InnerException;
            return ex;
        }

        private GH_DocumentObject Create(Type type)
        {
            var obj = (GH_DocumentObject)Activator.CreateInstance(type);
            obj.CreateAttributes();
            return obj;
        }

        /// <summary>The plug-in's description, or null when it has none.</summary>
        public GH_AssemblyInfo Info { get; private set; }

        /// <summary>One instance of each object type, made at load.</summary>
        public IList<GH_DocumentObject> Objects { get { return m_objects.AsReadOnly(); } }

        /// <summary>The components among Objects.</summary>
        public IList<GH_Component> Components
        {
            get { return m_objects.FindAll(o => o is GH_Component).ConvertAll(o => (GH_Component)o).AsReadOnly(); }
        }

        public IList<string> LoadErrors { get { return m_errors.AsReadOnly(); } }

        /// <summary>A new instance of the object type with this name, nickname or type name, or null.</summary>
        public GH_DocumentObject CreateObject(string name)
        {
            foreach (var obj in m_objects)
                if (obj.Name == name || obj.NickName == name || obj.GetType().Name == name || obj.GetType().FullName == name)
                    return Create(obj.GetType());
            return null;
        }
    }
}
