// Part of the Visual Studio host stand-in (stubs/VsHost): the solution as the shell's solution
// service (SVsSolution, IVsSolution): its projects as hierarchies.
using System;
using System.Collections.Generic;
using Microsoft.VisualStudio;
using Microsoft.VisualStudio.Shell.Interop;

namespace VsHost
{
    public partial class HostSolution
    {
        readonly Dictionary<HostProject, HostHierarchy> hierarchies = new Dictionary<HostProject, HostHierarchy>();

        /// <summary>The project's hierarchy; the same one each time.</summary>
        public HostHierarchy Hierarchy(HostProject project)
        {
            HostHierarchy hierarchy;
            if (!hierarchies.TryGetValue(project, out hierarchy))
                hierarchies[project] = hierarchy = new HostHierarchy(project);
            return hierarchy;
        }

        public int GetProjectOfUniqueName(string pszUniqueName, out IVsHierarchy ppHierarchy)
        {
            HostProject project = Projects.Find(p => p.get_UniqueName() == pszUniqueName);
            ppHierarchy = project == null ? null : Hierarchy(project).Proxy;
            return project == null ? VSConstants.E_INVALIDARG : VSConstants.S_OK;
        }

        /// <summary>All projects of the solution (every project here is loaded and of one kind).</summary>
        public int GetProjectEnum(uint grfEnumFlags, ref Guid rguidEnumOnlyThisType, out IEnumHierarchies ppenum)
        {
            ppenum = StandIn.Of<IEnumHierarchies>(new HostHierarchyEnum(Projects.ConvertAll(p => Hierarchy(p).Proxy)));
            return VSConstants.S_OK;
        }
    }
}
