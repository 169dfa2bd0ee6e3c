using System;
using System.Collections.Generic;
using System.IO;
using Xunit;

namespace Eco.VsWizards.Tests
{
    public class TemplateExpanderTests
    {
        static Dictionary<string, string> Vars(params string[] pairs)
        {
            Dictionary<string, string> result = new Dictionary<string, string>();
            for (int i = 0; i < pairs.Length; i += 2)
                result[pairs[i]] = pairs[i + 1];
            return result;
        }

        [Fact]
        public void ExpandContents_KeepsTheBranchesThatHoldAndFillsTheMarks()
        {
            string template =
                "namespace $rootnamespace$ // $safeprojectname$ $unknown$\n" +
                "[%if Persistence == xml%]\n" +
                "xml\n" +
                "[%if RegisterPServer%]\n" +
                "server\n" +
                "[%else%]\n" +
                "local\n" +
                "[%endif%]\n" +
                "[%else%]\n" +
                "db\n" +
                "[%endif%]\n" +
                "a[%if Persistence != Xml%]b[%endif%]c\n";
            Dictionary<string, string> replacements = Vars("$safeprojectname$", "FromEngine", "$rootnamespace$", "Engine");
            TemplateExpander expander = new TemplateExpander("");

            Assert.Equal("namespace Mine // FromEngine $unknown$\nxml\nlocal\nac\n",
                expander.ExpandContents(template, replacements, Vars("rootnamespace", "Mine", "Persistence", "Xml", "RegisterPServer", "false"), "t"));
            Assert.Equal("namespace Engine // FromEngine $unknown$\nxml\nserver\nac\n",
                expander.ExpandContents(template, replacements, Vars("Persistence", "Xml", "RegisterPServer", "true"), "t"));
            Assert.Equal("namespace Engine // FromEngine $unknown$\ndb\nabc\n",
                expander.ExpandContents(template, replacements, Vars("Persistence", ""), "t"));
        }

        [Theory]
        [InlineData("[%if A%]\nx\n", "[%if%] without [%endif%]")]
        [InlineData("x\n[%endif%]\n", "[%endif%] without [%if%]")]
        [InlineData("[%if A%]\n[%else%]\n[%else%]\n[%endif%]\n", "second [%else%]")]
        [InlineData("[%if A B%]\n[%endif%]\n", "cannot read the condition")]
        public void ExpandContents_RejectsUnbalancedOrUnreadableConditions(string template, string message)
        {
            FormatException e = Assert.Throws<FormatException>(() => new TemplateExpander("").ExpandContents(template, null, Vars("A", "1"), "Web.config"));
            Assert.StartsWith("Web.config: ", e.Message);
            Assert.Contains(message, e.Message);
        }

        [Fact]
        public void ExpandToTempFile_PrefersTheTemplateFolderThenTheInstalledTemplates()
        {
            string dir = Path.Combine(Path.GetTempPath(), "EcoTemplates" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(dir);
            File.WriteAllText(Path.Combine(dir, "Site.css"), "/* $safeitemname$ */");
            string tempDir;
            try
            {
                using (TemplateExpander expander = new TemplateExpander(dir))
                {
                    string own = expander.ExpandToTempFile("Site.css", @"\Content\Site.css", null, Vars("safeitemname", "Site"));
                    Assert.Equal(Path.Combine(Path.Combine(expander.TempDir, "Content"), "Site.css"), own);
                    Assert.Equal("/* Site */", File.ReadAllText(own));

                    // Not in the folder: the shipped template under EcoInstallDir\Templates\VS.
                    string installed = expander.ExpandToTempFile("AssemblyInfo.cs", "AssemblyInfo.cs", Vars("$safeprojectname$", "Shop"), Vars());
                    Assert.Contains("[assembly: AssemblyTitle(\"Shop\")]", File.ReadAllText(installed));

                    Assert.Throws<FileNotFoundException>(() => expander.ExpandToTempFile("Missing.cs", "Missing.cs", null, Vars()));
                    tempDir = expander.TempDir;
                }
                Assert.False(Directory.Exists(tempDir));
            }
            finally
            {
                Directory.Delete(dir, true);
            }
        }
    }
}
