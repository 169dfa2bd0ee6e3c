/*
 * Converts DTE build-start callbacks into PreCompileEventHandler calls with a null sender. The
 * solution callback passes a null project, the per-project callback passes DTE's project name, and
 * both pass false.
 */
using System;
using EnvDTE;

namespace Eco.Ide.VS2005
{
	public class PreCompileAdapter_VS:PreCompileAdapter
	{
		public PreCompileAdapter_VS(PreCompileEventHandler finalDestination):base(finalDestination)
		{
		}

		public void ReceiveSln(vsBuildScope Scope,vsBuildAction Action)
		{
			FinalDestination(null,new PreCompileArgs(null, false));
		}
		public void ReceiveProj(string Project, string ProjectConfig, string Platform, string SolutionConfig)
		{
			FinalDestination(null, new PreCompileArgs(Project, false));
		}
	}
}
