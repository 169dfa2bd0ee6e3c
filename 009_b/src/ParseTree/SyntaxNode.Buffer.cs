namespace ParseTree
{
    // The names the buffer editor (012's BufferUtil) reads the parse tree by, for what the nodes
    // hold under other names.
    public abstract partial class SyntaxNode
    {
        /// <summary>The node's text as written, for generated code (GetString(false), as Text gives it).</summary>
        public string ToSource()
        {
            return GetString(false);
        }

        /// <summary>The number of tokens the node spans: its own token for a leaf, else its children's; 0 for a node parsed from nothing (a missing statement).</summary>
        public int TokenCount
        {
            get
            {
                if (ChildCount == 0)
                    return Token != null ? 1 : 0;
                int count = 0;
                for (int i = 0; i < ChildCount; i++)
                    if (this[i] != null)
                        count += this[i].TokenCount;
                return count;
            }
        }

        /// <summary>The type declaration the node lies in (FindName): the nearest class or type declaration, else the class the outermost method's name qualifies; null when there is none.</summary>
        public NamedSymbol EnclosingContainer()
        {
            return FindName();
        }
    }

    /// <summary>What a type declaration declares, as the buffer editor asks before it inserts members (a class block's kind: Value112, Value144, Value166).</summary>
    public enum ContainerKind
    {
        Other,
        Class,
        Record,
        Interface,
    }
}

/// <summary>The buffer editor's names for a type declaration's name (012's BufferUtil reads them without importing b).</summary>
public static class BufferNodeNames
{
    /// <summary>The source declaration node (CodeCompletion.ISourceElement.Node) of what an operand's first child names in the unit's document.</summary>
    internal static ParseTree.DisplayNodeBase DeclarationOf(ParseTree.CompilationUnit unit, ParseTree.SyntaxNode operand, CodeCompletion.CodeCompletionProvider provider)
    {
        if (operand == null || operand.ChildCount == 0 || unit.UnitOptions == null)
            return null;
        CodeCompletion.ISourceElement source = provider.GetSymbolAt(unit.UnitOptions, operand.GetChild(0)) as CodeCompletion.ISourceElement;
        return source == null ? null : source.Node as ParseTree.DisplayNodeBase;
    }

    extension(ParseTree.NamedSymbol declaration)
    {
        /// <summary>The declared name without its qualifier (the name node's last identifier).</summary>
        public string Name
        {
            get { return declaration.NameNode == null ? "" : declaration.NameNode.LastIdentifier; }
        }

        /// <summary>The declared name without its qualifier (Name), as a rename compares it.</summary>
        public string BaseName
        {
            get { return declaration.Name; }
        }

        /// <summary>Declared with a qualified name ("TOuter.TInner = class").</summary>
        public bool IsQualified
        {
            get { return declaration.NameNode != null && declaration.NameNode.Qualifier != null; }
        }

        /// <summary>The declared name's node (NameNode), whose Qualifier is the part before the name.</summary>
        public ParseTree.QualifiedName Qualifier
        {
            get { return declaration.NameNode; }
        }

        /// <summary>What the declaration declares, by its node kind (a class, a record, an interface, or another type).</summary>
        public ParseTree.ContainerKind Kind
        {
            get
            {
                switch (declaration.NodeType)
                {
                    case ParseTree.MessageCode.Value112: return ParseTree.ContainerKind.Class;
                    case ParseTree.MessageCode.Value144: return ParseTree.ContainerKind.Record;
                    case ParseTree.MessageCode.Value166: return ParseTree.ContainerKind.Interface;
                    default: return ParseTree.ContainerKind.Other;
                }
            }
        }
    }

    extension(ParseTree.QualifiedName name)
    {
        /// <summary>The first identifier of a qualified name ("TOuter" of "TOuter.TInner"); null for a name of one identifier.</summary>
        public ParseTree.SyntaxNode Qualifier
        {
            get
            {
                ParseTree.SyntaxNode first = null;
                int count = 0;
                for (int i = 0; i < name.ChildCount; i++)
                {
                    if (name[i] is ParseTree.Identifier)
                    {
                        if (count == 0)
                            first = name[i];
                        count++;
                    }
                }
                return count > 1 ? first : null;
            }
        }
    }

    extension(ParseTree.SectionNode section)
    {
        /// <summary>The section's type sections (UsesClauses), as the rename walks the interface's classes.</summary>
        public System.Collections.Generic.List<ParseTree.TypeSection> TypeSections
        {
            get { return section.UsesClauses; }
        }
    }

    extension(ParseTree.TypeNameNode name)
    {
        /// <summary>The name's last part with its generic arguments (LeafName): a method implementation's own name.</summary>
        public string Name
        {
            get { return name.LeafName; }
        }

        /// <summary>The name as written, with its qualifier and without generic arguments (GetString(false)).</summary>
        public string FullName
        {
            get { return name.GetString(false); }
        }

        /// <summary>Where the type part of a method's name ends ("TCircle" of "TCircle.Area": the identifier before the last); the last identifier's end for a name of one, the node's for one without.</summary>
        public ParseTree.SourcePosition GetNameEndPoint(bool inclusive)
        {
            ParseTree.SyntaxNode last = null;
            for (int i = name.ChildCount - 1; i >= 0; i--)
            {
                if (name[i] is ParseTree.Identifier && last != null)
                    return name[i].GetEndPoint(inclusive);
                if (name[i] is ParseTree.Identifier)
                    last = name[i];
            }
            return last != null ? last.GetEndPoint(inclusive) : name.GetEndPoint(inclusive);
        }
    }

    extension(ParseTree.CompilationUnit unit)
    {
        /// <summary>Adds the method implementations of the class called name (lower case) to result (FindAllInstances).</summary>
        public void FindMethods(string name, System.Collections.ArrayList result)
        {
            unit.FindAllInstances(name, result);
        }

        /// <summary>The node that starts on the line or spans it (FindNodeLeft); null when there is none.</summary>
        public ParseTree.SyntaxNode FindByLine(int line)
        {
            return unit.FindNodeLeft(line);
        }

        /// <summary>The declaration in source of the name a binary expression's left operand is (its first child resolved by the provider); null when it is no source declaration.</summary>
        public ParseTree.DisplayNodeBase FindLeftDeclaration(ParseTree.BinaryExpression binary, CodeCompletion.CodeCompletionProvider provider)
        {
            return BufferNodeNames.DeclarationOf(unit, binary.Left, provider);
        }

        /// <summary>The declaration in source of the name a binary expression's right operand is; null when it is no source declaration.</summary>
        public ParseTree.DisplayNodeBase FindRightDeclaration(ParseTree.BinaryExpression binary, CodeCompletion.CodeCompletionProvider provider)
        {
            return BufferNodeNames.DeclarationOf(unit, binary.Right, provider);
        }
    }

    extension(ParseTree.MethodHeaderNode header)
    {
        /// <summary>A class (static) method (IsClassMember).</summary>
        public bool IsClassMethod
        {
            get { return header.IsClassMember; }
        }

        /// <summary>The header as a format with {0} where the name goes (GetHeaderFormat), as a generated implementation's header is written.</summary>
        public string GetTemplate()
        {
            return header.GetHeaderFormat();
        }
    }

    extension(ParseTree.ItemsCollection messages)
    {
        /// <summary>The most severe message's severity (GetHighestSeverity).</summary>
        public ParseTree.MessageSeverity HighestSeverity()
        {
            return messages.GetHighestSeverity();
        }
    }

    extension(CoreModel.MethodSymbol method)
    {
        /// <summary>A declared override (Flags Override, as MethodDefinition.IsOverride reads it); the code model's own members answer by their IsOverride.</summary>
        public bool IsOverride
        {
            get { return method.Flags == CoreModel.MethodFlags.Override; }
        }
    }

    extension(CoreModel.ParameterSymbol parameter)
    {
        /// <summary>A 'params' parameter (IsParams).</summary>
        public bool IsParamArray
        {
            get { return parameter.IsParams; }
        }
    }

    extension(Configuration.ParseOptions step)
    {
        /// <summary>What the member code inserts (Verbosity: event, field, method or property).</summary>
        public Configuration.Verbosity Kind
        {
            get { return step.Verbosity; }
        }

        /// <summary>The member's declaration text a batch inserts (Declaration): a method's signature, a field's declaration.</summary>
        public string Name
        {
            get { return step.Declaration; }
        }

        /// <summary>The method's implementation a batch inserts with it (Implementation).</summary>
        public string Body
        {
            get { return step.Implementation; }
        }
    }

    extension(ParseTree.BinaryExpression binary)
    {
        /// <summary>Whether the left operand was parsed (Left is set).</summary>
        public bool HasLeft
        {
            get { return binary.Left != null; }
        }

        /// <summary>Whether the right operand was parsed (Right is set).</summary>
        public bool HasRight
        {
            get { return binary.Right != null; }
        }
    }

    extension(ParseTree.DeclarationList body)
    {
        /// <summary>The body's "begin" keyword node (its first child); null when the body does not start with one.</summary>
        public ParseTree.SyntaxNode BeginBlock
        {
            get { return body.ChildCount > 0 && body[0] is ParseTree.KeywordNode ? body[0] : null; }
        }

        /// <summary>The body's closing "end" keyword node (its last keyword child); null when it has none.</summary>
        public ParseTree.SyntaxNode EndNode
        {
            get
            {
                for (int i = body.ChildCount - 1; i > 0; i--)
                {
                    if (body[i] is ParseTree.KeywordNode)
                        return body[i];
                }
                return null;
            }
        }
    }

    extension(ParseTree.LocalDeclaration variable)
    {
        /// <summary>The declaration's initial value (Expression); null when none is written.</summary>
        public ParseTree.ParseNode Body
        {
            get { return variable.Expression; }
        }
    }

    extension(CodeCompletion.SourceClass type)
    {
        /// <summary>The declaration node of the type's part at the index (Declarations[index]).</summary>
        public ParseTree.NamedSymbol GetNode(int index)
        {
            return type.Declarations[index];
        }
    }

    extension(ParseTree.CodeDocument document)
    {
        /// <summary>The project's model that resolves the document's names (Host).</summary>
        public CodeCompletion.CodeCompletionProvider Resolver
        {
            get { return document.Host; }
        }
    }

    extension(ParseTree.KeywordRegistry)
    {
        /// <summary>The language's reserved words (Keywords, case-insensitive), as a generated header escapes a type name that is one.</summary>
        public static ParseTree.KeywordTable Reserved
        {
            get { return ParseTree.KeywordRegistry.Keywords; }
        }
    }
}
