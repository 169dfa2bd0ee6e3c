// Example: the code model's three jobs as an editor or designer uses them.
//   mono CodeModelExample.exe <unit.pas> <line>:<column>
// 1. builds a CodeDom unit and writes it as source through PriraraCodeProvider;
// 2. parses the given unit with ParseTree.CodeDocument and lists its types and their members;
// 3. lists the completions at the caret (line and column counted from 1, as an editor shows them).
using System;
using System.CodeDom;
using System.CodeDom.Compiler;
using System.IO;
using System.Linq;
using System.Reflection;
using BranoMex.Prirara.CodeDom;

namespace CodeModelExample
{
  internal static class Program
  {
    private static int Main(string[] args)
    {
      int line = 0, column = 0;
      string[] caret = args.Length == 2 ? args[1].Split(':') : new string[0];
      if (caret.Length != 2 || !int.TryParse(caret[0], out line) || !int.TryParse(caret[1], out column))
      {
        Console.Error.WriteLine("usage: CodeModelExample <unit.pas> <line>:<column>");
        return 2;
      }
      if (!File.Exists(args[0]))
      {
        Console.Error.WriteLine("no such file: {0}", args[0]);
        return 2;
      }
      string[] lines = File.ReadAllLines(args[0]);
      if (line < 1 || line > lines.Length || column < 1 || column > lines[line - 1].Length + 1)
      {
        Console.Error.WriteLine("the caret {0}:{1} is outside {2} ({3} lines)", line, column, args[0], lines.Length);
        return 2;
      }

      Console.WriteLine("== A CodeDom unit written as source");
      new PriraraCodeProvider().GenerateCodeFromCompileUnit(CounterUnit(), Console.Out, new CodeGeneratorOptions { IndentString = "  " });

      var provider = new CodeCompletion.CodeCompletionProvider("Prirara", null);
      provider.RebuildAssemblies();   // the framework's types, for the unit's "uses System"
      ParseTree.CodeDocument document = provider.AddDocument(Path.GetFullPath(args[0]), false);
      document.ReadSource(0);
      document.Update();
      document.Close();
      Console.WriteLine("== Types and members of {0}", args[0]);
      foreach (ParseTree.CompilerMessage message in document.Unit.Messages)
        Console.WriteLine("  line {0}: {1}", message.Element == null ? 0 : message.Element.GetStartPoint().Line + 1, message.Message);
      foreach (CoreModel.TypeReference type in document.Items)
      {
        Console.WriteLine(type.FullName);
        CoreModel.MemberEntry[] members = null;
        type.GetMembers(ref members);
        foreach (CoreModel.MemberEntry member in members ?? new CoreModel.MemberEntry[0])
          Console.WriteLine("  {0} {1}", member.MemberType.ToString().ToLowerInvariant(), member.Name);
      }

      Console.WriteLine("== Completions at {0}:{1} ({2})", line, column, lines[line - 1].Trim());
      BranoMex.Prirara.CodeModel.IDEListItemCollection items;
      try
      {
        items = provider.GetCompletions(document, new ParseTree.SourcePosition(line - 1, column - 1));
      }
      catch (Exception e) when (e is Parsing.CompletionUnavailableException || e is Parsing.InvalidContextException)
      {
        // No list at this caret (a name being declared, a comment): the editor shows none.
        Console.WriteLine("no completion here");
        return 0;
      }
      Console.WriteLine(string.Join(", ", items.ToArray().Select(i => i.Name)));
      return 0;
    }

    /// <summary>namespace Demo: an enum Color and a class Counter with a field, a property and a method.</summary>
    private static CodeCompileUnit CounterUnit()
    {
      var color = new CodeTypeDeclaration("Color") { IsEnum = true, TypeAttributes = TypeAttributes.Public };
      foreach (string name in new[] { "Red", "Green", "Blue" })
        color.Members.Add(new CodeMemberField("Color", name));

      var counter = new CodeTypeDeclaration("Counter") { IsClass = true, TypeAttributes = TypeAttributes.Public };
      var count = new CodeFieldReferenceExpression(new CodeThisReferenceExpression(), "fCount");
      counter.Members.Add(new CodeMemberField("Int32", "fCount"));
      var property = new CodeMemberProperty { Name = "Count", Type = new CodeTypeReference("Int32"), Attributes = MemberAttributes.Public | MemberAttributes.Final, HasGet = true };
      property.GetStatements.Add(new CodeMethodReturnStatement(count));
      counter.Members.Add(property);
      var add = new CodeMemberMethod { Name = "Add", ReturnType = new CodeTypeReference("Int32"), Attributes = MemberAttributes.Public | MemberAttributes.Final };
      add.Parameters.Add(new CodeParameterDeclarationExpression("Int32", "aValue"));
      add.Statements.Add(new CodeAssignStatement(count, new CodeBinaryOperatorExpression(count, CodeBinaryOperatorType.Add, new CodeArgumentReferenceExpression("aValue"))));
      add.Statements.Add(new CodeConditionStatement(
        new CodeBinaryOperatorExpression(count, CodeBinaryOperatorType.GreaterThan, new CodePrimitiveExpression(100)),
        new CodeAssignStatement(count, new CodePrimitiveExpression(100))));
      add.Statements.Add(new CodeMethodReturnStatement(count));
      counter.Members.Add(add);

      var demo = new CodeNamespace("Demo");
      demo.Imports.Add(new CodeNamespaceImport("System"));
      demo.Types.Add(color);
      demo.Types.Add(counter);
      var unit = new CodeCompileUnit();
      unit.Namespaces.Add(demo);
      return unit;
    }
  }
}
