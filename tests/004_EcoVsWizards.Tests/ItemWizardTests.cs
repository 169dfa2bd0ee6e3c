using System;
using System.CodeDom.Compiler;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using System.Xml.Linq;
using Eco.UmlCodeAttributes;
using Microsoft.CSharp;
using Microsoft.VisualStudio.TemplateWizard;
using VsHost;
using Xunit;

namespace Eco.VsWizards.Tests
{
    /// <summary>
    /// The item wizards, run by the host's template engine into a project of the stand-in. The
    /// WinForm, web form, MVC controller and PMP wizards look the object-space types up through the
    /// shell's DynamicTypeService in the assemblies the project references.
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

        /// <summary>
        /// The project references an assembly built from source: public [EcoSpace] classes named
        /// spaces, and beside them a non-public one and a public class without the attribute.
        /// </summary>
        void ReferenceObjectSpaces(params string[] spaces)
        {
            string source = "namespace Shop.Spaces { [Eco.UmlCodeAttributes.EcoSpace] class HiddenSpace {} public class Customer {}";
            foreach (string space in spaces)
                source += " [Eco.UmlCodeAttributes.EcoSpace] public class " + space + " {}";
            // Each build has a name of its own, since an assembly name is loaded once per process.
            CompilerParameters parameters = new CompilerParameters(new[] { typeof(EcoSpaceAttribute).Assembly.Location },
                Path.Combine(outDir, "Spaces" + Guid.NewGuid().ToString("N") + ".dll"));
            CompilerResults built = new CSharpCodeProvider().CompileAssemblyFromSource(parameters, source + " }");
            Assert.Empty(built.Errors);
            string name = Path.GetFileNameWithoutExtension(built.PathToAssembly);
            project.References.Add(name);
            project.ReferencePaths[name] = built.PathToAssembly;
        }

        [Theory]
        [InlineData("EcoWinFormItem.vstemplate", "MainForm.cs", "MainForm.cs MainForm.Designer.cs")]
        [InlineData("EcoWebFormItem.vstemplate", "Orders.aspx", "Orders.aspx Orders.aspx.cs Orders.aspx.designer.cs")]
        [InlineData("EcoMvcControllerItem.vstemplate", "OrdersController.cs", "OrdersController.cs")]
        public void ItemWizards_AddTheirItemForTheOneObjectSpaceOfTheReferences(string template, string fileName, string files)
        {
            ReferenceObjectSpaces("OrdersSpace");
            Dictionary<string, string> replacements = new Dictionary<string, string>();
            int dialogs = 0;
            TemplateEngine.RunItemWizard(TemplateEngine.CreateWizard(Template(template)), project, Template(template), fileName,
                replacements, form => { dialogs++; return DialogResult.OK; });

            Assert.Equal(files.Split(' '), project.Files());
            // One object space: taken without asking the user.
            Assert.Equal(0, dialogs);
            Assert.Equal("Shop.Spaces.OrdersSpace", replacements["$FullEcoSpaceTypeName$"]);
            Assert.DoesNotContain("$", string.Concat(project.Files().Select(Text)));
            // The class is named by the item.
            Assert.Contains("class " + Path.GetFileNameWithoutExtension(fileName) + " : ", string.Concat(project.Files().Select(Text)));
            // The code holds an object space of the type the wizard found.
            Assert.Contains("= new Shop.Spaces.OrdersSpace();", string.Concat(project.Files().Select(Text)));
        }

        [Fact]
        public void TypePicker_ListsThePublicObjectSpacesAndTheFormUsesThePickedOne()
        {
            ReferenceObjectSpaces("OrdersSpace", "StockSpace");
            List<string> listed = null;
            TemplateEngine.RunItemWizard(TemplateEngine.CreateWizard(Template("EcoWinFormItem.vstemplate")), project, Template("EcoWinFormItem.vstemplate"), "MainForm.cs",
                new Dictionary<string, string>(), form =>
                {
                    ComboBox types = form.Controls.OfType<ComboBox>().Single();
                    listed = types.Items.Cast<string>().ToList();
                    types.SelectedIndex = 1;
                    return DialogResult.OK;
                });

            Assert.Equal(new[] { "Shop.Spaces.OrdersSpace", "Shop.Spaces.StockSpace" }, listed);
            Assert.Contains("private readonly Shop.Spaces.StockSpace ecoSpace = new Shop.Spaces.StockSpace();", Text("MainForm.cs"));
        }

        [Fact]
        public void TypePicker_Cancelled_AddsNoItem()
        {
            ReferenceObjectSpaces("OrdersSpace", "StockSpace");
            Assert.Throws<WizardCancelledException>(() =>
                TemplateEngine.RunItemWizard(TemplateEngine.CreateWizard(Template("EcoMvcControllerItem.vstemplate")), project, Template("EcoMvcControllerItem.vstemplate"), "EcoController.cs",
                    new Dictionary<string, string>(), form => DialogResult.Cancel));
            Assert.Empty(project.Files());
            Assert.False(File.Exists(Path.Combine(outDir, "EcoController.cs")));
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
            Assert.DoesNotContain("$", Text("Orders.ecomdl") + Text("Package1.ecopkg") + Text(children[1]));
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
        public void PersistenceMapperProvider_IsExpandedForXmlWithTheProjectsObjectSpace()
        {
            ReferenceObjectSpaces("OrdersSpace");
            TemplateEngine.RunItemWizard(TemplateEngine.CreateWizard(Template("PersistenceMapperProviderItem.vstemplate")), project, Template("PersistenceMapperProviderItem.vstemplate"), "OrdersPMP.cs",
                new Dictionary<string, string>(), form => DialogResult.OK);

            string designer = Text("OrdersPMP.Designer.cs");
            Assert.Contains("new Eco.Persistence.PersistenceMapperXml()", designer);
            Assert.Contains("FileName = \"OrdersPMP.xml\"", designer);
            Assert.Contains("this.EcoSpaceTypeName = \"Shop.Spaces.OrdersSpace\";", designer);
            Assert.DoesNotContain("SqlServer", designer);
            Assert.DoesNotContain("[%", designer);
        }
    }
}
