using System.CodeDom;
using System.IO;
using Xunit;

namespace DesignTime.Tests
{
  // The design-time provider's job for the form designer: its parser gives the CodeDom of the
  // form class of the parsed document (namespace, class, fields, methods with their parameters).
  public class DesignTimeParserTests
  {
    private const string Source =
      "namespace Demo;\n\ninterface\n\ntype\n" +
      "  TForm1 = public class\n" +
      "  private\n" +
      "    button1, button2: Button;\n" +
      "    method InitializeComponent;\n" +
      "    method button1_Click(sender: Object; e: EventArgs);\n" +
      "  end;\n\nimplementation\n\n" +
      "method TForm1.InitializeComponent;\nbegin\nend;\n\n" +
      "method TForm1.button1_Click(sender: Object; e: EventArgs);\nbegin\nend;\n\nend.\n";

    [Fact]
    public void ParserGivesTheFormClassWithItsFieldsAndMethods()
    {
      var provider = new CodeCompletion.CodeCompletionProvider("Pascal", null);
      ParseTree.CodeDocument document = provider.AddDocument("Form1.pas", false);
      document.Text = Source;
      Assert.True(System.Threading.Tasks.Task.Run(() => document.Update()).Wait(20000), "the parse did not end");

      var codeProvider = new DesignTimeCodeProvider(document, null);
      CodeCompileUnit unit = codeProvider.CreateParser().Parse(new StringReader(Source));

      Assert.Equal("Demo", unit.Namespaces[0].Name);
      CodeTypeDeclaration form = unit.Namespaces[0].Types[0];
      Assert.Equal("TForm1", form.Name);
      Assert.Equal(4, form.Members.Count);
      Assert.Equal("button1", form.Members[0].Name);
      Assert.Equal("button2", form.Members[1].Name);
      Assert.Equal("Button", ((CodeMemberField)form.Members[1]).Type.BaseType);
      var click = (CodeMemberMethod)form.Members[3];
      Assert.Equal("button1_Click", click.Name);
      Assert.Equal(2, click.Parameters.Count);
      Assert.Equal("e", click.Parameters[1].Name);
      Assert.Equal("EventArgs", click.Parameters[1].Type.BaseType);
    }
  }
}
