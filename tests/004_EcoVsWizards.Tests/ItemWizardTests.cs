using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using System.Xml.Linq;
using VsHost;
using Xunit;

namespace Eco.VsWizards.Tests
{
    /// <summary>
    /// The item wizards, run by the host's template engine into a project of the stand-in. The
    /// WinForm, web form and MVC controller wizards and PMPWizard.RunStarted look the object-space
    /// types up through the shell's DynamicTypeService, which needs WPF and cannot run on Mono.
    /// </summary>
    [Collection("Display")]
    public class ItemWizardTests : IDisposable
    {
        readonly string outDir = Path.Combine(Path.GetTempPath(), "EcoItemTest" + Guid.NewGuid().ToString("N"));
        readonly HostProject project;

        public ItemWizardTests()
        {
            HostDte host = new HostDte();
            Directory.CreateDirectory(outDir);
            project = new HostProject(host, "Shop", Path.Combine(outDir, "Shop.csproj"));
            host.Solution.Projects.Add(project);
        }

        public void Dispose()
        {
            Directory.Delete(outDir, true);
        }

        static string Template(string name)
        {
            return Path.Combine(TemplateEngine.TemplateDir, name);
        }

        string Text(string file)
        {
            return File.ReadAllText(Path.Combine(outDir, file));
        }

        [Fact]
        public void NewModel_NestsPackageAndDiagramUnderTheModel()
        {
            TemplateEngine.RunItemWizard(TemplateEngine.CreateWizard(Template("EcoModelItem.vstemplate")), project, Template("EcoModelItem.vstemplate"), "Orders.ecomdl",
                new Dictionary<string, string>(), form => DialogResult.OK);

            HostItem model = project.Items.Items.Single();
            Assert.Equal("Orders.ecomdl", model.Name);
            List<string> children = model.Children.Items.Select(i => i.Name).ToList();
            Assert.Equal("Package1.ecopkg", children[0]);
            // The diagram is named by a fresh id and belongs to the package of this run.
            XElement package = XElement.Parse(Text("Package1.ecopkg"));
            XElement diagram = XElement.Parse(Text(children[1]));
            Assert.Equal((string)diagram.Attribute("Id") + ".ecodiag", children[1]);
            Assert.Equal((string)package.Attribute("Id"), (string)diagram.Attribute("Package"));
            Assert.True(Guid.TryParse((string)package.Attribute("Id"), out _));
            Assert.Equal((string)package.Attribute("Id"), (string)XElement.Parse(Text("Orders.ecomdl")).Element("Package").Attribute("Id"));
        }

        [Fact]
        public void ObjectSpace_IsExpandedToShareItsPersistenceMapperAndRemindsTheUser()
        {
            int told = 0;
            TemplateEngine.RunItemWizard(TemplateEngine.CreateWizard(Template("EcoSpaceItem.vstemplate")), project, Template("EcoSpaceItem.vstemplate"), "OrdersSpace.cs",
                new Dictionary<string, string>(), form => { told++; return DialogResult.OK; });

            Assert.Equal(new[] { "OrdersSpace.cs", "OrdersSpace.Designer.cs" }, project.Files());
            string designer = Text("OrdersSpace.Designer.cs");
            Assert.Contains("namespace Shop", designer);
            Assert.Contains("this.PersistenceMapper = new Eco.Persistence.PersistenceMapperSharer();", designer);
            Assert.DoesNotContain("PersistenceMapperClient", designer);
            Assert.DoesNotContain("[%", designer + Text("OrdersSpace.cs"));
            Assert.DoesNotContain("$", designer + Text("OrdersSpace.cs"));
            Assert.Contains("public partial class OrdersSpace : DefaultEcoSpace", Text("OrdersSpace.cs"));
            // The reminder to configure the sharer is shown once the item is made.
            Assert.Equal(1, told);
        }

        [Fact]
        public void PersistenceMapperProvider_IsExpandedForXmlWithTheChosenObjectSpace()
        {
            // The engine's item step after RunStarted, with the object space the user picked there.
            Dictionary<string, string> replacements = new Dictionary<string, string>();
            TemplateEngine.NameItem(project, "OrdersPMP.cs", replacements);
            replacements["$FullEcoSpaceTypeName$"] = "Shop.OrdersSpace";
            TemplateEngine.AddItems(TemplateEngine.CreateWizard(Template("PersistenceMapperProviderItem.vstemplate")), project, Template("PersistenceMapperProviderItem.vstemplate"), replacements);

            string designer = Text("OrdersPMP.Designer.cs");
            Assert.Contains("new Eco.Persistence.PersistenceMapperXml()", designer);
            Assert.Contains("FileName = \"OrdersPMP.xml\"", designer);
            Assert.Contains("this.EcoSpaceTypeName = \"Shop.OrdersSpace\";", designer);
            Assert.DoesNotContain("SqlServer", designer);
            Assert.DoesNotContain("[%", designer);
        }
    }
}
