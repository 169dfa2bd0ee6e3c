/*
 * Runs an external command-line tool as an MSBuild ToolTask driven by task metadata, and sorts
 * each line of the tool's output into error, warning, hint, ignored or plain text. The command
 * line is built from metadata options and inputs between two overridable hooks, and moves into a
 * response file when it grows too long. Output lines are tested against regex lists built in the
 * constructor, and named groups in a matching pattern are copied into a MessageInfo by reflection.
 * When the host object implements IBDSHostObject, progress, message counts, command lines and
 * post-compile results are passed to it. A set KibitzTask replaces the tool run with a report of
 * the option string.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Text.RegularExpressions;
using System.Reflection;
using System.IO;
using Microsoft.Build.Framework;
using Microsoft.Build.Utilities;
using TwineCompile.Ref.Common;
using TwineCompile.Ref.Common.Metadata;

namespace TwineCompile.Ref.Common
{
    public abstract class BaseTask : ToolTask
    {
        /// <summary>
        /// Command lines of this many characters or more go through a response file, but only when
        /// the metadata defines a response file switch.
        /// </summary>
        public const int MAX_CMD_LEN = 31744;

        /// <summary>
        /// Fallback patterns, used for a category only when the metadata or its OutputParsing
        /// section or that category's list is missing.
        /// </summary>
        private static string DEF_ERROR_REGEX = "^Error|Fatal:\\s+.*";
        private static string DEF_HINT_REGEX = "^Hint:\\s+.*";
        private static string DEF_WARNING_REGEX = "^Warning:\\s+.*";

        /// <summary>
        /// Holds the text from GetCommandLine between GenerateCommandLineCommands and
        /// GenerateResponseFileCommands, so the second call returns the same text without
        /// rebuilding it.
        /// </summary>
        private string cmdLine = "";
        private bool forceExecute;

        // .MSG-parsing objects
        protected List<Regex> hints = new List<Regex>();

        private string kibitzTask;

        protected string projectFileName = "";
        private string propertyPrefix;

        /// <summary>
        /// Set by GenerateCommandLineCommands once the command line is too long, and read by
        /// GenerateResponseFileCommands.
        /// </summary>
        protected bool			usingResponseFile;

        private bool			verbose;
        /// <summary>
        /// Compiled output patterns, filled in the constructor from metadata resource strings or
        /// from the fallback patterns.
        /// </summary>
        protected List<Regex> warns;
        protected List<Regex> errors;
        protected List<Regex> ignores;

        // pins for IDE integration
        protected Microsoft.Build.Framework.ITaskItem[]	inputProperties;
        /// <summary>
        /// Output items gathered by ResolveOutputs after the tool runs and passed to the host by
        /// CallPostExecute.
        /// </summary>
        protected List<Microsoft.Build.Framework.ITaskItem>    outputs = new List<Microsoft.Build.Framework.ITaskItem>();

        /// <summary>
        /// Each category's list is filled independently: every entry in the metadata list is a
        /// resource key, turned into a pattern string by TaskResources.GetString and then compiled;
        /// an empty metadata list leaves that category with no patterns at all, while a missing
        /// list uses the fallback.
        /// </summary>
        protected BaseTask()
        {
            if ((Metadata != null) && (Metadata.OutputParsing != null) && (Metadata.OutputParsing.Hints != null))
            {
                foreach (string hint in Metadata.OutputParsing.Hints)
                {
                    hints.Add(new Regex(TwineCompile.Ref.Common.Metadata.TaskResources.GetString(Metadata, hint)));
                }
            }
            else
            {
                hints.Add(new Regex(DEF_HINT_REGEX));
            }

            warns = new List<Regex>();
            if ((Metadata != null) && (this.Metadata.OutputParsing != null) && (Metadata.OutputParsing.Warnings != null))
            {
                foreach (string warn in Metadata.OutputParsing.Warnings)
                {
                    warns.Add(new Regex(TwineCompile.Ref.Common.Metadata.TaskResources.GetString(Metadata, warn)));
                }
            }
            else
            {
                warns.Add(new Regex(DEF_WARNING_REGEX));
            }

            errors = new List<Regex>();
            if ((Metadata != null) && (this.Metadata.OutputParsing != null) && (Metadata.OutputParsing.Errors != null))
            {
                foreach (string err in Metadata.OutputParsing.Errors)
                {
                    errors.Add(new Regex(TwineCompile.Ref.Common.Metadata.TaskResources.GetString(Metadata, err)));
                }
            }
            else
            {
                errors.Add(new Regex(DEF_ERROR_REGEX));
            }

            ignores = new List<Regex>();
            if ((Metadata != null) && (this.Metadata.OutputParsing != null) && (Metadata.OutputParsing.Ignore != null))
            {
                foreach (string ignore in Metadata.OutputParsing.Ignore)
                {
                     ignores.Add(new Regex(TwineCompile.Ref.Common.Metadata.TaskResources.GetString(Metadata, ignore)));
                }
            }
            else
            {
                ignores.Add(new Regex(DEF_HINT_REGEX));
            }
        }

        // properties
        public ICallBackObject CallbackObject
        {
            get
            {
                // Without an IBDSHostObject host the getter returns null and the setter does
                // nothing.
                IBDSHostObject hostObject = HostObject as IBDSHostObject;
                if (hostObject == null)
                  return null;
                return hostObject.CallbackObject;
            }
            set
            {
                IBDSHostObject hostObject = HostObject as IBDSHostObject;
                if (hostObject != null)
                    hostObject.CallbackObject = value;
            }
        }

        public bool ForceExecute
        {
            get
            {
              return forceExecute;
            }
            set
            {
              forceExecute = value;
            }
        }

        public string Id
        {
            get
            {
                return ToolName;
            }
        }

        public string KibitzTask
        {
            get
            {
                return kibitzTask;
            }
            set
            {
                kibitzTask = value;
            }
        }

        public TaskMetadata Metadata
        {
            get
            {
                // Every access asks MetadataManager again; only when it returns null is the
                // metadata loaded from an embedded resource of the executing assembly.
                TaskMetadata metadata = MetadataManager.GetMetadata("bcc32");
                if (metadata == null)
                {
                    Assembly thisExe = System.Reflection.Assembly.GetExecutingAssembly();
                    metadata = MetadataManager.LoadFromResource(thisExe, "RalveBex.mtbcc32task.xml");
                }
                return metadata;
            }
        }

        public string ProjectFileName
        {
            get
            {
                // A null or empty name is filled lazily from the host's project path and kept, so
                // later reads skip the host; without a host it stays empty.
                if ((projectFileName == null) || (projectFileName.Equals("")))
                {
                    IBDSHostObject hostObject = HostObject as IBDSHostObject;
                    if (hostObject != null)
                    {
                        projectFileName = hostObject.GetProjectFullPath();
                    }
                }
                return projectFileName;
            }
            set
            {
                projectFileName = value;
            }
        }

        protected override Encoding ResponseFileEncoding
        {
            get
            {
                // encoding for the response file
                return Encoding.UTF8;
            }
        }

        public bool ShowStdOut
        {
            get
            {
                return verbose;
            }
            set
            {
                verbose = value;
            }
        }

        protected override MessageImportance StandardOutputLoggingImportance
        {
            get
            {
                // ShowStdOut raises the tool's standard output to Normal importance so it appears
                // at normal verbosity; otherwise the base setting applies.
                if (verbose)
                {
                    return MessageImportance.Normal;
                }
                return base.StandardOutputLoggingImportance;
            }
        }
        // end of properties

        // pure virtual function to be implement in a concrete task
        protected abstract ITaskItem[] GetInputs();

        /// <summary>
        /// Each metadata option appends its own switch, given this task so the option can read the
        /// task's settings.
        /// </summary>
        protected virtual void AddOptionString(CommandLineBuilder b)
        {
            if (Metadata != null)
            {
                foreach (KeyValuePair<string, TwineCompile.Ref.Common.Metadata.Option> kvp in Metadata.GetOptions())
                {
                    TwineCompile.Ref.Common.Metadata.Option opt = kvp.Value;
                    opt.AppendCommandLineSwitch(this, b);
                }
            }
        }

        /// <summary>
        /// Inputs are appended in metadata order, skipping those marked ExcludeFromCommandLine; for
        /// inputs A and B with separator "+", the result is A, "+", B. The separator test uses the
        /// position in the whole Inputs array, not among the included entries.
        /// </summary>
        protected virtual void AddParamString(CommandLineBuilder b)
        {
            if (Metadata != null)
            {
                for (int i = 0; i < Metadata.Inputs.Length; ++i)
                {
                    if (!Metadata.Inputs[i].ExcludeFromCommandLine)
                    {
                        Metadata.Inputs[i].AppendCommandLineSwitch(this, b);
                        if ((Metadata.InputSeparator != null) && (i < Metadata.Inputs.Length - 1))
                        {
                            b.AppendSwitch(Metadata.InputSeparator);
                        }
                    }
                }
            }
        }

        protected virtual void AfterGetCommandLine(CommandLineBuilder b)
        {
        }

        protected virtual void BeforeGetCommandLine(CommandLineBuilder b)
        {
        }

        protected void CallPostExecute(bool success)
        {
            // Host notification happens only when a host exists and GetInputs returns at least one
            // item; inputs and outputs are each joined with ";", so a.cpp and b.cpp give
            // "a.cpp;b.cpp", and the success flag is passed on as given.
            IBDSHostObject hostObject = HostObject as IBDSHostObject;
            if (hostObject != null)
            {
                ITaskItem[] inputs = GetInputs();
                if ((inputs != null) && (inputs.Length > 0))
                {
                    CommandLineBuilder cmdActualInputs = new CommandLineBuilder();
                    cmdActualInputs.AppendFileNamesIfNotNull(inputs, ";");
                    CommandLineBuilder cmdActualOutputs = new CommandLineBuilder();
                    if (outputs != null)
                    {
                        cmdActualOutputs.AppendFileNamesIfNotNull(outputs.ToArray(), ";");
                    }
                    hostObject.PostCompile(cmdActualInputs.ToString(), cmdActualOutputs.ToString(), success);
                }
            }
        }

        protected virtual CommandLineBuilder CreateCommandLineBuilder()
        {
            return new CommandLineBuilder();
        }

        public override bool Execute()
        {
            //
            // Calls ToolTask.Execute
            // Returns false to indicate to the build system that 
            // the task has failed.  Otherwise returns true.
            //
            IBDSHostObject hostObject = HostObject as IBDSHostObject;
            // If the host's progress update returns false, the task fails at once: the tool is not
            // run and neither ResolveOutputs nor CallPostExecute is reached.
            if ((hostObject != null) && !hostObject.UpdateProgressDialog(4, "", 0, 0))
            {
                return false;
            }
            bool success = base.Execute();

            // Fix up outputs
            ResolveOutputs();

            CallPostExecute(success);
            return success;
        }

        protected override string GenerateCommandLineCommands()
        {
            cmdLine = GetCommandLine();
            // When the text is too long and a response file switch exists, an empty command line
            // is returned and the full text is written to the response file instead; otherwise the
            // text goes on the command line directly.
            if (cmdLine != null && cmdLine.Length >= MAX_CMD_LEN && Metadata != null && Metadata.ResponseFileSwitch != null && Metadata.ResponseFileSwitch.Length > 0)
            {
                usingResponseFile = true;
                return string.Empty;
            }
            return cmdLine;
        }

        protected override string GenerateResponseFileCommands()
        {
            // Depends on GenerateCommandLineCommands having run earlier for this execution, since
            // both cmdLine and the flag are set there.
            if (!usingResponseFile)
            {
                return string.Empty;
            }
            return cmdLine;
        }

        protected virtual string GetCommandLine()
        {
            // Order matters for the final text: BeforeGetCommandLine output comes first, then
            // metadata options, then inputs, then AfterGetCommandLine output.
            CommandLineBuilder commandLineBuilder = CreateCommandLineBuilder();
            BeforeGetCommandLine(commandLineBuilder);
            AddOptionString(commandLineBuilder);
            AddParamString(commandLineBuilder);
            AfterGetCommandLine(commandLineBuilder);
            return commandLineBuilder.ToString();
        }

        public long GetFileNameTime(string fullFilename)
        {
            // With a host, the time comes from the host's cache; without one, it is the file's
            // last write time as a Windows file time, and an IOException gives 0.
            IBDSHostObject bdsHostObject = HostObject as IBDSHostObject;
            if (bdsHostObject != null)
            {
                // Look in RAD Studio IDE cache for file's time
                return bdsHostObject.GetFileTime(fullFilename);
            }
            // Just read the time from the file from disk
            try
            {
                return File.GetLastWriteTime(fullFilename).ToFileTime();
            }
            catch (IOException)
            {
                return 0L;
            }
        }

        private long GetFileTime(ITaskItem item)
        {
            // Relative item specs are resolved against the current directory before the time is
            // looked up.
            return GetFileNameTime(Path.GetFullPath(Path.Combine(Directory.GetCurrentDirectory(), item.ItemSpec)));
        }

        protected virtual ITaskItem[] GetInputsOverride()
        {
            return null;
        }

        protected override string GetResponseFileSwitch(string responseFilePath)
        {
            if (Metadata != null && Metadata.ResponseFileSwitch != null && Metadata.ResponseFileSwitch.Length > 0)
            {
                // The switch and the quoted path are joined with no space, so a switch "@" and
                // path C:\tmp\x.rsp give @"C:\tmp\x.rsp".
                return Metadata.ResponseFileSwitch + "\"" + responseFilePath + "\"";
            }

            return base.GetResponseFileSwitch(responseFilePath);
        }

        protected override HostObjectInitializationStatus InitializeHostObject()
        {
            // Only an IBDSHostObject host makes the task report UseHostObjectToExecute; any other
            // host, or none, selects the alternate tool.
            if (HostObject is IBDSHostObject)
            {
                return HostObjectInitializationStatus.UseHostObjectToExecute;
            }
            return HostObjectInitializationStatus.UseAlternateToolToExecute;
        }

        /// <summary>
        /// Patterns are tried in list order and the first match returns true; that match alone
        /// writes its named groups into message, because a failing match writes nothing.
        /// </summary>
        public virtual bool IsError(string text, MessageInfo message)
        {
            foreach (Regex err in errors)
            {
                if (Matches(text, err, message))
                {
                    return true;
                }
            }
            return false;
        }

        public virtual bool IsHint(string text, MessageInfo message)
        {
            foreach (Regex hint in hints)
            {
                if (Matches(text, hint, message))
                {
                    return true;
                }
            }
            return false;
        }

        public virtual bool IsWarning(string text, MessageInfo message)
        {
            foreach (Regex warn in warns)
            {
                if (Matches(text, warn, message))
                {
                    return true;
                }
            }
            return false;
        }

        protected bool Kibitzing()
        {
            // True only with a host and a non-empty KibitzTask.
            return (HostObject != null) && (kibitzTask != null) && !kibitzTask.Equals("");
        }

        protected override void LogEventsFromTextOutput(string singleLine, MessageImportance messageImportance)
        {
            bool logged = true;
            //
            // If you wish to parse the outputs of your build tool,
            // this is where it can be done.
            //
            if (this.Metadata != null)
            {
                // When metadata exists, the line is classified first; the base class logs it only
                // if classification left it unhandled. Without metadata every line goes straight
                // to the base class.
                logged = LogEventToOutput(Log, singleLine);
            }

            if (logged)
            {
                base.LogEventsFromTextOutput(singleLine, messageImportance);
            }
        }

        private bool LogEventToOutput(TaskLoggingHelper log, string line)
        {
            // One MessageInfo is shared by all the checks below; since only a successful match
            // writes to it, the category that matches decides its contents.
            MessageInfo messageInfo = new MessageInfo();

            if (IsError(line, messageInfo))
            {
                // Errors take precedence over warnings, warnings over hints, and hints over ignore
                // patterns. An empty captured Message falls back to the whole line, and the host's
                // counter is raised only when ReportCountsToIDE is set and the host is an
                // IBDSHostObject.
                log.LogError(messageInfo.Subcategory, messageInfo.ErrorCode, messageInfo.HelpKeyword, messageInfo.File, messageInfo.LineNumber, messageInfo.ColumnNumber, messageInfo.EndLineNumber, messageInfo.EndColumnNumber, messageInfo.Message.Length == 0 ? line : messageInfo.Message);
                if (this.Metadata.OutputParsing != null && this.Metadata.OutputParsing.ReportCountsToIDE && HostObject is IBDSHostObject)
                {
                    (HostObject as IBDSHostObject).IncErrorCount();
                }
                // Returning false stops the base class from logging the same line again.
                return false;
            }
            else if (IsWarning(line, messageInfo))
            {
                log.LogWarning(messageInfo.Subcategory, messageInfo.ErrorCode, messageInfo.HelpKeyword, messageInfo.File, messageInfo.LineNumber, messageInfo.ColumnNumber, messageInfo.EndLineNumber, messageInfo.EndColumnNumber, messageInfo.Message.Length == 0 ? line : messageInfo.Message);
                if (this.Metadata.OutputParsing != null && this.Metadata.OutputParsing.ReportCountsToIDE && HostObject is IBDSHostObject)
                {
                    (HostObject as IBDSHostObject).IncWarningCount();
                }
                return false;
            }
            else if (IsHint(line, messageInfo))
            {
                log.LogMessage(messageInfo.Subcategory, messageInfo.ErrorCode, messageInfo.HelpKeyword, messageInfo.File, messageInfo.LineNumber, messageInfo.ColumnNumber, messageInfo.EndLineNumber, messageInfo.EndColumnNumber, messageInfo.Message.Length == 0 ? line : messageInfo.Message, null);
                if (this.Metadata.OutputParsing != null && this.Metadata.OutputParsing.ReportCountsToIDE && HostObject is IBDSHostObject)
                {
                    (HostObject as IBDSHostObject).IncHintCount();
                }
                return false;
            }
            else if (ShouldIgnore(line))
            {
                return false;
            }
            // Lines that match no pattern are left for the base class to log at the importance it
            // was given.
            return true;
        }

        protected override void LogToolCommand(string message)
        {
            base.LogToolCommand(message);
            // The base class logs the command first, and then the host, if there is one, is shown
            // the same text.
            ShowCommandLine(message);
        }

        private bool Matches(string text, Regex expr, MessageInfo message)
        {
            // Each capture group whose name equals a public property of message is copied into it:
            // int properties are set only when the text parses, string properties are set
            // verbatim, and other types are ignored. For example
            // "(?<File>[^(]+)\((?<LineNumber>\d+)\)" on "a.cpp(12)" sets File to "a.cpp" and
            // LineNumber to 12.
            string[] groupNames = expr.GetGroupNames();
            Match match = expr.Match(text);
            // A null message, as passed by ShouldIgnore, only tests the match and captures
            // nothing.
            if (match.Success && message != null)
            {
                Type type = message.GetType();
                int[] groupNumbers = expr.GetGroupNumbers();
                for (int i = 0; i < groupNumbers.Length; ++i)
                {
                    int j = groupNumbers[i];
                    PropertyInfo propInfo = type.GetProperty(groupNames[j]);
                    if (propInfo != null)
                    {
                        if (propInfo.PropertyType == typeof(int))
                        {
                            int value;
                            if (Int32.TryParse(match.Groups[j].Value, out value))
                            {
                                propInfo.SetValue(message, value, null);
                            }
                        }
                        else if (propInfo.PropertyType == typeof(string))
                        {
                            propInfo.SetValue(message, match.Groups[j].Value, null);
                        }
                    }
                }
            }
            return match.Success;
        }

        private string PropertyPrefix()
        {
            // Computed once per instance and cached; missing metadata or prefix gives an empty
            // string.
            if (propertyPrefix == null)
            {
                if (Metadata != null && Metadata.PropertyPrefix != null)
                {
                    propertyPrefix = Metadata.PropertyPrefix;
                }
                else
                {
                    propertyPrefix = "";
                }
            }
            return propertyPrefix;
        }

        protected virtual void ResolveOutputs()
        {
            if (Metadata != null)
            {
                foreach (TwineCompile.Ref.Common.Metadata.TaskParameter taskParameter in Metadata.Outputs)
                {
                    // Each metadata output name is looked up as a property on the concrete task
                    // type; a missing property or a null value is skipped, and a property of
                    // another type makes the cast throw InvalidCastException.
                    PropertyInfo property = GetType().GetProperty(taskParameter.Name);
                    if (property != null)
                    {
                        ITaskItem[] items = (ITaskItem[])property.GetValue(this, null);
                        if (items != null)
                        {
                            // Items are appended to outputs, which is not cleared here.
                            outputs.AddRange(items);
                        }
                    }
                }
            }
        }

        public virtual bool ShouldIgnore(string text)
        {
            foreach (Regex ignore in ignores)
            {
                if (Matches(text, ignore, null))
                {
                    return true;
                }
            }
            return false;
        }

        protected virtual void ShowCommandLine(string message)
        {
            IBDSHostObject hostObject = HostObject as IBDSHostObject;
            if (hostObject != null)
            {
                // Input item specs are joined with single spaces, so a.cpp and b.cpp become "a.cpp
                // b.cpp", and sent to the host with the tool name.
                string inputsAsString = "";
                ITaskItem[] inputs = GetInputs();
                if (inputs != null)
                {
                    foreach (ITaskItem item in inputs)
                    {
                        if (inputsAsString.Length > 0)
                        {
                            inputsAsString += " ";
                        }
                        inputsAsString += item.ItemSpec;
                    }
                }
                hostObject.ShowCommandLine(ToolName, message, inputsAsString);
            }
        }

        protected override bool SkipTaskExecution()
        {
            IBDSHostObject hostObject = HostObject as IBDSHostObject;
            // Unlike Kibitzing, any non-null KibitzTask takes this path, even an empty one, and no
            // host is needed. Only options and the two hooks are used, without inputs or
            // CreateCommandLineBuilder, and returning true means the tool never runs.
            if (kibitzTask != null)
            {
                CommandLineBuilder commandLineBuilder = new CommandLineBuilder();
                BeforeGetCommandLine(commandLineBuilder);
                AddOptionString(commandLineBuilder);
                AfterGetCommandLine(commandLineBuilder);
                if (hostObject != null)
                {
                    hostObject.KibitzResult(kibitzTask, commandLineBuilder.ToString());
                }
                else
                {
                    Log.LogMessage(commandLineBuilder.ToString());
                }
                return true;
            }
            // ForceExecute makes the tool run even when the base class would skip it.
            if (forceExecute)
            {
                return false;
            }
            return base.SkipTaskExecution();
        }
    }
}
