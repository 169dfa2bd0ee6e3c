using System;
using System.IO;
using System.Linq;
using VsHost;
using Xunit;

namespace BranoMex.Prirara.VisualStudio.Tests
{
	/// <summary>
	/// The language loaded in the Visual Studio stand-in with a project of the two sample files
	/// (copied to a fresh folder), once for the project jobs' tests; each test runs one job as
	/// "VsHost.exe language Orders.pas Customers.pas Job" does and reads what it printed.
	/// </summary>
	public sealed class ProjectSession : IDisposable
	{
		public readonly string Folder = Path.Combine(Path.GetTempPath(), "PriraraProject" + Guid.NewGuid().ToString("N"));
		// The process's one session (the editor tests' LanguageHost, in the same collection).
		readonly LanguageHost host = new LanguageHost();
		readonly StringWriter output;
		readonly LanguageSession session;

		public ProjectSession()
		{
			Directory.CreateDirectory(Folder);
			output = host.Output;
			session = host.Session;
			foreach (string name in new[] { "Orders.pas", "Customers.pas" })
			{
				File.Copy(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Samples", name), Path.Combine(Folder, name));
				session.Open(Path.Combine(Folder, name));
			}
		}

		public void Dispose()
		{
			host.Dispose();
		}

		public string Run(Action<LanguageSession> job)
		{
			output.GetStringBuilder().Clear();
			job(session);
			return output.ToString();
		}
	}

	[Collection("Language")]
	public class ProjectJobsTests
	{
		readonly ProjectSession project;

		public ProjectJobsTests(ProjectSession project)
		{
			this.project = project;
		}

		[Fact]
		public void ProjectInformationHoldsEachFilesTypesAndTheCompilerAnswers()
		{
			string printed = project.Run(LanguageJobs.Project);
			Assert.Contains("Orders.pas: namespace Shop, types Shop.TOrder, Shop.EOrderError, Shop.TOrderLine", printed);
			Assert.Contains("Customers.pas: namespace Shop, types Shop.TCustomer", printed);
			Assert.Contains("compiler VSPriraraCompiler: debug launch enabled", printed);
			Assert.Contains("build actions: Compile, EmbeddedResource, Content, None", printed);
			// Removing a file the project's parse does not hold (a resource file) leaves the parsed files as they are.
			project.Run(session => LanguageJobs.ProjectOf(session).Info.RemoveFile(Path.Combine(project.Folder, "Strings.resx")));
			Assert.Contains("Orders.pas: namespace Shop", project.Run(LanguageJobs.Project));
		}

		[Fact]
		public void CodeModelListsTheClassAndANestedClassAddedThroughItLandsInTheBuffer()
		{
			string printed = project.Run(LanguageJobs.CodeModel);
			Assert.Contains("vsCMElementNamespace Shop", printed);
			Assert.Contains("vsCMElementClass TOrder", printed);
			Assert.Contains("vsCMElementVariable fTotal", printed);
			Assert.Contains("vsCMElementFunction Add", printed);
			// An event is named as declared (event Changed: EventHandler).
			Assert.Contains("vsCMElementEvent Changed", printed);
			Assert.Contains("TLine nested in TOrder = public class", printed);
			// AddClass gives the caller the new class's element, found in the parse of the edited text.
			Assert.Contains("added class TLine nested in TOrder (Shop.TLine);", printed);

			// A method's parameter element is named as declared (Add(amount: Integer)).
			project.Run(session =>
			{
				string file = session.Editors[0].Buffer.FileName;
				HostLanguageProject languageProject = LanguageJobs.ProjectOf(session);
				EnvDTE.FileCodeModel model = languageProject.Files[file].GetFileCodeModel(languageProject.Automation.Items.Items.First(i => i.Path == file).Proxy);
				EnvDTE.CodeClass order = ((EnvDTE.CodeNamespace)model.CodeElements.Item(1)).Members.Cast<EnvDTE.CodeElement>().OfType<EnvDTE.CodeClass>().First(c => c.Name == "TOrder");
				EnvDTE.CodeFunction add = order.Members.Cast<EnvDTE.CodeElement>().OfType<EnvDTE.CodeFunction>().First(f => f.Name == "Add");
				Assert.Equal("amount", add.Parameters.Cast<EnvDTE.CodeElement>().Single().Name);
				// An ordinary class is not shared (static); a method of the implementation section is named by its header, not by the file.
				Assert.False(((EnvDTE80.CodeClass2)order).IsShared);
				Assert.Equal("TOrder.Add", ((BranoMex.Prirara.VisualStudio.Language.FileCodeModel)model).ImplementationSection.Children.Item(1).Name);
				// In a generic class (Box<T>) the nested class names it as written, not by its compiled name (Box`1); the buffer is then put back.
				HostTextBuffer buffer = session.Editors[0].Buffer;
				ParseTree.CodeDocument document = languageProject.Info.Project.Files[file];
				string text = buffer.Text;
				buffer.Replace(5, 0, 5, 0, "  Box<T> = public class\n  end;\n");
				document.Text = buffer.Text;
				_ = document.ParsedUnit;
				model = languageProject.Files[file].GetFileCodeModel(languageProject.Automation.Items.Items.First(i => i.Path == file).Proxy);
				((EnvDTE.CodeNamespace)model.CodeElements.Item(1)).Members.Cast<EnvDTE.CodeElement>().OfType<EnvDTE.CodeClass>().First(c => c.Name.StartsWith("Box")).AddClass("TPart", -1, null, null, EnvDTE.vsCMAccess.vsCMAccessPublic);
				Assert.Contains(buffer.Lines, l => l.Trim() == "TPart nested in Box<T> = public class");
				buffer.Replace(0, 0, buffer.Lines.Count - 1, buffer.Lines[buffer.Lines.Count - 1].Length, text);
				document.Text = text;
				_ = document.ParsedUnit;
				// A class's attributes start at its first attribute; making a class partial twice writes one keyword.
				buffer.Replace(5, 0, 5, 0, "  [Serializable]\n  [Obsolete]\n  TNote = public class\n  end;\n");
				document.Text = buffer.Text;
				_ = document.ParsedUnit;
				model = languageProject.Files[file].GetFileCodeModel(languageProject.Automation.Items.Items.First(i => i.Path == file).Proxy);
				EnvDTE80.CodeClass2 note = ((EnvDTE.CodeNamespace)model.CodeElements.Item(1)).Members.Cast<EnvDTE.CodeElement>().OfType<EnvDTE80.CodeClass2>().First(c => c.Name == "TNote");
				Assert.Equal(6, note.GetStartPoint(EnvDTE.vsCMPart.vsCMPartAttributes).Line);
				note.ClassKind = EnvDTE80.vsCMClassKind.vsCMClassKindPartialClass;
				note.DataTypeKind = EnvDTE80.vsCMDataTypeKind.vsCMDataTypeKindPartial;
				Assert.Equal("TNote = public partial class", buffer.Lines[7].Trim());
				buffer.Replace(0, 0, buffer.Lines.Count - 1, buffer.Lines[buffer.Lines.Count - 1].Length, text);
				document.Text = text;
				_ = document.ParsedUnit;
			});
		}

		[Fact]
		public void DesignerParsesTheClassAndWritesAFieldBackThroughTheUnitBuilder()
		{
			string printed = project.Run(LanguageJobs.Designer);
			// Orders.pas declares TOrder forward ("TOrder = class;"), EOrderError with no body and the record TOrderLine before TOrder's full declaration, which the parse and the write-back take.
			Assert.Contains("designer parse: Shop.TOrder: field fTotal, method Add", printed);
			Assert.Contains("through BufferUtil", printed);
			// The private field goes into the private section, on the line after its keyword, indented as its fields.
			Assert.Matches(@"\d+:   private\r?\n *\d+:     button1: System\.Windows\.Forms\.Button;\r?\n *\d+:     fTotal: Integer;", printed);
		}

		// Mono stops every page in its constructor: the shell's dialog font does not become a Font.
		[Fact]
		public void PagesStopAtTheDialogFontOnMono()
		{
			string printed = project.Run(LanguageJobs.PropertyPages) + project.Run(LanguageJobs.OptionsPages);
			Assert.Contains("property page ConfigBuildProperties: stopped by Mono: Font.FromLogFont", printed);
			Assert.Contains("options page OutliningOptionsPage: stopped by Mono: Font.FromLogFont", printed);
		}

		[Fact]
		public void PageCodeGetsTheLanguagesContainedLanguage()
		{
			string printed = project.Run(LanguageJobs.Page);
			Assert.Contains("code provider \"Prirara\", .pas compilable: yes", printed);
			Assert.Contains("contained language ContainedLanguage, language service the language's", printed);
		}

		[Fact]
		public void CustomToolWritesTheResourceClassThroughTheLanguagesCodeProvider()
		{
			string printed = project.Run(LanguageJobs.CustomTool);
			Assert.Contains("custom tool ResXFileCodeGenerator on Strings.resx wrote Strings.Designer.pas:", printed);
			Assert.Contains("class property Greeting: System.String read get_Greeting;", printed);
			// A static property's getter is a class method; the variable its if declares stands in its var section.
			Assert.Matches(@"class method Strings.get_ResourceManager: System.Resources.ResourceManager;\r?\n\s+var\r?\n\s+temp: System.Resources.ResourceManager;", printed);
			// The resource class goes into the project's namespace (its default namespace, the project's name here).
			Assert.Contains("    namespace Project;", printed);
		}

		// The generator hears of the parse of a project file no code window shows (no outlining banner check).
		[Fact]
		public void CommentTasksOfAProjectFileReachTheTaskList()
		{
			string printed = project.Run(LanguageJobs.CommentTasks);
			Assert.Contains("TODO: keep the notes", printed);
			Assert.Contains("HACK: one line", printed);
			Assert.Contains("TODO: show the text", printed);
		}

		[Fact]
		public void ItemWizardAddsTheTemplatesItemToTheProject()
		{
			string printed = project.Run(LanguageJobs.Wizard);
			// The parameter without '=' (the mistake) is passed over: only the template's item is added.
			// (Strings.resx is there when the custom tool's test ran first.)
			Assert.Matches(@"parameters file=Class.pas, reference: the project has Orders.pas, Customers.pas(, Strings.resx)?, Invoice.pas\r?\n", printed);
			Assert.True(File.Exists(Path.Combine(project.Folder, "Invoice.pas")));

			// A template line with two named GUID tags gets a GUID for each, and the text between them stays.
			string template = Path.Combine(project.Folder, "Ids.template.pas");
			File.WriteAllText(template, "const A = '%GUID:First%'; B = '%GUIDNB:Second%';");
			string[] actions;
			string import, flavor, action;
			Assert.True(new BranoMex.Prirara.VisualStudio.Utilities.ProjectGenerator().GenerateFile(template, Path.Combine(project.Folder, "Ids.pas"), "Shop", "Shop", false, null, "Project", "Project", out actions, out import, out flavor, out action));
			Assert.Matches(@"^const A = '\{[0-9a-f-]{36}\}'; B = '[0-9a-f-]{36}';$", File.ReadAllText(Path.Combine(project.Folder, "Ids.pas")));
		}
	}
}
