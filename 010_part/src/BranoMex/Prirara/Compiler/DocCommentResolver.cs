/*
 * Rewrites an XML documentation comment in place for one documented symbol. Cref targets in see,
 * seealso, permission and exception elements become documentation IDs, include elements are
 * replaced by the text they resolve to, and param, typeparam and returns elements are checked
 * against the method or type. ResolveDocComment scans the text with DocCommentScanner and rebuilds
 * it in a StringBuilder, scanning again when an include has brought in new text. Crefs go through
 * ResolveDocReference, which reads type names with GuessCanonicalPascalType, narrows overloads
 * with FilterMethodList and relies on TypeResolver for lookups. During the scan, documented
 * parameters are marked through their Element field, and those marks are checked and cleared
 * afterwards.
 */
using CoreModel;
using FrontEnd;
using CodeModel;
using Metadata;
// This file's lookups name the relation they ask with MemberVisibility (the model's TypeFindMethodsMask).
using MemberVisibility = CoreModel.TypeFindMethodsMask;
// A documented method is the model's MethodDefinition; the comment reader's node kinds are Core's.
using Method = CoreModel.MethodDefinition;
// the event accessors a lookup collects
using MethodImplementationFlags = CoreModel.EventProcKind;
// a documented member's name
using IBaseClass = CoreModel.MemberDefinition;
using Core;
using System;
using System.Collections.Generic;
using System.Text;

namespace BranoMex.Prirara.Compiler;

/// <summary>
/// Has only static members, and the private constructor keeps instances from being created.
/// </summary>
internal class DocCommentResolver {

  private DocCommentResolver() {
  }

  /// <summary>
  /// On success, documentation holds the rewritten text. On failure it is set to null, and issues
  /// are reported through context.Host at position. accessedIn is the documented symbol: a Method
  /// for param and returns, or a TypeReference for typeparam. The Element fields of parameters,
  /// type parameters and Returns serve as temporary marks that the scan sets and the final check
  /// reads.
  /// </summary>
  internal static void ResolveDocComment(ScopeContext context, ref string documentation, SymbolOwner accessedIn, SourceLocation position) {
    // When the host is not case sensitive, nothing is processed and documentation is left
    // unchanged.
    if (!context.Host.IsCaseSensitive) return;

    bool first = true;
    int pass = 0;
    // failed rejects the whole comment. docError records that a returns or param element was seen,
    // which turns on the per-parameter check for methods at the end.
    bool failed = false;
    bool docError = false;
    // first starts true, so the text is scanned at least once. It is set again only when an
    // include added text, which may hold further elements. The cap of ten passes bounds chains of
    // includes, and an include still present after the tenth pass stays in the text.
    while (first) {
      pass++;
      if (pass > 10) break;
      first = false;

      var parser = new DocCommentScanner(documentation);
      // Holds the names of open elements with the innermost last, so each closing tag can be
      // paired with its opening tag.
      var stack = new List<String>();
      var result = new StringBuilder();
      while (parser.Current != DocNodeKind.None) {
        // ok means the scanner's raw text for this node is copied to the output. Cases that have
        // already written a rewritten form clear it, so the node is not written twice.
        var ok = true;
        if (parser.Current == DocNodeKind.Element) {
          switch (parser.Mode) {
            case DocNodeType.Opening:
            case DocNodeType.SelfClosing:
              // Only opening tags are pushed, because a self-closing element never gets a closing
              // tag.
              if (parser.Mode == DocNodeType.Opening) stack.Add(parser.Name);
              switch (parser.Name) {
                  #region see/seealso/permission/exception
                case "permission":
                case "see":
                case "seealso":
                case "exception":
                  // An element without a cref attribute is copied unchanged. Otherwise, for
                  // example, cref Foo.Bar(Integer) is replaced by the ID that ResolveDocReference
                  // returns, and the whole element is written back with that value.
                  var node = parser.ReadElement();
                  var crefAttribute = node["cref"];
                  if (crefAttribute != null) {
                    var cref = crefAttribute.RawData;
                    var newCref = ResolveDocReference(context, accessedIn, position, cref);
                    // A cref that cannot be resolved fails the comment instead of keeping the old
                    // text.
                    if (newCref == null) {
                      context.Host.ReportIssue(position, ElementType.DocInvalidReference, parser.Name + " cref|" + cref);
                      failed = true;
                    }
                    else {
                      crefAttribute.RawData = newCref;
                      result.Append(node.ToString());
                      ok = false;
                    }
                  }
                  break;
                  #endregion
                  #region include
                case "include":
                  var include = parser.ReadElement();
                  // Without host options, the include is handled the same way as a file that was
                  // not found.
                  var inheritedDoc = context.Host.Options != null ? context.Host.Options.ResolveInclude(include.GetValue("file"), include.GetValue("path")) : null;
                  if (inheritedDoc != null && inheritedDoc != "") {
                    result.Append(inheritedDoc);
                    ok = false;
                    // The included text goes into this pass's output raw, so another pass is
                    // requested to process any elements it contains.
                    first = true;
                  }
                  else {
                    if (inheritedDoc == null) {
                      context.Host.ReportIssue(position, ElementType.DocFileNotFound, include.GetValue("file"));
                      failed = true;
                    }
                    // An empty result is only reported and does not fail the comment. Because ok
                    // stays set, the include element itself is kept in the text.
                    if (inheritedDoc == "") {
                      context.Host.ReportIssue(position, ElementType.DocEmptyInclude, include.GetValue("path"));
                    }
                  }
                  break;
                  #endregion
                  #region returns
                case "returns":
                  // A returns or param element turns on the method check after the scan. typeparam
                  // does not need this, because a type's own type parameters are checked whenever
                  // the comment has not failed.
                  docError = true;
                  if (accessedIn is Method) {
                    // Returns.Element is set to the method to mark the return value as documented.
                    // A returns element on a method whose Returns.Type is null is rejected.
                    if (((Method)accessedIn).Returns.Type != null) ((Method)accessedIn).Returns.Element = accessedIn;
                    else {
                      context.Host.ReportIssue(position, ElementType.DocInvalidReference, "returns|");
                      failed = true;
                    }
                  }
                  else {
                    failed = true;
                    context.Host.ReportIssue(position, ElementType.DocTagNotApplicable, "returns");
                  }
                  break;
                  #endregion
                  #region param
                case "param":
                  docError = true;
                  var paramNode = parser.ReadElement();
                  var name = paramNode.GetValue("name");
                  if (accessedIn is Method) {
                    // A missing or empty name attribute fails the comment, and the break leaves
                    // the inner switch.
                    if (name == null || name == "") {
                      context.Host.ReportIssue(position, ElementType.DocInvalidReference, "param|");
                      failed = true;
                      break;
                    }
                    var m = (Method)accessedIn;
                    for (int i = 0; i < m.ParameterCount; i++) {
                      if (name == m.Parameter(i).Name) {
                        // name is cleared to act as a found flag, so the check below can tell a
                        // match from a name the method has no parameter for.
                        name = null;
                        m.Parameter(i).Element = accessedIn;
                        break;
                      }
                    }
                    if (name == null)
                      break;
                    failed = true;
                    context.Host.ReportIssue(position, ElementType.DocInvalidReference, "param|" + name);
                    break;
                  }
                  else {
                    failed = true;
                    context.Host.ReportIssue(position, ElementType.DocTagNotApplicable, "param");
                    break;
                  }
                  #endregion
                  #region typeparam
                case "typeparam":
                  var paramTypeNode = parser.ReadElement();
                  var nameType = paramTypeNode.GetValue("name");
                  if (accessedIn is TypeReference) {
                    if ((nameType == null) || (nameType == "")) {
                      context.Host.ReportIssue(position, ElementType.DocInvalidReference, "typeparam|");
                      failed = true;
                      break;
                    }
                    var m = (TypeReference)accessedIn;
                    // Every type parameter is searched here, including those from an enclosing
                    // type, although the final check requires only the type's own ones.
                    for (int i = 0; i < m.TypeParameterCount; i++) {
                      var p = m.TypeParameter(i);
                      if (p.Name == nameType) {
                        p.Element = accessedIn;
                        nameType = null;
                        break;
                      }
                    }
                    if (nameType == null)
                      break;
                    failed = true;
                    context.Host.ReportIssue(position, ElementType.DocInvalidReference, "typeparam|" + nameType);
                    break;
                  }
                  else {
                    failed = true;
                    context.Host.ReportIssue(position, ElementType.DocTagNotApplicable, "typeparam");
                    break;
                  }
                  #endregion
              }
              break;
            case DocNodeType.Closing:
              // A closing tag must match the innermost open element. On a mismatch the tag is
              // rejected and the stack is left as it was.
              if ((stack.Count == 0) || (stack[stack.Count - 1] != parser.Name)) {
                failed = true;
                context.Host.AddRejection(position, MessageId.DocMissingOpeningTag, parser.Name);
              }
              else stack.RemoveAt(stack.Count - 1);
              break;
          }
        }

        // Copies the node's scanned text unless a case above already wrote a replacement.
        if (ok) result.Append(parser.RawData);
        parser.MoveNext();
      }
      if (stack.Count > 0) {
        failed = true;
        // Only the innermost unclosed element is named, even when several remain open.
        context.Host.AddRejection(position, MessageId.DocMissingClosingTag, stack[stack.Count - 1]);
      }

      if (failed) {
        // A failed pass discards the text and ends all passes, so the completeness check below is
        // skipped.
        documentation = null;
        break;
      }

      // Each successful pass replaces documentation, so the next pass scans the expanded text.
      documentation = result.ToString();
    }

    if (!failed) {
      //check if all type and method params were documented
      if (accessedIn is TypeReference) {
        // Type parameters inherited from the enclosing type come first and are skipped. For
        // example, a nested type with 3 type parameters inside a type with 1 must document only
        // indices 1 and 2.
        var npt = ((TypeReference)accessedIn).NestedIn != null ? ((TypeReference)accessedIn).NestedIn.TypeParameterCount : 0;
        for (int i = npt; i < ((TypeReference)accessedIn).TypeParameterCount; i++) {
          // Each mark is cleared once it has been checked, so it does not stay set after this
          // call.
          if (((TypeReference)accessedIn).TypeParameter(i).Element == null) {
            context.Host.AddRejection(position, MessageId.DocNotDocumented, CodeHelpers.GetDisplayTypeName((TypeReference)accessedIn) + " parameter " + ((TypeReference)accessedIn).TypeParameter(i).Name);
            failed = true;
          }
          else ((TypeReference)accessedIn).TypeParameter(i).Element = null;
        }
      }
      else if (accessedIn is Method) {
        // Methods are checked only when the comment had at least one returns or param element, so
        // a method documented with only a summary is accepted.
        if (docError) {
          for (int i = 0; i < ((Method)accessedIn).ParameterCount; i++) {
            if (((Method)accessedIn).Parameter(i).Element == null) {
              context.Host.AddRejection(position, MessageId.DocParameterNotDocumented, CodeHelpers.GetDisplayTypeName(((Method)accessedIn).Namespace) + "." + ((IBaseClass)accessedIn).Name + " parameter " + ((Method)accessedIn).Parameter(i).Name);
              failed = true;
            }
            else ((Method)accessedIn).Parameter(i).Element = null;
          }
          // The return value must be documented only when Returns.Type is set.
          if (((Method)accessedIn).Returns.Type != null) {
            if (((Method)accessedIn).Returns.Element == null) {
              context.Host.AddRejection(position, MessageId.DocNotDocumented, CodeHelpers.GetDisplayTypeName(((Method)accessedIn).Namespace) + "." + ((IBaseClass)accessedIn).Name + " returns");
              failed = true;
            }
            else ((Method)accessedIn).Returns.Element = null;
          }
        }
      }
    }
    return;
  }


  #region Helpers

  /// <summary>
  /// Shared empty parameter list, used when a cref has no parentheses or empty ones.
  /// </summary>
  private static readonly TypeReference[] NoParams = new TypeReference[0];

  /// <summary>
  /// Removes from val every method whose parameter count or parameter types differ from parameters.
  /// It walks backwards so that removals do not shift entries not yet visited. With skipFirst, one
  /// parameter is left out of the count, so a method with 2 parameters passes the count test
  /// against a 1-type list.
  /// </summary>
  private static void FilterMethodList(MethodList val, TypeReference[] parameters, Boolean skipFirst) {
    for (Int32 i = val.Count - 1; i >= 0; i--) {
      var item = val.Min(i);
      var pcount = item.ParameterCount - (skipFirst ? 1 : 0);
      if (pcount != parameters.Length) {
        val.RemoveChildAt(i);
        continue;
      }

      for (var j = 0; j < parameters.Length; j++) {
        // Types are compared with OverloadResolver.SequenceEqual, and the first mismatch removes
        // the method.
        if (!OverloadResolver.SequenceEqual(item.Parameter(j).Type, parameters[j], true)) {
          val.RemoveChildAt(i);
          break;
        }
      }
    }
  }

  /// <summary>
  /// Turns a cref as written in source into a documentation ID, or returns null when nothing
  /// matches.
  /// </summary>
  private static String ResolveDocReference(ScopeContext context, SymbolOwner accessedIn, SourceLocation position, String _cref) {
    // A cref that already carries a kind prefix, such as T:Name or M:Name, is returned as written.
    if (_cref.Length > 2 && _cref[1] == ':') //prefix
    {
      return _cref;
    }

    String paramText = null;
    // The parameter list starts at the first ( or [ and ends at the next ) or ]. For example,
    // Foo.Bar(Integer String) gives Foo.Bar and "Integer String". Without a closing bracket, the
    // rest of the string is used.
    var parameterIndex = _cref.IndexOfAny(new char[] { '(', '[' });
    if (parameterIndex != -1) {
      paramText = _cref.Substring(parameterIndex + 1);
      if (paramText.IndexOfAny(new char[] { ')', ']' }) != -1) {
        paramText = paramText.Substring(0, paramText.IndexOfAny(new char[] { ')', ']' }));
      }
      _cref = _cref.Substring(0, parameterIndex);
    }

    if (paramText == null) {
      // With no parameter list, the whole text is first tried as a type, including ARRAY OF and
      // pointer forms.
      var prefix = GuessCanonicalPascalType(context, _cref);
      if (prefix != null) {
        return CodeHelpers.GetDocumentationId(prefix);
      }
    }

    // Without a parameter list, only members with no parameters match. So Foo.Bar finds a
    // parameterless Bar overload but not Bar(Integer), while fields, constants and events are
    // unaffected.
    var parameters = NoParams;
    if (paramText != null && paramText.Trim().Length != 0) {
      // Parameter types are split on whitespace, and any type that cannot be resolved fails the
      // whole cref.
      var s = paramText.Trim().Split();
      parameters = new TypeReference[s.Length];
      parameterIndex = 0;
      for (; parameterIndex < s.Length; parameterIndex++) {
        paramText = s[parameterIndex].Trim();
        parameters[parameterIndex] = GuessCanonicalPascalType(context, paramText);
        if (parameters[parameterIndex] == null) {
          return null;
        }
      }
    }

    var methods = new MethodList();

    // If the text names a type, the reference is taken to be one of its constructors, matched
    // against the parameter list.
    var type = TypeResolver.LookupTypeByName(context, _cref, CodeHelpers.ToUpperSimple(_cref), null);

    if (type != null) {
      type.GetConstructors(MemberVisibility.Any, methods);
      FilterMethodList(methods, parameters, false);
      if (methods.Count > 0) {
        return CodeHelpers.GetDocumentationId(methods.Min(0));
      }
    }
    // 
    // Not a type, try something on a type then
    // 
    parameterIndex = _cref.LastIndexOf('.');
    // Otherwise the text after the last dot is the member name and the rest is its type, so
    // Foo.Bar gives type Foo and member Bar. An undotted name that is not a type fails.
    if (parameterIndex == -1) {
      return null;
    }

    var itemName = CodeHelpers.UnqualifiedNameWithSpecialization(_cref.Substring(parameterIndex + 1));
    _cref = _cref.Substring(0, parameterIndex);

    type = TypeResolver.LookupTypeByName(context, _cref, CodeHelpers.UnqualifiedNameWithSpecialization(_cref), null);

    if (type == null) {
      return null;
    }

    // Member kinds are tried in a fixed order: static fields, fields and constants (only with no
    // parameter list), then static and instance methods, static and instance properties, and
    // finally events. The first kind that matches wins. methods is reused, and each earlier filter
    // that kept nothing has emptied it.
    if (type.HasStaticVar(MemberVisibility.Any, itemName) && parameters.Length == 0) {
      return CodeHelpers.GetDocumentationId(type.GetStaticVar(MemberVisibility.Any, itemName));
    }
    if (type.HasVar(MemberVisibility.Any, itemName) && parameters.Length == 0) {
      return CodeHelpers.GetDocumentationId(type.GetVar(MemberVisibility.Any, itemName));
    }
    if (type.HasConst(MemberVisibility.Any, itemName) && parameters.Length == 0) {
      return CodeHelpers.GetDocumentationId(type.GetConst(MemberVisibility.Any, itemName));
    }
    if (type.HasStaticMethod(MemberVisibility.Any, itemName)) {
      type.GetStaticMethods(MemberVisibility.Any, itemName, methods);
      FilterMethodList(methods, parameters, false);
      if (methods.Count > 0) {
        return CodeHelpers.GetDocumentationId(methods.Min(0));
      }
    }
    if (type.HasMethod(MemberVisibility.Any, itemName)) {
      type.GetMethods(MemberVisibility.Any, itemName, methods);
      FilterMethodList(methods, parameters, false);
      if (methods.Count > 0) {
        return CodeHelpers.GetDocumentationId(methods.Min(0));
      }
    }
    var b = false;
    // Properties are first collected with the flag false and matched on all parameters. Then they
    // are collected with the flag true and matched with one parameter left out of the count. The
    // property owning the first match is returned.
    if (type.HasStaticProperty(MemberVisibility.Any, itemName, ref b)) {
      type.GetStaticProperties(MemberVisibility.Any, itemName, false, methods);
      FilterMethodList(methods, parameters, false);
      if (methods.Count > 0) {
        return CodeHelpers.GetDocumentationId(type.GetPropertyForMethod(methods.Min(0)));
      }
      type.GetStaticProperties(MemberVisibility.Any, itemName, true, methods);
      FilterMethodList(methods, parameters, true);
      if (methods.Count > 0) {
        return CodeHelpers.GetDocumentationId(type.GetPropertyForMethod(methods.Min(0)));
      }
    }
    if (type.HasProperty(MemberVisibility.Any, itemName, ref b)) {
      type.GetProperties(MemberVisibility.Any, itemName, false, methods);
      FilterMethodList(methods, parameters, false);
      if (methods.Count > 0) {
        return CodeHelpers.GetDocumentationId(type.GetPropertyForMethod(methods.Min(0)));
      }
      type.GetProperties(MemberVisibility.Any, itemName, true, methods);
      FilterMethodList(methods, parameters, true);
      if (methods.Count > 0) {
        return CodeHelpers.GetDocumentationId(type.GetPropertyForMethod(methods.Min(0)));
      }
    }
    if (type.HasStaticEvent(MemberVisibility.Any, itemName)) {
      // Events are not matched on parameters, and the event owning the first collected accessor is
      // returned.
      type.GetStaticEventProcs(MemberVisibility.Any, itemName, MethodImplementationFlags.None, methods);
      return CodeHelpers.GetDocumentationId(type.GetEventForMethod(methods.Min(0)));
    }
    if (type.HasEvent(MemberVisibility.Any, itemName)) {
      type.GetEventProcs(MemberVisibility.Any, itemName, MethodImplementationFlags.None, methods);
      return CodeHelpers.GetDocumentationId(type.GetEventForMethod(methods.Min(0)));
    }
    return null;
  }

  /// <summary>
  /// Resolves a type written in a cref parameter list or as a whole cref. Leading ARRAY OF,
  /// SEQUENCE OF, FUTURE and ^ forms are peeled off recursively; the tests run on the normalized
  /// name, and the cut is made on the trimmed text. For example, ARRAY OF ^Integer resolves
  /// Integer, makes a pointer to it, then a simple array of that pointer. Any part that cannot be
  /// resolved gives null.
  /// </summary>
  private static TypeReference GuessCanonicalPascalType(ScopeContext context, String prefix) {
    prefix = prefix.Trim();
    var plain = CodeHelpers.UnqualifiedNameWithSpecialization(prefix);
    if (plain.StartsWith("ARRAY OF ")) {
      prefix = prefix.Substring(9);
      var internalType = GuessCanonicalPascalType(context, prefix);
      if (internalType == null) {
        return null;
      }
      return internalType.GetAsSimpleArray();
    }
    // SEQUENCE OF and FUTURE are recognized only when the host has a sequence type, from which
    // both constructed types are built. Otherwise the text falls through to a plain lookup.
    if (plain.StartsWith("SEQUENCE OF ") && (context.Host.SequenceType != null)) {
      prefix = prefix.Substring(12);
      var internalType = GuessCanonicalPascalType(context, prefix);
      if (internalType == null) {
        return null;
      }
      return new SequenceType(context.Host, context.Host.SequenceType, internalType);
    }
    if (plain.StartsWith("FUTURE ") && (context.Host.SequenceType != null)) {
      prefix = prefix.Substring(7);
      var internalType = GuessCanonicalPascalType(context, prefix);
      if (internalType == null) {
        return null;
      }
      return new FutureType(context.Host, context.Host.SequenceType, internalType);
    }
    if (plain.StartsWith("^")) {
      prefix = prefix.Substring(1);
      var internalType = GuessCanonicalPascalType(context, prefix);
      if (internalType == null) {
        return null;
      }
      return internalType.GetAsUnmanagedPointer();
    }
    return TypeResolver.LookupTypeByName(context, prefix, plain, null);
  }

  #endregion


}
