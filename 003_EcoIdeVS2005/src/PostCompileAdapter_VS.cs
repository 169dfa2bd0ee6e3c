/*
 * Converts DTE build-completion callbacks into PostCompileEventHandler calls with a null sender
 * and null project. The solution callback always reports success; the per-project callback passes
 * DTE's success flag. Both pass false last.
 */
using System;
using EnvDTE;
using Microsoft.VisualStudio.Shell;

namespace Eco.Ide.VS2005
{
	public class PostCompileAdapter_VS:PostCompileAdapter
	{
		public PostCompileAdapter_VS(PostCompileEventHandler finalDestination):base(finalDestination)
		{
		}

		public void ReceiveSln(vsBuildScope Scope,vsBuildAction Action)
		{
			FinalDestination(null, new PostCompileArgs(null, true, false));
		}
		public void ReceiveProj(string Project, string ProjectConfig, string Platform, string SolutionConfig, bool success)
		{
			FinalDestination(null, new PostCompileArgs(null, success, false));
		}
	}
}
