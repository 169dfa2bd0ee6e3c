// Part of the Visual Studio host stand-in (stubs/VsHost): the shell's type service for designers
// (DynamicTypeService): a project's types are those of the assemblies the project references (the
// file a reference resolves to, else the assembly of the reference's name). Only the
// type discovery is offered; the other members throw.
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel.Design;
using System.IO;
using System.Reflection;
using Microsoft.VisualStudio.Shell.Design;
using Microsoft.VisualStudio.Shell.Interop;

namespace VsHost
{
    public class HostTypeService : DynamicTypeService
    {
        /// <summary>The types of the hierarchy's project; null for a hierarchy that is not one of the host's projects.</summary>
        public override ITypeDiscoveryService GetTypeDiscoveryService(IVsHierarchy hierarchy, uint itemid)
        {
            HostHierarchy project = StandIn.ModelOf(hierarchy) as HostHierarchy;
            return project == null ? null : new HostTypeDiscovery(project.Project);
        }

        public override event AssemblyObsoleteEventHandler AssemblyObsolete { add { } remove { } }
        public override event TypeObsoleteEventHandler TypeObsolete { add { } remove { } }
        public override event AssemblyRefreshedEventHandler AssemblyRefreshed { add { } remove { } }
        public override event AssemblyDeletedEventHandler AssemblyDeleted { add { } remove { } }
        public override Assembly CreateDynamicAssembly(string name) { throw NotOffered(); }
        public override ITypeResolutionService GetTypeResolutionService(IVsHierarchy hierarchy, uint itemid) { throw NotOffered(); }
        public override bool IsDynamicAssembly(AssemblyName assemblyName) { throw NotOffered(); }
        public override void OnAssemblyObsolete(AssemblyObsoleteEventArgs e) { throw NotOffered(); }
        public override void OnAssemblyRefreshed(AssemblyRefreshedEventArgs e) { throw NotOffered(); }
        public override void OnAssemblyDeleted(AssemblyDeletedEventArgs e) { throw NotOffered(); }
        public override void OnTypeObsolete(TypeObsoleteEventArgs e) { throw NotOffered(); }

        static Exception NotOffered()
        {
            return new NotSupportedException("VS host stand-in: DynamicTypeService offers type discovery only");
        }
    }

    public class HostTypeDiscovery : ITypeDiscoveryService
    {
        readonly HostProject project;

        public HostTypeDiscovery(HostProject project)
        {
            this.project = project;
        }

        /// <summary>
        /// The types of the referenced assemblies that derive from baseType (all for null);
        /// excludeGlobalTypes leaves out the assemblies of the global assembly cache. A reference
        /// whose file is missing (a project not built) or that no assembly answers adds none.
        /// </summary>
        public ICollection GetTypes(Type baseType, bool excludeGlobalTypes)
        {
            List<Type> types = new List<Type>();
            foreach (string reference in project.References)
            {
                string path;
                Assembly assembly = !project.ReferencePaths.TryGetValue(reference, out path) ? Load(reference)
                    : File.Exists(path) ? Assembly.LoadFrom(path) : null;
                if (assembly == null || (excludeGlobalTypes && assembly.GlobalAssemblyCache))
                    continue;
                foreach (Type type in assembly.GetTypes())
                    if (baseType == null || baseType.IsAssignableFrom(type))
                        types.Add(type);
            }
            return types;
        }

        static Assembly Load(string reference)
        {
            try
            {
                return Assembly.Load(reference);
            }
            catch (IOException)
            {
                return null;
            }
        }
    }
}
