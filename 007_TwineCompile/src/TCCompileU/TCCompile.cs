/*
 * Runs the multithreaded compiler executable as an MSBuild tool task, building its command line
 * from string task properties and turning its console output into MSBuild errors, warnings and
 * messages. The tool path comes from an install path stored in the registry. The constructor
 * prepares three regular expressions and a callback adapter over the task's Log.
 * LogEventsFromTextOutput then parses each output line with them, reporting diagnostics through
 * the adapter and everything else through Log.
 */
using System;
using System.Text.RegularExpressions;
using TCBccBase;
using TCCallbackObjectU;
using TwineCompile.Ref.Common;
using Microsoft.Build.Utilities;
using Microsoft.Build.Framework;
using Microsoft.Win32;

namespace TCCompileU {	
	public class TCCompile : TCBCC32Base 
	{
		public TCCompile ()
		{
			regex   =  new Regex(@"(.*): (.*) ([0-9]+): \(Col: ([0-9]+)\) ([A-Z0-9]+) (.*)");
            // Same shape without the column part, tried only when the first pattern fails.
            noColRegex = new Regex(@"(.*): (.*) ([0-9]+): ([A-Z0-9]+) (.*)");
			// Matches progress lines of the form "Something: 3 of 10".
			progRegex = new Regex(@"(.*): ([0-9]+) of ([0-9]+)");
            callBackObject = new TCCallBackObject(Log);
		}

        protected override string GenerateFullPathToTool()
        {
            // Reads the InstallPath value under a vendor key in HKEY_LOCAL_MACHINE; a missing key
            // or an empty value yields an empty string instead of a path.
            RegistryKey localKey = Registry.LocalMachine;
            RegistryKey vendorKey = localKey.OpenSubKey(@"Software\BrimeTix\TwineCompile");
            if (vendorKey == null) return string.Empty;
            string installPath = (string)vendorKey.GetValue("InstallPath");
            if (string.IsNullOrEmpty(installPath)) return string.Empty;
            return installPath + @"\mtbcc32.exe";
        }

        protected override string GetCommandLine()
        {
            // Switches are appended in a fixed order, each followed by a space, and the base
            // class's command line goes last. String flags enable a switch only when they are
            // exactly "true", or exactly "false" for StopOnErrors. Threads, PermanentCache,
            // FileAliases, Priority and MaxCache are glued directly to their switch, so Threads
            // "4" yields -threads4.
            string cl = "-ide2009 ";

            if (propThreads.Length > 0)
                cl += "-threads" + propThreads + " ";
            if(propDisableCaching.Length > 0 && propDisableCaching == "true")
                cl += "-disablecaching ";
            // The value is wrapped in double quotes so it stays one argument even if it contains
            // spaces.
            if(PCHInject != null && PCHInject.Length > 0)
                cl += "-pch=\"" + PCHInject + "\" ";
            if(propAllocateFiles.Length > 0 && propAllocateFiles == "true")
                cl += "-afiles -usepch- ";
            if(propStopOnErrors.Length > 0 && propStopOnErrors == "false")
                cl += "-jb- ";
            if(propMake == true)
                cl += "-dep ";
            if(propPermanentCache.Length > 0)
                cl += "-pcache" + propPermanentCache + " ";
            if(propFileAliases.Length > 0)
                cl += "-alias" + propFileAliases + " ";
            if(propPriority != "" && propPriority != null)
                cl += "-priority" + propPriority + " ";
            if(propAffinity == true)
                cl += "-affinity ";
            if(propMaxCache != "" && propMaxCache != null)
                cl += "-maxcache" + propMaxCache + " ";
            cl += base.GetCommandLine();
            return cl;
        }

		private TCCallBackObject callBackObject = null;
		private Regex regex = null, noColRegex = null, progRegex = null;

		/// <summary>
		/// Every line with a diagnostic prefix is tried first against the column pattern, then
		/// against the column-less one; ma stays null for all other lines. Matched errors and
		/// fatals go to LogError, and matched warnings go to LogWarning, with "C++" as the
		/// subcategory and the parsed code as the error code. Any line not handled and returned
		/// from falls through to a High-importance plain message, including diagnostics that
		/// neither pattern matched.
		/// </summary>
		protected override void LogEventsFromTextOutput(string singleLine, MessageImportance messageImportance)
		{
			int lineNumber = 0, colNumber = 0;
			Match ma = null;
			string message = "", subcategory = "", fileName = "";

			if(singleLine.StartsWith("Error:") || singleLine.StartsWith("Fatal:") || singleLine.StartsWith("Warning:")) 
			{
				ma = regex.Match(singleLine);
                if (ma.Success)
                {
                    // Groups 3 and 4 match one or more digits, so on success they hold numbers;
                    // zero is only the fallback.
                    if (ma.Groups[3].Length > 0)
                        lineNumber = Convert.ToInt32(ma.Groups[3].Value);
                    else
                        lineNumber = 0;
                    if (ma.Groups[4].Length > 0)
                        colNumber = Convert.ToInt32(ma.Groups[4].Value);
                    else
                        colNumber = 0;
                    subcategory = ma.Groups[5].Value;
                    fileName = ma.Groups[2].Value;
                    message = ma.Groups[6].Value;
                }
                else
                {
                    ma = noColRegex.Match(singleLine);
                    if (ma.Success)
                    {
                        if (ma.Groups[3].Length > 0)
                            lineNumber = Convert.ToInt32(ma.Groups[3].Value);
                        else
                            lineNumber = 0;
                        // The column-less form has no column, so zero tells MSBuild that none is
                        // known.
                        colNumber = 0;
                        subcategory = ma.Groups[4].Value;
                        fileName = ma.Groups[2].Value;
                        message = ma.Groups[5].Value;
                    }
                }
			}

			// Reached for every line; ma is non-null here because these prefixes were matched
			// above.
			if(singleLine.StartsWith("Error:") || singleLine.StartsWith("Fatal:"))
			{
				if(ma.Success)
				{
					((ITCCallBackObject)callBackObject).LogError("C++", subcategory, "", fileName, lineNumber, colNumber, message);
					return;
				}
			}
			else 
            {
				if(singleLine.StartsWith("Warning:"))
				{
					if(ma.Success)
					{
                        ((ITCCallBackObject)callBackObject).LogWarning("C++", subcategory, "", fileName, lineNumber, colNumber, message);
						return;
					}
				}
				else
				{
					// Progress lines are consumed only when a host object is present, and a match
					// returns without logging the line. Without a host object, they are logged as
					// plain messages.
					if(HostObject != null)
					{
						ma = progRegex.Match(singleLine);
						if(ma.Success)
						{
							int iTotal, iCompleted;

							if(ma.Groups[2].Length > 0)
								iTotal = Convert.ToInt32(ma.Groups[2].Value);
							else 
								iTotal = 0;
							if(ma.Groups[3].Length > 0)
								iCompleted = Convert.ToInt32(ma.Groups[3].Value);
							else 
								iCompleted = 0;
							return;
						}                        
					}
				}
			}

			// Fallback for unmatched diagnostics, ordinary output, and progress lines not consumed
			// above.
			Log.LogMessage(MessageImportance.High, singleLine);
		}

        private string propThreads = "";
        public string Threads
        {
            get
            {
                return propThreads;
            }
            set
            {
                propThreads = value;
            }
        }

        private string propDisableCaching = "";
        public string DisableCaching
        {
            get
            {
                return propDisableCaching;
            }
            set
            {
                propDisableCaching = value;
            }
        }

        private string propAllocateFiles = "";
        public string AllocateFiles
        {
            get
            {
                return propAllocateFiles;
            }
            set
            {
                propAllocateFiles = value;
            }
        }

        private string propStopOnErrors = "";
        public string StopOnErrors
        {
            get
            {
                return propStopOnErrors;
            }
            set
            {
                propStopOnErrors = value;
            }
        }

        /// <summary>
        /// Make is exposed as a string but stored as a flag. Only the exact value "true" sets it,
        /// and the getter returns either "true" or an empty string, so any other value reads back
        /// as empty.
        /// </summary>
        private bool propMake = false;
        public string Make
        {
            get
            {
                if (propMake)
                    return "true";
                else
                    return "";
            }
            set
            {
                if (value == "true")
                    propMake = true;
                else
                    propMake = false;
            }
        }

        private string propPermanentCache = "";
        public string PermanentCache
        {
            get
            {
                return propPermanentCache;
            }
            set
            {
                propPermanentCache = value;
            }
        }

        private string propFileAliases = "";
        public string FileAliases
        {
            get
            {
                return propFileAliases;
            }
            set
            {
                propFileAliases = value;
            }
        }

        private string propPriority = "";
        public string Priority
        {
            get
            {
                return propPriority;
            }
            set
            {
                propPriority = value;
            }
        }

        /// <summary>
        /// Stored the same way as Make: only "true" turns the -affinity switch on.
        /// </summary>
        private bool propAffinity = false;
        public string Affinity
        {
            get
            {
                if (propAffinity)
                    return "true";
                else
                    return "";
            }
            set
            {
                if (value == "true")
                    propAffinity = true;
                else
                    propAffinity = false;
            }
        }

        private string propMaxCache = "";
        public string MaxCache
        {
            get
            {
                return propMaxCache;
            }
            set
            {
                propMaxCache = value;
            }
        }

        /// <summary>
        /// Tool name reported to MSBuild; the executable path itself comes from
        /// GenerateFullPathToTool.
        /// </summary>
        protected override string ToolName
        {
            get
            {
                return "mtbcc32";
            }
        }

	}
}
