// Part of the Visual Studio host stand-in (stubs/VsHost): the automation model's solution and build
// events (DTE.Events). Handlers are kept as they are added; the host raises the events when it opens
// a solution or builds. See StandIn.
using System;
using EnvDTE;

namespace VsHost
{
    public partial class HostDte
    {
        public readonly HostEvents Events = new HostEvents();

        public EnvDTE.Events get_Events() { return Events.Proxy; }
    }

    public class HostEvents
    {
        public readonly EnvDTE.Events Proxy;
        _dispSolutionEvents_OpenedEventHandler opened;
        _dispBuildEvents_OnBuildBeginEventHandler buildBegin;
        _dispBuildEvents_OnBuildDoneEventHandler buildDone;
        _dispBuildEvents_OnBuildProjConfigBeginEventHandler projectBegin;
        _dispBuildEvents_OnBuildProjConfigDoneEventHandler projectDone;

        public HostEvents()
        {
            Proxy = StandIn.Of<EnvDTE.Events>(this);
        }

        public SolutionEvents get_SolutionEvents() { return StandIn.Of<SolutionEvents>(this); }
        public BuildEvents get_BuildEvents() { return StandIn.Of<BuildEvents>(this); }

        public void add_Opened(_dispSolutionEvents_OpenedEventHandler handler) { opened += handler; }
        public void remove_Opened(_dispSolutionEvents_OpenedEventHandler handler) { opened -= handler; }
        public void add_OnBuildBegin(_dispBuildEvents_OnBuildBeginEventHandler handler) { buildBegin += handler; }
        public void remove_OnBuildBegin(_dispBuildEvents_OnBuildBeginEventHandler handler) { buildBegin -= handler; }
        public void add_OnBuildDone(_dispBuildEvents_OnBuildDoneEventHandler handler) { buildDone += handler; }
        public void remove_OnBuildDone(_dispBuildEvents_OnBuildDoneEventHandler handler) { buildDone -= handler; }
        public void add_OnBuildProjConfigBegin(_dispBuildEvents_OnBuildProjConfigBeginEventHandler handler) { projectBegin += handler; }
        public void remove_OnBuildProjConfigBegin(_dispBuildEvents_OnBuildProjConfigBeginEventHandler handler) { projectBegin -= handler; }
        public void add_OnBuildProjConfigDone(_dispBuildEvents_OnBuildProjConfigDoneEventHandler handler) { projectDone += handler; }
        public void remove_OnBuildProjConfigDone(_dispBuildEvents_OnBuildProjConfigDoneEventHandler handler) { projectDone -= handler; }

        /// <summary>The solution has been opened.</summary>
        public void RaiseOpened()
        {
            if (opened != null)
                opened();
        }

        /// <summary>A solution build of the given projects, each with its result.</summary>
        public void RaiseBuild(string configuration, string platform, params Tuple<string, bool>[] projects)
        {
            if (buildBegin != null)
                buildBegin(vsBuildScope.vsBuildScopeSolution, vsBuildAction.vsBuildActionBuild);
            foreach (Tuple<string, bool> project in projects)
            {
                if (projectBegin != null)
                    projectBegin(project.Item1, configuration, platform, configuration);
                if (projectDone != null)
                    projectDone(project.Item1, configuration, platform, configuration, project.Item2);
            }
            if (buildDone != null)
                buildDone(vsBuildScope.vsBuildScopeSolution, vsBuildAction.vsBuildActionBuild);
        }
    }
}
