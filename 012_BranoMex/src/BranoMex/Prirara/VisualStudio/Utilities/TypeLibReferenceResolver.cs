using System;
using System.IO;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Windows.Forms.Design;
using ComTypes = System.Runtime.InteropServices.ComTypes;

namespace BranoMex.Prirara.VisualStudio.Utilities
{
	/// <summary>
	/// Answers the importers FileUtils runs to build an interop or ActiveX wrapper when the type
	/// library refers to others: a referenced type library gets its own wrapper through
	/// FileUtils.GetInteropAssemblyDetailed (built or found as for a direct reference), a managed
	/// assembly is looked up in the framework folder, then by name.
	/// </summary>
	public class TypeLibReferenceResolver : AxImporter.IReferenceResolver, ITypeLibImporterNotifySink
	{
		private readonly FileUtils owner;
		private readonly string refFile;
		private readonly string frameworkDirectory;
		private readonly ProjectInfo projectInfo;

		public TypeLibReferenceResolver(FileUtils owner, string refFile, string frameworkDirectory, ProjectInfo projectInfo)
		{
			this.owner = owner;
			this.refFile = refFile;
			this.frameworkDirectory = frameworkDirectory;
			this.projectInfo = projectInfo;
		}

		private string WrapperFor(object typeLib, string refKind)
		{
			ComTypes.ITypeLib library = (ComTypes.ITypeLib)typeLib;
			IntPtr attributes;
			library.GetLibAttr(out attributes);
			try
			{
				ComTypes.TYPELIBATTR attr = (ComTypes.TYPELIBATTR)Marshal.PtrToStructure(attributes, typeof(ComTypes.TYPELIBATTR));
				string typeName;
				string defaultAssembly;
				string assemblyName;
				bool strongNamed;
				owner.GetInteropAssemblyDetailed(attr.guid, attr.wMajorVerNum, attr.wMinorVerNum, attr.lcid, refKind, projectInfo, refFile, frameworkDirectory, out typeName, out defaultAssembly, out assemblyName, out strongNamed, true);
				return assemblyName;
			}
			finally
			{
				library.ReleaseTLibAttr(attributes);
			}
		}

		#region ITypeLibImporterNotifySink Members

		public void ReportEvent(ImporterEventKind eventKind, int eventCode, string eventMsg)
		{
			EditorSupport.ShellServices.TraceMessage(eventMsg);
		}

		public Assembly ResolveRef(object typeLib)
		{
			string path = WrapperFor(typeLib, "tlbimp");
			return string.IsNullOrEmpty(path) ? null : Assembly.LoadFrom(path);
		}

		#endregion

		#region AxImporter.IReferenceResolver Members

		public string ResolveComReference(UCOMITypeLib typeLib)
		{
			return WrapperFor(typeLib, "tlbimp");
		}

		public string ResolveActiveXReference(UCOMITypeLib typeLib)
		{
			return WrapperFor(typeLib, "aximp");
		}

		public string ResolveComReference(AssemblyName name)
		{
			return ResolveManagedReference(name.Name);
		}

		public string ResolveManagedReference(string assemName)
		{
			string name = assemName.EndsWith(".dll", StringComparison.OrdinalIgnoreCase) ? assemName : assemName + ".dll";
			if (!string.IsNullOrEmpty(frameworkDirectory) && File.Exists(Path.Combine(frameworkDirectory, name)))
				return Path.Combine(frameworkDirectory, name);
			return Assembly.Load(assemName).Location;
		}

		#endregion
	}
}
