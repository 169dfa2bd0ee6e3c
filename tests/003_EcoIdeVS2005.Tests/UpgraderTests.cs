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
        string solutionFile;
        HostProject project;

        public void Dispose()
        {
            using (Microsoft.Win32.RegistryKey key = EcoRegistry.GetEcoUserKey())
                key.DeleteValue(solutionFile, false);
            PackageHost.Run((host, package) => { host.Solution.Close(false); return 0; });
            Directory.Delete(dir, true);
        }

        /// <summary>Makes the host's solution one ECO 4 project with a mapper provider and a Web.config.</summary>
        void MakeEco4Solution(HostDte host)
        {
            host.Solution.Close(false);
            host.Solution.FileName = solutionFile = Path.Combine(dir, "Shop.sln");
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
            int dialogs = PackageHost.Run((host, package) =>
            {
                MakeEco4Solution(host);
                using (HostUser user = new HostUser(form => DialogResult.Yes))
                {
                    host.Events.RaiseOpened();
                    return user.Seen.Count;
                }
            });

            Assert.Equal(2, dialogs);
            Assert.Equal(new[] { "System", "Eco.Handles.dll", "Eco.LinqExtender.dll" }, project.References);
            Assert.Equal(0x00030005, project.Properties.Values["TargetFramework"]);
            Assert.Equal("(PersistenceMapper as PersistenceMapperDb).CreateDatabaseSchema(typeSystem, config);", OpenText("ShopPMP.cs"));
            Assert.Equal("<add assembly=\"Eco.Handles, Version=5.0.0.0, Culture=neutral, PublicKeyToken=46a833be9e90de8c\"/>", OpenText("Web.config"));
        }

        [Fact]
        public void NoAndDontAskAgain_IsRememberedForTheSolution()
        {
            Tuple<int, object, int> seen = PackageHost.Run((host, package) =>
            {
                MakeEco4Solution(host);
                using (HostUser user = new HostUser(form => DialogResult.No))
                {
                    host.Events.RaiseOpened();
                    int first = user.Seen.Count;
                    object ignore;
                    using (Microsoft.Win32.RegistryKey key = EcoRegistry.GetEcoUserKey())
                        ignore = key.GetValue(solutionFile);
                    host.Events.RaiseOpened();
                    return Tuple.Create(first, ignore, user.Seen.Count);
                }
            });

            Assert.Equal(Tuple.Create(2, (object)"ignoreupgrade", 2), seen);
            Assert.Equal(new[] { "System", "Eco.Core", "Eco.Persistence.Xml", "Eco.Handles" }, project.References);
        }
    }
}
