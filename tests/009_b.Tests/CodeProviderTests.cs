using System;
using System.CodeDom;
using System.CodeDom.Compiler;
using System.IO;
using System.Reflection;
using BranoMex.Prirara.CodeDom;
using Xunit;

namespace Tests009
{
  public class CodeProviderTests
  {
    private static string Generate(CodeNamespace aNamespace)
    {
      var lWriter = new StringWriter();
      new PriraraCodeProvider().GenerateCodeFromNamespace(aNamespace, lWriter, new CodeGeneratorOptions { IndentString = "  " });
      return lWriter.ToString().Replace("\r\n", "\n");
    }

    private static CodeNamespace CounterUnit()
    {
      var lType = new CodeTypeDeclaration("Counter") { IsClass = true, TypeAttributes = TypeAttributes.Public };
      lType.Members.Add(new CodeMemberField(typeof(int), "fCount"));
      var lMethod = new CodeMemberMethod { Name = "Add", ReturnType = new CodeTypeReference("Int32"), Attributes = MemberAttributes.Public | MemberAttributes.Final };
      lMethod.Parameters.Add(new CodeParameterDeclarationExpression("Int32", "aValue"));
      var lField = new CodeFieldReferenceExpression(new CodeThisReferenceExpression(), "fCount");
      lMethod.Statements.Add(new CodeAssignStatement(lField, new CodeBinaryOperatorExpression(lField, CodeBinaryOperatorType.Add, new CodeArgumentReferenceExpression("aValue"))));
      lMethod.Statements.Add(new CodeMethodReturnStatement(lField));
      lType.Members.Add(lMethod);
      var lNamespace = new CodeNamespace("Demo");
      lNamespace.Imports.Add(new CodeNamespaceImport("System"));
      lNamespace.Types.Add(lType);
      return lNamespace;
    }

    [Fact]
    public void ClassWithFieldAndMethodBecomesUnit()
    {
      Assert.Equal(
        "namespace Demo;\n\ninterface\n\nuses\n  System;\n\ntype\n" +
        "  Counter = public class\n  private\n    var fCount: System.Int32;\n  public\n    method Add(aValue: Int32): Int32;\n  end;\n\n" +
        "implementation\n\n{ Counter }\n\n" +
        "method Counter.Add(aValue: Int32): Int32;\nbegin\n  self.fCount := (self.fCount + aValue);\n  exit(self.fCount);\nend;\n\nend.\n",
        Generate(CounterUnit()));
    }
  
    [Fact]
    public void PropertyReadsFieldDirectlyAndWritesThroughSetter()
    {
      var lType = new CodeTypeDeclaration("Box") { IsClass = true };
      var lProperty = new CodeMemberProperty { Name = "Size", Type = new CodeTypeReference("Int32"), Attributes = MemberAttributes.Public | MemberAttributes.Final, HasGet = true, HasSet = true };
      lProperty.GetStatements.Add(new CodeMethodReturnStatement(new CodeFieldReferenceExpression(new CodeThisReferenceExpression(), "fSize")));
      lProperty.SetStatements.Add(new CodeMethodInvokeExpression(new CodeThisReferenceExpression(), "Resize", new CodePropertySetValueReferenceExpression()));
      lType.Members.Add(lProperty);
      var lNamespace = new CodeNamespace("Demo");
      lNamespace.Types.Add(lType);

      string lText = Generate(lNamespace);

      Assert.Contains("  private\n    method set_Size(aValue: Int32);\n  public\n    property Size: Int32 read fSize write set_Size;\n", lText);
      Assert.Contains("method Box.set_Size(aValue: Int32);\nbegin\n  self.Resize(aValue);\nend;\n", lText);
      Assert.DoesNotContain("get_Size", lText);
    }

    [Fact]
    public void StringLiteralDoublesQuotesAndEscapesControlCharacters()
    {
      var lWriter = new StringWriter();
      new PriraraCodeProvider().GenerateCodeFromExpression(new CodePrimitiveExpression("it's\nok"), lWriter, new CodeGeneratorOptions());
      Assert.Equal("'it''s'#10'ok'", lWriter.ToString());
      // A whole Double keeps a fraction: (7 / 2) would divide as integers.
      lWriter = new StringWriter();
      new PriraraCodeProvider().GenerateCodeFromExpression(new CodeBinaryOperatorExpression(new CodePrimitiveExpression(7), CodeBinaryOperatorType.Divide, new CodePrimitiveExpression(2.0)), lWriter, new CodeGeneratorOptions());
      Assert.Equal("(7 / 2.0)", lWriter.ToString());
    }

    [Fact]
    public void ConverterShowsAccessLevelsByName()
    {
      var lConverter = new PriraraCodeProvider().GetConverter(typeof(MemberAttributes));
      Assert.Equal("Protected or Assembly", lConverter.ConvertToString(MemberAttributes.FamilyOrAssembly));
      Assert.Equal(MemberAttributes.Family, lConverter.ConvertFromString("Protected"));
      Assert.Equal(5, lConverter.GetStandardValues().Count);
    }
  
    [Fact]
    public void ConstructorBodyHasVarBlockInheritedCallAndLoop()
    {
      var lType = new CodeTypeDeclaration("Worker") { IsClass = true };
      var lConstructor = new CodeConstructor { Attributes = MemberAttributes.Public };
      lConstructor.Parameters.Add(new CodeParameterDeclarationExpression("String", "aName"));
      lConstructor.BaseConstructorArgs.Add(new CodeArgumentReferenceExpression("aName"));
      lConstructor.Statements.Add(new CodeVariableDeclarationStatement("Int32", "i", new CodePrimitiveExpression(0)));
      var i = new CodeVariableReferenceExpression("i");
      lConstructor.Statements.Add(new CodeIterationStatement(
        new CodeAssignStatement(i, new CodePrimitiveExpression(0)),
        new CodeBinaryOperatorExpression(i, CodeBinaryOperatorType.LessThan, new CodePrimitiveExpression(3)),
        new CodeAssignStatement(i, new CodeBinaryOperatorExpression(i, CodeBinaryOperatorType.Add, new CodePrimitiveExpression(1))),
        new CodeExpressionStatement(new CodeMethodInvokeExpression(new CodeTypeReferenceExpression("Console"), "WriteLine", i)),
        // Variables declared in nested statements (an if in the loop, a try) stand in the var block too,
        // a name declared in both branches once.
        new CodeConditionStatement(new CodeBinaryOperatorExpression(i, CodeBinaryOperatorType.GreaterThan, new CodePrimitiveExpression(1)),
          new CodeStatement[] { new CodeVariableDeclarationStatement("String", "s", new CodePrimitiveExpression("many")) },
          new CodeStatement[] { new CodeVariableDeclarationStatement("String", "s", new CodePrimitiveExpression("few")) })));
      lConstructor.Statements.Add(new CodeTryCatchFinallyStatement(
        new CodeStatement[] { new CodeVariableDeclarationStatement("Int32", "n", i) }, new CodeCatchClause[0],
        new CodeStatement[] { new CodeAssignStatement(i, new CodePrimitiveExpression(0)) }));
      lType.Members.Add(lConstructor);
      var lNamespace = new CodeNamespace("Demo");
      lNamespace.Types.Add(lType);

      string lText = Generate(lNamespace);

      Assert.Contains("  public\n    constructor(aName: String);\n", lText);
      Assert.Contains(
        "constructor Worker(aName: String);\nvar\n  i: Int32;\n  s: String;\n  n: Int32;\nbegin\n  inherited constructor(aName);\n  i := 0;\n" +
        "  i := 0;\n  while (i < 3) do begin\n    Console.WriteLine(i);\n    if (i > 1) then begin\n      s := 'many';\n    end\n    else begin\n      s := 'few';\n    end;\n    i := (i + 1);\n  end;\n" +
        "  try\n    n := i;\n  finally\n    i := 0;\n  end;\nend;\n", lText);
    }

    [Fact]
    public void EnumsInterfacesAndKeywordNamesAreDeclared()
    {
      var lEnum = new CodeTypeDeclaration("Color") { IsEnum = true, TypeAttributes = TypeAttributes.Public };
      lEnum.Members.Add(new CodeMemberField("Color", "Red"));
      lEnum.Members.Add(new CodeMemberField("Color", "Green") { InitExpression = new CodePrimitiveExpression(5) });
      var lInterface = new CodeTypeDeclaration("IShape") { IsInterface = true };
      lInterface.Members.Add(new CodeMemberMethod { Name = "Area", ReturnType = new CodeTypeReference("Double"), Attributes = MemberAttributes.Public });
      var lClass = new CodeTypeDeclaration("Square") { IsClass = true };
      lClass.BaseTypes.Add("IShape");
      lClass.Members.Add(new CodeMemberField("Double", "end") { Attributes = MemberAttributes.Private });
      var lNamespace = new CodeNamespace("Demo");
      lNamespace.Types.Add(lEnum);
      lNamespace.Types.Add(lInterface);
      lNamespace.Types.Add(lClass);

      string lText = Generate(lNamespace);

      Assert.Contains("  Color = public enum (Red, Green = 5);\n\n  IShape", lText);
      Assert.Contains("  IShape = public interface\n    method Area: Double;\n  end;\n", lText);
      Assert.Contains("  Square = public class(IShape)\n  private\n    var &end: Double;\n  end;\n", lText);
      Assert.DoesNotContain("{ IShape }", lText);
    }

    [Fact]
    public void GotoIsRefused()
    {
      var lMethod = new CodeMemberMethod { Name = "Jump" };
      lMethod.Statements.Add(new CodeGotoStatement("there"));
      var lType = new CodeTypeDeclaration("Jumper") { IsClass = true };
      lType.Members.Add(lMethod);
      var lNamespace = new CodeNamespace("Demo");
      lNamespace.Types.Add(lType);

      Assert.Throws<NotSupportedException>(() => Generate(lNamespace));
    }
  }
}
