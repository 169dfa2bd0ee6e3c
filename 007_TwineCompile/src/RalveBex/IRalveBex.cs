/*
 * Contract between a front end and a build engine: the engine is given a callback sink, a project
 * file with its task host, option and configuration settings, and virtual file mappings, then
 * builds a target or a single file and returns a bool.
 */
using Microsoft.Build.Framework;

namespace RalveBex
{
	public interface IRalveBex
	{
		void SetCallback(IRalveBexCallback Callback);
		void LoadAndInitProject(string ProjectFileName, ITaskHost TaskHost);
		void SetTCOptions(int ThreadCount, bool CacheFiles, bool AllocateFiles, bool StopOnErrors, string PermanentCache, int Priority, bool Affinity, string MaxCache);
		void SetConfiguration(string Config);
		void SetTaskHost(string taskName, ITaskHost hostObject);
		void AddVirtualFile(string VirtualFile, string TempFile);
		bool BuildProject(string Target);
		bool BuildOne(string File);
	}

	public interface IRalveBexCallback
	{
		void OnError(string Sender, string File, int LineNumber, int ColumnNumber, string Code, string Message);
		void OnWarning(string Sender, string File, int LineNumber, int ColumnNumber, string Code, string Message);
		void OnMessage(string Sender, string Message);
		void OnConsoleMessage(string Message);
		void OnTaskStarted(string TaskName);
	}
}
