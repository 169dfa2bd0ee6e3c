using System.Collections.Generic;
using Metadata;

namespace CoreModel;

// What the aspect host (AspectBinding/AttributeApplier.cs) asks of the project it binds aspects for.
public abstract partial class ValidatorBase
{
	private readonly List<string> loadedAssemblies = new List<string>();

	/// <summary>An aspect failed with an exception: the compile stops (HasFatalError).</summary>
	public bool Aborted {
		get { return this.HasFatalError; }
		set { this.HasFatalError = value; }
	}

	/// <summary>The files of the aspect assemblies loaded into the aspects' domain during this compile.</summary>
	public List<string> LoadedAssemblies { get { return loadedAssemblies; } }
}
