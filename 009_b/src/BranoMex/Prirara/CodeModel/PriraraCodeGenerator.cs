/*
 * Turns a CodeDom tree into Pascal-style source text. It writes attributes in brackets, escapes
 * identifiers by looking them up in a keyword list, and writes method and property implementations
 * whose local variables are gathered into one "var" block before "begin". For properties,
 * accessors that do more than read or write one variable get get_/set_ methods.
 * GeneratePropertyImplementationName declares those methods and GeneratePropertyName writes their
 * bodies, and both use the same test. All output goes through the shared Output writer, so every
 * Indent++ must be matched by an Indent-- or later lines are indented wrongly.
 */
namespace BranoMex.Prirara.CodeModel
{
	using System;
	using System.CodeDom;
	using System.CodeDom.Compiler;
	using System.Collections;
	using System.Globalization;

	public partial class PriraraCodeGenerator : CodeCompiler
	{
		/// <summary>
		/// IsKeyword upper-cases the value before looking it up, so an entry only matches if it is
		/// stored in upper case; the constructor starts this list empty.
		/// </summary>
		private ArrayList keywords;
		
		private void OutputAttributeDeclarations(CodeAttributeDeclarationCollection attributes)
		{
			OutputAttributeDeclarations(attributes, null, false);
		}
		
		private void OutputAttributeDeclarations(CodeAttributeDeclarationCollection attributes, string prefix)
		{
			OutputAttributeDeclarations(attributes, prefix, false);
		}
		
		/// <summary>
		/// Each attribute gets its own bracket pair from the Start/End hooks. For example, prefix
		/// "assembly: " with attributes A and B(1, 2) gives "[assembly: A]" and "[assembly: B(1,
		/// 2)]" on separate lines. With inline set to true they are separated by a space instead,
		/// as parameter attributes need.
		/// </summary>
		private void OutputAttributeDeclarations(CodeAttributeDeclarationCollection attributes, string prefix, bool inline)
		{
			if (attributes.Count == 0)
				return;
			
			if (attributes != null) {
				bool multiline;
				CodeAttributeDeclaration attribute;
				foreach (CodeAttributeDeclaration currentAttribute in attributes) {
					attribute = currentAttribute;
					GenerateAttributeDeclarationsStart(attributes);
					
					if (prefix != null)
						Output.Write(prefix);
						
					Output.Write(attribute.Name);
					
					if (attribute.Arguments.Count > 0) {
						Output.Write('(');
						
						// This flag marks the first argument, so a comma goes before every
						// argument except the first.
						multiline = true;
						
						CodeAttributeArgumentCollection collection1 = attribute.Arguments;
						IEnumerator enumerator1 = collection1?.GetEnumerator();
						// The for-iterator writes the argument after the body, so the separator
						// always comes before each argument.
						for(CodeAttributeArgument tempArg;  enumerator1?.MoveNext() == true;  OutputAttributeArgument(tempArg)) {
							tempArg = (CodeAttributeArgument)enumerator1.Current;
							if (multiline) {
								multiline = false;
							} else {
								Output.Write(", ");
							}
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
		}
		
		/// <summary>
		/// Writes the character as '#' followed by its decimal code, so a tab becomes "#9".
		/// </summary>
		private void ContinueOnNewLine(char ch)
		{
			Output.Write('#');
			Output.Write(((int)ch).ToString(NumberFormatInfo.InvariantInfo));
		}
		
		private string ConvertIdentifierToValid(string identifier)
		{
			return CreateEscapedIdentifier(identifier);
		}
		
		private static string GetTypeNameForSwitchStatements(string value)
		{
			string result = null;
			return result;
		}
		
		private bool IsKeyword(string value)
		{
			// A null value throws here, because ToUpperInvariant is called on it.
			return keywords.Contains(value.ToUpperInvariant());
		}
		
		private string NameCompiler { get => "Debug CodeDom"; }
		
		private string NameFileExtension { get => "debug"; }

		private string NameTokenNull { get => "[NULL]"; }

		protected override string CmdArgsFromParameters(CompilerParameters options)
		{
			string result = null;
			return result;
		}

		/// <summary>
		/// A keyword is escaped with '&amp;', so if "BEGIN" were listed, "begin" would become
		/// "&amp;begin". CreateValidIdentifier below uses '_' instead.
		/// </summary>
		protected override string CreateEscapedIdentifier(string value)
		{
			if (IsKeyword(value))
				return "&" + value;
			else
				return value;
		}

		protected override string CreateValidIdentifier(string value)
		{
			if (IsKeyword(value))
				return "_" + value;
			else
				return value;
		}

		/// <summary>
		/// Only variable declarations are written, all hoisted into a single "var" block ahead of
		/// the body. The indent opened at the first declaration is closed only if a block was
		/// actually opened. GenerateStatements later visits the same declarations, but
		/// GenerateVariableDeclarationStatement writes nothing, so they do not appear twice.
		/// </summary>
		protected void GenerateStatementList(CodeStatementCollection stmts) 
        {
            bool first = true;
			
            if (stmts != null)
            {
                foreach (CodeStatement stmt in stmts)
                {
                    if (stmt is CodeVariableDeclarationStatement) 
                    {
                        if (first)
                        {
                            // Local variable declarations are wrapped in a 'var' block
                            Output.WriteLine("var");
                            Indent++;
                        }

                        first = false;
                        // Generate a local variable declaration
                        GenVarDeclStatement((CodeVariableDeclarationStatement)stmt);
                    }
                }
            }
            if (!first)
            {
                Indent--;
            }
        }

        /// <summary>
        /// Writes the implementation section of a method: "method Type.Name(params): Return;", then
        /// the var block, then the begin/end body.
        /// </summary>
        protected void GenerateMethodName(CodeMemberMethod method, CodeTypeDeclaration type)
        {
            // Abstract methods get no implementation at all.
            if ((method.Attributes & MemberAttributes.ScopeMask) != MemberAttributes.Abstract)
            {
                OutputMemberScopeModifierForContextConsumption(method.Attributes);
                Output.Write("method ");
				OutputIdentifier(type.Name);
                Output.Write('.');
                OutputIdentifier(method.Name);
                if (method.Parameters.Count > 0)
                {
                    Output.Write('(');
                    OutputParameters(method.Parameters);
                    Output.Write(')');
                }
                // A void or missing return type writes no ": type" part.
                if (method.ReturnType != null && method.ReturnType.BaseType != typeof(void).FullName)
                {
                    Output.WriteLine(": ");
                    OutputType(method.ReturnType);
                }
                Output.WriteLine(';');
                GenerateStatementList(method.Statements);
                Output.WriteLine("begin");
                // Interface members get an empty begin/end pair.
                if (!IsCurrentInterface && ((method.Attributes & MemberAttributes.ScopeMask) != MemberAttributes.Abstract))
                {
                    Indent++;
                    GenerateStatements(method.Statements);
                    Indent--;
                }
                Output.WriteLine("end;");
                Output.WriteLine();
            }
        }
        /// <summary>
        /// Declares get_/set_ methods only for accessors that are not plain variable pass-throughs.
        /// For example, a getter whose only statement is "return fName" gets no get_ method,
        /// because GenerateProperty reads fName directly.
        /// </summary>
        protected void GeneratePropertyImplementationName(CodeMemberProperty property, CodeTypeDeclaration type)
        {
            CodeVariableReferenceExpression varRef;

            if (property.HasGet)
            {
                varRef = GetGetCandidateFieldReference(property);
                if (varRef == null)
                {
                    Output.Write("method get_");
					Output.Write(property.Name);
					Output.WriteLine(": ");
                    OutputType(property.Type);
                    Output.WriteLine(';');
                }
            }

            if (property.HasSet)
            {
                varRef = GetSetCandidateFieldReference(property);
                if (varRef == null)
                {
                    Output.Write("method set_");
                    Output.Write(property.Name);
                    Output.Write('(');
                    // The setter parameter is always named aValue, matching what
                    // GeneratePropertySetValueReferenceExpression writes.
                    OutputTypeNamePair(property.Type, "aValue");
                    Output.Write(')');
                    Output.WriteLine(';');
                }
            }
        }

        /// <summary>
        /// Writes bodies for exactly the accessors declared by GeneratePropertyImplementationName,
        /// using the same candidate-reference test so declarations and implementations stay paired;
        /// abstract properties are skipped.
        /// </summary>
        protected void GeneratePropertyName(CodeMemberProperty property, CodeTypeDeclaration type)
        {
            if ((property.Attributes & MemberAttributes.ScopeMask) != MemberAttributes.Abstract)
            {
                CodeVariableReferenceExpression varRef;

                if (property.HasGet)
                {
                    varRef = GetGetCandidateFieldReference(property);
                    if (varRef == null)
                    {
                        Output.Write("method ");
                        Output.Write(type.Name);
                        Output.Write(".get_");
						Output.Write(property.Name);
						Output.WriteLine(": ");
                        OutputType(property.Type);
                        Output.WriteLine(';');
                        Output.WriteLine("begin");
                        Indent++;
                        GenerateStatements(property.GetStatements);
                        Indent--;
                        Output.WriteLine("end;");

                        Output.WriteLine();
                    }
                }
                if (property.HasSet)
                {
                    varRef = GetSetCandidateFieldReference(property);
                    if (varRef == null)
                    {
                        Output.Write("method ");
                        Output.Write(type.Name);
                        Output.Write(".set_");
                        Output.Write(property.Name);
                        Output.Write("(aValue: ");
                        OutputType(property.Type);
                        Output.WriteLine(");");
                        Output.WriteLine("begin");
                        Indent++;
                        GenerateStatements(property.SetStatements);
                        Indent--;
                        Output.WriteLine("end;");
                        Output.WriteLine();
                    }
                }
            }
        }
    }
}
