namespace BranoMex.Prirara.CodeModel 
{
	using System;
	using System.CodeDom;
	using System.CodeDom.Compiler;
	using System.Collections;
	using System.Globalization;
	using System.Reflection;
	using System.Text;

	public partial class PriraraCodeGenerator
	{

        #region Not Supported

        protected override void GenerateGotoStatement(CodeGotoStatement e)
        {
            throw new Exception("labels and goto are not supported by Prirara.");
        }
 
        protected override void GenerateLabeledStatement(CodeLabeledStatement e)
        {
            throw new Exception("labels and goto are not supported by Prirara.");
        }

        #endregion //Not Supported
		
        #region Argument
        protected override void GenerateArgumentReferenceExpression(CodeArgumentReferenceExpression e)
        {
            Output.Write("<<ArgumentReference:");
            OutputIdentifier(e.ParameterName);
            Output.WriteLine(":ArgumentReference>>");
        }
        #endregion //Argument

        #region ArrayCreate
        protected override void GenerateArrayCreateExpression(CodeArrayCreateExpression e)
        {
            Output.Write("<<ArrayCreate:");
            Output.Write("new ");
            if (e.Initializers.Count > 0)
            {
                OutputType(e.CreateType);

                // This is to deal with the fact that this is the first place in an array create expression
                // where we are actually outputting the base type...
                if (e.CreateType.ArrayRank == 0)
                    Output.Write("[]");

                Output.WriteLine(" (");
                Indent++;
                OutputExpressionList(e.Initializers, true);
                Indent--;
                Output.Write(')');
                return;
            }
            else
            {
                Output.Write(ConvertIdentifierToValid(e.CreateType.BaseType));
                Output.Write('[');
                if (e.SizeExpression != null) {
                    GenerateExpression(e.SizeExpression);
                } else {
                    Output.Write(e.Size);
                }
                Output.Write(']');
            }
            Output.WriteLine(":ArrayCreate>>");
        }

        #endregion //ArrayCreate

        #region ArrayIndexer
        protected override void GenerateArrayIndexerExpression(CodeArrayIndexerExpression e)
        {
            GenerateExpression(e.TargetObject);
            Output.Write('[');
            bool any = true;
            CodeExpressionCollection collection1 = e.Indices;

            IEnumerator enumerator1 = collection1?.GetEnumerator();
            for(CodeExpression tempExp;  enumerator1?.MoveNext() == true;  GenerateExpression(tempExp)) {
                tempExp = (CodeExpression)enumerator1.Current;
                if (any) {
                    any = false;
                } else {
                    Output.Write(", ");
                }
            }
            Output.Write(']');
        }

        #endregion //ArrayIndexer

        #region Assign

        protected override void GenerateAssignStatement(CodeAssignStatement e)
        {
            Output.Write("<<AssignStatement:");
            GenerateExpression(e.Left);
            Output.Write(" := ");
            GenerateExpression(e.Right);
            Output.WriteLine(":AssignStatemen>>");
        }

        #endregion //Assign

        #region AttachEvent
        protected override void GenerateAttachEventStatement(CodeAttachEventStatement e)
        {
            Output.Write("<<AttachEventStatement:");
            GenerateEventReferenceExpression(e.Event);
            Output.Write(" += ");
            GenerateExpression(e.Listener);
            Output.WriteLine(';');
            Output.WriteLine(":AttachEventStatement>>");
        }
        #endregion //AttachEvent

        #region AttributeDeclaration
        protected override void GenerateAttributeDeclarationsEnd(CodeAttributeDeclarationCollection attributes)
        {
            Output.Write(']');
        }

        protected override void GenerateAttributeDeclarationsStart(CodeAttributeDeclarationCollection attributes)
        {
            Output.Write('[');
        }
        #endregion //AttributeDeclaration

        #region BaseReference
        protected override void GenerateBaseReferenceExpression(CodeBaseReferenceExpression e)
        {
            Output.Write("inherited");
        }
        #endregion //BaseReference

        #region Cast
        protected override void GenerateCastExpression(CodeCastExpression e)
        {
            Output.WriteLine("<<CastExpression:");
            Output.Write('(');
            GenerateExpression(e.Expression);
            Output.Write(" as ");
            OutputType(e.TargetType);
            Output.Write(')');
            Output.WriteLine(":CastExpression>>");
        }
        #endregion //Cast

        #region Comment
        protected override void GenerateComment(CodeComment e)
        {
            if (e == null) {
                Output.WriteLine();
                return;
            }

            string text = e.Text;
            if (e.DocComment) {
                Output.Write("/// ");
            } else {
                Output.Write("// ");
            }
            Output.WriteLine(text);
        }
        #endregion //Comment

        #region CompileUnit
        protected override void GenerateCompileUnitEnd(CodeCompileUnit e)
        {
        }

        protected override void GenerateCompileUnitStart(CodeCompileUnit e)
        {
            Output.WriteLine("//------------------------------------------------------------------------------");
            Output.WriteLine("// <autogenerated>");
            Output.WriteLine("//     This Prirara source code was generated by a tool.");
            Output.WriteLine("//     Prirara Version: " + typeof(PriraraCodeGenerator).Assembly.GetName().Version);
            Output.WriteLine("//     Runtime Version: " + System.Environment.Version);
            Output.WriteLine("//");
            Output.WriteLine("//     Changes to this file may cause incorrect behavior and will be lost if ");
            Output.WriteLine("//     the code is regenerated.");
            Output.WriteLine("// </autogenerated>");
            Output.WriteLine("//------------------------------------------------------------------------------");
            Output.WriteLine("");

            // Assemblies in Prirara MUST come before uses clauses.
            if (e.AssemblyCustomAttributes.Count > 0) {
                OutputAttributeDeclarations(e.AssemblyCustomAttributes, "assembly: ");
                Output.WriteLine("");
            }
        }
        #endregion //CompileUnit

        #region ConditionStatement
        protected override void GenerateConditionStatement(CodeConditionStatement e)
        {
            Output.Write("if ");
            GenerateExpression(e.Condition);
            Output.WriteLine(" then begin");
            Indent++;
            GenerateStatements(e.TrueStatements);
            Indent--;
            CodeStatementCollection stmts = e.FalseStatements;
            if (e.FalseStatements.Count > 0) {
                Output.WriteLine("end");
                Output.WriteLine("else begin");
                Indent++;
                GenerateStatements(e.FalseStatements);
                Indent--;
            }
            Output.WriteLine("end;");
        }
        #endregion //ConditionStatement

        #region Constructor
        protected override void GenerateConstructor(CodeConstructor e, CodeTypeDeclaration c)
        {
            if (e.CustomAttributes.Count > 0)
                OutputAttributeDeclarations(e.CustomAttributes);
            OutputMemberScopeModifierForContextConsumption(e.Attributes);
            Output.Write("constructor");
            if (e.Parameters.Count > 0) {
                Output.Write('(');
                OutputParameters(e.Parameters);
                Output.Write(')');
            }
            Output.WriteLine(';');
        }

        protected void GenerateConstructorImplementation(CodeConstructor e, CodeTypeDeclaration c)
        {
            if (e.CustomAttributes.Count > 0)
                OutputAttributeDeclarations(e.CustomAttributes);
            OutputMemberScopeModifierForContextConsumption(e.Attributes);
            Output.Write("constructor ");
            Output.Write(c.Name);
            if (e.Parameters.Count > 0) {
                Output.Write('(');
                OutputParameters(e.Parameters);
                Output.Write(')');
            }
            Output.WriteLine(';');
            GenerateStatementList(e.Statements);
            Output.WriteLine("begin");
            Indent++;
            if (e.BaseConstructorArgs.Count > 0) {
                Output.Write("inherited constructor");
                Output.Write('(');
                OutputExpressionList(e.BaseConstructorArgs);
                Output.WriteLine(");");
            }
            if (e.ChainedConstructorArgs.Count > 0) {
                Output.Write("constructor");
                Output.Write('(');
                OutputExpressionList(e.ChainedConstructorArgs);
                Output.WriteLine(");");
            }
            if (!IsCurrentInterface && ((e.Attributes & MemberAttributes.ScopeMask) != MemberAttributes.Abstract))
                GenerateStatements(e.Statements);
            Indent--;
            Output.WriteLine("end;");
            Output.WriteLine();
        }
        #endregion //Constructor

        #region DecimalValue
        protected override void GenerateDecimalValue(decimal d)
        {
            Output.Write(d.ToString(CultureInfo.InvariantCulture));
        }
        #endregion //DecimalValue

        #region DelegateCreate
        protected override void GenerateDelegateCreateExpression(CodeDelegateCreateExpression e)
        {
            Output.Write("<<DelegateCreateExpression:");
            Output.Write("new ");
            OutputType(e.DelegateType);
            Output.Write('(');
            Output.Write('@');
            GenerateExpression(e.TargetObject);
            Output.Write('.');
            OutputIdentifier(e.MethodName);
            Output.Write(')');
            Output.WriteLine(":DelegateCreateExpression>>");
        }
        #endregion //DelegateCreate

        #region DelegateInvoke
        protected override void GenerateDelegateInvokeExpression(CodeDelegateInvokeExpression e)
        {
            if (e.TargetObject != null) {
                GenerateExpression(e.TargetObject);
            }
            Output.Write('(');
            OutputExpressionList(e.Parameters);
            Output.Write(')');
        }
        #endregion //DelegateInvoke

        #region EntryPointMethod
        protected override void GenerateEntryPointMethod(CodeEntryPointMethod e, CodeTypeDeclaration c)
        {
            Output.Write("class method Main");
            if (e.Parameters.Count > 0) {
                Output.Write('(');
                OutputParameters(e.Parameters);
                Output.Write(')');
            }
            if (e.ReturnType != null && e.ReturnType.BaseType != typeof(void).FullName)
            {
                Output.WriteLine(": ");
                OutputType(e.ReturnType);
            }
            Output.WriteLine(';');
        }

        protected void GenerateEntryPointMethodImplementation(CodeEntryPointMethod e, CodeTypeDeclaration c)
        {
            Output.Write("class method ");
            OutputIdentifier(c.Name);
            Output.WriteLine(".Main");
            if (e.Parameters.Count > 0) {
                Output.Write('(');
                OutputParameters(e.Parameters);
                Output.Write(')');
            }
            if (e.ReturnType != null && e.ReturnType.BaseType != typeof(void).FullName)
            {
                Output.WriteLine(": ");
                OutputType(e.ReturnType);
            }
            Output.WriteLine(';');
            Output.WriteLine("begin");
            Indent++;
            GenerateStatements(e.Statements);
            Indent--;
            Output.WriteLine("end;");
        }
        #endregion //EntryPointMethod

        #region Event
        protected override void GenerateEvent(CodeMemberEvent e, CodeTypeDeclaration c)
        {
            if (e.CustomAttributes.Count > 0)
                OutputAttributeDeclarations(e.CustomAttributes);
            OutputMemberScopeModifierForContextConsumption(e.Attributes);
            Output.Write("event ");
            OutputTypeNamePair(e.Type, e.Name);
            Output.Write(';');
            OutputMemberScopeModifier(e.Attributes);
            Output.WriteLine();
        }
        #endregion //Event

        #region EventReference
        protected override void GenerateEventReferenceExpression(CodeEventReferenceExpression e)
        {
            Output.Write("<<EventReferenceExpression:");
            GenerateObjectReference(e.TargetObject);
            Output.Write(e.EventName);
            Output.WriteLine(":EventReferenceExpression>>");
        }
        #endregion //EventReference

        #region ExpressionStatement
        protected override void GenerateExpressionStatement(CodeExpressionStatement e)
        {
            GenerateExpression(e.Expression);
            Output.WriteLine(';');
        }
        #endregion //ExpressionStatement

        #region Field
        protected override void GenerateField(CodeMemberField e)
        {
            Output.Write("<<Field:");
            if (IsCurrentDelegate || IsCurrentInterface)
                return;
            if (IsCurrentEnum)
                return;
            if (e.CustomAttributes.Count > 0)
                OutputAttributeDeclarations(e.CustomAttributes);
            OutputMemberScopeModifierForContextConsumption(e.Attributes);
            Output.Write("var ");
            OutputTypeNamePair(e.Type, e.Name);
            if (e.InitExpression != null) {
                Output.Write(" := ");
                GenerateExpression(e.InitExpression);
            }
            Output.WriteLine(';');
            Output.WriteLine(":Field>>");
        }
        #endregion //Field

        #region FieldReference
        protected override void GenerateFieldReferenceExpression(CodeFieldReferenceExpression e)
        {
            Output.Write("<<FieldReferenceExpression:");
            GenerateObjectReference(e.TargetObject);
            Output.Write(e.FieldName);
            Output.Write(":FieldReferenceExpression>>");
        }
        #endregion //FieldReference

        #region Indexer
        protected override void GenerateIndexerExpression(CodeIndexerExpression e)
        {
            GenerateExpression(e.TargetObject);
            Output.Write('[');
            bool any = true;
            CodeExpressionCollection collection1 = e.Indices;

            IEnumerator enumerator1 = collection1?.GetEnumerator();
            for(CodeExpression tempExp;  enumerator1?.MoveNext() == true;  GenerateExpression(tempExp)) {
                tempExp = (CodeExpression)enumerator1.Current;
                if (any) {
                    any = false;
                } else {
                    Output.Write(", ");
                }
            }
            Output.Write(']');
        }
        #endregion //Indexer

        #region IterationStatement
        protected override void GenerateIterationStatement(CodeIterationStatement e)
        {
            GenerateStatement(e.InitStatement);
            Output.WriteLine("; ");

            Output.Write("while ");
            GenerateExpression(e.TestExpression);
            Output.Write("do begin ");
            Indent++;
            GenerateStatements(e.Statements);
            GenerateStatement(e.IncrementStatement);
            Indent--;
            Output.WriteLine("end;");
        }
        #endregion //IterationStatement

        #region LinePragma
        protected override void GenerateLinePragmaEnd(CodeLinePragma e)
        {
            Output.WriteLine();
            Output.WriteLine("{#LINE DEFAULT}");
            Output.WriteLine("{#LINE HIDDEN}");
        }

        protected override void GenerateLinePragmaStart(CodeLinePragma e)
        {
            Output.WriteLine("");
            Output.Write("{#LINE ");
            Output.Write(e.LineNumber);
            Output.Write(" \"");
            Output.Write(e.FileName);
            Output.Write('"');
            Output.WriteLine('}');
        }

        #endregion //LinePragma

        #region Method
        protected override void GenerateMethod(CodeMemberMethod e, CodeTypeDeclaration c)
        {
            if (e.CustomAttributes.Count > 0)
                OutputAttributeDeclarations(e.CustomAttributes);
            if (e.ReturnTypeCustomAttributes.Count > 0)
                OutputAttributeDeclarations(e.ReturnTypeCustomAttributes, "return: ");
            OutputMemberScopeModifierForContextConsumption(e.Attributes);

            Output.Write("method ");
            if (e.PrivateImplementationType != null) {
				Output.Write(e.PrivateImplementationType.BaseType);
                Output.Write('.');
            }
            OutputIdentifier(e.Name);
            if (e.Parameters.Count > 0) {
                Output.Write('(');
                OutputParameters(e.Parameters);
                Output.Write(')');
            }

            if (e.ReturnType != null && e.ReturnType.BaseType != typeof(void).FullName)
            {
				Output.WriteLine(": ");
                OutputType(e.ReturnType);
            }
            Output.Write(';');
            OutputMemberScopeModifier(e.Attributes);
            Output.WriteLine();
        }
        #endregion //Method

        #region MethodInvoke
        protected override void GenerateMethodInvokeExpression(CodeMethodInvokeExpression e)
        {
            Output.Write("<<MethodInvoke:");
            GenerateMethodReferenceExpression(e.Method);
            Output.Write('(');
            OutputExpressionList(e.Parameters);
            Output.Write(')');
            Output.WriteLine(":<MethodInvoke>>");
        }
        #endregion //MethodInvoke

        #region MethodReference
        protected override void GenerateMethodReferenceExpression(CodeMethodReferenceExpression e)
        {
            Output.Write("<<MethodReferenceExpression:");
            GenerateObjectReference(e.TargetObject);
            Output.Write(e.MethodName);
            Output.Write(":MethodReferenceExpression>>");
        }
        #endregion //MethodReference

        #region MethodReturn
        protected override void GenerateMethodReturnStatement(CodeMethodReturnStatement e)
        {
            if (e.Expression != null) {
                Output.Write("exit(");
                GenerateExpression(e.Expression);
                Output.WriteLine(");");
            }
            else
                Output.WriteLine("exit;");
        }
        #endregion //MethodReturn

        #region Namespace
        protected override void GenerateNamespace(CodeNamespace e)
        {
            GenerateCommentStatements(e.Comments);
            GenerateNamespaceStart(e);

            Output.WriteLine("interface");
            Output.WriteLine();

            GenerateNamespaceImports(e);
            GenerateTypes(e);

            Output.WriteLine("implementation");
            Output.WriteLine();

            LeftInImplementation(e);
            GenerateNamespaceEnd(e);
        }

        protected override void GenerateNamespaceEnd(CodeNamespace e)
        {
            Output.WriteLine("end.");
        }

        protected override void GenerateNamespaceImport(CodeNamespaceImport e)
        {
            // Not Used
        }

        #endregion //Namespace

        #region NamespaceImport
        protected void GenerateNamespaceImports(CodeNamespace e)
        {
            if (e.Imports.Count > 0)
            {
                Output.WriteLine("uses");
                bool first = true;
                Indent++;
                CodeNamespaceImportCollection collection1 = e.Imports;

                IEnumerator enumerator1 = collection1?.GetEnumerator();
                for(CodeNamespaceImport ni;  enumerator1?.MoveNext() == true;  Output.Write(ni.Namespace)) {
                    ni = (CodeNamespaceImport)enumerator1.Current;
                    if (!first) {
                        Output.WriteLine(',');
                    }
                    first = false;
                }
                Output.WriteLine(';');
                Output.WriteLine();
                Indent--;
            }
        }
        #endregion //NamespaceImport

        #region NamespaceStart
        protected override void GenerateNamespaceStart(CodeNamespace e)
        {
            Output.Write("namespace ");
            string name = e.Name;
            if (name?.Length > 0) {
                OutputIdentifier(e.Name);
            } else {
                OutputIdentifier("unnamed_namespace");
            }
            Output.WriteLine(';');
            Output.WriteLine();
        }
        #endregion //NamespaceStart

        #region ObjectCreate
        protected override void GenerateObjectCreateExpression(CodeObjectCreateExpression e)
        {
            Output.Write("<<ObjectCreateExpression:");
            Output.Write("new ");
            OutputType(e.CreateType);
            Output.Write('(');
            OutputExpressionList(e.Parameters);
            Output.Write(')');
            Output.WriteLine(":ObjectCreateExpression>>");
        }
        #endregion //ObjectCreate

        #region ParameterDeclaration
        protected override void GenerateParameterDeclarationExpression(CodeParameterDeclarationExpression e)
        {
            if (e.CustomAttributes.Count > 0)
                OutputAttributeDeclarations(e.CustomAttributes, null, true);
            OutputDirection(e.Direction);
            OutputTypeNamePair(e.Type, e.Name);
        }
        #endregion //ParameterDeclaration

        #region Primitive
        protected override void GeneratePrimitiveExpression(CodePrimitiveExpression e)
        {
            if (e.Value != null)
                Output.Write("<<PrimitiveExpression(" + e.Value.GetType().Name + "):");
            else
                Output.Write("<<PrimitiveExpression(null):");

            if (e.Value == null) {
                Output.Write(NullToken);
            }
            else {
                switch (e.Value)
                {
                    case string _:
                        Output.Write(QuoteSnippetString((string) e.Value));
                        break;

                    case char _:
                        Output.Write(QuoteSnippetString(e.Value.ToString()));
                        break;

                    case byte _:
                        Output.Write(((byte) e.Value).ToString(CultureInfo.InvariantCulture));
                        break;

                    case short _:
                        Output.Write(((short) e.Value).ToString(CultureInfo.InvariantCulture));
                        break;

                    case int _:
                        Output.Write(((int) e.Value).ToString(CultureInfo.InvariantCulture));
                        break;

                    case long _:
                        Output.Write(((long) e.Value).ToString(CultureInfo.InvariantCulture));
                        break;

                    case float _:
                        GenerateSingleFloatValue((float) e.Value);
                        break;

                    case double _:
                        GenerateDoubleValue((double) e.Value);
                        break;

                    case decimal _:
                        GenerateDecimalValue((decimal) e.Value);
                        break;

                    case bool _:
                        if ((bool) e.Value)
                            Output.Write("true");
                        else
                            Output.Write("false");
                        break;

                    default:
                        throw new ArgumentException("Invalid Primitive Type", e.Value.GetType().ToString());
                }
            }
            Output.WriteLine(":PrimitiveExpression>>");
        }

        #endregion //Primitive

        #region Property
        protected static CodeVariableReferenceExpression GetGetCandidateFieldReference(CodeMemberProperty e)
        {
            CodeVariableReferenceExpression expr = null;

            if (e.GetStatements.Count == 1)
            {
                CodeStatement stat = e.GetStatements[0];
                if (stat is CodeMethodReturnStatement)
                {
                    CodeMethodReturnStatement retStat = (CodeMethodReturnStatement) stat;
                    if (retStat.Expression is CodeVariableReferenceExpression)
                        expr = (CodeVariableReferenceExpression) retStat.Expression;
                }
            }
            return expr;
        }

        protected static CodeVariableReferenceExpression GetSetCandidateFieldReference(CodeMemberProperty e)
        {
            CodeVariableReferenceExpression expr = null;

            if (e.SetStatements.Count == 1)
            {
                CodeStatement stat = e.SetStatements[0];
                if (stat is CodeAssignStatement)
                {
                    CodeAssignStatement retStat = (CodeAssignStatement) stat;
                    if (retStat.Right is CodePropertySetValueReferenceExpression && retStat.Left is CodeVariableReferenceExpression)
                        expr = (CodeVariableReferenceExpression) retStat.Left;
                }
            }
            return expr;
        }

        protected override void GenerateProperty(CodeMemberProperty e, CodeTypeDeclaration c)
        {
            if (e.CustomAttributes.Count > 0)
                OutputAttributeDeclarations(e.CustomAttributes);

            OutputMemberScopeModifierForContextConsumption(e.Attributes);
            Output.Write("property ");

            if (e.PrivateImplementationType != null) {
                Output.Write(e.PrivateImplementationType.BaseType);
                Output.Write('.');
            }

            OutputIdentifier(e.Name);
			Output.WriteLine(": ");
            OutputType(e.Type);

            CodeVariableReferenceExpression varRef;

            if (e.HasGet) {
                if (c.IsClass == true) {
                    Output.Write(" read ");
                    varRef = GetGetCandidateFieldReference(e);

                    if (varRef != null) {
                        GenerateExpression(varRef);
                    } else {
                        Output.Write("get_");
                        Output.Write(e.Name);
                    }
                }
                else if (c.IsInterface) {
                    Output.Write(" read");
                }
            }

            if (e.HasSet) {
                if (c.IsClass == true) {
                    Output.Write(" write ");
                    varRef = GetSetCandidateFieldReference(e);
                    if (varRef != null) {
                        GenerateExpression(varRef);
                    } else {
                        Output.Write("set_");
                        Output.Write(e.Name);
                    }
                }
                else if (c.IsInterface) {
                    Output.Write(" write");
                }
            }

            Output.Write(';');
            OutputMemberScopeModifier(e.Attributes);
            Output.WriteLine();
        }
        #endregion //Property

        #region PropertyReference
        protected override void GeneratePropertyReferenceExpression(CodePropertyReferenceExpression e)
        {
            Output.Write("<<PropertyReferenceExpression:");
            GenerateObjectReference(e.TargetObject);
            Output.Write(e.PropertyName);
            Output.Write(":PropertyReferenceExpression>>");
        }
        #endregion //PropertyReference

        #region PropertySetValueReference
        protected override void GeneratePropertySetValueReferenceExpression(CodePropertySetValueReferenceExpression e)
        {
            Output.Write("aValue");
        }
        #endregion //PropertySetValueReference

        #region RemoveEvent
        protected override void GenerateRemoveEventStatement(CodeRemoveEventStatement e)
        {
            GenerateEventReferenceExpression(e.Event);
            Output.Write(" -= ");
            GenerateExpression(e.Listener);
            Output.WriteLine(';');
        }
        #endregion //RemoveEvent

        #region SingleFloatValue
        protected override void GenerateSingleFloatValue(float d)
        {
            Output.Write(d.ToString(CultureInfo.InvariantCulture));
        }
        #endregion //SingleFloatValue

        #region SnippetExpression
        protected override void GenerateSnippetExpression(CodeSnippetExpression e)
        {
            Output.Write(e.Value);
        }
        #endregion //SnippetExpression

        #region SnippetMember
        protected override void GenerateSnippetMember(CodeSnippetTypeMember e)
        {
            Output.WriteLine("{ToDo: Generate SnippetMember for interface}");
        }
        protected void GenerateSnippetMemberImplementation(CodeSnippetTypeMember e)
        {
            Output.WriteLine("{ToDo: Generate proper SnippetMember for implementation}");
            Output.WriteLine(e.Text);
            Output.WriteLine();
        }
        #endregion //SnippetMember

        #region SnippetStatement
        protected override void GenerateSnippetStatement(CodeSnippetStatement e)
        {
            Output.WriteLine(e.Value);
        }
        #endregion //SnippetStatement

        #region TargetReference
        protected void GenerateObjectReference(CodeExpression targetObject)
        {
            Output.Write("<<TargetObject:");
            if (targetObject != null) {
                if (targetObject is CodeBinaryOperatorExpression) {
                    Output.Write('(');
                    GenerateExpression(targetObject);
                    Output.Write(')');
                }
                else {
                    GenerateExpression(targetObject);
                }

                if (targetObject is CodeBaseReferenceExpression)
                    Output.Write('.');
                else
                    Output.Write('.');
            }
            Output.Write(":TargetObject>>");
        }
        #endregion //TargetReference

        #region ThisReference
        protected override void GenerateThisReferenceExpression(CodeThisReferenceExpression e)
        {
            Output.Write("<<ThisReferenceExpression:");
            Output.Write("self");
            Output.WriteLine(":ThisReferenceExpression>>");
        }
        #endregion //ThisReference

        #region ThrowException
        protected override void GenerateThrowExceptionStatement(CodeThrowExceptionStatement e)
        {
            Output.Write("raise");
            if (e.ToThrow != null) {
                Output.Write(' ');
                GenerateExpression(e.ToThrow);
            }
            Output.WriteLine(';');
        }
        #endregion //ThrowException

        #region TryCatchFinally
        protected override void GenerateTryCatchFinallyStatement(CodeTryCatchFinallyStatement e)
        {
            Output.WriteLine("try");
            Indent++;
            GenerateStatements(e.TryStatements);
            Indent--;
            if (e.CatchClauses.Count > 0) {
                Output.WriteLine("except");
                Indent++;
                CodeCatchClauseCollection collection1 = e.CatchClauses;

                IEnumerator enumerator1 = collection1?.GetEnumerator();
                for(CodeCatchClause clause;  enumerator1?.MoveNext() == true; ) {
                    clause = (CodeCatchClause)enumerator1.Current;
                    Output.Write("on ");
                    OutputIdentifier(clause.LocalName);
					Output.WriteLine(": ");
                    OutputType(clause.CatchExceptionType);
                    Output.WriteLine(" do begin");
                    Indent++;
                    GenerateStatements(clause.Statements);
                    Indent--;
                    Output.WriteLine("end;");
                }
                Indent--;
            }
            if (e.FinallyStatements.Count > 0) {
                Output.WriteLine("finally");
                Indent++;
                GenerateStatements(e.FinallyStatements);
                Indent--;
            }
            Output.WriteLine("end;");
        }
        #endregion //TryCatchFinally

        #region Type
        protected override void GenerateTypeOfExpression(CodeTypeOfExpression e)
        {
            Output.Write("<<TypeOfExpression:");
            Output.Write("typeof(");
            OutputType(e.Type);
            Output.Write(')');
            Output.WriteLine(":TypeOfExpression>>");
        }

        protected override void GenerateTypeConstructor(CodeTypeConstructor e)
        {
            Output.WriteLine("class constructor Create;");
        }

        private CodeTypeDeclaration currentImplementationType;

        protected void GenerateTypeConstructorImplementation(CodeTypeConstructor e)
        {
            if (!IsCurrentClass && !IsCurrentStruct && (currentImplementationType == null || (!currentImplementationType.IsClass && !currentImplementationType.IsStruct)))
                return;

            Output.Write("class constructor ");
			Output.Write(currentImplementationType != null ? currentImplementationType.Name : CurrentTypeName);
            Output.WriteLine(".Create;");
            Output.WriteLine("begin");
            Indent++;
            GenerateStatements(e.Statements);
            Indent--;
            Output.WriteLine("end;");
        }

        protected void GenerateTypesMethods(CodeTypeDeclaration type)
        {
            if (!type.IsClass && !type.IsStruct)
                return;

            currentImplementationType = type;
            bool first = true;
            CodeTypeMemberCollection collection1 = type.Members;

            IEnumerator enumerator1 = collection1?.GetEnumerator();
            for(CodeTypeMember member;  enumerator1?.MoveNext() == true;  member = (CodeTypeMember)enumerator1.Current) {
                member = (CodeTypeMember)enumerator1.Current;
                if (member is CodeTypeConstructor) {
                    CodeTypeConstructor tempTypeConstructor = (CodeTypeConstructor)member;
                    GenerateCommentIfFirst(ref first, type);
                    GenerateTypeConstructorImplementation(tempTypeConstructor);
                } else if (member is CodeConstructor) {
                    CodeConstructor tempConstructor = (CodeConstructor)member;
                    GenerateCommentIfFirst(ref first, type);
                    GenerateConstructorImplementation(tempConstructor, type);
                } else if (member is CodeEntryPointMethod) {
                    CodeEntryPointMethod tempMethod = (CodeEntryPointMethod)member;
                    GenerateCommentIfFirst(ref first, type);
                    GenerateEntryPointMethodImplementation(tempMethod, type);
                } else if (member is CodeMemberMethod) {
                    CodeMemberMethod tempMethod = (CodeMemberMethod)member;
                    GenerateCommentIfFirst(ref first, type);
                    GenerateMethodName(tempMethod, type);
                } else if (member is CodeMemberProperty) {
                    CodeMemberProperty tempProp = (CodeMemberProperty)member;
                    if (tempProp.HasGet || tempProp.HasSet) {
                        GenerateCommentIfFirst(ref first, type);
                        GeneratePropertyName(tempProp, type);
                    }
                } else if (member is CodeSnippetTypeMember) {
                    CodeSnippetTypeMember tempSnippet = (CodeSnippetTypeMember)member;
                    GenerateSnippetMemberImplementation(tempSnippet);
                }
            }
        }

        protected override void GenerateTypeEnd(CodeTypeDeclaration e)
        {
            if (IsCurrentDelegate)
                return;
            if (e.IsEnum)
                return;

            Indent--;
            Output.WriteLine("end;");
            Output.WriteLine();
        }

        protected override void GenerateTypeStart(CodeTypeDeclaration e)
        {
            if (e.CustomAttributes.Count > 0) 
                OutputAttributeDeclarations(e.CustomAttributes);

            TypeAttributes attributes = e.TypeAttributes & TypeAttributes.VisibilityMask;

            if (e.IsEnum)
            {
                OutputIdentifier(e.Name);
                Output.Write(" = ");

                if (attributes == TypeAttributes.Public)
                {
                    Output.Write("public ");
                }

                Output.Write("enum ");
                Output.Write('(');
                bool first = true;
                CodeTypeMemberCollection collection1 = e.Members;

                IEnumerator enumerator1 = collection1?.GetEnumerator();
                for(CodeTypeMember currentMember;  enumerator1?.MoveNext() == true; ) {
                    currentMember = (CodeTypeMember)enumerator1.Current;
                    if (!first) {
                        Output.Write(", ");
                    }
                    first = false;
                    if (currentMember.CustomAttributes.Count > 0)
                        OutputAttributeDeclarations(currentMember.CustomAttributes);
                    OutputIdentifier(currentMember.Name);
                    CodeMemberField codeField = (CodeMemberField)currentMember;
                    if (codeField.InitExpression != null) {
                        Output.Write(" = ");
                        GenerateExpression(codeField.InitExpression);
                    }
                }
                Output.WriteLine(");");
                Output.WriteLine();
                return;
            }
            OutputIdentifier(e.Name);
            Output.Write(" = ");

            if (attributes == TypeAttributes.Public)
            {
                Output.Write("public ");
            }

            if (e.IsClass)
                Output.Write("class");
            else if (e.IsInterface)
                Output.Write("interface");
            else if (e.IsStruct)
                Output.Write("record");

            if (e.BaseTypes.Count > 0) {
                Output.Write('(');
                bool first = true;
                CodeTypeReferenceCollection collection1 = e.BaseTypes;

                IEnumerator enumerator1 = collection1?.GetEnumerator();
                for(CodeTypeReference typeRef;  enumerator1?.MoveNext() == true;  OutputType(typeRef)) {
                    typeRef = (CodeTypeReference)enumerator1.Current;
                    if (!first) {
                        Output.Write(", ");
                    }
                    first = false;
                }
                Output.Write(')');
            }
            Output.WriteLine();
            Indent++;
        }
        #endregion //Type

        #region Types
        protected void GenerateTypes(CodeNamespace e)
        {
            if (e.Types.Count > 0) {
                Output.WriteLine("type");
                Indent++;
                CodeTypeDeclarationCollection collection1 = e.Types;

                IEnumerator enumerator1 = collection1?.GetEnumerator();
                for(CodeTypeDeclaration currentType;  enumerator1?.MoveNext() == true; ) {
                    currentType = (CodeTypeDeclaration)enumerator1.Current;
                    if (Options.BlankLinesBetweenMembers)
                        Output.WriteLine();
                    GenerateType(currentType);
                }
                Indent--;
            }
        }

        protected void GenerateType(CodeTypeDeclaration e)
        {
            GenerateCommentStatements(e.Comments);
            GenerateTypeStart(e);
            GenerateTypeNamesForSection(e, MemberAttributes.Private);
            GenerateTypeNamesForSection(e, MemberAttributes.Assembly);
            GenerateTypeNamesForSection(e, MemberAttributes.Family);
            GenerateTypeNamesForSection(e, MemberAttributes.FamilyOrAssembly);
            GenerateTypeNamesForSection(e, MemberAttributes.Public);
            GenerateTypeEnd(e);
        }
        #endregion //Types

        #region TypeReference
        private void GenerateCommentIfFirst(ref bool first, CodeTypeDeclaration type)
        {
            if (first) {
                Output.WriteLine("{ " + type.Name + " }");
                Output.WriteLine();
                first = false;
            }
        }

        private void GeneratePropFieldTagIfFirst(ref bool first, CodeTypeDeclaration type, MemberAttributes attributes)
        {
            if (first && type.IsClass) {
                OutputMemberAccessModifier(attributes);
                Output.WriteLine();
                Indent++;
                first = false;
            }
        }

        protected void GenerateTypeNamesForSection(CodeTypeDeclaration e, MemberAttributes attributes)
        {
            if (e.IsEnum)
                return;
            bool first = true;
            CodeTypeMemberCollection collection1 = e.Members;

            IEnumerator enumerator1 = collection1?.GetEnumerator();
            for(CodeTypeMember currentMember;  enumerator1?.MoveNext() == true;  currentMember = (CodeTypeMember)enumerator1.Current) {
                currentMember = (CodeTypeMember)enumerator1.Current;
                if (attributes == MemberAttributes.Private && currentMember is CodeMemberProperty) {
                    GeneratePropFieldTagIfFirst(ref first, e, attributes);
                    GeneratePropertyImplementationName((CodeMemberProperty) currentMember, e);
                }

                if ((currentMember.Attributes & MemberAttributes.AccessMask) == attributes)
                {
                    GeneratePropFieldTagIfFirst(ref first, e, attributes);
                    CodeTypeMember codemember = currentMember;

                    if (codemember is CodeMemberField)
                        GenerateField((CodeMemberField) currentMember);
                    else if (codemember is CodeTypeConstructor)
                        GenerateTypeConstructor((CodeTypeConstructor) currentMember);
                    else if (codemember is CodeConstructor)
                        GenerateConstructor((CodeConstructor) currentMember, e);
                    else if (codemember is CodeMemberMethod)
                        GenerateMethod((CodeMemberMethod) currentMember, e);
                    else if (codemember is CodeMemberEvent)
                        GenerateEvent((CodeMemberEvent) currentMember, e);
                    else if (codemember is CodeMemberProperty)
                        GenerateProperty((CodeMemberProperty) currentMember, e);
                    else if (codemember is CodeSnippetTypeMember)
                        GenerateSnippetMember((CodeSnippetTypeMember) currentMember);
                    else 
                        Output.WriteLine("{ Unsupported CodeDom type: " + currentMember.Name + " (type " + currentMember.GetType().Name + ") }");
                }
            }

            if (!first)
                Indent--;
        }

        protected void LeftInImplementation(CodeNamespace e)
        {
            CodeTypeDeclarationCollection collection1 = e.Types;

            IEnumerator enumerator1 = collection1?.GetEnumerator();
            for(CodeTypeDeclaration currentType;  enumerator1?.MoveNext() == true; ) {
                currentType = (CodeTypeDeclaration)enumerator1.Current;
                GenerateTypesMethods(currentType);
            }
        }
        #endregion //TypeReference

        #region VariableDeclaration
        protected override void GenerateVariableDeclarationStatement(CodeVariableDeclarationStatement e)
        {
        }

        protected void GenVarDeclStatement(CodeVariableDeclarationStatement e)
        {
            Output.Write("<<VariableDeclarationStatement:");
            OutputTypeNamePair(e.Type, e.Name);
            if (e.InitExpression != null) {
                Output.Write(" := ");
                GenerateExpression(e.InitExpression);
            }
            Output.WriteLine(';');
            Output.WriteLine(":VariableDeclarationStatement>>");
        }
        #endregion //VariableDeclaration

        #region VariableReference
        protected override void GenerateVariableReferenceExpression(CodeVariableReferenceExpression e)
        {
            Output.Write("<<VariableReferenceExpression:");
            OutputIdentifier(e.VariableName);
            Output.WriteLine(":VariableReferenceExpression>>");
        }
        #endregion //VariableReference

        protected override string GetResponseFileCmdArgs(CompilerParameters options, string cmdArgs)
        {
            return null;
        }

        protected override string GetTypeOutput(CodeTypeReference type)
        {
            string baseType = null;

            if (type.ArrayElementType != null) {
                int rank = type.ArrayRank - 1;
                for (int i = 0; i <= rank; i++) {
                    baseType += "array of ";
                }
                baseType += GetTypeOutput(type.ArrayElementType);
            } else {
                baseType = ConvertIdentifierToValid(type.BaseType);
            }
            return baseType;
        }

        protected override bool IsValidIdentifier(string value)
        {
            if (IsKeyword(value))
                return false;
            else
                return true;
        }

        protected override void OutputAttributeArgument(CodeAttributeArgument arg)
        {
            if (arg.Name != null && arg.Name.Length > 0) {
                OutputIdentifier(arg.Name);
                Output.Write(" := ");
            }
            GenerateExpression(arg.Value);
        }

        protected override void OutputDirection(FieldDirection dir)
        {
            switch (dir) {
                case FieldDirection.In :
                    break;
                case FieldDirection.Out :
                    Output.Write("out ");
                    break;
                case FieldDirection.Ref :
                    Output.Write("var ");
                    break;
            }
        }

        protected override void OutputFieldScopeModifier(MemberAttributes attributes)
        {
        }

        protected override void OutputIdentifier(string ident)
        {
            Output.Write(CreateEscapedIdentifier(ident));
        }

        protected override void OutputMemberAccessModifier(MemberAttributes attributes)
        {
            switch (attributes & MemberAttributes.AccessMask) 
            {
                case MemberAttributes.Assembly :
                    Output.Write("assembly ");
                    break;
                case MemberAttributes.FamilyOrAssembly :
                    Output.Write("assembly or protected ");
                    break;
                case MemberAttributes.FamilyAndAssembly :
                    Output.Write("assembly and protected ");
                    break;
                case MemberAttributes.Family :
                    Output.Write("protected ");
                    break;
                case MemberAttributes.Private :
                    Output.Write("private ");
                    break;
                case MemberAttributes.Public :
                    Output.Write("public ");
                    break;
            }
        }

        protected override void OutputMemberScopeModifier(MemberAttributes attr)
        {
            MemberAttributes scopemask = attr & MemberAttributes.ScopeMask;

            switch(scopemask)
            {
                case MemberAttributes.Abstract:
                    Output.Write(" abstract;");
                    return;

                case MemberAttributes.Final:
                    return;

                case  MemberAttributes.Static:
                    return;

                case MemberAttributes.Override:
                    Output.Write(" override;");
                    return;

                case MemberAttributes.Const:
                    break;

                case MemberAttributes.Override | MemberAttributes.Final:
                    Output.Write(" override; final;");
                    return;
            }

            MemberAttributes access = attr & MemberAttributes.AccessMask;

            if ((access == MemberAttributes.Family) || (access == MemberAttributes.Public)) {
                Output.Write(" virtual;");
            }
            return;
        }

        protected void OutputMemberScopeModifierForContextConsumption(MemberAttributes attr)
        {
            MemberAttributes scopemask = attr & MemberAttributes.ScopeMask;

            if (scopemask == MemberAttributes.Static) {
                Output.Write("class ");
            }
        }

        protected override void OutputOperator(CodeBinaryOperatorType op)
        {
            switch (op) {
                case CodeBinaryOperatorType.Add :
                    Output.Write('+');
                    break;
                case CodeBinaryOperatorType.Subtract : 
                    Output.Write('-');
                    break;
                case CodeBinaryOperatorType.Multiply :
                    Output.Write('*');
                    break;
                case CodeBinaryOperatorType.Divide :
                    Output.Write('/');
                    break;
                case CodeBinaryOperatorType.Modulus :
                    Output.Write("mod");
                    break;
                case CodeBinaryOperatorType.Assign :
                    Output.WriteLine(":=");
                    break;
                case CodeBinaryOperatorType.IdentityInequality :
                    Output.Write("<>");
                    break;
                case CodeBinaryOperatorType.IdentityEquality :
                    Output.Write("==");
                    break;
                case CodeBinaryOperatorType.ValueEquality :
                    Output.Write('=');
                    break;
                case CodeBinaryOperatorType.BitwiseOr :
                    Output.Write("or");
                    break;
                case CodeBinaryOperatorType.BitwiseAnd :
                    Output.Write("and");
                    break;
                case CodeBinaryOperatorType.BooleanOr :
                    Output.Write("or");
                    break;
                case CodeBinaryOperatorType.BooleanAnd :
                    Output.Write("and");
                    break;
                case CodeBinaryOperatorType.LessThan :
                    Output.Write('<');
                    break;
                case CodeBinaryOperatorType.LessThanOrEqual :
                    Output.Write("<=");
                    break;
                case CodeBinaryOperatorType.GreaterThan :
                    Output.Write('>');
                    break;
                case CodeBinaryOperatorType.GreaterThanOrEqual :
                    Output.Write(">=");
                    break;
            }
        }

        protected override void OutputParameters(CodeParameterDeclarationExpressionCollection p)
        {
            bool any = true;
            if (p != null) {
                foreach (CodeParameterDeclarationExpression current in p) {
                    if (any) {
                        any = false;
                    } else {
                        Output.Write("; ");
                    }
                    GenerateExpression(current);
                }
            }
        }

        protected virtual void OutputStartingBrace()
        {
        }

        protected override void OutputType(CodeTypeReference typeRef)
        {
            Output.Write(GetTypeOutput(typeRef));
        }

        protected override void OutputTypeNamePair(CodeTypeReference typeRef, string name)
        {
            OutputIdentifier(name);
			Output.WriteLine(": ");
            OutputType(typeRef);
        }

        protected override void ProcessCompilerOutputLine(CompilerResults results, string line)
        {
        }

        protected override string QuoteSnippetString(string value)
        {
            // Use escape sequences only if we need to. Everything else
            // can be passed as-is in a Prirara string literal.
            StringBuilder b = new StringBuilder(value.Length + 5);

            bool inSingleQuote = false;

            for (int i = 0; i < value.Length; i++)
            {
                char c = value[i];
				if (c < ' ')
				{
					if (inSingleQuote)
					{
						b.Append('\'');
						inSingleQuote = false; 
					}
					b.Append('#');
					b.Append(((short)c).ToString(NumberFormatInfo.InvariantInfo));
				}
				else if (c == '\'')
				{
					if (inSingleQuote)
					{
						b.Append("''");
					}
					else
					{
						b.Append("#39");
					}
				}
				else
				{
					if (!inSingleQuote)
					{
						b.Append('\'');
						inSingleQuote = true;
					}
					b.Append(c);                           
				}
            }
            if (inSingleQuote) {
                b.Append('\'');
                inSingleQuote = false;
            }

            if (value.Length == 0)
                b.Append("''");
            Output.Write(b.ToString());
            return null;
        }

        protected string GetEscapedSlashes(string s)
        {
            string r = null;
            return r;
        }

        protected override bool Supports(GeneratorSupport generatorSupport)
        {
            bool bSupport = false;
  
            return bSupport;
        }
	}
}
