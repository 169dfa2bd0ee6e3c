using System;
using System.Collections.Specialized;
using System.Runtime.InteropServices;

namespace BranoMex.Prirara.Everwood
{
	/// <summary>
	/// The compiler as the IDE asks it (VSPriraraCompilerFactory.GetCompiler hands it out; the type
	/// is set in VSPriraraCompilerFactory.CompilerType).
	/// </summary>
	[ComVisible(true)]
	public interface IVSPriraraCompiler
	{
		/// <summary>
		/// Adds the references the compiler needs for the given include file to the list
		/// (SingleFileGenerator.LoadBuildActions).
		/// </summary>
		void SetReferences(string includeFile, StringCollection references);

		/// <summary>
		/// Answers for the project's target platform (the code model's Platform; ProjectInfo.DisableDebugLaunch).
		/// </summary>
		bool IsSupported(CodeCompletion.TargetPlatform platform);
	}

	[ComVisible(true)]
	public interface IVSPriraraCompilerFactory
	{
		IVSPriraraCompiler GetCompiler();
	}
}
