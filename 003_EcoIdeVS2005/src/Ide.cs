/*
 * Connects the ECO IDE abstractions to Visual Studio automation. IdeProjectImpl wraps one EnvDTE
 * project. It answers file, reference and type queries through VSLangProj and through the
 * DynamicTypeService bound to the project's IVsHierarchy. IdeServiceImpl gets the DTE object from
 * the package on first use and builds IdeProjectImpl and IdeFileImpl wrappers for sites and active
 * projects. It also turns subscriptions to its ProjectOpened, PreCompile and PostCompile events
 * into adapter objects. These adapters are attached to cached DTE event objects and are kept in
 * one shared list, so that a later remove can find and detach them.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel.Design;
using System.Data;
using System.IO;
using System.Reflection;
using System.Windows.Forms;
using Eco.Design.WebUpdate;
using EnvDTE;
using EnvDTE80;
using Eco.Ide.Licensing;
using Eco.Handles.Design;
using Eco.Licensing;
using Eco.Support;
using Microsoft.VisualStudio;
using Microsoft.VisualStudio.Shell;
using Microsoft.VisualStudio.Shell.Design;
using Microsoft.VisualStudio.Shell.Interop;
using Microsoft.VisualStudio.TextManager.Interop;
using Microsoft.Samples.VisualStudio.GeneralOutputPane;
using IServiceProvider=System.IServiceProvider;

namespace Eco.Ide.VS2005
{
	#region IdeProjectImpl
	/// <summary>
	/// Presents one EnvDTE project as an IIdeProject; every wrapper created for the same project
	/// reads the same underlying DTE object.
	/// </summary>
	public sealed class IdeProjectImpl : IIdeProject
	{
		readonly EnvDTE.Project m_Project;
		readonly EcoVsPackage m_Package;
		EnvDTE.Project Project 
		{
			get { return m_Project; }
		}

		/// <summary>
		/// The cast throws InvalidCastException when the project's automation object is not a
		/// VSLangProj project, so every reference-based member depends on this.
		/// </summary>
		VSLangProj.VSProject GetVSProject()
		{
			return (VSLangProj.VSProject)m_Project.Object;
		}

		public IdeProjectImpl(EnvDTE.Project project, EcoVsPackage package)
		{
			m_Project = project;
			m_Package = package;
		}

		string IIdeProject.FileName
		{
			get { return m_Project.FullName; }
		}

		public string DefaultNamespace
		{
			get { throw new NotImplementedException("IdeProjectImpl.get_DefaultNamespace"); }
		}

		public bool ContainsFile(string fileName)
		{
			return ProjectFileFinder.ContainsFile(fileName, m_Project);
		}

		public bool ContainsEcopkgFile()
		{
			throw new NotImplementedException("IdeProjectImpl.ContainsEcopkgFile");
		}

		/// <summary>
		/// The writer is closed before AddFromFile so the project adds a complete file; an existing
		/// file at that path is overwritten, not appended.
		/// </summary>
		public IIdeFile AddNewTextFile(string fileName, string fileContents)
		{
			System.IO.StreamWriter sw= new StreamWriter(fileName);
			sw.Write(fileContents);
			sw.Close();
			EnvDTE.ProjectItem pi = m_Project.ProjectItems.AddFromFile(fileName);
			return new IdeFileImpl(pi, m_Package);
		}

		public IIdeFile AddNewSourceFile(string fileName, string fileContents)
		{
			throw new NotImplementedException("IdeProjectImpl.AddNewSourceFile");
		}

		public void AddReferencedAssembly(string assemblyName)
		{
			GetVSProject().References.Add(assemblyName);
		}

		public bool CompileProject()
		{
			return false;
		}


		/// <summary>
		/// Only assembly-type references with a non-empty path are read, and each yields the
		/// AssemblyName stored in that file. A missing file is reported to the message service and
		/// skipped. For example, three references (one project reference, one missing assembly, one
		/// present) yield a single entry.
		/// </summary>
		public ICollection GetReferredAssemblies()
		{
			VSLangProj.VSProject vsp = GetVSProject();
			System.Collections.ArrayList assemblyNames = new System.Collections.ArrayList();
			foreach (VSLangProj.Reference reference in vsp.References)
			{
				if (reference.Type == VSLangProj.prjReferenceType.prjReferenceTypeAssembly&& !String.IsNullOrEmpty(reference.Path))
				{
					try{
						assemblyNames.Add(System.Reflection.AssemblyName.GetAssemblyName(reference.Path));
					}catch(FileNotFoundException)
					{
						IMessageService messageService = EcoIdeIntegration.GetService(typeof(IMessageService)) as IMessageService;
						messageService.AddMessage("Error: Assembly not found, has the project been compiled? " + reference.Path);
					}
				}
			}
			return assemblyNames;
		}

		ICollection IIdeProject.GetCodeFiles()
		{
			throw new NotImplementedException();
		}

		/// <summary>
		/// Maps the project to its IVsHierarchy by unique name, then asks DynamicTypeService for
		/// the type resolver scoped to that hierarchy.
		/// </summary>
		public ITypeResolutionService GetTypeResolutionService()
		{
			IVsSolution sol = m_Package.GetService<IVsSolution>();
			IVsHierarchy hierarchy;
			sol.GetProjectOfUniqueName(this.Project.UniqueName, out hierarchy);

			// now try to get a DynamicTypeService for the resource editor corresponding to the specified hierarchy
			DynamicTypeService dynTypeService = m_Package.GetService<DynamicTypeService>();
			ITypeResolutionService typeResolution = dynTypeService.GetTypeResolutionService(hierarchy);
			return typeResolution;
		}

		public event RenamedEventHandler FileRenamed
		{
			add{throw new NotImplementedException();}
			remove{throw new NotImplementedException();}
		}


		public event NamedEventHandler FileRemoved
		{
			add{throw new NotImplementedException();}
			remove{throw new NotImplementedException();}
		}

		/// <summary>
		/// Uses the same hierarchy lookup as GetTypeResolutionService. With no discovery service
		/// the result is an empty list rather than null; otherwise every discovered type
		/// (excludeGlobalTypes false) is passed through the filter.
		/// </summary>
		IList<Type> IIdeProject.GetFilteredTypes(ITypeFilter filter) 
		{
			IVsSolution sol = m_Package.GetService<IVsSolution>();
			IVsHierarchy hierarchy;
			sol.GetProjectOfUniqueName(this.Project.UniqueName, out hierarchy);

			// now try to get a DynamicTypeService for the resource editor corresponding to the specified hierarchy
			DynamicTypeService dynTypeService = m_Package.GetService<DynamicTypeService>();
			ITypeDiscoveryService typeDiscovery = dynTypeService.GetTypeDiscoveryService(hierarchy);

			List<Type> result = new List<Type>();
			if (typeDiscovery == null)
				return result;

			foreach (Type type in typeDiscovery.GetTypes(typeof(object), false))
				if (filter.Accept(type))
					result.Add(type);
			return result;
		}

		/// <summary>
		/// Reported as true for any wrapped project, whatever it contains.
		/// </summary>
		bool IIdeProject.IsEcoProject
		{
			get { return true; }
		}

		bool IIdeProject.IsWinformProject
		{
			get { throw new NotImplementedException(); }
		}
	}
	#endregion IdeProjectImpl

	#region IdeServiceImpl
	/// <summary>
	/// Registered as the IIdeService; it holds the package and lazily cached DTE objects shared by
	/// all of its members.
	/// </summary>
	public class IdeServiceImpl : IIdeService
	{
		EcoVsPackage m_Package;

		internal IdeServiceImpl(EcoVsPackage package)
		{
			m_Package = package;
		}


		DTE2 m_Dte;
		internal DTE2 Dte 
		{
			get
			{
				// The as cast leaves m_Dte null when the object is not a DTE2, so the service is
				// queried again on the next access.
				if (m_Dte == null) m_Dte = m_Package.GetService<EnvDTE._DTE>().DTE as DTE2;
				return m_Dte;
			}
		}



		/// <summary>
		/// Cached so that every add and remove of PreCompile and PostCompile attaches to and
		/// detaches from the same BuildEvents object.
		/// </summary>
		BuildEvents m_BuildEvents;
		internal BuildEvents BuildEvents
		{
			get 
			{
				if (m_BuildEvents == null) m_BuildEvents = Dte.Events.BuildEvents;
				return m_BuildEvents; 
			}
		}

		/// <summary>
		/// Cached for the same reason as BuildEvents, serving ProjectOpened.
		/// </summary>
		SolutionEvents m_SolutionEvents;
		internal SolutionEvents SolutionEvents
		{
			get 
			{
				if (m_SolutionEvents == null) m_SolutionEvents = Dte.Events.SolutionEvents;
				return m_SolutionEvents; 
			}
		}

		string IIdeService.GetEcoConfigDir()
		{
			return EcoRegistry.EcoInstallDir + @"\Config";
		}


		string IIdeService.GetEcoTemplateDir()
		{
			return EcoRegistry.EcoInstallDir + @"\Templates\VS";
		}

		IDomProvider IIdeService.GetCodeDomProvider(IServiceProvider site)
		{
			return new CodeDomProviderImpl(site);
		}

		/// <summary>
		/// The ProjectItem may be null when the site does not offer one; it is still wrapped.
		/// </summary>
		IIdeFile IIdeService.GetCurrentFile(IServiceProvider site)
		{
			EnvDTE.ProjectItem ipi = site.GetService(typeof(EnvDTE.ProjectItem)) as ProjectItem;
			return new IdeFileImpl(ipi, m_Package);
		}

		IIdeProject IIdeService.GetActiveProject()
		{
			// Only the first of the active solution projects is used; an empty selection yields
			// null.
			Array sap = Dte.ActiveSolutionProjects as Array;

			if (sap.Length == 0)
				return null;
			EnvDTE.Project activeProject = (EnvDTE.Project)sap.GetValue(0);

			return new IdeProjectImpl(activeProject, m_Package); 
		}

		IIdeProject IIdeService.GetOwningProject(IServiceProvider site)
		{
			// Determine the identity of the item's parent, the project.
			EnvDTE.ProjectItem ipi = site.GetService(typeof(EnvDTE.ProjectItem)) as ProjectItem;
			return ipi == null ? null : new IdeProjectImpl(ipi.ContainingProject, m_Package);
		}

		IIdeProject IIdeService.GetCurrentProject()
		{
			MessageBox.Show("Not implemented: GetCurrentProject");
			return null;
		}

		/// <summary>
		/// Reads types from the site's own discovery service; when the site offers none, an empty
		/// list comes back.
		/// </summary>
		ICollection IIdeService.GetFilteredTypes(IServiceProvider context, ITypeFilter filter)
		{
			ITypeDiscoveryService tds = context.GetService(typeof(ITypeDiscoveryService)) as ITypeDiscoveryService;
			ArrayList result = new ArrayList();
			if (tds != null)
				foreach (Type type in tds.GetTypes(typeof(object),false))
					if (filter.Accept(type))
						result.Add(type);

			return result; 
		}

		IIdeFile IIdeService.OpenFile(string fileName)
		{
			MessageBox.Show("OpenFile: "+fileName); return null;
		}

		/// <summary>
		/// Returns the name unchanged.
		/// </summary>
		string IIdeService.ClrName(string className)
		{
			return className;
		}

		object IIdeService.GetGlobalService(Type t)
		{
			return Package.GetGlobalService(t);
		}


		string IIdeService.Ide 
		{
			get { return "VisualStudio"; }
		}

		bool IIdeService.CodeDomSupportsAttributes
		{
			get { return false; }
		}

		/// <summary>
		/// Each handler is wrapped in an adapter on the cached DTE event objects. The adapters are
		/// kept, and remove finds a handler's adapter by the adapter's equality with the handler.
		/// </summary>
		readonly List<object> m_Adapters = new List<object>();

		/// <summary>
		/// Linear search for the first stored adapter whose Equals accepts the handler; it is
		/// removed from the list and returned, or null if none matches. If one handler was added
		/// twice, each remove takes the earliest remaining adapter.
		/// </summary>
		object TakeAdapter(object handler)
		{
			for (int i = 0; i < m_Adapters.Count; i++)
				if (m_Adapters[i].Equals(handler))
				{
					object adapter = m_Adapters[i];
					m_Adapters.RemoveAt(i);
					return adapter;
				}
			return null;
		}

		/// <summary>
		/// Every add creates a fresh adapter on SolutionEvents.Opened, which fires when a solution
		/// opens; removing an unknown handler changes nothing.
		/// </summary>
		public event EventHandler ProjectOpened
		{
			add
			{
				SolutionEventAdapter adapter = new SolutionEventAdapter(value);
				SolutionEvents.Opened += adapter.SolutionEvent;
				m_Adapters.Add(adapter);
			}
			remove
			{
				SolutionEventAdapter adapter = TakeAdapter(value) as SolutionEventAdapter;
				if (adapter != null)
					SolutionEvents.Opened -= adapter.SolutionEvent;
			}
		}

		/// <summary>
		/// The handler is hooked to both the solution-level and the per-project build-begin events.
		/// A solution build of two projects therefore calls it three times: once with a null
		/// project and once per project configuration.
		/// </summary>
		public event PreCompileEventHandler PreCompile
		{
			add
			{
				PreCompileAdapter_VS adapter = new PreCompileAdapter_VS(value);
				BuildEvents.OnBuildBegin += adapter.ReceiveSln;
				BuildEvents.OnBuildProjConfigBegin += adapter.ReceiveProj;
				m_Adapters.Add(adapter);
			}
			remove
			{
				PreCompileAdapter_VS adapter = TakeAdapter(value) as PreCompileAdapter_VS;
				// A handler that was never added, or was already removed, leaves the build events
				// untouched.
				if (adapter == null)
					return;
				BuildEvents.OnBuildBegin -= adapter.ReceiveSln;
				BuildEvents.OnBuildProjConfigBegin -= adapter.ReceiveProj;
			}
		}

		/// <summary>
		/// Mirrors PreCompile on the build-done events, so the handler also runs once for the
		/// solution and once per project configuration.
		/// </summary>
		public event PostCompileEventHandler PostCompile
		{
			add
			{
				PostCompileAdapter_VS adapter = new PostCompileAdapter_VS(value);
				BuildEvents.OnBuildDone += adapter.ReceiveSln;
				BuildEvents.OnBuildProjConfigDone += adapter.ReceiveProj;
				m_Adapters.Add(adapter);
			}
			remove
			{
				PostCompileAdapter_VS adapter = TakeAdapter(value) as PostCompileAdapter_VS;
				if (adapter == null)
					return;
				BuildEvents.OnBuildDone -= adapter.ReceiveSln;
				BuildEvents.OnBuildProjConfigDone -= adapter.ReceiveProj;
			}
		}
	}
	#endregion IdeServiceImpl
}
