/*
 * Runs a command-line tool over its input items, optionally through temporary copies of them.
 * Execute first gives each input a temp file, made by an IBDSHostObject host when one is present
 * or copied beside the source when alwaysUseTempFiles is set, and records the path in TempFilename
 * metadata. AddParamString passes those paths to the tool, the logging overrides map temp names in
 * output back to item specs, and a finally block removes the temps.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Microsoft.Build.Framework;
using Microsoft.Build.Utilities;

namespace TwineCompile.Ref.Common
{
	public abstract class CommandLineTask : BaseTask
	{
		protected const string TEMP_FN = "TempFilename";

		/// <summary>
		/// When set, temp copies are made even without a host object; the temp-file branches test
		/// this flag alongside the host object.
		/// </summary>
		protected bool alwaysUseTempFiles;
		protected Dictionary<ITaskItem, String> tempFilenames = new Dictionary<ITaskItem, string>();

		protected override void AddParamString(CommandLineBuilder b)
		{
			if (HostObject == null && !alwaysUseTempFiles)
				b.AppendFileNamesIfNotNull(GetInputs(), Metadata.InputSeparator);
			else {
				foreach (ITaskItem input in GetInputs()) {
					string tempFilename = input.GetMetadata(TEMP_FN);
					if (tempFilename != null && !tempFilename.Equals(String.Empty))
						b.AppendFileNameIfNotNull(tempFilename);
					else
						b.AppendFileNameIfNotNull(input.ItemSpec);
				}
			}
		}

		protected virtual bool CreateTempFileIfNecessary(ITaskItem basedOn)
		{
			String tempFilename = null;
			IBDSHostObject hostObject = HostObject as IBDSHostObject;
			String filename = Path.GetFullPath(basedOn.ItemSpec);
			if (hostObject != null)
				hostObject.CreateTemporaryFile(filename, out tempFilename);
			// Fallback when the host made no temp file: GetTempFileName only supplies a unique
			// name, so that file is deleted and the source is copied under that name into the
			// source's own directory.
			if (tempFilename == null && alwaysUseTempFiles)
			{
				String basedOnPath = Path.GetFullPath(basedOn.ItemSpec);
				String dir = Path.GetDirectoryName(basedOnPath);
				String sysTempFile = Path.GetTempFileName();
				String file = Path.GetFileName(sysTempFile);
				File.Delete(sysTempFile);
				tempFilename = Path.Combine(dir, file);
				File.Copy(basedOnPath, tempFilename, overwrite: true);
				basedOn.SetMetadata(TEMP_FN, tempFilename);
			}
			if (tempFilename != null)
				basedOn.SetMetadata(TEMP_FN, tempFilename);
			return tempFilename != null;
		}

		public override bool Execute()
		{
			IBDSHostObject hostObject = HostObject as IBDSHostObject;
			ITaskItem[] inputs = GetInputs();
			bool result = false;
			// Temps must exist before base.Execute builds the command line, because AddParamString
			// reads TempFilename from each input.
			if (hostObject != null || alwaysUseTempFiles) {
				foreach (ITaskItem input in inputs)
					CreateTempFileIfNecessary(input);
			}
			try
			{
				result = base.Execute();
			}
			finally
			{
				// Runs even if the tool throws; a temp made by the host is handed back to the
				// host, otherwise the file is deleted directly.
				if (hostObject != null || alwaysUseTempFiles) {
					foreach (ITaskItem input in inputs) {
						string tempFilename = input.GetMetadata(TEMP_FN);
						if (tempFilename != null && !tempFilename.Equals("")) {
							if (hostObject != null)
								hostObject.DeleteTemporaryFile(tempFilename);
							else
								File.Delete(tempFilename);
						}
					}
				}
			}
			return result;
		}

		protected override HostObjectInitializationStatus InitializeHostObject()
		{
			// Asks the MSBuild tool machinery to run the command-line tool instead of handing
			// execution to the host object.
			return HostObjectInitializationStatus.UseAlternateToolToExecute;
		}

		protected override void LogEventsFromTextOutput(string singleLine, MessageImportance messageImportance)
		{
			ITaskItem[] inputs = null;
			if ((HostObject != null || alwaysUseTempFiles) && (inputs = GetInputs()) != null) {
				foreach (ITaskItem input in inputs) {
					string tempFn = input.GetMetadata(TEMP_FN);
					if (tempFn != null && tempFn.Length > 0)
						singleLine = ReplaceTempFilename(singleLine, tempFn, input.ItemSpec);
				}
			}
			// Make sure tool output shows, even on non-verbose msbuild
			if (messageImportance == MessageImportance.Low)
				messageImportance = MessageImportance.Normal;
			base.LogEventsFromTextOutput(singleLine, messageImportance);
		}

		protected override void LogToolCommand(String message)
		{
			ITaskItem[] inputs = null;
			if ((HostObject != null || alwaysUseTempFiles) && (inputs = GetInputs()) != null)
			{
				foreach (ITaskItem input in inputs)
				{
					string tempFn = input.GetMetadata(TEMP_FN);
					if (tempFn != null && tempFn.Length > 0)
						message = ReplaceTempFilename(message, tempFn, input.ItemSpec);
				}
			}
			base.LogToolCommand(message);
		}

		/// <summary>
		/// Replaces the full temp path first, then its relative form, then the bare file name;
		/// doing the file name first would leave the directory part of longer matches in the
		/// output.
		/// </summary>
		protected virtual string ReplaceTempFilename(string line, string tempPath, string itemSpec)
		{
			line = line.Replace(tempPath, itemSpec);
			String path = Utils.MakeRelativePath(tempPath, ProjectFileName);
			if (!path.Equals(tempPath, StringComparison.OrdinalIgnoreCase))
				line = line.Replace(path, itemSpec);
			return line.Replace(Path.GetFileName(tempPath), itemSpec);
		}
	}
}
