using System;
using System.IO;
using TwineCompile.Ref.Common.Metadata;
using Xunit;

namespace TwineCompile.Tests
{
    /// <summary>
    /// Runs the tool-metadata service in its own application domain, as in the IDE's process: the
    /// metadata cache is process-wide and the compile tests in this domain fill it first.
    /// </summary>
    public class ToolInfoManagerTests
    {
        public class Probe : MarshalByRefObject
        {
            public string Run(string assemblyFile)
            {
                var manager = new ToolInfoManager();
                IToolMetadata loaded = manager.LoadFromResource(assemblyFile, "RalveBex.mtbcc32task.xml");
                IToolMetadata found = manager.GetMetadata("BCC32");
                IToolOption calling = found.GetOption("CallingConvention");
                string values = "";
                foreach (IArgumentValueList v in calling.Argument().ValueList())
                    values += v.Value() + "=" + v.EnabledText() + " ";
                // Loading the same resource again, here or in a second manager, gives the loaded tool.
                IToolMetadata again = manager.LoadFromResource(assemblyFile, "RalveBex.mtbcc32task.xml");
                IToolMetadata other = new ToolInfoManager().LoadFromResource(assemblyFile, "RalveBex.mtbcc32task.xml");
                return string.Format("{0}|{1}|{2}|{3}|{4}|{5}|{6}|{7}|{8}",
                    ReferenceEquals(loaded, found), found.Name(), found.GetGroups().Length,
                    found.Inputs()[0].Name(), calling.DefaultValue(), values.Trim(),
                    manager.GetMetadata("cl") == null, ReferenceEquals(loaded, again), other.Name());
            }
        }

        [Fact]
        public void LoadsTheTaskMetadataFromTheResourceAndFindsItByName()
        {
            string bin = AppDomain.CurrentDomain.BaseDirectory;
            AppDomain domain = AppDomain.CreateDomain("toolinfo", null, new AppDomainSetup { ApplicationBase = bin });
            try
            {
                var probe = (Probe)domain.CreateInstanceAndUnwrap(typeof(Probe).Assembly.FullName, typeof(Probe).FullName);
                Assert.Equal("True|bcc32|4|Compile|C|C=-pc Pascal=-p Register=-pr Stdcall=-ps|True|True|bcc32",
                    probe.Run(Path.Combine(bin, "RalveBex.dll")));
            }
            finally
            {
                AppDomain.Unload(domain);
            }
        }
    }
}
