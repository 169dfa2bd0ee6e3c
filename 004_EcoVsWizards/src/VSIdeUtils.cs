/*
 * Finds the names of EcoSpace types for the project selected in Visual Studio.
 * GetEcospaceTypeNames takes the first active solution project and maps it to its IVsHierarchy. It
 * gets the type discovery service for that hierarchy from the DynamicTypeService and keeps every
 * public type that carries EcoSpaceAttribute. It returns the distinct full names.
 */
using Eco.Handles;
using EnvDTE;
using EnvDTE80;
using Microsoft.VisualStudio.Shell;
using Microsoft.VisualStudio.Shell.Design;
using Microsoft.VisualStudio.Shell.Interop;
using Eco.UmlCodeAttributes;
using System;
using System.Collections.Generic;
using System.ComponentModel.Design;
using System.Reflection;
using System.Windows.Forms.Design;


namespace Eco.VsWizards
{
    public class VsIdeUtils
    {
        /// <summary>
        /// Returns null when the solution service is missing or the project is null. The status
        /// returned by GetProjectOfUniqueName is not checked.
        /// </summary>
        static IVsHierarchy GetVsHierarchy(IServiceProvider provider, Project project)
        {
            IVsSolution solution = (IVsSolution)provider.GetService(typeof(SVsSolution));
            if (solution != null && project != null)
            {
                IVsHierarchy hierarchy;
                solution.GetProjectOfUniqueName(project.UniqueName, out hierarchy);
                return hierarchy;
            }
            return null;
        }


        static bool IsEcospaceClass(Type type)
        {
            return (Attribute.GetCustomAttribute(type, typeof(EcoSpaceAttribute)) != null);
        }

        public static IEnumerable<string> GetEcospaceTypeNames(DTE2 dte2)
        {
            IServiceProvider serviceProvider = new ServiceProvider(dte2 as  Microsoft.VisualStudio.OLE.Interop.IServiceProvider);
            DynamicTypeService dts = (DynamicTypeService)serviceProvider.GetService(typeof(DynamicTypeService));
            // Only the first active project is used; an empty selection makes the index throw.
            object[] startProjNames = (object[])dte2.ActiveSolutionProjects;
            Project project = (Project)startProjNames[0];
            IVsHierarchy hierarchy = GetVsHierarchy(serviceProvider, project);
            ITypeDiscoveryService tds = dts.GetTypeDiscoveryService(hierarchy);
            Dictionary<string, Type> ecospaceTypes = new Dictionary<string, Type>();
            // Without a discovery service the result is an empty collection.
            if (tds != null)
            {
                // Asks for all types derived from object, with global assemblies included because
                // the second argument is false.
                foreach (Type t in tds.GetTypes(typeof(object), false))
                {
                    if (t.IsPublic && IsEcospaceClass(t))
                    {
                        // Types with the same full name are kept once, and the first one found is
                        // stored.
                        if (!ecospaceTypes.ContainsKey(t.FullName))
                        {
                            ecospaceTypes.Add(t.FullName, t);
                        }
                    }
                }
            }
            return ecospaceTypes.Keys;
        }
    }
}
