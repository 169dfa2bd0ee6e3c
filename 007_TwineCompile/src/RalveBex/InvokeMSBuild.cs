/*
 * An abstract-style MSBuild task that holds the project path, an optional properties string and
 * the targets list. Its own Execute does no work and returns false, so a derived task such as
 * JTRunMSBuild supplies the build.
 */
using Microsoft.Build.BuildEngine;
using Microsoft.Build.Utilities;
using Microsoft.Build.Framework;

namespace RalveBex
{
    public class InvokeMSBuild : Task
    {
        private string projectFileName = "";

        public override bool Execute()
        {
            return false;
        }

        [Required]
        public string Project
        {
            get { return projectFileName; }

            set { projectFileName = value; }
        }

        /// <summary>
        /// Semicolon-separated name=value pairs, which JTRunMSBuild applies to the loaded project
        /// before building.
        /// </summary>
        private string properties;

        public string Properties
        {
            get { return properties; }
            set { properties = value; }
        }

        private string targets;
        [Required]
        public string Targets
        {
            get { return targets; }
            set { targets = value; }
        }
    }
}
