namespace ParseTree
{
    using System.Collections.Generic;
    using TokenKind = Tokens.TokenKind;

    /// <summary>A generic type declaration as the "where" completion finds its type parameter list.</summary>
    public interface NodeLocator
    {
        ParameterList TypeParameters { get; }
    }

    /// <summary>A type declaration with a body of members (TypeBody: null for a forward declaration).</summary>
    public interface ITypeWithBody
    {
        TypeBodyNode TypeBody { get; }
    }

    /// <summary>
    /// A class, record or interface declaration of a type section, "Name[&lt;T&gt;] = [modifiers]
    /// class[(Ancestor, ...)] members end;": the keyword, the ancestors and the members, which
    /// the body (TypeBodyNode) lists. "class;" alone is a forward declaration (IsForward, no body);
    /// "class of T" a class reference type (no body either). The kind tells the three apart:
    /// a class is Value112, a record Value144, an interface Value166 (the kinds the completion's
    /// dispatch sends to the class body handler).
    /// </summary>
    public partial class Scope : NamedSymbol, ITypeWithBody
    {
        private readonly List<IReturnReference> ancestors = new List<IReturnReference>();
        private TokenKind keyword;
        private TypeBodyNode body;
        private bool isForward;
        private IReturnReference classOf;

        public Scope(TokenList scanner, AttributeSectionCollection declAttributes, QualifiedName name, ParameterList genericParameters, SyntaxNode assignment, VisibilityNode visibility, ModifierNode modifiers)
        {
            Initialize(scanner, false);
            if (declAttributes != null)
                attributes.AddRange(declAttributes);
            NameNode = name;
            AddChild(name);
            if (genericParameters != null)
            {
                IsGeneric = true;
                GenericParameters = genericParameters;
                AddChild(genericParameters);
            }
            AddChild(assignment);
            if (visibility != null)
            {
                HasVisibility = true;
                VisibilityClause = visibility;
                AddChild(visibility);
            }
            if (modifiers != null)
            {
                Modifiers = modifiers;
                Modifiers.IsTypeModifier = true;
                AddChild(modifiers);
            }
            DoParse();
        }

        // A class, record or interface declaration is the kind (Value2) whose methods the unit
        // matches to implementations and accessors (CompilationUnit.FindImplementation,
        // IsAccessorOwner), as a class block's (Value0) are.
        protected override DeclarationKind GetDeclarationType()
        {
            return DeclarationKind.Value2;
        }

        protected override void DoParse()
        {
            keyword = Reader.PeekKind();
            Consume(new KeywordNode(Reader, Reader.Current));
            if (keyword == TokenKind.Class && Reader.PeekKind() == TokenKind.Of)
            {
                Consume(new KeywordNode(Reader, Reader.Current));
                classOf = new IReturnReference(Reader);
                AddChild(classOf);
                ExpectTerminator();
                return;
            }
            if (Reader.PeekKind() == TokenKind.Semicolon)
            {
                isForward = true;
                Consume(new SemicolonNode(Reader, Reader.Current));
                return;
            }
            if (Reader.PeekKind() == TokenKind.OpenParen)
            {
                ParenthesisNode open = new ParenthesisNode(Reader, Reader.Current);
                Consume(open);
                while (!Reader.AtEnd && Reader.PeekKind() != TokenKind.CloseParen)
                {
                    IReturnReference ancestor = new IReturnReference(Reader);
                    AddChild(ancestor);
                    ancestors.Add(ancestor);
                    if (Reader.PeekKind() != TokenKind.Comma)
                        break;
                    Consume(new CommaNode(Reader, Reader.Current));
                }
                if (Reader.PeekKind() == TokenKind.CloseParen)
                {
                    ParenthesisNode close = new ParenthesisNode(Reader, Reader.Current);
                    Consume(close);
                    close.Matches.Add(open);
                    open.Matches.Add(close);
                }
                else
                {
                    ReportExpected(TokenKind.CloseParen, MessageSeverity.Value1);
                    return;
                }
                // "class(TBase);" declares the type with its ancestors and no members of its own.
                if (Reader.PeekKind() == TokenKind.Semicolon)
                {
                    Consume(new SemicolonNode(Reader, Reader.Current));
                    return;
                }
            }
            body = new TypeBodyNode(Reader, keyword == TokenKind.Interface);
            // The members are the declaration's own children, as a class block's are and as the
            // unit's lookups (FindDeclaration, FindRead/WriteAccessor) read them; the body keeps
            // its list for the sections, and its own messages move here with its children.
            foreach (SyntaxNode child in body.Children)
                AddChild(child);
            foreach (CompilerMessage message in body.Notifications)
                if (message.Element == body)
                    AttachNotification(message);
            if (Reader.PeekKind() == TokenKind.End)
            {
                Consume(new KeywordNode(Reader, Reader.Current));
                ExpectTerminator();
            }
            else
                ReportExpected(TokenKind.End, MessageSeverity.Value1);
        }

        public override bool IsKeywordContainer
        {
            get { return true; }
        }

        /// <summary>Whether the declaration is a forward one ("class;"): the type is declared again later with its members.</summary>
        public bool IsForward
        {
            get { return isForward; }
        }

        /// <summary>The type's body with its members; null for a forward declaration or a class reference type.</summary>
        public TypeBodyNode TypeBody
        {
            get { return body; }
        }

        /// <summary>The declared name as written (FullName).</summary>
        public string Name
        {
            get { return FullName; }
        }

        /// <summary>The name a method of the type is qualified with in its implementation: the name with its generic parameters.</summary>
        public string MethodQualifier
        {
            get
            {
                string name = NameNode != null ? NameNode.GetString(false).Trim() : "";
                return GenericParameters != null ? name + GenericParameters.GetString(false).Trim() : name;
            }
        }

        /// <summary>The ancestor and interface types written after the keyword, in order.</summary>
        public List<IReturnReference> Ancestors
        {
            get { return ancestors; }
        }

        /// <summary>The type a class reference type ("class of T") refers to; null for any other declaration.</summary>
        public IReturnReference ClassOf
        {
            get { return classOf; }
        }

        /// <summary>The member declarations of the body; null without a body.</summary>
        public List<SyntaxNode> Members
        {
            get { return body != null ? body.Members : null; }
        }


        public override MessageCode NodeType
        {
            get
            {
                if (keyword == TokenKind.Record)
                    return MessageCode.Value144;
                if (keyword == TokenKind.Interface)
                    return MessageCode.Value166;
                return MessageCode.Value112;
            }
        }
    }

    /// <summary>A generic class, record or interface declaration: its type parameters are where a "where" can follow.</summary>
    public sealed class GenericScope : Scope, NodeLocator
    {
        public GenericScope(TokenList scanner, AttributeSectionCollection declAttributes, QualifiedName name, ParameterList genericParameters, SyntaxNode assignment, VisibilityNode visibility, ModifierNode modifiers)
            : base(scanner, declAttributes, name, genericParameters, assignment, visibility, modifiers)
        {
        }

        /// <summary>The generic parameters written after the name (GenericParameters).</summary>
        public ParameterList TypeParameters
        {
            get { return GenericParameters; }
        }
    }

    /// <summary>
    /// The members of a class, record or interface declaration up to its "end": visibility
    /// section keywords, "class" before a class member, constants, fields (with or without
    /// "var"), methods, properties, events and nested type sections.
    /// </summary>
    public sealed class TypeBodyNode : SyntaxNode
    {
        private readonly List<SyntaxNode> members = new List<SyntaxNode>();
        private readonly bool isInterface;

        public TypeBodyNode(TokenList parser, bool isInterface)
        {
            this.isInterface = isInterface;
            Initialize(parser, false);
            DoParse();
        }

        protected override void DoParse()
        {
            SyntaxNode prefix = null;
            // The visibility section the members are in (none before the first section keyword;
            // an interface's members, which have no sections, are public).
            ScopeKind section = isInterface ? ScopeKind.Public : ScopeKind.Value0;
            while (!Reader.AtEnd)
            {
                TokenList tokens = TakeCommentTokens();
                SyntaxNode member = null;
                switch (Reader.PeekKind())
                {
                    case TokenKind.End:
                        AttachTokens(tokens);
                        return;
                    case TokenKind.Public:
                    case TokenKind.Private:
                    case TokenKind.Protected:
                    case TokenKind.Assembly:
                    case TokenKind.Published:
                    case TokenKind.Strict:
                        AttachTokens(tokens);
                        section = SectionOf(Reader.PeekKind(), section);
                        Consume(new VisibilityNode(Reader, Reader.Current));
                        continue;
                    case TokenKind.Class:
                        AttachTokens(tokens);
                        prefix = new KeywordNode(Reader, Reader.Current);
                        Consume(prefix);
                        continue;
                    case TokenKind.Const:
                        AttachTokens(tokens);
                        member = new Clause(Reader);
                        break;
                    case TokenKind.Var:
                        AttachTokens(tokens);
                        member = new FieldListNode(Reader, prefix, false);
                        break;
                    case TokenKind.Identifier:
                        AttachTokens(tokens);
                        member = new VariableField(Reader);
                        break;
                    case TokenKind.Method:
                    case TokenKind.Function:
                    case TokenKind.Procedure:
                    case TokenKind.Constructor:
                    case TokenKind.Destructor:
                    case TokenKind.Finalizer:
                    case TokenKind.Operator:
                        member = new MethodNode(Reader, tokens);
                        break;
                    case TokenKind.Property:
                        member = new IndexerDeclaration(Reader, tokens, prefix, false);
                        break;
                    case TokenKind.Event:
                        member = new EventDeclaration(Reader, tokens, prefix, false);
                        break;
                    case TokenKind.Type:
                        AttachTokens(tokens);
                        member = new TypeSection(Reader);
                        break;
                    default:
                        AttachTokens(tokens);
                        ReportUnexpected(true);
                        prefix = null;
                        continue;
                }
                if (section != ScopeKind.Value0)
                {
                    DisplayNodeBase declaration = member as DisplayNodeBase;
                    if (declaration != null)
                        declaration.Visibility = section;
                    FieldListNode fields = member as FieldListNode;
                    if (fields != null)
                        foreach (FieldNode field in fields.Fields)
                            field.Visibility = section;
                    Clause constants = member as Clause;
                    if (constants != null)
                        foreach (ConstDeclaration constant in constants.Constants)
                            constant.Visibility = section;
                }
                // A "class" before a method marks it (and its header, which FindImplementation
                // compares with the implementation's) as a class member.
                if (prefix != null)
                {
                    DisplayNodeBase declaration = member as DisplayNodeBase;
                    if (declaration != null)
                        declaration.IsClassMember = true;
                    MethodNode method = member as MethodNode;
                    if (method != null && method.Header != null)
                        method.Header.IsClassMember = true;
                }
                AddChild(member);
                members.Add(member);
                prefix = null;
            }
        }

        /// <summary>The section a visibility keyword opens ("strict" keeps the one the next keyword names).</summary>
        private static ScopeKind SectionOf(TokenKind keyword, ScopeKind current)
        {
            switch (keyword)
            {
                case TokenKind.Public:
                case TokenKind.Published:
                    return ScopeKind.Public;
                case TokenKind.Private:
                    return ScopeKind.Private;
                case TokenKind.Protected:
                    return ScopeKind.Protected;
                case TokenKind.Assembly:
                    return ScopeKind.Assembly;
                default:
                    return current;
            }
        }

        /// <summary>The member declarations in source order.</summary>
        public List<SyntaxNode> Members
        {
            get { return members; }
        }

        /// <summary>Whether the body is an interface's (its members have no visibility sections or fields).</summary>
        public bool IsInterface
        {
            get { return isInterface; }
        }

        public override MessageCode NodeType
        {
            get { return MessageCode.TypeBody; }
        }
    }
}
