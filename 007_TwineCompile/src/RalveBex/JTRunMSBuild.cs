/*
 * Runs an MSBuild build of the task's Project through the legacy BuildEngine. It first loads the
 * C++Builder targets file and rewrites its compile and dependency-check chains to call TC targets.
 * It then loads the TwineCompile targets file into the same engine and makes sure the user's
 * project imports it. Each task in the project gets this task's host object, the given properties
 * are applied and the requested targets are built. The project is unloaded afterwards, and a
 * failure during build is logged and reported as false.
 */
using System;
using Microsoft.Build.BuildEngine;
using Microsoft.Win32;

namespace RalveBex
{
    public class JTRunMSBuild : InvokeMSBuild
    {
        public override bool Execute()
        {
            Engine e = new Engine(System.Runtime.InteropServices.RuntimeEnvironment.GetRuntimeDirectory());

            // When an external build logger is supplied, both external loggers are registered;
            // otherwise output goes to a console logger at normal verbosity.
            if (TalleMex.ExternalBuildLogger != null)
            {
                e.RegisterLogger(TalleMex.ExternalBuildLogger);
                e.RegisterLogger(TalleMex.ExternalInstLogger);
            }
            else
            {
                e.RegisterLogger(new ConsoleLogger(Microsoft.Build.Framework.LoggerVerbosity.Normal));
            }

            Project p = null;
            Project cBuilderProj = null;

            // The result is empty when the registry key is absent, and the file name below is
            // appended to it as is.
            string dllPath = GetCBuilderBin();

            p = new Project(e);
            p.Load(dllPath + @"\CodeGear.Cpp.Targets");

            // Shim the CoreCompileDependsOnTargets and DependencyCheckDependsOnTargets
            foreach (BuildPropertyGroup bp in p.PropertyGroups)
            {
                foreach (BuildProperty bv in bp)
                {
                    if (bv.Name == "CoreCompileDependsOnTargets")
                    {
                        // Replaces the whole compile chain, placing TCBuildFileList and TCCompile
                        // between the Pascal and assembler steps.
                        bv.Value=@"RidlCompile;PasCompile;TCBuildFileList;TCCompile;AsmCompile;RcCompile;";
                    }
                    else if (bv.Name == "DependencyCheckDependsOnTargets")
                    {
                        // Replaces the whole dependency-check chain, with TCDepCheck standing
                        // where the C++ check would run.
                        bv.Value = @"_PasDepCheck;_RidlDepCheck;TCDepCheck;_AsmDepCheck;_RcDepCheck;";
                    }
                }                
            }

            foreach (Target tgt in p.Targets)
            {
                if (tgt.Name == "_MakeOne")
                {
                    // Update the _MakeOne dependency to include our new targets just before the
                    // compile step.
                    tgt.DependsOnTargets = "_ResolveInput;_ResolveFileToCompile;TCDepCheckFileToCompile";

                    // Instead of automatically re-importing the C++ builder targets, import our
                    // own version that overrides pertinent targets.
                    foreach (BuildTask bv in tgt)
                    {
                        // Only a task whose Targets parameter is exactly _CppCoreCompile is
                        // redirected, and the break stops after the first one.
                        if (bv.GetParameterValue("Targets") == "_CppCoreCompile")
                        {    
                            // We cannot use the current value from the _CppCoreCompile because
                            // it assumes many things about the generation of the argument file which
                            // was generated based on the previous dependency checking mechanism.
                            bv.SetParameterValue("Targets", "TCOneCompile");
                            break;
                        }
                    }
                    // Only the first target named _MakeOne is changed.
                    break;
                }
            }

            string FileName = "";
            // Let's grab our other one!!!
            RegistryKey rk = Registry.LocalMachine;
            // If this key is missing, FileName stays empty and PropsName becomes just the
            // backslash and file name.
            RegistryKey rks = rk.OpenSubKey(@"Software\BrimeTix\TwineCompile");
            if (rks != null)
                FileName = (string)rks.GetValue("InstallPath");

            string PropsName = FileName + @"\TCTargets10.targets";

            cBuilderProj = new Project(e);
            // Loaded into engine e, the same engine that builds the user's project.
            cBuilderProj.Load(PropsName);

            // Create the project in the project tree
            Project junk = new Project(e);
            // Project here is the inherited task property, the path of the project to build.
            junk.Load(Project);

            bool DidImport=false;

            foreach (Import i in junk.Imports)
            {
                // The compare is case-insensitive but otherwise exact, so the import is found only
                // if its evaluated path is spelled the same as PropsName.
                if (i.EvaluatedProjectPath.ToLower() == PropsName.ToLower())
                {
                    DidImport = true;
                    break;
                }
            }
            if (!DidImport)
                junk.AddNewImport(PropsName, "");

            foreach (Target tgt in junk.Targets)
            {
                foreach (BuildTask bv in tgt)
                {
                    // Passes this task's host object to every task of every target in the user's
                    // project.
                    bv.HostObject = this.HostObject;
                }
            }

            // Return the result
            try
            {
                try
                {
                    if (this.Properties != null)
                    {
                        foreach (string x in this.Properties.Split(new char[1] {';'}))
                        {
                            // For "Config=Debug;Platform=Win32" two properties are set. A segment
                            // such as "A=B=C" splits into three parts, and an empty segment into
                            // one, so both are skipped.
                            string[] nvp = x.Split(new char[1] { '=' });

                            if (nvp.Length == 2)
                            {
                                junk.SetProperty(nvp[0], nvp[1]);
                            }
                        }
                    }

                    // For "Build;Clean" both targets are built, and the boolean result of Build is
                    // returned.
                    return junk.Build(Targets.Split(new char[1] { ';' }));
                }
                finally
                {
                    // Runs on both return and exception, so the project is always removed from the
                    // engine.
                    e.UnloadProject(junk);
                }
            }
            catch (Exception ex)
            {
                // Only failures while setting properties or building reach here. Exceptions from
                // the loads above propagate to the caller.
                this.Log.LogErrorFromException(ex);
            }

            return false;
        }

        private string GetCBuilderBin()
        {
            RegistryKey rk = Registry.LocalMachine;
            // C++Builder install location, read from the RootDir value.
            RegistryKey rks = rk.OpenSubKey(@"Software\CodeGear\BDS\6.0");
            string FileName = "";
            if (rks != null)
            {
                FileName = (string)rks.GetValue("RootDir");
                // "bin" is appended with no separator, so RootDir must already end with a
                // backslash, for example "C:\Tools\" gives "C:\Tools\bin".
                if (FileName.Length > 0)
                    FileName += "bin";
            }

            return FileName;
        }
    }
}
