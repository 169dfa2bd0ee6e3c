/*
 * Parses one source unit of a Pascal-style language into the compiler's code model and recovers
 * from syntax errors along the way. TryParseCompilationUnit reads the interface part: the
 * namespace header, attributes, the uses clause, and declarations up to 'implementation'.
 * TryParseMemberList then reads the implementation part up to the closing 'end' and dot. The other
 * helpers parse qualified names, type argument lists, attributes and their arguments, or skip
 * ahead to a recovery point. Attributes collect in the unit's PendingAttributes until a
 * declaration takes them or a conflict check rejects them. Most errors only set HasFatalError so
 * parsing can go on; a method returns false only when it cannot continue.
 */
namespace FrontEnd {

  using System;
  using System.Collections.Generic;
  using System.Collections.Specialized;
  using AspectBinding;
  using CoreModel;
  using TypeResolver = BranoMex.Prirara.Compiler.TypeResolver;
  using AttributeSpec = CodeModel.SymbolDefinition;
  using TokenKind = Tokens.TokenKind;
  using AspectMarker = BranoMex.Chrome.AspectMarker;
  using Core;
  using Metadata;
  using CodeModel;
  using BranoMex.Prirara.Compiler;

  /// <summary>
  /// Stateless parsing helpers. All state lives in the ScopeContext passed in, in its unit's
  /// tokenizer, and in the two static attribute lists below.
  /// </summary>
  internal static class ParseHelpers {
    /// <summary>
    /// Static, so it is shared by every unit parsed in the process. ParseAttributeSections fills it
    /// from "assembly:" entries, and TakePendingAttributes is the only shown code that clears it:
    /// if it still holds entries when a member claims its attributes, that is reported as an error.
    /// </summary>
    internal static AttributeList PendingAssemblyAttributes;
    /// <summary>
    /// Filled from "module:" entries. It is reported and cleared by TakePendingAttributes in the
    /// same way as the assembly list.
    /// </summary>
    internal static AttributeList PendingModuleAttributes;

    /// <summary>
    /// Parses from the start of the unit through the 'implementation' keyword and leaves the
    /// tokenizer on the token after it. It returns false only on an unexpected declaration token, a
    /// failed recovery that reached end of file, or an exception. Every other error just sets
    /// HasFatalError.
    /// </summary>
    internal static bool TryParseCompilationUnit(ScopeContext context) {
      // This call sits before the try block, so anything it throws goes straight to the caller and
      // is not caught by the handlers below.
      ExecutionGuard.ThrowIfLocked();
      try {
        // Case sensitivity is only ever switched on here. If the host is case insensitive, the
        // tokenizer keeps whatever setting it already had.
        if (context.Host.IsCaseSensitive) {
          context.Unit.Tokenizer.CaseSensitive = true;
        }
        // Every unit starts with these implicit namespaces, followed by the host's user defines. A
        // later uses clause appends to the same list, so the implicit entries always come first.
        context.Unit.Namespaces.Add(Helpers.PriraraSystemUpper);
        context.Unit.Namespaces.Add(Helpers.ChromeSystemUpper);
        context.Unit.Namespaces.Add("System");
        foreach (string userNamespace in context.Host.UserDefines) {
          context.Unit.Namespaces.Add(userNamespace);
        }
        context.Host.RegisterNamespace(Helpers.PriraraSystemUpper);
        context.Host.RegisterNamespace(Helpers.ChromeSystemUpper);
        context.Unit.SystemNamespacesAdded = true;

        // Doc comments placed before the namespace keyword become documentation for the namespace.
        // The location is marked before they are read, so it points at the first doc comment.
        NamespaceDocumentation documentation = null;
        if (context.Unit.Tokenizer.Token == TokenKind.DocComment) {
          var docComments = new AttributeList();
          documentation = new NamespaceDocumentation();
          context.Unit.Tokenizer.MarkLocation(documentation.Location);
          // If reading the doc comments fails, the documentation object is dropped so nothing
          // partial is attached to the namespace.
          if (!ParseDocComments(context, docComments)) {
            context.Host.HasFatalError = true;
            documentation = null;
          } else {
            documentation.Text = docComments.Documentation;
          }
        }

        // 'unit' is accepted in place of 'namespace' only when the host's showNotices flag is set.
        // Any other token gives an error and an empty namespace, but parsing continues on the
        // current token without consuming it.
        if (context.Unit.Tokenizer.Token == TokenKind.Namespace || (context.Unit.Tokenizer.Token == TokenKind.Unit && context.Host.showNotices)) {
          context.Unit.Tokenizer.Next();
        } else {
          context.Host.ReportError(context.Unit, OpCode.NamespaceExpected, "");
          context.Unit.NamespaceName = "";
          context.Unit.NamespaceKey = "";
          context.Host.HasFatalError = true;
        }

        // A bare semicolon, as in "namespace;", puts the unit in the global namespace, which is
        // stored as empty name and key.
        if (context.Unit.Tokenizer.Token == TokenKind.Semicolon) {
          context.Unit.NamespaceName = "";
          context.Unit.NamespaceKey = "";
          context.Unit.Tokenizer.Next();
        } else if (!context.Host.CheckUnitFeature(context.Unit, TokenKind.Identifier, OpCode.IdentifierExpected)) {
          if (!SkipToMemberBoundary(context)) {
            return false;
          }
        } else {
          // names[0] holds the name as written and names[1] its tokenizer key form. Both are
          // stored even when the closing semicolon is missing and recovery has run.
          string[] names = ParseQualifiedName(context, false);
          if (!context.Host.CheckUnitFeature(context.Unit, TokenKind.Semicolon, OpCode.SemiColonExpected)) {
            if (!SkipToMemberBoundary(context)) {
              return false;
            }
          } else {
            context.Unit.Tokenizer.Next();
          }
          context.Unit.NamespaceName = names[0];
          context.Unit.NamespaceKey = names[1];
        }

        // Several units can declare the same namespace. Their documentation objects form a linked
        // list in ResultCache keyed by NamespaceKey, and each new one is appended at the tail so
        // source order is kept.
        if (documentation != null) {
          documentation.NamespaceName = context.Unit.NamespaceName;
          if (context.Host.ResultCache.ContainsKey(context.Unit.NamespaceKey)) {
            NamespaceDocumentation last = context.Host.ResultCache[context.Unit.NamespaceKey];
            while (last.Next != null) {
              last = last.Next;
            }
            last.Next = documentation;
          } else {
            context.Host.ResultCache.Add(context.Unit.NamespaceKey, documentation);
          }
        }

        // Only a namespace that was actually named is registered, and only if no project already
        // claims it. An unset name is defaulted to empty afterwards and is never registered.
        if (context.Unit.NamespaceName != null && !context.Host.ProjectsByNamespace.ContainsKey(context.Unit.NamespaceKey)) {
          context.Host.RegisterNamespace(context.Unit.NamespaceKey);
        }
        if (context.Unit.NamespaceName == null) {
          context.Unit.NamespaceName = "";
          context.Unit.NamespaceKey = "";
        }
        // Nothing in the header can own attributes, so any that are read here are checked as
        // orphans straight away. Because of short-circuiting, the orphan check does not run when
        // parsing them failed.
        if (!TryParseAttributesIfPresent(context, true) || !CheckAttributeConflicts(context)) {
          context.Host.HasFatalError = true;
        }
        // 'interface' is required. If it is missing, the error is fatal but the current token is
        // not consumed, so the declaration loop still gets a chance to read it.
        if (!context.Host.CheckUnitFeature(context.Unit, TokenKind.Interface, OpCode.InterfaceExpected)) {
          context.Host.HasFatalError = true;
        } else {
          context.Unit.Tokenizer.Next();
        }
        // The uses clause is optional. If its parse fails, the unit is abandoned only when
        // recovery also fails by reaching end of file.
        if (context.Unit.Tokenizer.Token == TokenKind.Uses && !TryParseImportName(context) && !SkipToMemberBoundary(context)) {
          return false;
        }

        // Dispatches on each section keyword until 'implementation'. Attributes and doc comments
        // build up in PendingAttributes between declarations. Routines claim them through
        // TakePendingAttributes; const, var and 'implementation' reject them through
        // CheckAttributeConflicts.
        bool done = false;
        while (!done) {
          switch (context.Unit.Tokenizer.Token) {
            case TokenKind.DocComment:
            case TokenKind.OpenBracket:
              if (!TryParseAttributesIfPresent(context, true)) {
                context.Host.HasFatalError = true;
              }
              break;

            // In the interface part, constants are parsed with Public visibility, while the
            // implementation part uses Assembly visibility.
            case TokenKind.Const:
              if (!CheckAttributeConflicts(context)) {
                context.Host.HasFatalError = true;
              }
              if (!MemberParser.ParseMethod(context, true, MemberVisibility.Public, null, null)) {
                context.Host.HasFatalError = true;
              }
              break;

            case TokenKind.Var:
              if (!CheckAttributeConflicts(context)) {
                context.Host.HasFatalError = true;
              }
              // Consumes 'var' before the field list. The const branch instead passes its keyword
              // on to the member parser.
              context.Unit.Tokenizer.Next();
              if (!MemberParser.ParseFields(context, true, MemberVisibility.Public, null)) {
                context.Host.HasFatalError = true;
              }
              break;

            case TokenKind.Function:
            case TokenKind.Procedure:
            case TokenKind.Method:
              // Interface routines are attached to the unit's global class, which is created on
              // first use. A null result aborts the unit only if recovery to a member boundary
              // fails as well.
              if (MemberParser.ParseMethodOrOperator(context, true, false, MemberVisibility.Assembly, TypeResolver.GetOrCreateGlobalClass(context, true), TakePendingAttributes(context)) == null && !SkipToMemberBoundary(context)) {
                return false;
              }
              break;

            case TokenKind.Type:
              if (!TypeParser.ParseTypeSection(context)) {
                context.Host.HasFatalError = true;
              }
              break;

            // Ends the interface part. Stray attributes are rejected first, and the
            // 'implementation' token is consumed so TryParseMemberList starts on the token after
            // it.
            case TokenKind.Implementation:
              if (!CheckAttributeConflicts(context)) {
                context.Host.HasFatalError = true;
              }
              context.Unit.Tokenizer.Next();
              done = true;
              break;

            // An unknown token here is not recovered from. The unit stops at once.
            default:
              context.Host.ReportError(context.Unit, OpCode.DeclarationExpected, "");
              return false;
          }
        }
        return true;
      } catch (GuardViolationException) {
        context.Host.AddDiagnostic(null, OpCode.GuardViolation, "");
        return false;
      } catch (Exception ex) {
        if (ex is CompilerProject.TooManyMessagesException) {
          return false;
        }
        if (FeatureFlags.Enabled) {
          context.Host.AddDiagnostic(context.Unit, OpCode.InternalError, ex.ToString());
        } else {
          context.Host.AddDiagnostic(context.Unit, OpCode.InternalError, "IECP");
        }
        return false;
      }
    }

    /// <summary>
    /// Parses the implementation part up to and including "end.". It returns false on abort errors,
    /// on failed recovery, or on an exception. Text after the final dot only produces an issue.
    /// </summary>
    internal static bool TryParseMemberList(ScopeContext context) {
      ExecutionGuard.ThrowIfLocked();
      try {
        if (context.Unit.Tokenizer.Token == TokenKind.Uses) {
          // Wildcard imports, which TryParseImportName stores with a ".*" ending, are expanded by
          // the host after the clause. This happens only when an implementation uses clause is
          // present.
          if (!TryParseImportName(context) && !SkipToMemberBoundary(context)) {
            return false;
          }
          context.Host.ExpandWildcardNamespaces(context.Unit);
        }
        // The unit's type index is built only when tracing is enabled.
        if (context.Host.TraceEnabled) {
          BuildPendingTypeList(context);
        }
        // Declared types are resolved before any implementation member is parsed, so the member
        // parsers can look them up.
        DeclarationParser.ResolveDeclaredTypes(context);

        bool done = false;
        int position;
        // Works like the interface loop, with three differences: members get Assembly visibility,
        // 'end' finishes the loop, and property and event declarations need a class bound first by
        // an "unsafe class" line.
        while (!done) {
          switch (context.Unit.Tokenizer.Token) {
            case TokenKind.DocComment:
            case TokenKind.OpenBracket:
              if (!TryParseAttributesIfPresent(context, true)) {
                context.Host.HasFatalError = true;
              }
              break;

            case TokenKind.Const:
              if (!CheckAttributeConflicts(context)) {
                context.Host.HasFatalError = true;
              }
              if (!MemberParser.ParseMethod(context, true, MemberVisibility.Assembly, null, null)) {
                context.Host.HasFatalError = true;
              }
              break;

            case TokenKind.Var:
              if (!CheckAttributeConflicts(context)) {
                context.Host.HasFatalError = true;
              }
              context.Unit.Tokenizer.Next();
              // Unlike the interface var section, this passes false as the second argument to
              // ParseFields.
              if (!MemberParser.ParseFields(context, false, MemberVisibility.Assembly, null)) {
                context.Host.HasFatalError = true;
              }
              break;

            case TokenKind.End:
              context.Unit.Tokenizer.Next();
              done = true;
              break;

            case TokenKind.Type:
              // Here a failed type section aborts the whole unit. In the interface part it only
              // marks the error as fatal.
              if (!TypeParser.ParseTypeSection(context)) {
                return false;
              }
              break;

            case TokenKind.Property:
              // In the shown code, CurrentClass is set only by ParseTypeBinding. Without a
              // binding, a property has no class to belong to, and the unit stops.
              if (context.Unit.CurrentClass == null) {
                context.Host.ReportError(context.Unit, OpCode.UnexpectedDeclaration, "");
                return false;
              }
              if (!MemberParser.ParseProperty(context, false, MemberVisibility.Assembly, null, TakePendingAttributes(context))) {
                context.Host.HasFatalError = true;
              }
              break;

            case TokenKind.Event:
              if (context.Unit.CurrentClass == null) {
                context.Host.ReportError(context.Unit, OpCode.UnexpectedDeclaration, "");
                return false;
              }
              if (!MemberParser.ParseEvent(context, false, MemberVisibility.Assembly, null, TakePendingAttributes(context))) {
                context.Host.HasFatalError = true;
              }
              break;

            case TokenKind.Class:
              // After the 'class' prefix, the following member is dispatched the same way as
              // without it, but with true as the first flag passed to the member parser.
              context.Unit.Tokenizer.Next();
              switch (context.Unit.Tokenizer.Token) {
                case TokenKind.Property:
                  if (context.Unit.CurrentClass == null) {
                    context.Host.ReportError(context.Unit, OpCode.UnexpectedDeclaration, "");
                    return false;
                  }
                  if (!MemberParser.ParseProperty(context, true, MemberVisibility.Assembly, null, TakePendingAttributes(context))) {
                    context.Host.HasFatalError = true;
                  }
                  break;

                case TokenKind.Event:
                  if (context.Unit.CurrentClass == null) {
                    context.Host.ReportError(context.Unit, OpCode.UnexpectedDeclaration, "");
                    return false;
                  }
                  if (!MemberParser.ParseEvent(context, true, MemberVisibility.Assembly, null, TakePendingAttributes(context))) {
                    context.Host.HasFatalError = true;
                  }
                  break;

                case TokenKind.Var:
                  if (!CheckAttributeConflicts(context)) {
                    context.Host.HasFatalError = true;
                  }
                  context.Unit.Tokenizer.Next();
                  if (!MemberParser.ParseFields(context, true, MemberVisibility.Assembly, null)) {
                    context.Host.HasFatalError = true;
                  }
                  break;

                case TokenKind.Function:
                case TokenKind.Procedure:
                case TokenKind.Constructor:
                case TokenKind.Method:
                case TokenKind.Operator:
                case TokenKind.Finalizer:
                  if (!DeclarationParser.ParseMethodDeclaration(context, true, null)) {
                    context.Host.HasFatalError = true;
                  }
                  break;

                default:
                  // A soft 'event' keyword comes in as an identifier. This jumps to the Event case
                  // of the inner switch, so it is still parsed as a class event.
                  if (context.Unit.Tokenizer.SoftToken == TokenKind.Event) {
                    goto case TokenKind.Event;
                  }
                  // An unexpected token after 'class' is reported and consumed. Recovery then
                  // skips to a boundary, and the loop continues unless end of file is hit.
                  context.Host.ReportError(context.Unit, OpCode.ClassMemberExpected, "");
                  context.Unit.Tokenizer.Next();
                  if (!SkipToMemberBoundary(context)) {
                    return false;
                  }
                  break;
              }
              break;

            case TokenKind.Function:
            case TokenKind.Procedure:
            case TokenKind.Constructor:
            case TokenKind.Method:
            case TokenKind.Operator:
            case TokenKind.Finalizer:
              if (!DeclarationParser.ParseMethodDeclaration(context, false, null)) {
                context.Host.HasFatalError = true;
              }
              break;

            default:
              // "finalizer" is a soft keyword: the scanner gives it as an identifier.
              if (context.Unit.Tokenizer.SoftToken == TokenKind.Finalizer) {
                goto case TokenKind.Finalizer;
              }
              // Same soft-keyword handling for 'event' without the class prefix.
              if (context.Unit.Tokenizer.SoftToken == TokenKind.Event) {
                goto case TokenKind.Event;
              }
              // The only other form accepted is "unsafe class Name;" and only when the host allows
              // unsafe code. 'unsafe' is recognised through Keyword, because the scanner delivers
              // it as an identifier. Every other token aborts the unit.
              if (context.Unit.Tokenizer.Keyword != TokenKind.Unsafe || !context.Host.AllowUnsafeCode) {
                context.Host.ReportError(context.Unit, OpCode.UnexpectedDeclaration, "");
                return false;
              }
              context.Unit.Tokenizer.Next();
              if (context.Unit.Tokenizer.Token != TokenKind.Class) {
                context.Host.ReportError(context.Unit, OpCode.UnexpectedDeclaration, "");
                return false;
              }
              context.Unit.Tokenizer.Next();
              // ParseTypeBinding sets or clears CurrentClass for the members that follow. Its
              // errors only set HasFatalError, so the loop goes on.
              ParseTypeBinding(context);
              break;
          }
        }

        // The 'end' has already been consumed by the loop, so the closing dot must come next.
        if (!context.Host.CheckUnitFeature(context.Unit, TokenKind.Dot, OpCode.DotExpected)) {
          return false;
        }
        context.Unit.Tokenizer.Next();
        // Trailing text only gives an issue and is then drained to end of file. The position check
        // stops the drain if Next ever fails to advance, so a stuck tokenizer cannot cause an
        // endless loop.
        if (context.Unit.Tokenizer.Token != TokenKind.EOF) {
          context.Host.ReportIssue(context.Unit, ElementType.TextAfterEnd, "");
          while (context.Unit.Tokenizer.Token != TokenKind.EOF) {
            position = context.Unit.Tokenizer.Position;
            context.Unit.Tokenizer.Next();
            if (position >= context.Unit.Tokenizer.Position) {
              break;
            }
          }
        }
        return true;
      } catch (GuardViolationException) {
        context.Host.AddDiagnostic(null, OpCode.GuardViolation, "");
        return false;
      } catch (Exception ex) {
        if (ex is CompilerProject.TooManyMessagesException) {
          return false;
        }
        if (FeatureFlags.Enabled) {
          context.Host.AddDiagnostic(context.Unit, OpCode.InternalError, ex.ToString());
        } else {
          context.Host.AddDiagnostic(context.Unit, OpCode.InternalError, "IECI");
        }
        return false;
      }
    }

    /// <summary>
    /// Called with the tokenizer on 'uses'. It reads comma-separated dotted names and consumes the
    /// closing semicolon. For example, "uses A.B, C.*;" adds "A.B" and "C.*" to the unit's
    /// namespaces. It returns false on the first syntax error, without recovering.
    /// </summary>
    internal static bool TryParseImportName(ScopeContext context) {
      context.Unit.Tokenizer.Next();
      // The uses location points at the first name after the keyword.
      context.Unit.Tokenizer.MarkLocation(context.Unit.UsesLocation);
      while (true) {
        if (!context.Host.CheckUnitFeature(context.Unit, TokenKind.Identifier, OpCode.IdentifierExpected)) {
          return false;
        }
        var location = new SourcePosition();
        context.Unit.Tokenizer.MarkLocation(location);
        string name = context.Unit.Tokenizer.Text;
        context.Unit.Tokenizer.Next();
        while ((context.Unit.Tokenizer.Token == TokenKind.Dot)) {
          context.Unit.Tokenizer.Next();
          // An asterisk ends the name. In "A.*.B", the dot after the asterisk then fails the comma
          // check below.
          if (context.Unit.Tokenizer.Token == TokenKind.Asterisk) {
            name += ".*";
            context.Unit.Tokenizer.Next();
            break;
          }
          if (!context.Host.CheckUnitFeature(context.Unit, TokenKind.Identifier, OpCode.IdentifierExpected)) {
            return false;
          }
          name = name + "." + context.Unit.Tokenizer.Text;
          context.Unit.Tokenizer.Next();
        }
        // Only the first location of a repeated name is kept, but the name is added to Namespaces
        // again each time it appears.
        if (context.Unit.UsesLocations[name] == null)
          context.Unit.UsesLocations.Add(name, location);
        context.Unit.Namespaces.Add(name);
        if (context.Unit.Tokenizer.Token == TokenKind.Semicolon) break;
        // Between names, a comma is required. Any other token is reported with the
        // semicolon-expected code, since a semicolon would also have been accepted there.
        if (!context.Host.CheckUnitFeature(context.Unit, TokenKind.Comma, OpCode.SemiColonExpected)) {
          return false;
        }
        context.Unit.Tokenizer.Next();
      } 
      context.Unit.Tokenizer.Next();
      return true;
    }

    /// <summary>
    /// Prepares the tokenizer for a new unit. It replaces the conditional defines with the host's
    /// list, upper-cased, copies the error settings, file name and source text, and then calls
    /// Start. The parse methods read the tokenizer's current token, so this runs before them. It
    /// always returns true.
    /// </summary>
    internal static bool InitializeScope(ScopeContext context, string sourceText) {
      context.Unit.Tokenizer.Defines.Clear();
      for (int lp = 0; lp < context.Host.Defines.Count; lp++) {
        context.Unit.Tokenizer.Defines.Add(Helpers.ToUpperSimple((string)context.Host.Defines[lp]));
      }
      context.Unit.Tokenizer.ReportErrors = context.Host.ReportErrors;
      context.Unit.Tokenizer.StopOnFirstError = context.Host.StopOnFirstError;
      context.Unit.Tokenizer.FileName = context.Unit.FileName;
      context.Unit.Tokenizer.SourceText = sourceText;
      context.Unit.Tokenizer.Start();
      return true;
    }

    /// <summary>
    /// Builds the unit's attribute index from every type visible in the unit's namespaces plus its
    /// own namespace.
    /// </summary>
    internal static void BuildPendingTypeList(ScopeContext context) {
      context.Unit.AttributeIndex = new AttributeIndex(context.Host);
      var types = new List<TypeReference>();
      // The unit's own namespace key is appended only while the two collectors run. It is then
      // removed from the end, which assumes the collectors add nothing to Namespaces.
      context.Unit.Namespaces.Add(context.Unit.NamespaceKey);
      context.Host.CollectTopLevelTypes(context.Unit.Namespaces, types);
      context.Host.Resolver.CollectReferencedTypes(context.Unit.Namespaces, types);
      context.Unit.Namespaces.RemoveAt(context.Unit.Namespaces.Count - 1);
      context.Unit.AttributeIndex.IndexTypes(types);
    }

    /// <summary>
    /// Any call means an error has already been found, so HasFatalError is set first. The scan
    /// stops on the wanted token without consuming it. If end of file comes first, the saved
    /// position is restored and the result is false.
    /// </summary>
    internal static bool SkipUntilToken(ScopeContext context, TokenKind token) {
      context.Host.HasFatalError = true;
      context.Unit.Tokenizer.SavePosition();
      while (context.Unit.Tokenizer.Token != token) {
        if (context.Unit.Tokenizer.Token == TokenKind.EOF) {
          context.Unit.Tokenizer.RestorePosition();
          return false;
        }
        context.Unit.Tokenizer.Next();
      }
      return true;
    }

    /// <summary>
    /// Recovery scan that stops on the first statement or section boundary token, such as a
    /// semicolon, begin, end or a visibility keyword, without consuming it. It also sets
    /// HasFatalError. If end of file comes first, the saved position is restored and the result is
    /// false.
    /// </summary>
    internal static bool SkipToMemberBoundary(ScopeContext context) {
      context.Host.HasFatalError = true;
      context.Unit.Tokenizer.SavePosition();
      while (
        (context.Unit.Tokenizer.Token != TokenKind.Semicolon) &&
        (context.Unit.Tokenizer.Token != TokenKind.Begin) &&
        (context.Unit.Tokenizer.Token != TokenKind.End) &&
        (context.Unit.Tokenizer.Token != TokenKind.Do) &&
        (context.Unit.Tokenizer.Token != TokenKind.Try) &&
        (context.Unit.Tokenizer.Token != TokenKind.Initialization) &&
        (context.Unit.Tokenizer.Token != TokenKind.Require) &&
        (context.Unit.Tokenizer.Token != TokenKind.Finally) &&
        (context.Unit.Tokenizer.Token != TokenKind.Case) &&
        (context.Unit.Tokenizer.Token != TokenKind.Private) &&
        (context.Unit.Tokenizer.Token != TokenKind.Invariants) &&
        (context.Unit.Tokenizer.Token != TokenKind.Public) &&
        (context.Unit.Tokenizer.Token != TokenKind.Published) &&
        (context.Unit.Tokenizer.Token != TokenKind.Except) &&
        (context.Unit.Tokenizer.Token != TokenKind.Ensure) &&
        (context.Unit.Tokenizer.Token != TokenKind.Protected) &&
        (context.Unit.Tokenizer.Token != TokenKind.Finalization)
      ) {
        if (context.Unit.Tokenizer.Token == TokenKind.EOF) {
          context.Unit.Tokenizer.RestorePosition();
          return false;
        }
        context.Unit.Tokenizer.Next();
      }
      return true;
    }

    /// <summary>
    /// Same as SkipToMemberBoundary, but it also consumes the boundary token it found.
    /// </summary>
    internal static bool SkipOptionalBoundary(ScopeContext context) {
      if (SkipToMemberBoundary(context)) {
        context.Unit.Tokenizer.Next();
        return true;
      } else
        return false;
    }

    /// <summary>
    /// Returns true without doing anything unless the current token opens a doc comment or a
    /// bracket section. Otherwise it creates the unit's pending list on first use and parses into
    /// it, with module and assembly targets allowed.
    /// </summary>
    internal static bool TryParseAttributesIfPresent(ScopeContext context, bool allowTargets) {
      if ((context.Unit.Tokenizer.Token == TokenKind.OpenBracket) || (context.Unit.Tokenizer.Token == TokenKind.DocComment)) {
        if (context.Unit.PendingAttributes == null) {
          context.Unit.PendingAttributes = new AttributeList();
        }
        return ParseAttributeSections(context, allowTargets, true, context.Unit.PendingAttributes);
      }
      return true;
    }

    /// <summary>
    /// Hands the unit's pending attributes to the declaration being parsed and clears them so the
    /// next member starts fresh. Leftover assembly or module attributes take priority: the first
    /// one is reported, that static list is dropped, and null is returned while the unit's pending
    /// list stays in place.
    /// </summary>
    internal static AttributeList TakePendingAttributes(ScopeContext context) {
      if (PendingAssemblyAttributes != null && PendingAssemblyAttributes.Count > 0) {
        context.Host.ReportError(PendingAssemblyAttributes[0].Location, OpCode.AttributeTargetNotAllowed, "");
        context.Host.HasFatalError = true;
        PendingAssemblyAttributes = null;
        return null;
      }

      if (PendingModuleAttributes != null && PendingModuleAttributes.Count > 0) {
        context.Host.ReportError(PendingModuleAttributes[0].Location, OpCode.AttributeTargetNotAllowed, "");
        context.Host.HasFatalError = true;
        PendingModuleAttributes = null;
        return null;
      }

      if (context.Unit.PendingAttributes != null) {
        // A list that holds neither attributes nor documentation is left in place, and null is
        // returned.
        if (context.Unit.PendingAttributes.Count > 0 || context.Unit.PendingAttributes.Documentation != null) {
          var result = context.Unit.PendingAttributes;
          context.Unit.PendingAttributes = null;
          return result;
        }
      }
      return null;
    }

    /// <summary>
    /// Handles the rest of "unsafe class ...". A bare semicolon clears CurrentClass. Otherwise a
    /// class name, with optional generic parameter names, is looked up and becomes CurrentClass for
    /// the members that follow.
    /// </summary>
    internal static void ParseTypeBinding(ScopeContext context) {
      if (context.Unit.Tokenizer.Token == TokenKind.Semicolon) {
        context.Unit.CurrentClass = null;
      } else {
        string[] names = ParseQualifiedName(context, false);
        StringCollection genericNames = null;
        if (names == null) {
          // If the name is unreadable, recovery consumes up to and including the next boundary
          // token, and CurrentClass keeps its previous value.
          SkipOptionalBoundary(context);
          return;
        }
        if (context.Unit.Tokenizer.Token == TokenKind.LessThan) {
          context.Unit.Tokenizer.Next();
          genericNames = new StringCollection();
          while (true) {
            if (!context.Host.CheckUnitFeature(context.Unit, TokenKind.Identifier, OpCode.IdentifierExpected)) {
              SkipOptionalBoundary(context);
              return;
            }
            genericNames.Add(context.Unit.Tokenizer.Key);
            context.Unit.Tokenizer.Next();
            if (context.Unit.Tokenizer.Token == TokenKind.GreaterThan) {
              context.Unit.Tokenizer.Next();
              break;
            } else
            if (context.Unit.Tokenizer.Token == TokenKind.Comma) {
              context.Unit.Tokenizer.Next();
            } else {
              context.Host.ReportError(context.Unit, OpCode.GreaterExpected, "");
              SkipOptionalBoundary(context);
              return;
            }
          }
          // The arity suffix matches the declared generic class. For example, "List<T>" is looked
          // up as "List`1" in both the source and key forms.
          names[0] += "`" + genericNames.Count.ToString(System.Globalization.NumberFormatInfo.InvariantInfo);
          names[1] += "`" + genericNames.Count.ToString(System.Globalization.NumberFormatInfo.InvariantInfo);
        }

        TypeReference type;

        // An unqualified name is looked up inside the unit's namespace unless the unit is global.
        // For example, "Foo" in namespace App is looked up as "App.Foo", while "Other.Foo" is used
        // as written.
        if (names[0].IndexOf('.') == -1) {
          if (context.Unit.NamespaceKey.Length == 0) {
            type = TypeResolver.LookupTypeInContext(context, names[0], names[1], context.Unit);
          } else {
            type = TypeResolver.LookupTypeInContext(context, context.Unit.NamespaceName + "." + names[0], context.Unit.NamespaceKey + "." + names[1], context.Unit);
          }
        } else {
          type = TypeResolver.LookupTypeInContext(context, names[0], names[1], context.Unit);
        }
        // After a failed lookup or a wrong kind of type, the method returns without consuming the
        // semicolon and without recovery. CurrentClass is left unchanged.
        if (type == null) {
          context.Host.ReportError(context.Unit, OpCode.TypeNotFound, "");
          context.Host.HasFatalError = true;
          return;
        }
        if (!(type is ClassSymbol)) {
          context.Host.ReportError(context.Unit, OpCode.ClassTypeExpected, "");
          context.Host.HasFatalError = true;
          return;
        }
        ClassSymbol classSymbol = (ClassSymbol)type;
        if (genericNames != null) {
          // The generic parameters must match in count and by name, position by position, with the
          // tokenizer key of each written name compared against the class's parameter names.
          if (classSymbol.GenericParameterCount == genericNames.Count) {
            for (int lp = 0; lp < classSymbol.GenericParameterCount; lp++) {
              if (classSymbol.GetGenericParameter(lp).Name != genericNames[lp]) {
                context.Host.ReportError(context.Unit, OpCode.GenericParameterMismatch, "");
                context.Host.HasFatalError = true;
                return;
              }
            }
          } else {
            context.Host.ReportError(context.Unit, OpCode.GenericParameterMismatch, "");
            context.Host.HasFatalError = true;
            return;
          }
        }
        context.Unit.CurrentClass = classSymbol;
      }
      // The closing semicolon is checked for both forms. If it is missing, recovery consumes up to
      // the next boundary.
      if (!context.Host.CheckUnitFeature(context.Unit, TokenKind.Semicolon, OpCode.SemiColonExpected)) {
        SkipOptionalBoundary(context);
        return;
      }
      context.Unit.Tokenizer.Next();
    }

    /// <summary>
    /// Rejects pending attributes that no declaration can take. Documentation is checked before
    /// attributes, so a list with both reports only the orphan doc comment. In either case the list
    /// is discarded and the result is false.
    /// </summary>
    internal static bool CheckAttributeConflicts(ScopeContext context) {
      if (context.Unit.PendingAttributes != null) {
        if (context.Unit.PendingAttributes.Documentation != null) {
          context.Host.ReportError(context.Unit, OpCode.OrphanDocComment, "");
          context.Unit.PendingAttributes = null;
          return false;
        }
        if (context.Unit.PendingAttributes.Count > 0) {
          context.Host.ReportError(context.Unit, OpCode.OrphanAttributes, "");
          context.Unit.PendingAttributes = null;
          return false;
        }
      }
      return true;
    }

    /// <summary>
    /// Non-class types always pass through unchanged. A class is returned if it is the meta-class
    /// of a visible type (checked recursively), if it is local or nested, or if it belongs to this
    /// unit; otherwise the result is null.
    /// </summary>
    internal static TypeReference FilterVisibleType(ScopeContext context, TypeReference type) {
      if (type is ClassSymbol) {
        if ((type.IsMetaClassFor != null) && (FilterVisibleType(context, type.IsMetaClassFor) != null)) return type;
        if (((ClassSymbol)type).IsLocal || (type.NestedIn != null)) return type;
        else if (type.Unit == context.Unit) return type;
        else return null;
      } else {
        return type;
      }
    }

    internal static List<TypeReference> ParseTypeNameList(ScopeContext context) {
      // Each call here must point to a token of the type we expect,
      // so skip first token.
      context.Unit.Tokenizer.Next();
      TypeReference type;
      // Initial capacity 2, for the short argument lists that are typical.
      var result = new List<TypeReference>(2);
      // In a generic-arguments context, a number gives a single arity entry, so "<2>" yields
      // GenericArity(2). The context kind is switched to TypeName and stays that way after the
      // call returns.
      if (context != null && context.Kind == ContextKind.GenericArguments && context.Unit.Tokenizer.Token == TokenKind.Number) {
        context.Kind = ContextKind.TypeName; // avoid potential infinite recursion
        try {
          // If the number cannot be parsed as an Int32, for example because it is too large, the
          // arity falls back to 0 instead of throwing.
          result.Add(new GenericArity(context.Host, Int32.Parse(context.Unit.Tokenizer.Key)));
        } catch {
          result.Add(new GenericArity(context.Host, 0));
        }
        context.Unit.Tokenizer.Next();
        if (context.Unit.Tokenizer.Token == TokenKind.GreaterThan) {
          context.Unit.Tokenizer.Next();
        } else {
          context.Host.ReportError(context.Unit, OpCode.GreaterExpected, "");
          context.Host.HasFatalError = true;
          return null;
        }
        return result;
      }

      // Comma-separated type references. Any unreadable type gives null with HasFatalError set,
      // and the partial list is discarded.
      while (true) {
        type = TypeParser.ParseTypeReference(context, null, "", "");
        if (type == null) {
          context.Host.HasFatalError = true;
          return null;
        }
        result.Add(type);
        if (context.Unit.Tokenizer.Token != TokenKind.Comma) break; else context.Unit.Tokenizer.Next();
      }
      
      // The list must close with '>', which is consumed. The result then holds at least one type.
      if (context.Unit.Tokenizer.Token == TokenKind.GreaterThan) {
        context.Unit.Tokenizer.Next();
      } else {
        context.Host.ReportError(context.Unit, OpCode.GreaterExpected, "");
        context.Host.HasFatalError = true;
        return null;
      }
      return result;
    }

    /// <summary>
    /// Skips tokens until the block at the given depth closes. begin, case and try open a level.
    /// For example, from depth 0, "begin x; end; y" consumes through "end;" and stops on y. An
    /// 'end' met at depth 0 is not consumed. End of file gives false.
    /// </summary>
    internal static bool SkipNestedBlock(ScopeContext context, int depth) {
      while (true) {
        if (context.Unit.Tokenizer.Token == TokenKind.EOF) return false;
        else if (context.Unit.Tokenizer.Token == TokenKind.Begin || context.Unit.Tokenizer.Token == TokenKind.Case || context.Unit.Tokenizer.Token == TokenKind.Try) depth++;
        else if (context.Unit.Tokenizer.Token == TokenKind.End) {
          if (depth == 0)
            break;
          else {
            depth--;
            context.Unit.Tokenizer.Next();
            // When a closing 'end' is followed by a semicolon, both are consumed, so the caller
            // lands after the statement.
            if (context.Unit.Tokenizer.Token == TokenKind.Semicolon) context.Unit.Tokenizer.Next();
            if (depth == 0) break;
            continue;
          }
        } else if (context.Unit.Tokenizer.Token == TokenKind.Semicolon && depth == 0) {
          context.Unit.Tokenizer.Next();
          break;
        }
        context.Unit.Tokenizer.Next();
      }
      return true;
    }

    /// <summary>
    /// Reports a name that clashes within the current scopes. The checks run in order: identifiers
    /// of scope children up the parent chain, then parameters and variables of the current member
    /// and its outer members, then members inherited by the current class. The first hit is
    /// reported and ends the check. warnOnly chooses an issue or a fatal error for the first two
    /// checks.
    /// </summary>
    internal static void CheckDuplicateMember(string displayName, string asName, ScopeContext context, SourceLocation location, bool warnOnly) {
      ScopeContext scope;
      int index;
      string childName;
      // Check for another identifier of the same name in entire scope chain
      for (scope = context; scope != null; scope = scope.Parent) {
        for (index = 0; index < scope.Children.Count; index++) {
          childName = scope.Children[index].Identifier;
          if (childName != null && childName == asName) {
            if (warnOnly) {
              context.Host.ReportIssue(location, ElementType.DuplicateIdentifier, displayName);
              return;
            } else {
              context.Host.ReportError(location, OpCode.DuplicateIdentifier, displayName);
              context.Host.HasFatalError = true;
              return;
            }
          }
        }
      }

      // The hash is computed once and compared before the string in the loops below.
      int hash = Helpers.GetStringHash(asName);
      // Check for member that matches in the same class
      for (MethodDefinition method = (MethodDefinition)context.CurrentMember; method != null; method = method.Outer) {
        for (int i = 0; i < method.Parameters.Count; i++) {
          AttributeSpec parameter = method.Parameters[i];
          // Parameters are matched by name hash and then by name key.
          if ((parameter.NameHash == hash) && (parameter.NameKey == asName)) {
            if (warnOnly) {
              context.Host.ReportIssue(location, ElementType.DuplicateIdentifier, displayName);
              return;
            } else {
              context.Host.ReportError(location, OpCode.DuplicateIdentifier, displayName);
              context.Host.HasFatalError = true;
              return;
            }
          }
        }

        for (int i = 0; i < method.Variables.Count; i++) {
          SymbolDefinition variable = method.Variables[i];
          if ((variable.NameHash == hash) && (variable.ResolvedFileName == asName)) {
            if (warnOnly) {
              context.Host.ReportIssue(location, ElementType.DuplicateIdentifier, displayName);
              return;
            } else {
              context.Host.ReportError(location, OpCode.DuplicateIdentifier, displayName);
              context.Host.HasFatalError = true;
              return;
            }
          }
        }
      }


      // The third check applies only inside a class. A match here is always an issue, never an
      // error.
      var metaDefininigClass = context.CurrentType as ClassSymbol;
      if (metaDefininigClass != null) {
        // The lookup uses the current member's static flag. Overriding methods are exempt, because
        // hiding is intended there.
        object resolvedNode = metaDefininigClass.FindMember(asName, null, LookupFlags.None, context.CurrentMember.IsStatic);
        if (resolvedNode != null) {
          if ((resolvedNode is MethodDefinition) && ((MethodDefinition)resolvedNode).IsOverride == true) {
            return;
          }

          string memberName;

          if (resolvedNode is IMemberRef) {
            memberName = ((IMemberRef)resolvedNode).SourceName;
            // An instance member found while declaring inside a static member is not reported.
            if (!((IMemberRef)resolvedNode).IsStatic && context.CurrentMember.IsStatic)
              return;
          } else if (resolvedNode is AttributeSpec) {
            memberName = ((AttributeSpec)resolvedNode).SourceName;
          } else if (resolvedNode is SymbolDefinition) {
            memberName = ((SymbolDefinition)resolvedNode).SourceName;
          } else {
            memberName = displayName;
          }
          // The message packs the new name and the hidden member, for example "X|T.X", where T is
          // the class's display name.
          context.Host.ReportIssue(location, ElementType.MemberHidesInherited, displayName + "|" + Helpers.GetDisplayTypeName(context.CurrentType) + "." + memberName);
        }
      }
    }

    /// <summary>
    /// Decides from the method's '|'-separated condition list whether it is active. An empty or
    /// null list means active. Otherwise at least one non-empty part must be defined: "DEBUG|TRACE"
    /// is active if either is defined, and "|" alone splits into empty parts and gives false.
    /// </summary>
    internal static bool TryBindDependencies(ScopeContext context, MethodSymbol method) {
      string conditions = method.Conditions;
      if (conditions == null || conditions == "")
        return true;
      var text = conditions;
      var parts = text.Split('|');
      bool defined = false;
      for (int i = parts.Length - 1; i >= 0; i--) {
        if (parts[i].Length != 0) {
          // Every part is tested; there is no early exit. The loop direction does not change the
          // OR result.
          defined |= context.Unit.Tokenizer.IsDefined(parts[i]);
        }
      }
      return defined;
    }

    /// <summary>
    /// Joins consecutive doc comment tokens, dropping the first three characters of each and ending
    /// each with a newline. If the list already had documentation, that is reported as a duplicate,
    /// but the new text is still appended to it. It always returns true.
    /// </summary>
    internal static bool ParseDocComments(ScopeContext context, AttributeList list) {
      if (list.Documentation != null) {
        context.Host.ReportError(context.Unit, OpCode.DuplicateDocComment, "");
        context.Host.HasFatalError = true;
      }
      string text = list.Documentation;
      // The location is marked even when no doc comment follows, and Documentation then keeps its
      // previous value.
      context.Unit.Tokenizer.MarkLocation(list.DocumentationLocation);
      while (context.Unit.Tokenizer.Token == TokenKind.DocComment) {
        if (text == null) {
          text = "";
        }
        text = text + context.Unit.Tokenizer.Text.Substring(3) + "\n";
        context.Unit.Tokenizer.Next();
      }
      list.Documentation = text;
      return true;
    }

    /// <summary>
    /// Reads leading doc comments and then any number of bracket sections. For example, "[A, B][C]"
    /// adds three attributes. An optional target prefix on an entry decides which list it goes
    /// into. Entries without a target go into the caller's list. Syntax errors return false at
    /// once, while target misuse is only reported.
    /// </summary>
    internal static bool ParseAttributeSections(ScopeContext context, bool allowTargets, bool allowModuleTargets, AttributeList list) {
      ParseDocComments(context, list);
      while (true) {
        if (context.Unit.Tokenizer.Token != TokenKind.OpenBracket) break;
        context.Unit.Tokenizer.Next();
        while (true) {
          AspectDeclaration attribute;
          AttributeList targetList;
          ClassSymbol globalClass;
          // Module and assembly entries go into the static lists, and only when module targets are
          // allowed. Otherwise these keywords fall through and are read as ordinary attribute
          // names.
          if ((context.Unit.Tokenizer.Keyword == TokenKind.Module) && (allowModuleTargets != false)) {
            if (PendingModuleAttributes == null) {
              PendingModuleAttributes = new AttributeList();
            }
            targetList = PendingModuleAttributes;
            context.Unit.Tokenizer.Next();
            if (!context.Host.CheckUnitFeature(context.Unit, TokenKind.Colon, OpCode.ColonExpected)) {
              return false;
            }
            context.Unit.Tokenizer.Next();

          } else if ((context.Unit.Tokenizer.Keyword == TokenKind.Assembly) && (allowModuleTargets != false)) {
            if (PendingAssemblyAttributes == null) {
              PendingAssemblyAttributes = new AttributeList();
            }
            targetList = PendingAssemblyAttributes;
            context.Unit.Tokenizer.Next();
            if (!context.Host.CheckUnitFeature(context.Unit, TokenKind.Colon, OpCode.ColonExpected)) {
              return false;
            }
            context.Unit.Tokenizer.Next();

          } else if (context.Unit.Tokenizer.Keyword == TokenKind.Global) {
            if (!allowTargets) {
              context.Host.HasFatalError = true;
              context.Host.ReportError(context.Unit, OpCode.AttributeTargetNotAllowed, "");
            }
            if (list.Documentation != null) {
              context.Host.HasFatalError = true;
              context.Host.ReportError(context.Unit, OpCode.DocCommentNotAllowed, "");
            }
            globalClass = TypeResolver.GetOrCreateGlobalClass(context, true);
            if (globalClass == null) return false;
            if (globalClass.GlobalAttributes == null) {
              globalClass.GlobalAttributes = new AttributeList();
            }
            targetList = globalClass.GlobalAttributes;
            context.Unit.Tokenizer.Next();
            if (!context.Host.CheckUnitFeature(context.Unit, TokenKind.Colon, OpCode.ColonExpected)) {
              return false;
            }
            context.Unit.Tokenizer.Next();

          } else if ((context.Unit.Tokenizer.Keyword == TokenKind.Source) && (context.Unit.Tokenizer.Peek() == TokenKind.Colon)) {
            if (!allowTargets) {
              context.Host.HasFatalError = true;
              context.Host.ReportError(context.Unit, OpCode.AttributeTargetNotAllowed, "");
            }
            if (list.Documentation != null) {
              context.Host.HasFatalError = true;
              context.Host.ReportError(context.Unit, OpCode.DocCommentNotAllowed, "");
            }
            if (context.Host.Source == null) {
              context.Host.Source = new AttributeList();
            }
            targetList = context.Host.Source;
            context.Unit.Tokenizer.Next();
            if (!context.Host.CheckUnitFeature(context.Unit, TokenKind.Colon, OpCode.ColonExpected)) {
              return false;
            }
            context.Unit.Tokenizer.Next();

          } else if (context.Unit.Tokenizer.Token == TokenKind.Target) {
            if (!allowTargets) {
              context.Host.HasFatalError = true;
              context.Host.ReportError(context.Unit, OpCode.AttributeTargetNotAllowed, "");
            }
            if (list.Documentation != null) {
              context.Host.HasFatalError = true;
              context.Host.ReportError(context.Unit, OpCode.DocCommentNotAllowed, "");
            }
            if (context.Host.Target == null) {
              context.Host.Target = new AttributeList();
            }
            targetList = context.Host.Target;
            context.Unit.Tokenizer.Next();
            if (!context.Host.CheckUnitFeature(context.Unit, TokenKind.Colon, OpCode.ColonExpected)) {
              return false;
            }
            context.Unit.Tokenizer.Next();

          } else {

            // With no target prefix, the entry belongs to the caller's list.
            targetList = list;
          }

          // attributes can have a prefix of "aspect:".
          if (context.Unit.Tokenizer.Keyword == TokenKind.Aspect) {
            // Looks ahead by one token. Without a colon, 'aspect' is itself the attribute name, so
            // the position is restored for ParseQualifiedName to read it.
            context.Unit.Tokenizer.SavePosition();
            context.Unit.Tokenizer.Next();
            if (context.Unit.Tokenizer.Token != TokenKind.Colon) {
              context.Unit.Tokenizer.RestorePosition();
              attribute = targetList.Add();
              attribute.Unit = context.Unit;
            } else {
              // The aspect binder is created once per host. Its unavailability is reported only at
              // creation, so only the first "aspect:" entry gets the error.
              if (context.Host.AspectWeaver == null) {
                context.Host.AspectWeaver = new AspectBinder(context.Host);
                if (!context.Host.AspectWeaver.DecoratorsAvailable) {
                  context.Host.HasFatalError = true;
                  context.Host.ReportError(context.Unit, OpCode.AspectsNotAvailable, "");
                }
              }
              context.Unit.Tokenizer.Next();
              attribute = new AspectMarker();
              targetList.Add(attribute);
            }
          } else {
            attribute = targetList.Add();
            attribute.Unit = context.Unit;
          }

          context.Unit.Tokenizer.MarkLocation(attribute.Location);
          string[] names = ParseQualifiedName(context, false);
          if (names == null) return false;

          // The attribute type is not resolved here. The names and the parsing context are stored
          // in a forward symbol instead.
          ForwardTypeSymbol typeReference = new ForwardTypeSymbol(context.Unit, context.Host);
          context.Unit.Tokenizer.MarkLocation(typeReference.Location);
          typeReference.SetName(names[0], names[1]);
          typeReference.Context = context;

          attribute.AttributeType = typeReference;

          if (!ParseNamedArguments(context, attribute)) return false;
          if (context.Unit.Tokenizer.Token != TokenKind.Comma) break;
          context.Unit.Tokenizer.Next();
        }

        // After the last comma-separated entry, a ']' is required. The outer loop then checks for
        // another '['.
        if (context.Unit.Tokenizer.Token != TokenKind.CloseBracket) {
          context.Host.ReportError(context.Unit, OpCode.CloseBracketExpected, "");
          return false;
        }
        context.Unit.Tokenizer.Next();
      }
      return true;
    }

    /// <summary>
    /// Placeholders are accepted only after a dot, and only when allowPlaceholders is true. Mode 2
    /// is never chosen through this wrapper.
    /// </summary>
    internal static string[] ParseQualifiedName(ScopeContext context, bool allowPlaceholders) {
      return ParseQualifiedNameParts(context, allowPlaceholders ? 1 : 0);
    }

    /// <summary>
    /// Returns {name as written, key form}, or null after a reported error. Mode 0 accepts
    /// identifiers only. Mode 1 also accepts a placeholder after a dot, and mode 2 also accepts one
    /// in first position. A placeholder adds only a ".", so "A.&lt;placeholder&gt;" becomes "A.".
    /// </summary>
    internal static string[] ParseQualifiedNameParts(ScopeContext context, int mode) {
      string[] result;
      if (!((context.Unit.Tokenizer.Token == TokenKind.Placeholder) && (mode == 2))) {
        if (!context.Host.CheckUnitFeature(context.Unit, TokenKind.Identifier, OpCode.IdentifierExpected)) {
          return null;
        }
      }

      string name = context.Unit.Tokenizer.Text;
      string key = context.Unit.Tokenizer.Key;
      if ((mode == 2) && (context.Unit.Tokenizer.Token == TokenKind.Placeholder)) {
        name = ".";
        key = ".";
      }
      context.Unit.Tokenizer.Next();
      while (context.Unit.Tokenizer.Token == TokenKind.Dot) {
        context.Unit.Tokenizer.Next();
        if ((mode != 0) && (context.Unit.Tokenizer.Token == TokenKind.Placeholder)) {
          name += ".";
          key += ".";
        } else {
          if (!context.Host.CheckUnitFeature(context.Unit, TokenKind.Identifier, OpCode.IdentifierExpected)) {
            return null;
          }
          name = name + "." + context.Unit.Tokenizer.Text;
          key = key + "." + context.Unit.Tokenizer.Key;
        }
        context.Unit.Tokenizer.Next();
      }
      result = new string[2];
      result[0] = name;
      result[1] = key;
      return result;
    }

    // Looks ahead for a balanced type argument list; the position is restored afterwards.
    internal static bool SkipTypeArgumentList(ScopeContext context, int depth) {
      // depth counts open '<' tokens; true means the list closes back to zero on a '>'. Only a
      // fixed set of type-like tokens may appear. For example, from depth 0 at "<Integer, array
      // [0..9] of Byte>" the result is true. In every case the saved position is restored, so no
      // tokens are consumed.
      context.Unit.Tokenizer.SavePosition();
      TokenKind lastKeyword = TokenKind.EOF;
      while (true) {
        switch (context.Unit.Tokenizer.Token) {
          case TokenKind.LessThan:
            depth++;
            break;

          case TokenKind.GreaterThan:
            depth--;
            if (depth == 0) {
              context.Unit.Tokenizer.RestorePosition();
              return true;
            }
            break;

          case TokenKind.OpenBracket:
            // A '[' is allowed only directly after an identifier whose keyword is 'array'. Its
            // contents are limited to names, numbers, commas, dots, ranges and balanced '<' '>'
            // pairs.
            if (lastKeyword != TokenKind.Array) {
              context.Unit.Tokenizer.RestorePosition();
              return false;
            }
            context.Unit.Tokenizer.Next();
            int nesting = 0;
            while (context.Unit.Tokenizer.Token != TokenKind.CloseBracket) {
              switch (context.Unit.Tokenizer.Token) {
                case TokenKind.Identifier:
                case TokenKind.Comma:
                case TokenKind.Dot:
                case TokenKind.Number:
                case TokenKind.Question:
                case TokenKind.DotDot:
                  break;

                case TokenKind.LessThan:
                  nesting++;
                  break;

                case TokenKind.GreaterThan:
                  nesting--;
                  if (nesting < 0) {
                    context.Unit.Tokenizer.RestorePosition();
                    return false;
                  }
                  break;

                default:
                  context.Unit.Tokenizer.RestorePosition();
                  return false;
              }
              context.Unit.Tokenizer.Next();
            }
            if (nesting != 0) {
              context.Unit.Tokenizer.RestorePosition();
              return false;
            }
            break;

          case TokenKind.Identifier:
          case TokenKind.Comma:
          case TokenKind.Dot:
          case TokenKind.Number:
          case TokenKind.Question:
          case TokenKind.Caret:
          case TokenKind.Ampersand:
          case TokenKind.Of:
          case TokenKind.Sequence:
          case TokenKind.Future:
            break;

          default:
            context.Unit.Tokenizer.RestorePosition();
            return false;
        }

        // lastKeyword remembers only the token just before this one, so 'array' must come right
        // before the bracket.
        if (context.Unit.Tokenizer.Token == TokenKind.Identifier) {
          lastKeyword = context.Unit.Tokenizer.Keyword;
        } else {
          lastKeyword = TokenKind.EOF;
        }
        context.Unit.Tokenizer.Next();
      }
    }

    /// <summary>
    /// Reads a dotted identifier and sorts it as a type, a namespace, a namespace prefix or
    /// nothing. asName collects the key forms and sourceName the spelling as written. Both are
    /// reset first, so they are empty when the result is None on a non-identifier.
    /// </summary>
    internal static LookupResult ParseNameReference(ScopeContext context, ref string asName, ref string sourceName) {
      asName = "";
      sourceName = "";
      if (context.Unit.Tokenizer.Token != TokenKind.Identifier) return LookupResult.None;

      // Try to parse out dotted name
      do {
        string idText = context.Unit.Tokenizer.Key;
        if (asName == "") {
          // The first segment is tried first inside the unit's namespace. If that combination is a
          // known namespace, both names keep the unit namespace prefix. In a global unit, the
          // probe becomes "." plus the identifier.
          asName = context.Unit.NamespaceKey + "." + idText;
          if (context.Host.Resolver.IsKnownNamespace(asName) || context.Host.ProjectsByNamespace.ContainsKey(asName)) {
            // AsName is a globally known namespace
            sourceName = context.Unit.NamespaceName + "." + context.Unit.Tokenizer.Text;
          } else {
            asName = idText;
            sourceName = context.Unit.Tokenizer.Text;
          }
        } else {
          asName = asName + "." + idText;
          sourceName = sourceName + "." + context.Unit.Tokenizer.Text;
        }

        // For example, if A and A.B are known namespaces and A.B.C is neither a namespace nor a
        // type, the result is NamespacePrefix. The tokenizer is then on C, and C is not consumed.
        if (!context.Host.Resolver.IsKnownNamespace(asName) && !context.Host.ProjectsByNamespace.ContainsKey(asName)) {
          // Not a namespace, check if it's a known type
          if (context.Host.Resolver.IsKnownType(asName) || context.Host.Resolver.FindType(asName) != null || TypeResolver.LookupTypeInContext(context, sourceName, asName, null) != null) {
            context.Unit.Tokenizer.Next();
            // A recognised type consumes its last segment, so the tokenizer stops right after the
            // type name.
            return LookupResult.Type;
          } else {
            // An unknown single name returns None without consuming anything. An unknown dotted
            // name returns NamespacePrefix.
            if (asName.IndexOf(".") == -1)
              return LookupResult.None;
            else
              return LookupResult.NamespacePrefix;
          }
        }

        context.Unit.Tokenizer.Next();
        if (context.Unit.Tokenizer.Token != TokenKind.Dot) {
          // A namespace followed by something other than a dot ends here, with the namespace fully
          // consumed.
          return LookupResult.Namespace;
        }
        context.Unit.Tokenizer.Next();
      } while (context.Unit.Tokenizer.Token == TokenKind.Identifier);

      // keep the trailing "." on both asName and sourceName here
      asName = asName + ".";
      sourceName = sourceName + ".";
      return LookupResult.NamespacePrefix;
    }


    /// <summary>
    /// Parses an optional argument list in parentheses. No parentheses, or "()", leaves the
    /// attribute without arguments. Positional values and named "name := value" pairs, or "name =
    /// value" where the tokenizer allows it, are added in source order.
    /// </summary>
    internal static bool ParseNamedArguments(ScopeContext context, AspectDeclaration attribute) {
      if (context.Unit.Tokenizer.Token == TokenKind.OpenParen) {
        context.Unit.Tokenizer.Next();
        if (context.Unit.Tokenizer.Token == TokenKind.CloseParen) {
          context.Unit.Tokenizer.Next();
          return true;
        }
      } else {
        return true;
      }

      // Argument expressions are parsed in a derived context marked as attribute arguments. The
      // outer context's Kind stays unchanged.
      ScopeContext argumentContext = context.Derive();

      argumentContext.Kind = ContextKind.AttributeArguments;
      bool hasNamedArguments = false;

      while (true) {
        // The position is saved so that an identifier not followed by an assignment can be put
        // back and parsed again as the start of an expression.
        context.Unit.Tokenizer.SavePosition();

        string name, key;
        if (context.Unit.Tokenizer.Token == TokenKind.Identifier) {
          name = context.Unit.Tokenizer.Text;
          key = context.Unit.Tokenizer.Key;
          context.Unit.Tokenizer.Next();
          if (context.Unit.Tokenizer.Token != TokenKind.Assign &&
              !((context.Unit.Tokenizer.Token == TokenKind.Equal) && context.Unit.Tokenizer.AllowsEqualsAssignment())) {
            context.Unit.Tokenizer.RestorePosition();
            name = null;
            key = null;
          } else {
            context.Unit.Tokenizer.Next();
            hasNamedArguments = true;
          }
        } else {
          name = null;
          key = null;
        }

        if (name == null) {
          // A positional value after a named one is reported as an error, but it is still parsed
          // and added.
          if (hasNamedArguments) {
            context.Host.HasFatalError = true;
            context.Host.ReportError(context.Unit, OpCode.PositionalAfterNamedArgument, "");
          }
        }

        ExpressionNode value = ExpressionParser.ParseFullExpression(argumentContext);
        if (value == null) return false;
        if (name == null) attribute.Arguments.Add().Value = value;
        else {
          // A repeated argument name, compared by key, aborts the list.
          if (attribute.NamedArguments.Find(key) != null) {
            context.Host.ReportError(context.Unit, OpCode.DuplicateIdentifier, name);
            return false;
          }
          NamedArgument argument = attribute.NamedArguments.Add();
          argument.Initialize(name, key);
          argument.Value = value;
        }
        if (context.Unit.Tokenizer.Token == TokenKind.CloseParen) {
          context.Unit.Tokenizer.Next();
          break;
        } else if (context.Unit.Tokenizer.Token != TokenKind.Comma) {
          context.Host.ReportError(context.Unit, OpCode.CloseRoundExpected, "");
          return false;
        }
        context.Unit.Tokenizer.Next();
      }
      return true;
    }
  }
}
