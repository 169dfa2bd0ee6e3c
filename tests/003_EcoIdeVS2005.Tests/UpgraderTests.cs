using System;
using System.IO;
using System.Windows.Forms;
using Eco.Handles.Design;
using VsHost;
using Xunit;

namespace Eco.Ide.VS2005.Tests
{
    /// <summary>
    /// Opening a solution whose project still references the ECO 4 assemblies: the package offers
    /// to upgrade it.
    /// </summary>
    [Collection("Display")]
    public class UpgraderTests : IDisposable
    {
        const string EcoToken = "46A833BE9E90DE8C";
        readonly string dir = Path.Combine(Path.GetTempPath(), "EcoUpgradeTest" + Guid.NewGuid().ToString("N"));
        readonly HostDte host = LoadedHost.Get();
        readonly HostProject project;

        public UpgraderTests()
        {
            host.Solution.Close(false);
            host.Solution.FileName = Path.Combine(dir, "Shop.sln");
            Directory.CreateDirectory(dir);
            string template = Path.Combine(dir, "Template.csproj");
            File.WriteAllText(template, "<Project />");
            host.Solution.Proxy.AddFromTemplate(template, Path.Combine(dir, "Shop"), "Shop", false);
            project = host.Solution.Find("Shop");
            project.Properties.Values["TargetFramework"] = 0x00020000;
            project.References.AddRange(new[] { "System", "Eco.Core", "Eco.Persistence.Xml", "Eco.Handles" });
            project.PublicKeyTokens["System"] = "B77A5C561934E089";
            project.PublicKeyTokens["Eco.Handles"] = EcoToken;
            AddFile("ShopPMP.cs", "(PersistenceMapper as PersistenceMapperDb).CreateDataBaseSchema(typeSystem, config);");
            AddFile("Web.config", "<add assembly=\"Eco.Handles, Version=4.0.0.0, Culture=neutral, PublicKeyToken=46a833be9e90de8c\"/>");
        }

        public void Dispose()
        {
            using (Microsoft.Win32.RegistryKey key = EcoRegistry.GetEcoUserKey())
                key.DeleteValue(host.Solution.FileName, false);
            host.Solution.Close(false);
            Directory.Delete(dir, true);
        }

        void AddFile(string name, string text)
        {
            string file = Path.Combine(dir, name);
            File.WriteAllText(file, text);
            project.Proxy.ProjectItems.AddFromFileCopy(file);
        }

        string OpenText(string item)
        {
            return ((HostDocument)StandIn.ModelOf(project.FindItem(item).get_Document())).Text.ToString();
        }

        [Fact]
        public void Yes_ReplacesTheReferencesRetargetsAndEditsTheMapperAndWebConfig()
        {
            using (HostUser user = new HostUser(form => DialogResult.Yes))
            {
                host.Events.RaiseOpened();
                Assert.Equal(2, user.Seen.Count);
            }

            Assert.Equal(new[] { "System", "Eco.Handles.dll", "Eco.LinqExtender.dll" }, project.References);
            Assert.Equal(0x00030005, project.Properties.Values["TargetFramework"]);
            Assert.Equal("(PersistenceMapper as PersistenceMapperDb).CreateDatabaseSchema(typeSystem, config);", OpenText("ShopPMP.cs"));
            Assert.Equal("<add assembly=\"Eco.Handles, Version=5.0.0.0, Culture=neutral, PublicKeyToken=46a833be9e90de8c\"/>", OpenText("Web.config"));
        }

        [Fact]
        public void NoAndDontAskAgain_IsRememberedForTheSolution()
        {
            using (HostUser user = new HostUser(form => DialogResult.No))
            {
                host.Events.RaiseOpened();
                Assert.Equal(2, user.Seen.Count);
                using (Microsoft.Win32.RegistryKey key = EcoRegistry.GetEcoUserKey())
                    Assert.Equal("ignoreupgrade", key.GetValue(host.Solution.FileName));

                host.Events.RaiseOpened();
                Assert.Equal(2, user.Seen.Count);
            }
            Assert.Equal(new[] { "System", "Eco.Core", "Eco.Persistence.Xml", "Eco.Handles" }, project.References);
        }
    }
}
