namespace Compilation
{
  using System;
  using System.CodeDom;
  using System.Collections.Generic;
  using System.CodeDom.Compiler;
  using System.Globalization;
  using System.IO;
  using System.Reflection;
  using System.Text;
  using System.Text.RegularExpressions;

  /// <summary>
  /// The generator PriraraCodeProvider hands out: writes a CodeDom tree as Pascal-style source,
  /// one unit per namespace ("namespace N;", an interface part with the uses clause and the type
  /// declarations, an implementation part with the method bodies, "end."). It follows the layout
  /// of BranoMex.Prirara.CodeModel.PriraraCodeGenerator, which is the debug dumper of the same tree.
  /// Besides the ICodeGenerator calls, the form designer sets Writer and asks for single
  /// declarations (GenerateMethodParts, GenerateConstructorParts) or implementations
  /// (GenerateMethod, GenerateConstructor).
  /// </summary>
  public class PriraraCodeGenerator : CodeCompiler
  {
    private static readonly string[] fKeywords =
    {
      "AND", "ARRAY", "AS", "BEGIN", "BREAK", "CASE", "CLASS", "CONST", "CONSTRUCTOR", "CONTINUE",
      "DIV", "DO", "DOWNTO", "ELSE", "END", "EVENT", "EXCEPT", "EXIT", "FINALLY", "FOR", "FUNCTION",
      "IF", "IMPLEMENTATION", "IN", "INHERITED", "INTERFACE", "IS", "METHOD", "MOD", "NAMESPACE",
      "NEW", "NIL", "NOT", "OF", "ON", "OR", "OUT", "PROCEDURE", "PROPERTY", "RAISE", "RECORD",
      "REPEAT", "SELF", "SET", "SHL", "SHR", "THEN", "TO", "TRY", "TYPE", "UNTIL", "USES", "VAR",
      "WHILE", "WITH", "XOR"
    };

    private IndentedTextWriter fWriter;
    private CodeTypeDeclaration fCurrentType;

    /// <summary>
    /// Target of the single-declaration calls made outside an ICodeGenerator call.
    /// </summary>
    public TextWriter Writer
    {
      get { return Output; }
      set { fWriter = value == null ? null : new IndentedTextWriter(value, "  "); }
    }

    protected new IndentedTextWriter Output
    {
      get { return fWriter ?? base.Output as IndentedTextWriter; }
    }

    protected new int Indent
    {
      get { return Output.Indent; }
      set { Output.Indent = value; }
    }

    /// <summary>
    /// The command-line compiler (BranoMex.Prirara.Commandline.Program in 010's assembly).
    /// </summary>
    protected override string CompilerName { get { return "BranoMex.Prirara.Compiler.exe"; } }

    protected override string FileExtension { get { return "pas"; } }

    protected override string NullToken { get { return "nil"; } }

    /// <summary>
    /// The switches of the command-line compiler: /out, /type, /ref and the caller's own options;
    /// the source files follow.
    /// </summary>
    protected override string CmdArgsFromParameters(CompilerParameters options)
    {
      var lArgs = new StringBuilder();
      if (!string.IsNullOrEmpty(options.OutputAssembly))
        lArgs.Append("\"/out:").Append(options.OutputAssembly).Append("\" ");
      lArgs.Append(options.GenerateExecutable ? "/type:exe " : "/type:library ");
      if (options.ReferencedAssemblies.Count > 0)
      {
        var lReferences = new string[options.ReferencedAssemblies.Count];
        options.ReferencedAssemblies.CopyTo(lReferences, 0);
        lArgs.Append("\"/ref:").Append(string.Join(";", lReferences)).Append("\" ");
      }
      if (!string.IsNullOrEmpty(options.CompilerOptions))
        lArgs.Append(options.CompilerOptions).Append(' ');
      return lArgs.ToString();
    }

    /// <summary>
    /// The compiler prints each message as "File.pas(12) : Error : (CE48) text".
    /// </summary>
    protected override void ProcessCompilerOutputLine(CompilerResults results, string line)
    {
      Match lMatch = Regex.Match(line, @"^(?<file>.*)\((?<line>\d+)\) : (?<kind>\w+) : \((?<code>[^)]*)\) (?<text>.*)$");
      if (!lMatch.Success)
        return;
      var lError = new CompilerError(lMatch.Groups["file"].Value, int.Parse(lMatch.Groups["line"].Value, CultureInfo.InvariantCulture), 0,
        lMatch.Groups["code"].Value, lMatch.Groups["text"].Value);
      lError.IsWarning = lMatch.Groups["kind"].Value != "Error";
      results.Errors.Add(lError);
    }

    protected override bool Supports(GeneratorSupport support)
    {
      const GeneratorSupport lSupported = GeneratorSupport.ArraysOfArrays | GeneratorSupport.EntryPointMethod
        | GeneratorSupport.StaticConstructors | GeneratorSupport.TryCatchStatements | GeneratorSupport.ReturnTypeAttributes
        | GeneratorSupport.DeclareValueTypes | GeneratorSupport.DeclareEnums | GeneratorSupport.DeclareEvents
        | GeneratorSupport.DeclareInterfaces | GeneratorSupport.AssemblyAttributes | GeneratorSupport.ParameterAttributes
        | GeneratorSupport.ReferenceParameters | GeneratorSupport.ChainedConstructorArguments
        | GeneratorSupport.ComplexExpressions | GeneratorSupport.PublicStaticMembers;
      return (support & lSupported) == support;
    }

    #region Identifiers and types
    private static bool IsKeyword(string value)
    {
      return Array.IndexOf(fKeywords, value.ToUpperInvariant()) >= 0;
    }

    protected override bool IsValidIdentifier(string value)
    {
      return !string.IsNullOrEmpty(value) && !IsKeyword(value);
    }

    protected override string CreateEscapedIdentifier(string value)
    {
      return IsKeyword(value) ? "&" + value : value;
    }

    protected override string CreateValidIdentifier(string value)
    {
      return IsKeyword(value) ? "_" + value : value;
    }

    protected override void OutputIdentifier(string ident)
    {
      Output.Write(CreateEscapedIdentifier(ident));
    }

    protected override string GetTypeOutput(CodeTypeReference type)
    {
      if (type.ArrayElementType != null)
      {
        var lResult = new StringBuilder();
        for (int i = 0; i < Math.Max(type.ArrayRank, 1); i++)
          lResult.Append("array of ");
        return lResult.Append(GetTypeOutput(type.ArrayElementType)).ToString();
      }

      string lName = type.BaseType;
      int lTick = lName.IndexOf('`');
      if (lTick >= 0)
        lName = lName.Substring(0, lTick);
      lName = lName.Replace('+', '.');
      if (type.TypeArguments.Count == 0)
        return CreateEscapedIdentifier(lName);

      var lGeneric = new StringBuilder(CreateEscapedIdentifier(lName)).Append('<');
      for (int i = 0; i < type.TypeArguments.Count; i++)
      {
        if (i > 0)
          lGeneric.Append(", ");
        lGeneric.Append(GetTypeOutput(type.TypeArguments[i]));
      }
      return lGeneric.Append('>').ToString();
    }

    protected override void OutputType(CodeTypeReference typeRef)
    {
      Output.Write(GetTypeOutput(typeRef));
    }

    protected override void OutputTypeNamePair(CodeTypeReference typeRef, string name)
    {
      OutputIdentifier(name);
      Output.Write(": ");
      OutputType(typeRef);
    }

    private static bool IsVoid(CodeTypeReference type)
    {
      return type == null || type.BaseType == typeof(void).FullName || type.BaseType == "Void";
    }
    #endregion

    #region Modifiers and attributes
    protected override void OutputMemberAccessModifier(MemberAttributes attributes)
    {
      switch (attributes & MemberAttributes.AccessMask)
      {
        case MemberAttributes.Assembly: Output.Write("assembly"); break;
        case MemberAttributes.FamilyOrAssembly: Output.Write("assembly or protected"); break;
        case MemberAttributes.FamilyAndAssembly: Output.Write("assembly and protected"); break;
        case MemberAttributes.Family: Output.Write("protected"); break;
        case MemberAttributes.Private: Output.Write("private"); break;
        case MemberAttributes.Public: Output.Write("public"); break;
      }
    }

    /// <summary>
    /// Directives after a method or property declaration. CodeDom members are virtual unless
    /// marked final, so public and protected members without scope flags get "virtual;".
    /// </summary>
    protected override void OutputMemberScopeModifier(MemberAttributes attributes)
    {
      switch (attributes & MemberAttributes.ScopeMask)
      {
        case MemberAttributes.Abstract: Output.Write(" abstract;"); return;
        case MemberAttributes.Override: Output.Write(" override;"); return;
        case MemberAttributes.Override | MemberAttributes.Final: Output.Write(" override; final;"); return;
        case MemberAttributes.Final:
        case MemberAttributes.Static:
        case MemberAttributes.Const:
          return;
      }

      MemberAttributes lAccess = attributes & MemberAttributes.AccessMask;
      if (lAccess == MemberAttributes.Family || lAccess == MemberAttributes.Public)
        Output.Write(" virtual;");
    }

    private void OutputClassPrefix(MemberAttributes attributes)
    {
      if ((attributes & MemberAttributes.ScopeMask) == MemberAttributes.Static)
        Output.Write("class ");
    }

    protected override void OutputDirection(FieldDirection dir)
    {
      if (dir == FieldDirection.Out)
        Output.Write("out ");
      else if (dir == FieldDirection.Ref)
        Output.Write("var ");
    }

    protected override void GenerateAttributeDeclarationsStart(CodeAttributeDeclarationCollection attributes)
    {
      Output.Write('[');
    }

    protected override void GenerateAttributeDeclarationsEnd(CodeAttributeDeclarationCollection attributes)
    {
      Output.Write(']');
    }

    /// <summary>
    /// Each attribute in its own brackets, e.g. [A(1, 2)]; inline ones (parameters) are followed
    /// by a space instead of a line break.
    /// </summary>
    private void OutputAttributes(CodeAttributeDeclarationCollection attributes, string prefix, bool inline)
    {
      foreach (CodeAttributeDeclaration lAttribute in attributes)
      {
        GenerateAttributeDeclarationsStart(attributes);
        if (prefix != null)
          Output.Write(prefix);
        OutputIdentifier(lAttribute.Name);
        if (lAttribute.Arguments.Count > 0)
        {
          Output.Write('(');
          for (int i = 0; i < lAttribute.Arguments.Count; i++)
          {
            if (i > 0)
              Output.Write(", ");
            OutputAttributeArgument(lAttribute.Arguments[i]);
          }
          Output.Write(')');
        }
        GenerateAttributeDeclarationsEnd(attributes);
        if (inline)
          Output.Write(' ');
        else
          Output.WriteLine();
      }
    }

    protected override void OutputAttributeArgument(CodeAttributeArgument arg)
    {
      if (!string.IsNullOrEmpty(arg.Name))
      {
        OutputIdentifier(arg.Name);
        Output.Write(" := ");
      }
      GenerateExpression(arg.Value);
    }
    #endregion

    #region Compile unit and namespace
    protected override void GenerateCompileUnit(CodeCompileUnit e)
    {
      GenerateCompileUnitStart(e);
      foreach (CodeNamespace lNamespace in e.Namespaces)
        GenerateNamespace(lNamespace);
      GenerateCompileUnitEnd(e);
    }

    protected override void GenerateCompileUnitStart(CodeCompileUnit e)
    {
      Output.WriteLine("//------------------------------------------------------------------------------");
      Output.WriteLine("// <autogenerated>");
      Output.WriteLine("//     This code was generated by a tool.");
      Output.WriteLine("//     Runtime Version: " + Environment.Version);
      Output.WriteLine("//");
      Output.WriteLine("//     Changes to this file may cause incorrect behavior and will be lost if ");
      Output.WriteLine("//     the code is regenerated.");
      Output.WriteLine("// </autogenerated>");
      Output.WriteLine("//------------------------------------------------------------------------------");
      Output.WriteLineNoTabs(string.Empty);

      // Assembly attributes come before the uses clauses.
      if (e.AssemblyCustomAttributes.Count > 0)
      {
        OutputAttributes(e.AssemblyCustomAttributes, "assembly: ", false);
        Output.WriteLine();
      }
    }

    protected override void GenerateCompileUnitEnd(CodeCompileUnit e)
    {
    }

    protected override void GenerateNamespace(CodeNamespace e)
    {
      foreach (CodeCommentStatement lComment in e.Comments)
        GenerateComment(lComment.Comment);
      GenerateNamespaceStart(e);

      Output.WriteLine("interface");
      Output.WriteLineNoTabs(string.Empty);

      if (e.Imports.Count > 0)
      {
        Output.WriteLine("uses");
        Indent++;
        for (int i = 0; i < e.Imports.Count; i++)
        {
          GenerateNamespaceImport(e.Imports[i]);
          Output.WriteLine(i < e.Imports.Count - 1 ? "," : ";");
        }
        Indent--;
        Output.WriteLine();
      }

      if (e.Types.Count > 0)
      {
        Output.WriteLine("type");
        Indent++;
        foreach (CodeTypeDeclaration lType in e.Types)
          GenerateTypeDeclaration(lType);
        Indent--;
      }

      Output.WriteLine("implementation");
      Output.WriteLineNoTabs(string.Empty);
      foreach (CodeTypeDeclaration lType in e.Types)
        GenerateTypeImplementation(lType);

      GenerateNamespaceEnd(e);
    }

    protected override void GenerateNamespaceStart(CodeNamespace e)
    {
      Output.Write("namespace ");
      OutputIdentifier(string.IsNullOrEmpty(e.Name) ? "unnamed_namespace" : e.Name);
      Output.WriteLine(';');
      Output.WriteLineNoTabs(string.Empty);
    }

    protected override void GenerateNamespaceImport(CodeNamespaceImport e)
    {
      OutputIdentifier(e.Namespace);
    }

    protected override void GenerateNamespaceEnd(CodeNamespace e)
    {
      Output.WriteLine("end.");
    }
    #endregion

    #region Type declarations
    private void GenerateTypeDeclaration(CodeTypeDeclaration e)
    {
      fCurrentType = e;
      foreach (CodeCommentStatement lComment in e.Comments)
        GenerateComment(lComment.Comment);
      GenerateTypeStart(e);
      if (e.IsEnum || e is CodeTypeDelegate)
        return;

      foreach (MemberAttributes lAccess in new[] { MemberAttributes.Private, MemberAttributes.Assembly, MemberAttributes.Family, MemberAttributes.FamilyOrAssembly, MemberAttributes.FamilyAndAssembly, MemberAttributes.Public })
        GenerateSection(e, lAccess);
      GenerateTypeEnd(e);
    }

    /// <summary>
    /// The members of one visibility under their section word; the get_/set_ accessors of
    /// properties that are not bound straight to a field are declared in the private section.
    /// </summary>
    private void GenerateSection(CodeTypeDeclaration e, MemberAttributes access)
    {
      bool lFirst = true;
      foreach (CodeTypeMember lMember in e.Members)
      {
        var lProperty = lMember as CodeMemberProperty;
        bool lAccessors = access == MemberAttributes.Private && lProperty != null && !e.IsInterface && NeedsAccessors(lProperty);
        if (!lAccessors && (lMember.Attributes & MemberAttributes.AccessMask) != access)
          continue;

        if (lFirst && !e.IsInterface)
        {
          OutputMemberAccessModifier(access);
          Output.WriteLine();
        }
        if (lFirst)
          Indent++;
        lFirst = false;

        if (lAccessors)
          GenerateAccessorDeclarations(lProperty);
        if ((lMember.Attributes & MemberAttributes.AccessMask) != access)
          continue;

        foreach (CodeCommentStatement lComment in lMember.Comments)
          GenerateComment(lComment.Comment);
        if (lMember is CodeMemberField)
          GenerateField((CodeMemberField)lMember);
        else if (lMember is CodeTypeConstructor)
          GenerateTypeConstructor((CodeTypeConstructor)lMember);
        else if (lMember is CodeConstructor)
          GenerateConstructorParts((CodeConstructor)lMember, e, null, null);
        else if (lMember is CodeEntryPointMethod)
          GenerateEntryPointMethod((CodeEntryPointMethod)lMember, e);
        else if (lMember is CodeMemberMethod)
          GenerateMethodParts((CodeMemberMethod)lMember, e, null, true, null);
        else if (lMember is CodeMemberEvent)
          GenerateEvent((CodeMemberEvent)lMember, e);
        else if (lMember is CodeMemberProperty)
          GenerateProperty((CodeMemberProperty)lMember, e);
        else if (lMember is CodeSnippetTypeMember)
          GenerateSnippetMember((CodeSnippetTypeMember)lMember);
        else if (lMember is CodeTypeDeclaration)
          Output.WriteLine("{ nested type " + lMember.Name + " is not supported }");
      }
      if (!lFirst)
        Indent--;
    }

    protected override void GenerateTypeStart(CodeTypeDeclaration e)
    {
      if (e.CustomAttributes.Count > 0)
        OutputAttributes(e.CustomAttributes, null, false);

      OutputIdentifier(e.Name);
      Output.Write(" = ");
      if ((e.TypeAttributes & TypeAttributes.VisibilityMask) == TypeAttributes.Public)
        Output.Write("public ");

      var lDelegate = e as CodeTypeDelegate;
      if (lDelegate != null)
      {
        Output.Write("delegate");
        OutputParameterList(lDelegate.Parameters);
        if (!IsVoid(lDelegate.ReturnType))
        {
          Output.Write(": ");
          OutputType(lDelegate.ReturnType);
        }
        Output.WriteLine(';');
        Output.WriteLineNoTabs(string.Empty);
        return;
      }

      if (e.IsEnum)
      {
        Output.Write("enum (");
        bool lFirst = true;
        foreach (CodeTypeMember lMember in e.Members)
        {
          if (!lFirst)
            Output.Write(", ");
          lFirst = false;
          OutputIdentifier(lMember.Name);
          var lField = lMember as CodeMemberField;
          if (lField != null && lField.InitExpression != null)
          {
            Output.Write(" = ");
            GenerateExpression(lField.InitExpression);
          }
        }
        Output.WriteLine(");");
        Output.WriteLineNoTabs(string.Empty);
        return;
      }

      if ((e.TypeAttributes & TypeAttributes.Abstract) != 0 && e.IsClass)
        Output.Write("abstract ");
      if ((e.TypeAttributes & TypeAttributes.Sealed) != 0 && e.IsClass)
        Output.Write("sealed ");
      if (e.IsPartial)
        Output.Write("partial ");
      Output.Write(e.IsInterface ? "interface" : e.IsStruct ? "record" : "class");

      if (e.BaseTypes.Count > 0)
      {
        Output.Write('(');
        for (int i = 0; i < e.BaseTypes.Count; i++)
        {
          if (i > 0)
            Output.Write(", ");
          OutputType(e.BaseTypes[i]);
        }
        Output.Write(')');
      }
      Output.WriteLine();
    }

    protected override void GenerateTypeEnd(CodeTypeDeclaration e)
    {
      Output.WriteLine("end;");
      Output.WriteLineNoTabs(string.Empty);
    }

    protected override void GenerateField(CodeMemberField e)
    {
      if (fCurrentType != null && (fCurrentType.IsEnum || fCurrentType.IsInterface))
        return;
      if (e.CustomAttributes.Count > 0)
        OutputAttributes(e.CustomAttributes, null, false);

      if ((e.Attributes & MemberAttributes.ScopeMask) == MemberAttributes.Const)
        Output.Write("const ");
      else
      {
        OutputClassPrefix(e.Attributes);
        Output.Write("var ");
      }
      OutputTypeNamePair(e.Type, e.Name);
      if (e.InitExpression != null)
      {
        Output.Write((e.Attributes & MemberAttributes.ScopeMask) == MemberAttributes.Const ? " = " : " := ");
        GenerateExpression(e.InitExpression);
      }
      Output.WriteLine(';');
    }

    private void OutputParameterList(CodeParameterDeclarationExpressionCollection parameters)
    {
      if (parameters.Count == 0)
        return;
      Output.Write('(');
      OutputParameters(parameters);
      Output.Write(')');
    }

    protected override void OutputParameters(CodeParameterDeclarationExpressionCollection parameters)
    {
      for (int i = 0; i < parameters.Count; i++)
      {
        if (i > 0)
          Output.Write("; ");
        GenerateParameterDeclarationExpression(parameters[i]);
      }
    }

    protected override void GenerateParameterDeclarationExpression(CodeParameterDeclarationExpression e)
    {
      if (e.CustomAttributes.Count > 0)
        OutputAttributes(e.CustomAttributes, null, true);
      OutputDirection(e.Direction);
      OutputTypeNamePair(e.Type, e.Name);
    }

    /// <summary>
    /// A method header: "method Name(params): Result;". With a qualifier (the type name) it is
    /// the implementation header "method Type.Name(...)"; with directives the scope directives
    /// of a class-section declaration follow. aName, when given, stands for the method's name.
    /// </summary>
    protected void GenerateMethodParts(CodeMemberMethod e, CodeTypeDeclaration c, string aQualifier, bool aDirectives, string aName)
    {
      if (aQualifier == null)
      {
        if (e.CustomAttributes.Count > 0)
          OutputAttributes(e.CustomAttributes, null, false);
        if (e.ReturnTypeCustomAttributes.Count > 0)
          OutputAttributes(e.ReturnTypeCustomAttributes, "result: ", false);
      }
      if (e is CodeEntryPointMethod)
        Output.Write("class ");
      else
        OutputClassPrefix(e.Attributes);
      Output.Write("method ");
      if (aQualifier != null)
      {
        OutputIdentifier(aQualifier);
        Output.Write('.');
      }
      if (e.PrivateImplementationType != null)
      {
        OutputType(e.PrivateImplementationType);
        Output.Write('.');
      }
      OutputIdentifier(aName ?? e.Name);
      if (e.TypeParameters.Count > 0)
      {
        Output.Write('<');
        for (int i = 0; i < e.TypeParameters.Count; i++)
        {
          if (i > 0)
            Output.Write(", ");
          OutputIdentifier(e.TypeParameters[i].Name);
        }
        Output.Write('>');
      }
      OutputParameterList(e.Parameters);
      if (!IsVoid(e.ReturnType))
      {
        Output.Write(": ");
        OutputType(e.ReturnType);
      }
      Output.Write(';');
      if (aDirectives && (c == null || !c.IsInterface))
        OutputMemberScopeModifier(e.Attributes);
      Output.WriteLine();
    }

    /// <summary>
    /// A constructor header: "constructor(params);" in the class, "constructor Type(params);"
    /// with a qualifier.
    /// </summary>
    protected void GenerateConstructorParts(CodeConstructor e, CodeTypeDeclaration c, string aQualifier, string aName)
    {
      if (aQualifier == null && e.CustomAttributes.Count > 0)
        OutputAttributes(e.CustomAttributes, null, false);
      Output.Write("constructor");
      if (aQualifier != null)
      {
        Output.Write(' ');
        OutputIdentifier(aQualifier);
      }
      if (aName != null)
      {
        Output.Write(aQualifier != null ? "." : " ");
        OutputIdentifier(aName);
      }
      OutputParameterList(e.Parameters);
      Output.WriteLine(';');
    }

    protected override void GenerateEntryPointMethod(CodeEntryPointMethod e, CodeTypeDeclaration c)
    {
      GenerateMethodParts(e, c, null, false, "Main");
    }

    protected override void GenerateTypeConstructor(CodeTypeConstructor e)
    {
      Output.WriteLine("class constructor;");
    }

    protected override void GenerateEvent(CodeMemberEvent e, CodeTypeDeclaration c)
    {
      if (e.CustomAttributes.Count > 0)
        OutputAttributes(e.CustomAttributes, null, false);
      OutputClassPrefix(e.Attributes);
      Output.Write("event ");
      OutputTypeNamePair(e.Type, e.Name);
      Output.WriteLine(';');
    }

    /// <summary>
    /// A getter that only returns a field, or a setter that only assigns the value to one, is
    /// written as "read fField"/"write fField"; any other accessor gets a get_/set_ method.
    /// </summary>
    private static CodeExpression GetReadField(CodeMemberProperty e)
    {
      var lReturn = e.GetStatements.Count == 1 ? e.GetStatements[0] as CodeMethodReturnStatement : null;
      return lReturn != null && IsFieldLike(lReturn.Expression) ? lReturn.Expression : null;
    }

    private static CodeExpression GetWriteField(CodeMemberProperty e)
    {
      var lAssign = e.SetStatements.Count == 1 ? e.SetStatements[0] as CodeAssignStatement : null;
      return lAssign != null && lAssign.Right is CodePropertySetValueReferenceExpression && IsFieldLike(lAssign.Left) ? lAssign.Left : null;
    }

    private static bool IsFieldLike(CodeExpression e)
    {
      if (e is CodeVariableReferenceExpression)
        return true;
      var lField = e as CodeFieldReferenceExpression;
      return lField != null && (lField.TargetObject == null || lField.TargetObject is CodeThisReferenceExpression);
    }

    private static bool NeedsAccessors(CodeMemberProperty e)
    {
      return (e.Attributes & MemberAttributes.ScopeMask) != MemberAttributes.Abstract
        && ((e.HasGet && GetReadField(e) == null) || (e.HasSet && GetWriteField(e) == null));
    }

    private void OutputFieldName(CodeExpression e)
    {
      var lField = e as CodeFieldReferenceExpression;
      OutputIdentifier(lField != null ? lField.FieldName : ((CodeVariableReferenceExpression)e).VariableName);
    }

    private void GenerateAccessorDeclarations(CodeMemberProperty e)
    {
      if (e.HasGet && GetReadField(e) == null)
      {
        OutputClassPrefix(e.Attributes);
        Output.Write("method get_" + e.Name + ": ");
        OutputType(e.Type);
        Output.WriteLine(';');
      }
      if (e.HasSet && GetWriteField(e) == null)
      {
        OutputClassPrefix(e.Attributes);
        Output.Write("method set_" + e.Name + "(");
        OutputTypeNamePair(e.Type, "aValue");
        Output.WriteLine(");");
      }
    }

    protected override void GenerateProperty(CodeMemberProperty e, CodeTypeDeclaration c)
    {
      if (e.CustomAttributes.Count > 0)
        OutputAttributes(e.CustomAttributes, null, false);
      OutputClassPrefix(e.Attributes);
      Output.Write("property ");
      if (e.PrivateImplementationType != null)
      {
        OutputType(e.PrivateImplementationType);
        Output.Write('.');
      }
      OutputIdentifier(e.Name);
      if (e.Parameters.Count > 0)
      {
        Output.Write('[');
        OutputParameters(e.Parameters);
        Output.Write(']');
      }
      Output.Write(": ");
      OutputType(e.Type);

      bool lAbstract = c.IsInterface || (e.Attributes & MemberAttributes.ScopeMask) == MemberAttributes.Abstract;
      if (e.HasGet)
      {
        Output.Write(" read");
        if (!lAbstract)
        {
          Output.Write(' ');
          CodeExpression lField = GetReadField(e);
          if (lField != null)
            OutputFieldName(lField);
          else
            Output.Write("get_" + e.Name);
        }
      }
      if (e.HasSet)
      {
        Output.Write(" write");
        if (!lAbstract)
        {
          Output.Write(' ');
          CodeExpression lField = GetWriteField(e);
          if (lField != null)
            OutputFieldName(lField);
          else
            Output.Write("set_" + e.Name);
        }
      }
      Output.Write(';');
      if (!c.IsInterface)
        OutputMemberScopeModifier(e.Attributes);
      Output.WriteLine();
    }

    protected override void GenerateSnippetMember(CodeSnippetTypeMember e)
    {
      Output.WriteLine(e.Text);
    }
    #endregion

    #region Implementation part
    private void GenerateTypeImplementation(CodeTypeDeclaration e)
    {
      if (!e.IsClass && !e.IsStruct)
        return;
      fCurrentType = e;

      bool lFirst = true;
      foreach (CodeTypeMember lMember in e.Members)
      {
        bool lWrites = lMember is CodeConstructor || lMember is CodeTypeConstructor
          || (lMember is CodeMemberMethod && (lMember.Attributes & MemberAttributes.ScopeMask) != MemberAttributes.Abstract)
          || (lMember is CodeMemberProperty && NeedsAccessors((CodeMemberProperty)lMember));
        if (!lWrites)
          continue;
        if (lFirst)
        {
          Output.WriteLine("{ " + e.Name + " }");
          Output.WriteLineNoTabs(string.Empty);
          lFirst = false;
        }

        if (lMember is CodeTypeConstructor)
        {
          Output.WriteLine("class constructor " + CreateEscapedIdentifier(e.Name) + ";");
          GenerateBody(((CodeTypeConstructor)lMember).Statements, null);
        }
        else if (lMember is CodeConstructor)
          GenerateConstructor((CodeConstructor)lMember, e);
        else if (lMember is CodeEntryPointMethod)
        {
          var lMain = (CodeEntryPointMethod)lMember;
          GenerateMethodParts(lMain, e, e.Name, false, "Main");
          GenerateBody(lMain.Statements, null);
        }
        else if (lMember is CodeMemberMethod)
          GenerateMethod((CodeMemberMethod)lMember, e);
        else
          GenerateAccessorImplementations((CodeMemberProperty)lMember, e);
      }
    }

    /// <summary>
    /// The implementation of a method: its qualified header, a var block with the local
    /// variables, and the statements between begin and end.
    /// </summary>
    protected override void GenerateMethod(CodeMemberMethod e, CodeTypeDeclaration c)
    {
      GenerateMethodParts(e, c, c.Name, false, null);
      GenerateBody(e.Statements, null);
    }

    protected override void GenerateConstructor(CodeConstructor e, CodeTypeDeclaration c)
    {
      GenerateConstructorParts(e, c, c.Name, null);
      GenerateBody(e.Statements, e);
    }

    private void GenerateAccessorImplementations(CodeMemberProperty e, CodeTypeDeclaration c)
    {
      if (e.HasGet && GetReadField(e) == null)
      {
        OutputClassPrefix(e.Attributes);
        Output.Write("method " + CreateEscapedIdentifier(c.Name) + ".get_" + e.Name + ": ");
        OutputType(e.Type);
        Output.WriteLine(';');
        GenerateBody(e.GetStatements, null);
      }
      if (e.HasSet && GetWriteField(e) == null)
      {
        OutputClassPrefix(e.Attributes);
        Output.Write("method " + CreateEscapedIdentifier(c.Name) + ".set_" + e.Name + "(");
        OutputTypeNamePair(e.Type, "aValue");
        Output.WriteLine(");");
        GenerateBody(e.SetStatements, null);
      }
    }

    private void GenerateBody(CodeStatementCollection statements, CodeConstructor constructor)
    {
      bool lFirst = true;
      var lDeclared = new HashSet<string>(StringComparer.OrdinalIgnoreCase);
      foreach (CodeStatement lStatement in NestedStatements(statements))
      {
        var lVariable = lStatement as CodeVariableDeclarationStatement;
        if (lVariable == null || !lDeclared.Add(lVariable.Name))
          continue;
        if (lFirst)
        {
          Output.WriteLine("var");
          Indent++;
          lFirst = false;
        }
        OutputTypeNamePair(lVariable.Type, lVariable.Name);
        Output.WriteLine(';');
      }
      if (!lFirst)
        Indent--;

      Output.WriteLine("begin");
      Indent++;
      if (constructor != null && constructor.BaseConstructorArgs.Count > 0)
      {
        Output.Write("inherited constructor(");
        OutputExpressionList(constructor.BaseConstructorArgs);
        Output.WriteLine(");");
      }
      if (constructor != null && constructor.ChainedConstructorArgs.Count > 0)
      {
        Output.Write("constructor(");
        OutputExpressionList(constructor.ChainedConstructorArgs);
        Output.WriteLine(");");
      }
      GenerateStatementList(statements);
      Indent--;
      Output.WriteLine("end;");
      Output.WriteLineNoTabs(string.Empty);
    }

    /// <summary>
    /// The statements of the list, each followed by those nested in it at any depth (in an if,
    /// a loop, a try), so the var block declares every variable of the body.
    /// </summary>
    private static IEnumerable<CodeStatement> NestedStatements(CodeStatementCollection statements)
    {
      foreach (CodeStatement lStatement in statements)
      {
        yield return lStatement;
        var lNested = new CodeStatementCollection();
        if (lStatement is CodeConditionStatement lCondition)
        {
          lNested.AddRange(lCondition.TrueStatements);
          lNested.AddRange(lCondition.FalseStatements);
        }
        else if (lStatement is CodeIterationStatement lLoop)
        {
          if (lLoop.InitStatement != null)
            lNested.Add(lLoop.InitStatement);
          lNested.AddRange(lLoop.Statements);
        }
        else if (lStatement is CodeTryCatchFinallyStatement lTry)
        {
          lNested.AddRange(lTry.TryStatements);
          foreach (CodeCatchClause lClause in lTry.CatchClauses)
            lNested.AddRange(lClause.Statements);
          lNested.AddRange(lTry.FinallyStatements);
        }
        foreach (CodeStatement lInner in NestedStatements(lNested))
          yield return lInner;
      }
    }
    #endregion

    #region Statements
    private void GenerateStatementList(CodeStatementCollection statements)
    {
      foreach (CodeStatement lStatement in statements)
        GenerateOneStatement(lStatement);
    }

    private void GenerateOneStatement(CodeStatement e)
    {
      if (e.LinePragma != null)
        GenerateLinePragmaStart(e.LinePragma);

      if (e is CodeSnippetStatement)
      {
        // Snippets keep their own columns.
        int lIndent = Indent;
        Indent = 0;
        GenerateSnippetStatement((CodeSnippetStatement)e);
        Indent = lIndent;
      }
      else if (e is CodeCommentStatement)
        GenerateComment(((CodeCommentStatement)e).Comment);
      else if (e is CodeMethodReturnStatement)
        GenerateMethodReturnStatement((CodeMethodReturnStatement)e);
      else if (e is CodeConditionStatement)
        GenerateConditionStatement((CodeConditionStatement)e);
      else if (e is CodeTryCatchFinallyStatement)
        GenerateTryCatchFinallyStatement((CodeTryCatchFinallyStatement)e);
      else if (e is CodeAssignStatement)
        GenerateAssignStatement((CodeAssignStatement)e);
      else if (e is CodeExpressionStatement)
        GenerateExpressionStatement((CodeExpressionStatement)e);
      else if (e is CodeIterationStatement)
        GenerateIterationStatement((CodeIterationStatement)e);
      else if (e is CodeThrowExceptionStatement)
        GenerateThrowExceptionStatement((CodeThrowExceptionStatement)e);
      else if (e is CodeVariableDeclarationStatement)
        GenerateVariableDeclarationStatement((CodeVariableDeclarationStatement)e);
      else if (e is CodeAttachEventStatement)
        GenerateAttachEventStatement((CodeAttachEventStatement)e);
      else if (e is CodeRemoveEventStatement)
        GenerateRemoveEventStatement((CodeRemoveEventStatement)e);
      else if (e is CodeGotoStatement)
        GenerateGotoStatement((CodeGotoStatement)e);
      else if (e is CodeLabeledStatement)
        GenerateLabeledStatement((CodeLabeledStatement)e);
      else
        throw new ArgumentException("Unsupported statement: " + e.GetType().Name, nameof(e));

      if (e.LinePragma != null)
        GenerateLinePragmaEnd(e.LinePragma);
    }

    protected override void GenerateComment(CodeComment e)
    {
      Output.Write(e.DocComment ? "/// " : "// ");
      Output.WriteLine(e.Text);
    }

    protected override void GenerateAssignStatement(CodeAssignStatement e)
    {
      GenerateExpression(e.Left);
      Output.Write(" := ");
      GenerateExpression(e.Right);
      Output.WriteLine(';');
    }

    protected override void GenerateExpressionStatement(CodeExpressionStatement e)
    {
      GenerateExpression(e.Expression);
      Output.WriteLine(';');
    }

    protected override void GenerateMethodReturnStatement(CodeMethodReturnStatement e)
    {
      if (e.Expression != null)
      {
        Output.Write("exit(");
        GenerateExpression(e.Expression);
        Output.WriteLine(");");
      }
      else
        Output.WriteLine("exit;");
    }

    protected override void GenerateConditionStatement(CodeConditionStatement e)
    {
      Output.Write("if ");
      GenerateExpression(e.Condition);
      Output.WriteLine(" then begin");
      Indent++;
      GenerateStatementList(e.TrueStatements);
      Indent--;
      if (e.FalseStatements.Count > 0)
      {
        Output.WriteLine("end");
        Output.WriteLine("else begin");
        Indent++;
        GenerateStatementList(e.FalseStatements);
        Indent--;
      }
      Output.WriteLine("end;");
    }

    /// <summary>
    /// CodeDom's for loop becomes its init statement followed by a while loop that runs the
    /// increment after the body.
    /// </summary>
    protected override void GenerateIterationStatement(CodeIterationStatement e)
    {
      if (e.InitStatement != null)
        GenerateOneStatement(e.InitStatement);
      Output.Write("while ");
      GenerateExpression(e.TestExpression);
      Output.WriteLine(" do begin");
      Indent++;
      GenerateStatementList(e.Statements);
      if (e.IncrementStatement != null)
        GenerateOneStatement(e.IncrementStatement);
      Indent--;
      Output.WriteLine("end;");
    }

    protected override void GenerateThrowExceptionStatement(CodeThrowExceptionStatement e)
    {
      Output.Write("raise");
      if (e.ToThrow != null)
      {
        Output.Write(' ');
        GenerateExpression(e.ToThrow);
      }
      Output.WriteLine(';');
    }

    protected override void GenerateTryCatchFinallyStatement(CodeTryCatchFinallyStatement e)
    {
      Output.WriteLine("try");
      Indent++;
      GenerateStatementList(e.TryStatements);
      Indent--;
      if (e.CatchClauses.Count > 0)
      {
        Output.WriteLine("except");
        Indent++;
        foreach (CodeCatchClause lClause in e.CatchClauses)
        {
          Output.Write("on ");
          OutputTypeNamePair(lClause.CatchExceptionType, lClause.LocalName);
          Output.WriteLine(" do begin");
          Indent++;
          GenerateStatementList(lClause.Statements);
          Indent--;
          Output.WriteLine("end;");
        }
        Indent--;
      }
      if (e.FinallyStatements.Count > 0)
      {
        Output.WriteLine("finally");
        Indent++;
        GenerateStatementList(e.FinallyStatements);
        Indent--;
      }
      Output.WriteLine("end;");
    }

    /// <summary>
    /// Locals are declared in the var block before begin; an initial value becomes an
    /// assignment where the declaration stood.
    /// </summary>
    protected override void GenerateVariableDeclarationStatement(CodeVariableDeclarationStatement e)
    {
      if (e.InitExpression == null)
        return;
      OutputIdentifier(e.Name);
      Output.Write(" := ");
      GenerateExpression(e.InitExpression);
      Output.WriteLine(';');
    }

    protected override void GenerateAttachEventStatement(CodeAttachEventStatement e)
    {
      GenerateEventReferenceExpression(e.Event);
      Output.Write(" += ");
      GenerateExpression(e.Listener);
      Output.WriteLine(';');
    }

    protected override void GenerateRemoveEventStatement(CodeRemoveEventStatement e)
    {
      GenerateEventReferenceExpression(e.Event);
      Output.Write(" -= ");
      GenerateExpression(e.Listener);
      Output.WriteLine(';');
    }

    protected override void GenerateGotoStatement(CodeGotoStatement e)
    {
      throw new NotSupportedException("labels and goto are not supported by Prirara.");
    }

    protected override void GenerateLabeledStatement(CodeLabeledStatement e)
    {
      throw new NotSupportedException("labels and goto are not supported by Prirara.");
    }

    protected override void GenerateSnippetStatement(CodeSnippetStatement e)
    {
      Output.WriteLine(e.Value);
    }

    protected override void GenerateLinePragmaStart(CodeLinePragma e)
    {
      Output.WriteLine();
      Output.WriteLine("{#LINE " + e.LineNumber.ToString(CultureInfo.InvariantCulture) + " \"" + e.FileName + "\"}");
    }

    protected override void GenerateLinePragmaEnd(CodeLinePragma e)
    {
      Output.WriteLine();
      Output.WriteLine("{#LINE DEFAULT}");
      Output.WriteLine("{#LINE HIDDEN}");
    }
    #endregion

    #region Expressions
    private void OutputExpressionList(CodeExpressionCollection expressions)
    {
      for (int i = 0; i < expressions.Count; i++)
      {
        if (i > 0)
          Output.Write(", ");
        GenerateExpression(expressions[i]);
      }
    }

    /// <summary>
    /// "target." before a member name; nothing for a member of the current object given without
    /// a target.
    /// </summary>
    private void OutputTarget(CodeExpression target)
    {
      if (target == null)
        return;
      bool lParens = target is CodeBinaryOperatorExpression || target is CodeCastExpression;
      if (lParens)
        Output.Write('(');
      GenerateExpression(target);
      if (lParens)
        Output.Write(')');
      Output.Write('.');
    }

    protected override void GenerateArgumentReferenceExpression(CodeArgumentReferenceExpression e)
    {
      OutputIdentifier(e.ParameterName);
    }

    protected override void GenerateVariableReferenceExpression(CodeVariableReferenceExpression e)
    {
      OutputIdentifier(e.VariableName);
    }

    protected override void GenerateArrayCreateExpression(CodeArrayCreateExpression e)
    {
      if (e.Initializers.Count > 0)
      {
        Output.Write('[');
        OutputExpressionList(e.Initializers);
        Output.Write(']');
        return;
      }
      Output.Write("new ");
      OutputType(e.CreateType.ArrayElementType ?? e.CreateType);
      Output.Write('[');
      if (e.SizeExpression != null)
        GenerateExpression(e.SizeExpression);
      else
        Output.Write(e.Size.ToString(CultureInfo.InvariantCulture));
      Output.Write(']');
    }

    protected override void GenerateArrayIndexerExpression(CodeArrayIndexerExpression e)
    {
      GenerateExpression(e.TargetObject);
      Output.Write('[');
      OutputExpressionList(e.Indices);
      Output.Write(']');
    }

    protected override void GenerateIndexerExpression(CodeIndexerExpression e)
    {
      GenerateExpression(e.TargetObject);
      Output.Write('[');
      OutputExpressionList(e.Indices);
      Output.Write(']');
    }

    protected override void GenerateBaseReferenceExpression(CodeBaseReferenceExpression e)
    {
      Output.Write("inherited");
    }

    protected override void GenerateThisReferenceExpression(CodeThisReferenceExpression e)
    {
      Output.Write("self");
    }

    protected override void GenerateBinaryOperatorExpression(CodeBinaryOperatorExpression e)
    {
      Output.Write('(');
      GenerateExpression(e.Left);
      Output.Write(' ');
      OutputOperator(e.Operator);
      Output.Write(' ');
      GenerateExpression(e.Right);
      Output.Write(')');
    }

    protected override void OutputOperator(CodeBinaryOperatorType op)
    {
      switch (op)
      {
        case CodeBinaryOperatorType.Add: Output.Write('+'); break;
        case CodeBinaryOperatorType.Subtract: Output.Write('-'); break;
        case CodeBinaryOperatorType.Multiply: Output.Write('*'); break;
        case CodeBinaryOperatorType.Divide: Output.Write('/'); break;
        case CodeBinaryOperatorType.Modulus: Output.Write("mod"); break;
        case CodeBinaryOperatorType.Assign: Output.Write(":="); break;
        case CodeBinaryOperatorType.IdentityInequality: Output.Write("<>"); break;
        case CodeBinaryOperatorType.IdentityEquality: Output.Write('='); break;
        case CodeBinaryOperatorType.ValueEquality: Output.Write('='); break;
        case CodeBinaryOperatorType.BitwiseOr: Output.Write("or"); break;
        case CodeBinaryOperatorType.BitwiseAnd: Output.Write("and"); break;
        case CodeBinaryOperatorType.BooleanOr: Output.Write("or"); break;
        case CodeBinaryOperatorType.BooleanAnd: Output.Write("and"); break;
        case CodeBinaryOperatorType.LessThan: Output.Write('<'); break;
        case CodeBinaryOperatorType.LessThanOrEqual: Output.Write("<="); break;
        case CodeBinaryOperatorType.GreaterThan: Output.Write('>'); break;
        case CodeBinaryOperatorType.GreaterThanOrEqual: Output.Write(">="); break;
      }
    }

    protected override void GenerateCastExpression(CodeCastExpression e)
    {
      Output.Write('(');
      GenerateExpression(e.Expression);
      Output.Write(" as ");
      OutputType(e.TargetType);
      Output.Write(')');
    }

    protected override void GenerateDelegateCreateExpression(CodeDelegateCreateExpression e)
    {
      Output.Write("new ");
      OutputType(e.DelegateType);
      Output.Write("(@");
      OutputTarget(e.TargetObject);
      OutputIdentifier(e.MethodName);
      Output.Write(')');
    }

    protected override void GenerateDelegateInvokeExpression(CodeDelegateInvokeExpression e)
    {
      if (e.TargetObject != null)
        GenerateExpression(e.TargetObject);
      Output.Write('(');
      OutputExpressionList(e.Parameters);
      Output.Write(')');
    }

    protected override void GenerateEventReferenceExpression(CodeEventReferenceExpression e)
    {
      OutputTarget(e.TargetObject);
      OutputIdentifier(e.EventName);
    }

    protected override void GenerateFieldReferenceExpression(CodeFieldReferenceExpression e)
    {
      OutputTarget(e.TargetObject);
      OutputIdentifier(e.FieldName);
    }

    protected override void GeneratePropertyReferenceExpression(CodePropertyReferenceExpression e)
    {
      OutputTarget(e.TargetObject);
      OutputIdentifier(e.PropertyName);
    }

    protected override void GeneratePropertySetValueReferenceExpression(CodePropertySetValueReferenceExpression e)
    {
      Output.Write("aValue");
    }

    protected override void GenerateMethodReferenceExpression(CodeMethodReferenceExpression e)
    {
      OutputTarget(e.TargetObject);
      OutputIdentifier(e.MethodName);
      if (e.TypeArguments.Count > 0)
      {
        Output.Write('<');
        for (int i = 0; i < e.TypeArguments.Count; i++)
        {
          if (i > 0)
            Output.Write(", ");
          OutputType(e.TypeArguments[i]);
        }
        Output.Write('>');
      }
    }

    protected override void GenerateMethodInvokeExpression(CodeMethodInvokeExpression e)
    {
      GenerateMethodReferenceExpression(e.Method);
      Output.Write('(');
      OutputExpressionList(e.Parameters);
      Output.Write(')');
    }

    protected override void GenerateObjectCreateExpression(CodeObjectCreateExpression e)
    {
      Output.Write("new ");
      OutputType(e.CreateType);
      Output.Write('(');
      OutputExpressionList(e.Parameters);
      Output.Write(')');
    }

    protected override void GenerateTypeOfExpression(CodeTypeOfExpression e)
    {
      Output.Write("typeOf(");
      OutputType(e.Type);
      Output.Write(')');
    }

    protected override void GenerateTypeReferenceExpression(CodeTypeReferenceExpression e)
    {
      OutputType(e.Type);
    }

    protected override void GenerateDirectionExpression(CodeDirectionExpression e)
    {
      GenerateExpression(e.Expression);
    }

    protected override void GenerateDefaultValueExpression(CodeDefaultValueExpression e)
    {
      Output.Write("default(");
      OutputType(e.Type);
      Output.Write(')');
    }

    protected override void GenerateSnippetExpression(CodeSnippetExpression e)
    {
      Output.Write(e.Value);
    }

    protected override void GeneratePrimitiveExpression(CodePrimitiveExpression e)
    {
      object lValue = e.Value;
      if (lValue == null)
        Output.Write(NullToken);
      else if (lValue is string || lValue is char)
        Output.Write(QuoteSnippetString(lValue.ToString()));
      else if (lValue is bool)
        Output.Write((bool)lValue ? "true" : "false");
      else if (lValue is float)
        GenerateSingleFloatValue((float)lValue);
      else if (lValue is double)
        GenerateDoubleValue((double)lValue);
      else if (lValue is decimal)
        GenerateDecimalValue((decimal)lValue);
      else if (lValue is byte || lValue is sbyte || lValue is short || lValue is ushort || lValue is int
        || lValue is uint || lValue is long || lValue is ulong)
        Output.Write(((IFormattable)lValue).ToString(null, CultureInfo.InvariantCulture));
      else
        throw new ArgumentException("Invalid Primitive Type", lValue.GetType().ToString());
    }

    protected override void GenerateSingleFloatValue(float s)
    {
      string lText = s.ToString("R", CultureInfo.InvariantCulture);
      // A whole real keeps a fraction, so it is not read back as an integer (1.0, not 1).
      Output.Write(lText.IndexOfAny(new[] { '.', 'E', 'N', 'I' }) < 0 ? lText + ".0" : lText);
    }

    protected override void GenerateDoubleValue(double d)
    {
      string lText = d.ToString("R", CultureInfo.InvariantCulture);
      // A whole real keeps a fraction, so it is not read back as an integer (1.0, not 1).
      Output.Write(lText.IndexOfAny(new[] { '.', 'E', 'N', 'I' }) < 0 ? lText + ".0" : lText);
    }

    protected override void GenerateDecimalValue(decimal d)
    {
      Output.Write(d.ToString(CultureInfo.InvariantCulture));
    }

    /// <summary>
    /// A string literal in single quotes; a quote inside is doubled and control characters
    /// stand outside the quotes as #nn.
    /// </summary>
    protected override string QuoteSnippetString(string value)
    {
      var lResult = new StringBuilder(value.Length + 5);
      bool lInQuote = false;
      foreach (char c in value)
      {
        if (c < ' ')
        {
          if (lInQuote)
          {
            lResult.Append('\'');
            lInQuote = false;
          }
          lResult.Append('#').Append(((int)c).ToString(CultureInfo.InvariantCulture));
          continue;
        }
        if (!lInQuote)
        {
          lResult.Append('\'');
          lInQuote = true;
        }
        lResult.Append(c);
        if (c == '\'')
          lResult.Append('\'');
      }
      if (lInQuote || value.Length == 0)
        lResult.Append(lInQuote ? "'" : "''");
      return lResult.ToString();
    }
    #endregion
  }
}
