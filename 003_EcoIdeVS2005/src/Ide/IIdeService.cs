using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel.Design;
using System.IO;
using IServiceProvider = System.IServiceProvider;

namespace Eco.Ide
{
	/// <summary>
	/// The framework's view of the IDE that hosts it; the IDE package registers its implementation
	/// with EcoIdeIntegration.
	/// </summary>
	public interface IIdeService
	{
		string GetEcoConfigDir();
		string GetEcoTemplateDir();
		IDomProvider GetCodeDomProvider(IServiceProvider site);
		IIdeFile GetCurrentFile(IServiceProvider site);
		IIdeProject GetActiveProject();
		IIdeProject GetOwningProject(IServiceProvider site);
		IIdeProject GetCurrentProject();
		ICollection GetFilteredTypes(IServiceProvider context, ITypeFilter filter);
		IIdeFile OpenFile(string fileName);
		string ClrName(string className);
		object GetGlobalService(Type t);
		string Ide { get; }
		bool CodeDomSupportsAttributes { get; }
		/// <summary>Raised when a solution has been opened in the IDE.</summary>
		event EventHandler ProjectOpened;
		/// <summary>Raised before the solution or one of its projects is built.</summary>
		event PreCompileEventHandler PreCompile;
		/// <summary>Raised after the solution or one of its projects is built.</summary>
		event PostCompileEventHandler PostCompile;
	}

	/// <summary>One project of the open solution.</summary>
	public interface IIdeProject
	{
		string FileName { get; }
		string DefaultNamespace { get; }
		bool ContainsFile(string fileName);
		bool ContainsEcopkgFile();
		IIdeFile AddNewTextFile(string fileName, string fileContents);
		IIdeFile AddNewSourceFile(string fileName, string fileContents);
		void AddReferencedAssembly(string assemblyName);
		bool CompileProject();
		ICollection GetReferredAssemblies();
		ICollection GetCodeFiles();
		ITypeResolutionService GetTypeResolutionService();
		IList<Type> GetFilteredTypes(ITypeFilter filter);
		bool IsEcoProject { get; }
		bool IsWinformProject { get; }
		event RenamedEventHandler FileRenamed;
		event NamedEventHandler FileRemoved;
	}

	/// <summary>One file of a project.</summary>
	public interface IIdeFile
	{
		IIdeProject GetOwningProject();
		string Name { get; set; }
		void Show();
		void Show(int offset);
		bool DesignerActive { get; }
		IDesignerHost DesignerHost { get; }
		IIdeComponent RootComponent { get; }
		bool ShowDesigner();
		void CloseDesigner();
		bool IsDesignable { get; }
		IDomProvider GetCodeDomProvider();
		event EventHandler Closed;
	}

	/// <summary>A component on a design surface, as the IDE hands it out.</summary>
	public interface IIdeComponent
	{
	}

	/// <summary>Reads and writes back the code model of the active document.</summary>
	public interface IDomProvider
	{
		System.CodeDom.CodeCompileUnit GetCodeDom();
		void WriteCodeDom();
	}

	/// <summary>Picks the types a type search keeps.</summary>
	public interface ITypeFilter
	{
		bool Accept(Type type);
	}

	/// <summary>Messages to the IDE's output pane and error list.</summary>
	public interface IMessageService
	{
		void AddErrorMessage(string message);
		void AddMessage(string message);
		void ClearEcoTab();
		void CloseEcoTab();
	}

	/// <summary>Answers whether an optional feature may be used.</summary>
	public interface IFeatureService
	{
		bool CheckFeature(string featureName);
		void ValidateFeature(string featureName);
	}

	/// <summary>Tells that the file of the given name has left its project.</summary>
	public delegate void NamedEventHandler(object sender, string name);
}
