/*
 * Parses a whole source file into a tree rooted at the compilation unit and answers lookups over
 * that tree. The constructor gives the reader's leading trivia to the unit. DoParse then reports
 * and skips tokens until a namespace or unit keyword starts the single NamespaceDeclaration child.
 * Internal failures are caught in DoParse, recorded as messages and flagged through
 * HasFatalErrors, and most of them end reading by moving the reader to its end. FindSymbol
 * searches the uses clauses of both sections. FindDeclaration and FindImplementation pair a
 * method's declaration with its body, and FindReadAccessor and FindWriteAccessor resolve an
 * indexer's read or write name to a method or field of its owner.
 */
namespace ParseTree {
    using System;
    using System.Collections.Generic;
    using System.Globalization;
    using System.Runtime.InteropServices;
    using System.Text;
    using BranoMex.Prirara.Compiler.Properties;
    using Support;
    using TokenKind = Tokens.TokenKind;

    [StructLayout(LayoutKind.Auto, CharSet=CharSet.Auto)] public sealed partial class CompilationUnit : SyntaxNode {
        /// <summary>
        /// Stays null when the input holds no namespace or unit keyword; FindSymbol and
        /// FindImplementation check for that.
        /// </summary>
        private NamespaceDeclaration fMainNamespace;
        private string fUnitName;
        private CodeDocument fUnitOptions;

        public CompilationUnit(TokenList parser) {
            fParser = parser;
            fParser.SetCurrentNode(this);
            // Blank lines and comments before the first token are the unit's trivia (Advance skips
            // them after every later token).
            fParser.First(this);
            DoParse();
            // Runs last, after DoParse has attached every child.
            SetSiblingIndex(-1);
        }

        /// <summary>
        /// At most one namespace is parsed: the first namespace or unit keyword ends the loop, and
        /// any tokens after that declaration are left unread here. For input "x ; namespace A;" the
        /// tokens x and ; each get a NamespaceExpected error before the namespace is read.
        /// </summary>
        protected override void DoParse() {
            TokenKind token;
            try {
                while(true) {
                    // Empty input, or input with no namespace keyword, leaves the loop here with
                    // fMainNamespace still null.
                    if (fParser.AtEnd) {
                        break;
                    }
                    token = fParser.CurrentKind();
                    if ((token == TokenKind.Namespace) || (token == TokenKind.Unit)) {
                        fMainNamespace = new NamespaceDeclaration(fParser);
                        AddChild(fMainNamespace);
                        break;
                    }
                    // Each stray token is parsed, reported on the unit, and then passed by
                    // Advance, so every turn of the loop makes progress.
                    ParseToken();
                    AttachNotification(MessageKind.Error, Resources.NamespaceExpected, MessageSeverity.None);
                    fParser.Advance(this);
                }
            }
            catch (IndexOutOfRangeException ex) {
                // Index errors are marked fatal, but unlike the other failures they do not move
                // the reader to its end.
                fHasFatalErrors=true;
                AttachNotification(new CompilerMessage(MessageKind.Error, Resources.InternalIndexError, this, MessageSeverity.Value1, ex));
            }
            catch (BadImageFormatException ex) {
                // Each of the three specific failures gets its own message kind, with text from
                // FormatFailure, and stops all further reading.
                fHasFatalErrors=true;
                AttachNotification(new CompilerMessage(MessageKind.Value2, FormatFailure(ex), this, MessageSeverity.None, ex));
                TerminateProcessing(true);
            }
            catch (AssemblyReadException ex_2) {
                fHasFatalErrors=true;
                AttachNotification(new CompilerMessage(MessageKind.Value1, FormatFailure(ex_2), this, MessageSeverity.None, ex_2));
                TerminateProcessing(true);
            }
            catch (CacheVersionException ex_3) {
                fHasFatalErrors=true;
                AttachNotification(new CompilerMessage(MessageKind.Value3, FormatFailure(ex_3), this, MessageSeverity.None, ex_3));
                TerminateProcessing(true);
            }
            catch (Exception ex_4) {
                // A wrapped index error is handled like a direct one. Any other failure is
                // attached to the last child parsed so far, or to the unit when it has no
                // children, so the message sits near where parsing stopped.
                if (ex_4.InnerException is IndexOutOfRangeException) {
                    fHasFatalErrors=true;
                    AttachNotification(new CompilerMessage(MessageKind.Error, Resources.InternalIndexError, this, MessageSeverity.Value1, ex_4));
                }
                else {
                    fHasFatalErrors=true;
                    TerminateProcessing(true);
                    CompilerMessage message=new CompilerMessage(MessageKind.Value3, FormatFailure(ex_4), this, MessageSeverity.None, ex_4);
                    if (ChildCount==0) {
                        AttachNotification(message);
                    }
                    else {
                        SyntaxNode node=GetLastChild();
                        node.AttachNotification(message);
                    }
                }
            }
        }

        private static string FormatFailure(Exception ex) {
            // Fills the unknown-error resource with the exception's message and stack trace,
            // formatted with the invariant culture.
            return String.Format(CultureInfo.InvariantCulture, Resources.UnknownCompilerError, ex.Message, ex.StackTrace);
        }

        /// <summary>
        /// The name is lowered once and compared against lowered names. The interface section is
        /// searched before the implementation section, so a name found in both resolves to the
        /// interface's uses. The result is null when there is no namespace or when neither section
        /// has the name.
        /// </summary>
        public NamedSymbol FindSymbol(string name) {
            string lowerName=LexUtilities.Utf8ToLower(name);
            if (fMainNamespace==null) return null;
            NamedSymbol result;
            if (fMainNamespace.InterfaceSection!=null) {
                result=FindInUses(fMainNamespace.InterfaceSection.UsesClauses, lowerName);
                if (result!=null) {
                    return result;
                }
            }
            if (fMainNamespace.ImplementationSection!=null) {
                result=FindInUses(fMainNamespace.ImplementationSection.UsesClauses, lowerName);
                if (result!=null) {
                    return result;
                }
            }
            return null;
        }

        /// <summary>
        /// A null clause list gives null. Otherwise the first clause that knows the name wins, so
        /// clause order decides between duplicates.
        /// </summary>
        private static NamedSymbol FindInUses(List<TypeSection> clauses, string lowerName) {
            if (clauses==null) return null;
            foreach (TypeSection clause in clauses) {
                NamedSymbol result=clause.FindSymbol(lowerName);
                if (result!=null) {
                    return result;
                }
            }
            return null;
        }

        /// <summary>
        /// One column to the left is tried first, so a caret just past an identifier's last
        /// character still returns that identifier. Only when that lookup finds no Identifier is
        /// the exact column tried, and its result is returned whatever kind it is.
        /// </summary>
        public SyntaxNode FindNodeAt(int line, int column) {
            SyntaxNode node=Find(new SourcePosition(line, column - 1), false);
            if (!(node is Identifier)) node=Find(new SourcePosition(line, column), false);
            return node;
        }

        public DisplayNodeBase FindReadAccessor(IndexerDeclaration indexer, CodeCompletion.CodeCompletionProvider provider) {
            // Only a read expression made of exactly one designator can name an accessor.
            if (indexer.ReadExpression.ChildCount!=1 || !(indexer.ReadExpression[0] is Designator)) return null;
            NamedSymbol owner=indexer.FindName();
            if (!IsAccessorOwner(owner)) return null;
            string name=LexUtilities.Utf8ToLower(((Designator)indexer.ReadExpression[0]).GetString(false));
            // The owner's members are walked in order and the first match is returned. A method
            // must have the lowered designator name and a matching signature. A field or field
            // list only counts when the indexer is not indexed.
            foreach (object item in owner) {
                DisplayNodeBase member=item as DisplayNodeBase;
                if (member==null) continue;
                switch (member.NodeType) {
                    case MessageCode.Value154:
                        MethodNode method=(MethodNode)member;
                        if (!HasLowerName(method, name)) {
                            continue;
                        }
                        // The signature text is the parameter keys, '@', the return type key, then
                        // ':'. For example, parameter keys "a" and "b" with return key "r" give
                        // "ab@r:". Here the return type travels inside the text, whereas the write
                        // path passes it as a separate argument.
                        StringBuilder signature=new StringBuilder(BuildParameterSignature(indexer, provider));
                        signature.Append('@');
                        signature.Append(indexer.ReturnType.GetKey(provider));
                        signature.Append(':');
                        IReturnReference returnReference=null;
                        BranoMex.Prirara.CodeModel.MethodHeaderTypes flags=new BranoMex.Prirara.CodeModel.MethodHeaderTypes(new ulong[] { 24ul });
                        if (method.Header.Matches(flags, signature.ToString(), returnReference, indexer.IsClassMember, provider)) return member;
                        // Both break and continue move on to the next member here; only a
                        // successful match leaves the loop.
                        break;
                    case MessageCode.Value114:
                    case MessageCode.Value113:
                        if (indexer.IsIndexed) {
                            continue;
                        }
                        if (MatchesFieldMember(member, name, indexer, provider)) return member;
                        break;
                }
            }
            return null;
        }

        /// <summary>
        /// Works like FindReadAccessor but uses the write expression. Its method signature is only
        /// the concatenated parameter keys, with the indexer's return type handed to Matches
        /// separately.
        /// </summary>
        public DisplayNodeBase FindWriteAccessor(IndexerDeclaration indexer, CodeCompletion.CodeCompletionProvider provider) {
            if (indexer.WriteExpression.ChildCount!=1 || !(indexer.WriteExpression[0] is Designator)) return null;
            NamedSymbol owner=indexer.FindName();
            if (!IsAccessorOwner(owner)) return null;
            string name=LexUtilities.Utf8ToLower(((Designator)indexer.WriteExpression[0]).GetString(false));
            foreach (object item in owner) {
                DisplayNodeBase member=item as DisplayNodeBase;
                if (member==null) continue;
                switch (member.NodeType) {
                    case MessageCode.Value154:
                        MethodNode method=(MethodNode)member;
                        if (!HasLowerName(method, name)) {
                            continue;
                        }
                        string signature=BuildParameterSignature(indexer, provider);
                        BranoMex.Prirara.CodeModel.MethodHeaderTypes flags=new BranoMex.Prirara.CodeModel.MethodHeaderTypes(new ulong[] { 40ul });
                        if (method.Header.Matches(flags, signature, indexer.ReturnType, indexer.IsClassMember, provider)) return member;
                        break;
                    case MessageCode.Value114:
                    case MessageCode.Value113:
                        if (indexer.IsIndexed) {
                            continue;
                        }
                        if (MatchesFieldMember(member, name, indexer, provider)) return member;
                        break;
                }
            }
            return null;
        }

        /// <summary>
        /// A null owner is rejected; of the declaration kinds, only Value0 and Value2 are accepted.
        /// </summary>
        private static bool IsAccessorOwner(NamedSymbol owner) {
            if (owner==null) return false;
            DeclarationKind kind=owner.DeclarationType;
            return kind==DeclarationKind.Value0 || kind==DeclarationKind.Value2;
        }

        private static bool HasLowerName(MethodNode method, string name) {
            // A method with no header or no name never matches.
            return method.Header!=null && method.Header.Name!=null && method.Header.Name.NormalizedLeafName==name;
        }

        /// <summary>
        /// Parameter keys are joined in order with no separator; an indexer with no parameters
        /// gives an empty string.
        /// </summary>
        private static string BuildParameterSignature(IndexerDeclaration indexer, CodeCompletion.CodeCompletionProvider provider) {
            StringBuilder signature=new StringBuilder();
            for (int index=0; index<indexer.ParameterCount; index++) {
                signature.Append(indexer.GetParameter(index).GetKey(provider));
            }
            return signature.ToString();
        }

        private static bool MatchesFieldMember(DisplayNodeBase member, string name, IndexerDeclaration indexer, CodeCompletion.CodeCompletionProvider provider) {
            // A field list matches when any of its fields does, and a null field list never
            // matches; the other accepted node kind is treated as a single field.
            if (member.NodeType==MessageCode.Value114) {
                List<FieldNode> fields=((FieldListNode)member).Fields;
                if (fields==null) return false;
                foreach (FieldNode field in fields) {
                    if (MatchesField(field, name, indexer, provider)) return true;
                }
                return false;
            }
            return MatchesField((FieldNode)member, name, indexer, provider);
        }

        private static bool MatchesField(FieldNode field, string name, IndexerDeclaration indexer, CodeCompletion.CodeCompletionProvider provider) {
            // Each declared name of the field is checked. A match needs the lowered name and a
            // field type equal to the indexer's return type.
            for (int index=0; index<field.NameCount; index++) {
                if (field.GetName(index)!=null && field.GetName(index).LowerText==name && field.FieldType.IsEqual((SyntaxNode)indexer.ReturnType, provider)) return true;
            }
            return false;
        }

        /// <summary>
        /// Uses strict matching and falls back to the first same-named candidate.
        /// </summary>
        public MethodNode FindDeclaration(MethodDeclaration implementation, CodeCompletion.CodeCompletionProvider provider) {
            return FindDeclaration(implementation, provider, true, true);
        }

        public MethodNode FindDeclaration(MethodDeclaration implementation, CodeCompletion.CodeCompletionProvider provider, bool strict, [DefaultParameterValue(true)] bool useFirstCandidate) {
            MethodNode firstCandidate=null;
            bool isUnnamed=false;
            MethodHeaderNode header=implementation.Header;
            string name=header.Name.NormalizedText;
            MethodKind kind=header.Kind;
            // A header of kind Value1 or Value2 counts as special unless its name ends in
            // ".create" or ".finalize". A special header is looked up as "constructor" or
            // "finalizer" and also accepts unnamed candidates; all others are looked up by their
            // leaf name. For example, a Value1 header "tfoo.make" becomes "constructor", while
            // "tfoo.create" keeps its leaf name.
            bool isSpecial=(kind==MethodKind.Value1 || kind==MethodKind.Value2)
                && !name.EndsWith(".create", StringComparison.InvariantCulture)
                && !name.EndsWith(".finalize", StringComparison.InvariantCulture);
            if (!isSpecial) {
                name=header.Name.NormalizedLeafName;
            }
            else {
                isUnnamed=true;
                if (kind==MethodKind.Value1) name="constructor";
                else name="finalizer";
            }
            SyntaxNode owner=header.FindName();
            // Without an owner found from the header, the search falls back to the interface
            // section of the unit's namespace.
            if (owner==null) owner=implementation.Root.Namespace.InterfaceSection;
            if (owner!=null) {
                foreach (object item in owner) {
                    MethodNode candidate=item as MethodNode;
                    if (candidate==null) continue;
                    // Unnamed candidates are tested with Matches whatever the header's kind. They
                    // become the fallback only when the header is special.
                    if (candidate.Header.Name==null) {
                        if (firstCandidate==null && isUnnamed) firstCandidate=candidate;
                        if (candidate.Header.Matches(header, provider, strict)) return candidate;
                    }
                    else if (candidate.Header.Name.NormalizedText==name) {
                        if (firstCandidate==null) firstCandidate=candidate;
                        if (candidate.Header.Matches(header, provider, strict)) return candidate;
                    }
                }
            }
            // When no candidate matches exactly, the first candidate with a fitting name is
            // returned only if useFirstCandidate allows it.
            if (firstCandidate!=null && useFirstCandidate) return firstCandidate;
            return null;
        }

        /// <summary>
        /// Uses strict matching and allows the loose retry.
        /// </summary>
        public MethodDeclaration FindImplementation(MethodNode declaration, CodeCompletion.CodeCompletionProvider provider) {
            return FindImplementation(declaration, provider, true, true);
        }

        public MethodDeclaration FindImplementation(MethodNode declaration, CodeCompletion.CodeCompletionProvider provider, bool strict, [DefaultParameterValue(true)] bool retryLoose) {
            // Returns null when there is no namespace, no implementation section, or an owner of a
            // kind other than the two accepted.
            if (fMainNamespace==null || fMainNamespace.ImplementationSection==null) return null;
            string name;
            NamedSymbol owner=declaration.FindName();
            if (owner!=null) {
                DeclarationKind kind=owner.DeclarationType;
                if (!(kind==DeclarationKind.Value0 || kind==DeclarationKind.Value2)) return null;
                // The body's name is the lowered owner qualifier, then ".", then the method's
                // normalized name. For example, owner "TList" and method "add" give "tlist.add".
                // An unnamed declaration uses the owner name alone.
                string ownerName=LexUtilities.Utf8ToLower(owner is Scope ? ((Scope)owner).MethodQualifier : owner.FullName);
                if (declaration.Header.Name==null) {
                    name=ownerName;
                }
                else {
                    name=String.Concat(ownerName, ".", declaration.Header.Name.NormalizedText);
                }
            }
            else {
                name=declaration.Header.Name.NormalizedText;
            }
            MethodDeclaration result=fMainNamespace.ImplementationSection.FindMemberByName(declaration.Header, name, false, provider);
            // The exact lookup runs first; the loose one runs only when it fails and retryLoose is
            // set.
            if (result==null && retryLoose) result=fMainNamespace.ImplementationSection.FindMemberByName(declaration.Header, name, true, provider);
            return result;
        }

        public NamespaceDeclaration Namespace {
            get {
                return fMainNamespace;
            }
        }

        public string UnitName {
            get {
                return fUnitName;
            }
            set {
                fUnitName=value;
            }
        }

        /// <summary>The file the unit was read from (its document's).</summary>
        public string FileName {
            get { return fUnitOptions != null ? fUnitOptions.FileName : null; }
        }

        public CodeDocument UnitOptions {
            get {
                return this.fUnitOptions;
            }
            set {
                this.fUnitOptions = value;
            }
        }

        private bool fHasFatalErrors;

        /// <summary>Whether the parse stopped on an internal failure (its message is on the tree).</summary>
        public bool HasFatalErrors {
            get { return fHasFatalErrors; }
        }

        /// <summary>
        /// Stops the parse after a failure: the reader is put past its last token, so no node
        /// reads on.
        /// </summary>
        private void TerminateProcessing(bool terminate) {
            // Setting Position to Count puts the reader one past its last index. Calls with false,
            // or with the reader already at its end, change nothing.
            if (terminate && !fParser.AtEnd) fParser.Position=fParser.Count;
        }

        public override MessageCode NodeType {
            get {
                return MessageCode.Value115;
            }
        }
    }
}
