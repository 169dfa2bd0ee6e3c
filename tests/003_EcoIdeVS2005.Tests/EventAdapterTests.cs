using System;
using System.Collections.Generic;
using EnvDTE;
using Eco.Ide;
using Eco.Ide.VS2005;
using Xunit;

namespace Eco.Ide.VS2005.Tests
{
    public class EventAdapterTests
    {
        [Fact]
        public void BuildAndSolutionEvents_ReachTheHandlerWithProjectAndResult()
        {
            List<PreCompileArgs> pre = new List<PreCompileArgs>();
            List<PostCompileArgs> post = new List<PostCompileArgs>();
            int opened = 0;
            PreCompileAdapter_VS preAdapter = new PreCompileAdapter_VS((s, e) => pre.Add(e));
            PostCompileAdapter_VS postAdapter = new PostCompileAdapter_VS((s, e) => post.Add(e));
            EventHandler openedHandler = (s, e) => opened++;
            SolutionEventAdapter solutionAdapter = new SolutionEventAdapter(openedHandler);

            preAdapter.ReceiveSln(vsBuildScope.vsBuildScopeSolution, vsBuildAction.vsBuildActionBuild);
            preAdapter.ReceiveProj("App\\App.csproj", "Debug", "Any CPU", "Debug");
            postAdapter.ReceiveProj("App\\App.csproj", "Debug", "Any CPU", "Debug", false);
            postAdapter.ReceiveSln(vsBuildScope.vsBuildScopeSolution, vsBuildAction.vsBuildActionBuild);
            solutionAdapter.SolutionEvent();

            Assert.Null(pre[0].ProjectName);
            Assert.Equal("App\\App.csproj", pre[1].ProjectName);
            Assert.False(post[0].Success);
            Assert.True(post[1].Success);
            Assert.Equal(1, opened);
            // An adapter is found again through its handler, as when a handler is removed.
            Assert.True(solutionAdapter.Equals(openedHandler));
            Assert.False(solutionAdapter.Equals(new EventHandler((s, e) => { })));
        }
    }
}
