/*
 * Drives an MSBuild build of a project file through the legacy build engine and forwards its log
 * output to a caller-supplied callback. A caller sets the callback, calls LoadAndInitProject,
 * optionally sets TC options, configuration, virtual files and task hosts, then calls BuildOne or
 * BuildProject once. For a .cbproj project, loading rewrites the C++ targets so that compilation
 * and dependency checks run through the TC targets, and it imports the TC targets file if the
 * project lacks that import. UpdateBuildSettings pushes the accumulated file aliases and task
 * hosts into the project just before each build.
 */
using System;
using System.Collections.Generic;
using Microsoft.Build.BuildEngine;
using TwineCompile.Ref.Common;
using Microsoft.Build.Utilities;
using Microsoft.Build.Framework;
using System.Runtime.InteropServices;
using System.IO;

namespace RalveBex
{
    /// <summary>
    /// Console logger that also hands each line it writes to an optional callback.
    /// </summary>
    public class MyConsoleLogger : ConsoleLogger
    {
        public MyConsoleLogger(LoggerVerbosity vb) : base(vb)
        {
        }

        public override void Initialize(IEventSource eventSource)
        {
            // Delegate.Combine keeps the existing write handler and adds OnConsoleMessage, so
            // every message still reaches the console and also reaches the callback; a null
            // existing handler yields just the new one.
            WriteHandler = (WriteHandler)Delegate.Combine(WriteHandler, new WriteHandler(OnConsoleMessage));
            base.Initialize(eventSource);
            return;
        }

        public void SetCallback(IRalveBexCallback Callback)
        {
            MsgCallback = Callback;
        }

        private void OnConsoleMessage(String Message)
        {
            if (MsgCallback != null)
                MsgCallback.OnConsoleMessage(Message);
        }

        /// <summary>
        /// Stays null until SetCallback is called; messages written before then are not forwarded.
        /// </summary>
        IRalveBexCallback MsgCallback = null;
    }

    
    public class TalleMex : IRalveBex
    {
        private Project ProjectInstance = null;
        private Project ProjectCppTargets = null;
        private Project TCTargets = null;
        private Engine BuildEngineInstance = null;
        private MyConsoleLogger BuildLogger = null;
        private MyInstantLogger.InstantLogger InstLogger = null;

        /// <summary>
        /// Must be set before LoadAndInitProject, because that method hands this reference to each
        /// logger it creates; a later SetCallback does not reach them.
        /// </summary>
        private IRalveBexCallback MsgCallback = null;

        private string VirtualFiles = "";
        private Dictionary<string, ITaskHost> TaskHosts = new Dictionary<string, ITaskHost>(StringComparer.OrdinalIgnoreCase);
        private bool IsCBuilderProject = false;

        /// <summary>
        /// Static, so the most recent load on any instance replaces these; a build clears them
        /// again.
        /// </summary>
        public static MyConsoleLogger ExternalBuildLogger = null;
        public static MyInstantLogger.InstantLogger ExternalInstLogger = null;

        public void SetCallback(IRalveBexCallback Callback)
        {
            MsgCallback = Callback;
        }

        public void LoadAndInitProject(string ProjectFileName, ITaskHost TaskHost)
        {
            try
            {
                BuildEngineInstance = new Engine(System.Runtime.InteropServices.RuntimeEnvironment.GetRuntimeDirectory());
                
                BuildLogger = new MyConsoleLogger(LoggerVerbosity.Normal);
                BuildLogger.SetCallback(MsgCallback);
                
                InstLogger = new MyInstantLogger.InstantLogger();
                InstLogger.SetCallback(MsgCallback);
                
                // Set up with the same callback as the instance loggers but not registered with
                // this engine.
                ExternalBuildLogger = new MyConsoleLogger(LoggerVerbosity.Normal);
                ExternalBuildLogger.SetCallback(MsgCallback);
                ExternalInstLogger = new MyInstantLogger.InstantLogger();
                ExternalInstLogger.SetCallback(MsgCallback);

                BuildEngineInstance.RegisterLogger(InstLogger);
                BuildEngineInstance.RegisterLogger(BuildLogger);

                string BdsBin = GetCBuilderBin();
                // Only a .cbproj extension, compared case-insensitively, turns on the target
                // rewriting, the TC import and the task-host wiring.
                IsCBuilderProject = !string.IsNullOrEmpty(ProjectFileName) &&
                    Path.GetExtension(ProjectFileName).Equals(".cbproj", StringComparison.OrdinalIgnoreCase);
                if (IsCBuilderProject)
                {
                    // Load the CodeGear CXX targets.
                    ProjectCppTargets = new Project(BuildEngineInstance);
                    ProjectCppTargets.Load(BdsBin + @"\CodeGear.Cpp.Targets");

                    // Replace various targets with TwineCompile equivalents
                    foreach (Microsoft.Build.BuildEngine.BuildPropertyGroup propertyGroup in ProjectCppTargets.PropertyGroups)
                    {
                        // Every property group is scanned, so each definition of these two
                        // properties is overwritten, not just the first.
                        foreach (Microsoft.Build.BuildEngine.BuildProperty property in propertyGroup)
                        {
                            if (property.Name == "CoreCompileDependsOnTargets")
                            {
                                // TCBuildFileList and TCCompile take the place of the C++ compile
                                // step in the core compile chain.
                                property.Value = "RidlCompile;PasCompile;TCBuildFileList;TCCompile;AsmCompile;RcCompile;";
                            }
                            else if (property.Name == "DependencyCheckDependsOnTargets")
                            {
                                property.Value = "_PasDepCheck;_RidlDepCheck;TCDepCheck;_AsmDepCheck;_RcDepCheck;";
                            }
                        }
                    }
                    // Replace "_CppCoreCompile" with "TCOneCompile" in the MakeOne target
                    foreach (Target target in ProjectCppTargets.Targets)
                    {
                        // Only the first target named _MakeOne is changed; within it only the
                        // first task whose Targets parameter is _CppCoreCompile is redirected.
                        if (target.Name == "_MakeOne")
                        {
                            target.DependsOnTargets = "_ResolveInput;_ResolveFileToCompile;TCDepCheckFileToCompile";
                            foreach (BuildTask task in target)
                            {
                                if (task.GetParameterValue("Targets") == "_CppCoreCompile")
                                {
                                    task.SetParameterValue("Targets", "TCOneCompile");
                                    break; // Bail out early.
                                }
                            }
                            break; // Ditto.
                        }

                    }
                }
                //-------
                // Get the install path
                string TCPath = "";
                // If the key is absent, TCPath stays empty and the targets path becomes a bare
                // \TCTargets10.targets.
                Microsoft.Win32.RegistryKey rkLocalMachine = Microsoft.Win32.Registry.LocalMachine;
                Microsoft.Win32.RegistryKey rkTC = rkLocalMachine.OpenSubKey(@"Software\BrimeTix\TwineCompile");
                if (rkTC != null)
                    TCPath = (string)rkTC.GetValue("InstallPath");
                string TCTargetsPath = TCPath + @"\TCTargets10.targets";
                if (IsCBuilderProject)
                {
                    // Load the TC targets project
                    TCTargets = new Project(BuildEngineInstance);
                    TCTargets.Load(TCTargetsPath);
                }

                // Load and initialize the project
                ProjectInstance = new Project(BuildEngineInstance);
                ProjectInstance.Load(ProjectFileName);
                bool bHasImport = false;
                foreach (Microsoft.Build.BuildEngine.Import import in ProjectInstance.Imports)
                {
                    // Paths are lowered before comparing, so an import differing only in case
                    // counts as present and no second import is added.
                    if (import.EvaluatedProjectPath.ToLower() == TCTargetsPath.ToLower())
                    {
                        bHasImport = true;
                        break;
                    }
                }
                if (IsCBuilderProject && !bHasImport)
                    ProjectInstance.AddNewImport(TCTargetsPath, "");
            }
            catch (Exception ex)
            {
                // Any failure leaves the fields that were already assigned in place; the message
                // reaches the caller only if a callback was set.
                LogThis("Exception thrown while loading project: " + ex.ToString());
            }
        }

        /// <summary>
        /// Does nothing unless the TC targets were loaded, which happens only for a .cbproj. Each
        /// option is written only under its condition: ThreadCount 0 or less is ignored, and
        /// Priority must be -2 through 2, so 3 or -3 is dropped.
        /// </summary>
        public void SetTCOptions(int ThreadCount, bool CacheFiles, bool AllocateFiles, bool StopOnErrors, string PermanentCache, int Priority, bool Affinity, string MaxCache)
        {
            if (TCTargets != null && ProjectInstance != null)
            {
                if (ThreadCount > 0)
                    ProjectInstance.SetImportedProperty("TC_Threads", Convert.ToString(ThreadCount), "", TCTargets);
                if (!CacheFiles)
                    ProjectInstance.SetImportedProperty("TC_DisableCaching", "true", "", TCTargets);
                if (AllocateFiles)
                    ProjectInstance.SetImportedProperty("TC_AllocateFiles", "true", "", TCTargets);
                if (!StopOnErrors)
                    ProjectInstance.SetImportedProperty("TC_StopOnErrors", "false", "", TCTargets);
                if (!string.IsNullOrEmpty(PermanentCache))
                    ProjectInstance.SetImportedProperty("TC_PCache", PermanentCache, "", TCTargets);
                if ((Priority > -3) && (Priority < 3))
                    ProjectInstance.SetImportedProperty("TC_Priority", Priority.ToString(), "", TCTargets);
                if (Affinity)
                    ProjectInstance.SetImportedProperty("TC_Affinity", "true", "", TCTargets);
                if (!string.IsNullOrEmpty(MaxCache))
                    ProjectInstance.SetImportedProperty("TC_MaxCache", MaxCache, "", TCTargets);
            }
        }

        public void SetConfiguration(string Config)
        {
            if (ProjectInstance != null)
                ProjectInstance.SetProperty("configuration", Config);
        }

        /// <summary>
        /// Appends a quoted pair per call; AddVirtualFile("a.cpp","t1.tmp") then ("b.cpp","t2.tmp")
        /// gives "a.cpp"="t1.tmp";"b.cpp"="t2.tmp"; which UpdateBuildSettings passes as
        /// TC_FileAliases.
        /// </summary>
        public void AddVirtualFile(string VirtualFile, string TempFile)
        {
            VirtualFiles = VirtualFiles + string.Format(@"""{0}""=""{1}"";", VirtualFile, TempFile);
        }

        public void SetTaskHost(string taskName, ITaskHost hostObject)
        {
            // Dictionary.Add throws on a name already registered, matched case-insensitively.
            TaskHosts.Add(taskName, hostObject);
        }

        /// <summary>
        /// Sets FileToCompile on the C++ targets import, applies the pending settings and builds
        /// MakeOne. After a build the project, engine, loggers and callback are dropped, so the
        /// instance must be loaded again before another build; an exception returns false.
        /// </summary>
        public bool BuildOne(string File)
        {
            try
            {
                if (ProjectCppTargets != null)
                    ProjectInstance.SetImportedProperty("FileToCompile", File, "", ProjectCppTargets);
                UpdateBuildSettings();
                bool BuildResult = ProjectInstance.Build("MakeOne");
                ProjectInstance = null;
                ProjectCppTargets = null;
                TCTargets = null;
                BuildEngineInstance = null;
                ExternalBuildLogger = null;
                ExternalInstLogger = null;
                BuildLogger = null;
                InstLogger = null;
                MsgCallback = null;
                ProjectInstance = null;
                ProjectCppTargets = null;
                BuildEngineInstance = null;
                InstLogger = null;
                BuildLogger = null;

                return BuildResult;
            }
            catch (Exception ex)
            {
                LogThis("Exception thrown while making file: " + ex.ToString());
            }
            return false;
        }

        public bool BuildProject(string Target)
        {
            // TC_Make is set only when the requested target is exactly Make.
            if ((TCTargets != null) && (Target == "Make"))
                ProjectInstance.SetImportedProperty("TC_Make", "true", "", TCTargets);
            UpdateBuildSettings();
            try
            {
                bool BuildResult = ProjectInstance.Build(Target);
                ProjectInstance = null;
                ProjectCppTargets = null;
                TCTargets = null;
                BuildEngineInstance = null;
                ExternalBuildLogger = null;
                ExternalInstLogger = null;
                BuildLogger = null;
                InstLogger= null;
                MsgCallback = null;
                ProjectInstance = null;
                ProjectCppTargets = null;
                BuildEngineInstance = null;
                InstLogger = null;
                BuildLogger = null;

                return BuildResult;
            }
            catch (Exception ex)
            {
                LogThis("Exception thrown while building project: " + ex.ToString());
            }
            return false;
        }

        /// <summary>
        /// Appends "bin" with no separator, so it relies on RootDir ending in a backslash; a
        /// missing key yields an empty string.
        /// </summary>
        private string GetCBuilderBin()
        {
            Microsoft.Win32.RegistryKey rkLocalMachine = Microsoft.Win32.Registry.LocalMachine;
            Microsoft.Win32.RegistryKey rkBDS = rkLocalMachine.OpenSubKey(@"Software\CodeGear\BDS\7.0");
            string BinDir = "";
            if (rkBDS != null)
            {
                BinDir = (string)rkBDS.GetValue("RootDir");
                if (BinDir.Length > 0)
                    BinDir += "bin";
            }
            return BinDir;

        }

        private void LogThis(String str)
        {
            if (MsgCallback != null)
                MsgCallback.OnConsoleMessage("RalveBex: " + str);
        }

        /// <summary>
        /// Runs before each build so aliases and hosts added after loading still take effect.
        /// </summary>
        private void UpdateBuildSettings()
        {
            if (TCTargets != null && !string.IsNullOrEmpty(VirtualFiles))
                ProjectInstance.SetImportedProperty("TC_FileAliases", VirtualFiles, "", TCTargets);
            
            if (IsCBuilderProject)
            {
                BuildPropertyGroup bpg = ProjectInstance.EvaluatedProperties;
                foreach (Target EachTarget in ProjectInstance.Targets)
                {
                	foreach (BuildTask EachTask in EachTarget)
					{
					    // A task keeps any host it already has; only tasks without one and with a
					    // registered name, matched case-insensitively, receive a host.
					    if ((EachTask.HostObject == null) && TaskHosts.ContainsKey(EachTask.Name))
					    {
						    ITaskHost EachTaskHost = TaskHosts[EachTask.Name];
						    if (EachTaskHost != null)
						    {
							    // Hosts that are not IBDSHostObject are attached as they are,
							    // without the project path or logger.
							    IBDSHostObject EachBDSHostObject = EachTaskHost as IBDSHostObject;
							    if (EachBDSHostObject != null)
							    {
								    string ProjectFullPath = EachBDSHostObject.GetProjectFullPath();
								    // An existing project path on the host is kept; only an empty
								    // one is filled from the loaded project.
								    if (string.IsNullOrEmpty(ProjectFullPath))
									    EachBDSHostObject.SetProjectFullPath(ProjectInstance.FullFileName);
								    EachBDSHostObject.SetLogger(BuildLogger);
							    }
							    EachTask.HostObject = EachTaskHost;
						    }
					    }
					}
                }
            }
        }

    }
}
