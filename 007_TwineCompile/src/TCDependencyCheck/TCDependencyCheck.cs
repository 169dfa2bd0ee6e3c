/*
 * MSBuild task that sorts input files into out-of-date and skipped sets for an incremental C++
 * build. CheckDependencies compares each input, its DependentOn files and any additional inputs
 * against the output file's write time, then asks the native CppShouldCompile about each skipped
 * file and moves those it marks for compilation. Execute resolves relative paths against the
 * project directory, applies the build and all-or-none switches, and publishes both sets as
 * outputs.
 */
using System;
using System.Collections.Generic;
using Microsoft.Build.Utilities;
using Microsoft.Build.Framework;
using System.Runtime.InteropServices;

namespace TCDependencyCheck
{
    public class TCDependencyCheck : Task
    {
        protected List<ITaskItem> newerFiles = new List<ITaskItem>();
        protected List<ITaskItem> skippedFiles = new List<ITaskItem>();

        /// <summary>
        /// Return codes of CppShouldCompile; only COMPILATION_NEEDED moves a file out of the
        /// skipped set.
        /// </summary>
        public const int COMPILATION_NEEDED = 1;
        public const int UNDEFINED = 2;
        public const int UP_TO_DATE = 0;

        /// <summary>
        /// Strings are marshalled as ANSI, so paths go to the native check in the system code page.
        /// </summary>
        [DllImport("bccide.dll", EntryPoint = "CppShouldCompile", CharSet = CharSet.Ansi)]
        public static extern int
        CppShouldCompile([MarshalAs(UnmanagedType.LPStr)] string cppName,
                    [MarshalAs(UnmanagedType.LPStr)] string objName);

        /// <summary>
        /// Returns true on every path, so the check itself never fails the build. With no inputs it
        /// leaves OutOfDate and Skipped unset.
        /// </summary>
        public override bool Execute()
        {
            Log.LogMessage(MessageImportance.High, "executing dependency check");
            Console.WriteLine("Executing dep check");
            bool retVal = true;

            if (InputFiles.Length == 0)
            {
                Log.LogMessage(MessageImportance.High, "no input");
                return retVal;
            }

            // if build is set, assume everything is out of date without doing tests
            if (build)
            {
                Log.LogMessage(MessageImportance.High, "building");
                outofdate = inputfiles;
                return retVal;
            }
            try
            {
                //
                // get the project directory if we have a project file name 
                // if no project file name...we're gonna use the current directory as the rootpath
                //
                if (projectfilename != null && projectfilename.Length > 0)
                {
                    // rootPath must be set before any time lookup, since GetFileNameTime and
                    // ShouldCompile resolve relative names against it.
                    rootPath = System.IO.Path.GetDirectoryName(projectfilename);
                }
                else
                {
                    rootPath = System.IO.Directory.GetCurrentDirectory();
                }

                outputfiletime = GetFileNameTime(outputfile.ItemSpec);
                
                Log.LogMessage(MessageImportance.High, "calling checkdep, outputfiletime = " + Convert.ToString(outputfiletime));
                CheckDependencies();
                if (allornone)
                {
                    // When any file is newer, every skipped file is appended as well; skippedFiles
                    // keeps its items, so Skipped still reports them.
                    if (newerFiles.Count > 0)
                    {
                        // build everything as something is newer
                        foreach (ITaskItem item in skippedFiles)
                        {
                            newerFiles.Add(item);
                        }            
                    }
                    
                }
                Log.LogMessage(MessageImportance.High, "finished call");
                outofdate = newerFiles.ToArray();
                skipped = skippedFiles.ToArray();

                if (kibitzTask != null)
                {
                    if (kibitzTask.Equals("IDEDepCheck"))
                    {
                        // we're running in the IDE, so list out the files that should be out of date
                        string outdatedlog = "";
                        // The IDE log is a semicolon-terminated list, e.g. two files give
                        // "a.cpp;b.cpp;".
                        foreach (ITaskItem item in outofdate)
                        {
                            outdatedlog = outdatedlog + item.ItemSpec + ";";
                        }

                        Log.LogMessage(outdatedlog);
                    }
                }
            }
            catch (Exception e)
            {
                Log.LogWarningFromException(e);
                // A failed check compiles every input, as build mode does.
                outofdate = inputfiles;
            }
            finally
            {
            }


            return retVal;
        }

        /// <summary>
        /// A file counts as newer only when a write time is strictly greater than the output's;
        /// equal times leave it skipped. Checks stop at the first newer file, so the order is the
        /// input itself, then its dependents, then the additional inputs.
        /// </summary>
        protected void CheckDependencies()
        {
            foreach (ITaskItem item in inputfiles)
            {
                bool shouldBuild = GetFileNameTime(item.ItemSpec) > outputfiletime;
                Log.LogMessage(MessageImportance.High, "1. shouldBuild = " + shouldBuild.ToString() + ", item time = " + GetFileNameTime(item.ItemSpec).ToString());

                // no need to continue checking built items
                if (shouldBuild == false)
                {
                    string[] dependents = this.GetDependentsOf(item);

                    if (dependents != null)
                    {
                        foreach (string dependent in dependents)
                        {
                            shouldBuild = GetFileNameTime(dependent) > outputfiletime;
                            Log.LogMessage(MessageImportance.High, "2. shouldBuild = " + shouldBuild.ToString() + ", item time = " + GetFileNameTime(dependent).ToString() + ", " + dependent);
                            if (shouldBuild == true)
                                break;
                        }
                    }
                }

                if ((shouldBuild == false) && (additionalInputs != null))
                {
                    foreach (ITaskItem additionalInput in additionalInputs)
                    {
                        shouldBuild = GetFileNameTime(additionalInput.ItemSpec) > outputfiletime;
                        Log.LogMessage(MessageImportance.High, "3. shouldBuild = " + shouldBuild.ToString() + ", item time = " + GetFileNameTime(additionalInput.ItemSpec).ToString() + ", " + additionalInput.ItemSpec);
                        if (shouldBuild == true)
                            break;
                    }

                }
                            	
	            if (shouldBuild == true)
                    newerFiles.Add(item);                    
	            else
                    skippedFiles.Add(item);

            }

            Log.LogMessage(MessageImportance.High, "performing shouldcompile");

            // Matches are collected first and moved afterwards, because skippedFiles cannot be
            // changed while it is being enumerated.
            List<ITaskItem> checkFiles = new List<ITaskItem>();

            //
            // let's see if incremental build suggests that we don't compile
            // we're going to be paranoid and double check thru BCX's shouldcompile function
            //
            foreach (ITaskItem skippedItem in skippedFiles)
            {
                if (ShouldCompile(skippedItem.ItemSpec, OutputFile.ItemSpec) == TCDependencyCheck.COMPILATION_NEEDED)
                {
                    Log.LogMessage(MessageImportance.High, "should compile " + skippedItem.ItemSpec + ", " + OutputFile.ItemSpec);
                    checkFiles.Add(skippedItem);
                }
                else
                {
                    Log.LogMessage(MessageImportance.High, "should not compile " + skippedItem.ItemSpec + ", " + OutputFile.ItemSpec);
                }
            }

            // move the necessary files from skipped set to the newer set
            foreach (ITaskItem newerItem in checkFiles)
            {
                skippedFiles.Remove(newerItem);
                newerFiles.Add(newerItem);
            }
            
        }

        /// <summary>
        /// Relative names are made absolute against rootPath; with rootPath C:\proj, src\a.cpp
        /// becomes C:\proj\src\a.cpp, and GetFullPath collapses any ".." segments.
        /// </summary>
        private int ShouldCompile(string cppName, string objName)
        {
            if (!System.IO.Path.IsPathRooted(cppName))
                cppName = System.IO.Path.GetFullPath(System.IO.Path.Combine(rootPath, cppName));
            if (!System.IO.Path.IsPathRooted(objName))
                objName = System.IO.Path.GetFullPath(System.IO.Path.Combine(rootPath, objName));
            return CppShouldCompile(cppName, objName);
        }

        /// <summary>
        /// Reads the DependentOn metadata as a semicolon list; an empty value returns null so no
        /// dependents are checked. Derived classes can override the lookup.
        /// </summary>
        protected virtual string[] GetDependentsOf(ITaskItem item)
        {
            string dependencies = item.GetMetadata("DependentOn");

            if ((dependencies != null) && (dependencies.Length > 0))
                return dependencies.Split(';');

            return null;
        }

        /// <summary>
        /// Returns the write time as a file-time number; an IOException yields 0, which never
        /// exceeds an existing output's time.
        /// </summary>
        protected long GetFileNameTime(string filename)
	    {
            if (!System.IO.Path.IsPathRooted(filename))
                filename = System.IO.Path.GetFullPath(System.IO.Path.Combine(rootPath, filename));
            try
            {
                return System.IO.File.GetLastWriteTime(filename).ToFileTime();
            }
            catch (System.IO.IOException)
            {
                return 0;
            }
	    }
        
        // properties
        [Required]
        public ITaskItem[] InputFiles
        {
            get { return inputfiles; }
            set { inputfiles = value; }
        }
        
        public string KibitzTask
        {
            get { return kibitzTask; }
            set { kibitzTask = value; }
        }
        
        [Required]
        public ITaskItem OutputFile
        {
            get { return outputfile; }
            set { outputfile = value; }
        }

        [Output]
        public ITaskItem[] OutOfDate
        {
            get { return outofdate; }
            set { outofdate = value; }
        }
        
        /// <summary>
        /// Read-only output, filled only when Execute runs the full check.
        /// </summary>
        [Output]
        public ITaskItem[] Skipped
        {
            get { return skipped; }
        }
        

        public string ProjectFileName
        {
            get { return projectfilename; }
            set { projectfilename = value; }
        }
        
        public ITaskItem[] AdditionalInputs
        {
            get { return additionalInputs; }
            set { additionalInputs = value; }
        }
		
        public bool AllOrNone
        {
            get { return allornone; }
            set { allornone = value; }
        }

        public bool Build
        {
            get { return build; }
            set { build = value;}
        }

        // internal variables
        private ITaskItem[] inputfiles;
        private ITaskItem[] skipped;
        private ITaskItem[] outofdate;
        private ITaskItem[] additionalInputs;
        private ITaskItem outputfile;
        private string kibitzTask;
        private string projectfilename;
        private bool allornone = false;
        private bool build = false;

        /// <summary>
        /// Project directory, or the current directory when no project file name is given.
        /// </summary>
        protected string rootPath;
        /// <summary>
        /// Write time of OutputFile, the baseline every input is compared against.
        /// </summary>
        protected long outputfiletime;
    }    
} // namespace
