/*
 * Finds types by name for the compiler and builds the per-session class that holds global members.
 * The search runs outward from the current member and type through enclosing types, then the
 * session's label namespace and its name list, then the name on its own. While the session's
 * isBuilt flag is set, lookups return a ForwardTypeSymbol holding the name instead of searching.
 * LookupTypeByName handles dotted names that begin with a type by resolving a leading prefix and
 * walking the remaining segments as nested classes. At each scope, the host and its Resolver are
 * both tried, and each hit is unwrapped and filtered for visibility before it is returned.
 */
using CoreModel;
using FrontEnd;
using CodeModel;
using Metadata;
// This file's MemberVisibility is the lookup relation, its MemberAccess a member's access.
using MemberVisibility = CoreModel.TypeFindMethodsMask;
using MemberAccess = CoreModel.AccessLevel;
// A property as this file names it.
using PropertyDefinition = Prirara.Compiler.PropertyDefinition;
using System;
using System.Globalization;
using System.Text;

namespace BranoMex.Prirara.Compiler;

internal static class TypeResolver {
  /// <summary>
  /// Name and key of the compiler-generated class for globals. With a non-empty session title, both
  /// get a prefix.
  /// </summary>
  public const String GlobalClassName = "__Global";
  public const String GlobalClassNameUpper = "__GLOBAL";

  /// <summary>
  /// name is the text as written, used for case warnings and split into segments for them.
  /// localizedName is the form actually searched.
  /// </summary>
  internal static TypeReference LookupTypeByName(ScopeContext context, String name, String localizedName, SourceLocation position) {
    // While isBuilt is set, no search is made. A forward symbol holding both names and this
    // context is returned, placed at position or at the tokenizer's current place.
    if (context.Session.isBuilt) {
      var result = new ForwardTypeSymbol(context.Session, context.Host);
      if (position != null)
        result.Position.Assign(position);
      else
        context.Session.Tokenizer.FillPosition(result.Position);
      result.AssignAsType(name, localizedName);
      result.Compiler = context;
      return result;
    } 
      
    TypeReference result2 = LookupTypeInContext(context, name, localizedName, position);
    // A hit on the full name ends the lookup here, as does any undotted name. Only dotted names
    // that were not found go on to the prefix walk.
    if (result2 != null || localizedName.IndexOf('.') == -1)
      return result2;

    String[] names = localizedName.Split('.');
    String[] originalNames = (position != null && name != null) ? name.Split('.') : null;

    int length = names.Length;
    // Prefixes are tried shortest first and never include the last segment, so A.B.C tries A, then
    // A.B. The first prefix that resolves commits the lookup: every remaining segment must be a
    // nested class, or null is returned without trying a longer prefix.
    for (var i = 0; i < length - 1; i++) {
      String namePrefix;
      // Each case joins names[0..i] with dots. The first three cases are written out, and the
      // default builds the same string with a StringBuilder.
      switch (i) {
        case 0:
          namePrefix = names[0];
          break;
        case 1:
          namePrefix = names[0] + "." + names[1];
          break;
        case 2:
          namePrefix = String.Format(CultureInfo.InvariantCulture, "{0}.{1}.{2}", names[0], names[1], names[2]);
          break;
        default:
          var xb = new StringBuilder();
          xb.Append(names[0]);
          for (var j = 1; j <= i; j++) {
            xb.Append('.');
            xb.Append(names[j]);
          }
          namePrefix = xb.ToString();
          break;
      }
      result2 = LookupTypeInContext(context, null, namePrefix, position);
      if (result2 != null) {
        for (var j = i + 1; j < names.Length; j++) {
          // Nested-class visibility is computed relative to the current member when it is a
          // method, and relative to the current type otherwise.
          var nestedClass = ((context.CurrentMember != null) && (context.CurrentMember.Kind == MemberKind.Method))
            ? result2.GetNestedClass(CodeHelpers.GetTypeRelation(context.CurrentMember, result2, true), names[j])
            : result2.GetNestedClass(CodeHelpers.GetTypeRelation(context.CurrentType, result2, true), names[j]);
          if (nestedClass == null)
            return null;
          result2 = nestedClass;
          // originalNames comes from splitting name, so its segments are assumed to line up with
          // those of localizedName.
          if ((position != null) && (originalNames != null) && context.Host.ShowWarnings)
            context.Host.CheckFileNameCase(context.Session, originalNames[j], result2);
        }

        return result2;
      }
    }
    return null;
  }

  /// <summary>
  /// Resolves one name in the current scope. For an undotted name, the order is: parameter keys of
  /// a current ClassContainer, the current method's type parameters, nested classes of a
  /// generic-instance current type, then the type parameters and nested classes of each enclosing
  /// class outward, the session label namespace, the name list from last entry to first, and
  /// finally the name on its own. The first hit is returned.
  /// </summary>
  internal static TypeReference LookupTypeInContext(ScopeContext context, String name, String localizedName, SourceLocation position) {
    TypeReference result;

    // Same deferral as in LookupTypeByName, except the position always comes from the tokenizer.
    if (context.Session.isBuilt) {
      var forward = new ForwardTypeSymbol(context.Session, context.Host);
      context.Session.Tokenizer.FillPosition(forward.Position);
      forward.AssignAsType(name, localizedName);
      forward.Compiler = context;
      return forward;
    }

    TypeReference cType = context.CurrentType;
    if (localizedName.IndexOf('.') == -1) {
      String tryName = localizedName;
      if (context.CurrentMember != null) {
        switch (context.CurrentMember.Kind) {
          case MemberKind.Class:
            var container = (ClassContainer) context.CurrentMember;
            // Keys are searched from last to first, so a later duplicate key wins. A hit becomes a
            // new FieldReference carrying its index.
            for (var i = container.ParameterKeys.Count - 1; i >= 0; i--) {
              if (container.ParameterKeys[i] == tryName) {
                result = new FieldReference(context.Session, context.Host, i);
                result.AssignAsType(container.ParameterNames[i], container.ParameterKeys[i]);
                if (context.Host.ShowWarnings && (position != null))
                  context.Host.CheckFileNameCase(position, name, result);
                return result;
              }
            }
            // After the member's own names, the search continues from the type that declares the
            // member.
            cType = container.DeclaringType;
            break;
          case MemberKind.Method:
            var method = context.CurrentMember as MethodDefinition;
            for (var i = 0; i < method.TypeParameterCount; i++) {
              if (method.TypeParameter(i).NameKey == tryName) {
                result = method.TypeParameter(i);
                if (context.Host.ShowWarnings && (position != null))
                  context.Host.CheckFileNameCase(position, name, result);
                return result;
              }
            }
            cType = method.DeclaringType;
            break;
          case MemberKind.Property:
            cType = ((PropertyDefinition) context.CurrentMember).DeclaringType;
            break;
        }
      }

      if (cType != null) {
        if (cType.Kind == TypeKind.GenericInstance) {
          result = ParseHelpers.FilterVisibleType(context, cType.GetNestedClass(MemberVisibility.Any, localizedName));
          if (result != null) {
            if (context.Host.ShowWarnings && (position != null))
              context.Host.CheckFileNameCase(position, name, result);
            return result;
          }
        }
        // Walks the current class and then each enclosing class, stopping at the first type that
        // is not of Class kind.
        while (cType != null && cType.Kind == TypeKind.Class) {
          int count = cType.TypeParameterCount;
          for (int i = 0; i < count; i++) {
            if (cType.TypeParameter(i).NameKey == tryName) {
              result = cType.TypeParameter(i);
              if (context.Host.ShowWarnings && (position != null))
                context.Host.CheckFileNameCase(position, name, result);
              return result;
            }
          }
          result = ParseHelpers.FilterVisibleType(context, cType.GetNestedClass(MemberVisibility.Any, localizedName));
          if (result != null) {
            if (context.Host.ShowWarnings && (position != null))
              context.Host.CheckFileNameCase(position, name, result);
            // A nested class found through a generic outer class is instantiated with the outer
            // arguments. count comes from the ancestor instance when the nested class is generic
            // and that ancestor is a generic instance; otherwise it comes from cType's own type
            // parameters. For example, if cType declares T and the nested class has at least one
            // type parameter, it is instantiated with args [T].
            TypeReference ancestor = context.Host.FindAncestorInstance(cType, result.NestedIn);
            if (result.TypeParameterCount > 0 && ancestor is GenericInstance)
              count = ancestor.GenInstParamCount;
            else
              ancestor = cType;
            if (count > 0 && result.TypeParameterCount >= count) {
              var args = new TypeReference[count];
              if (ancestor.Kind == TypeKind.GenericInstance) {
                for (int k = 0; k < count; k++)
                  args[k] = ancestor.GetGenInstParam(k);
              } else {
                for (int k = 0; k < count; k++)
                  args[k] = ancestor.TypeParameter(k);
              }
              result = context.Host.InstantiateGeneric(result, args);
            }
            return result;
          }
          cType = cType.NestedIn;
        }
      }
    
      // With an empty label the name is tried as it is; otherwise it is prefixed with the label.
      // FindTypeByName is tried before Resolver.FindCanonicalUserType, and a hit is returned at
      // once after UnwrapLink and FilterVisibleType.
      if (context.Session.label.Length == 0) {
        result = context.Host.FindTypeByName(tryName);
        if (result != null) {
          if (context.Host.ShowWarnings && (position != null))
            context.Host.CheckFileNameCase(position, name, result);
          result = ParseHelpers.FilterVisibleType(context, OverloadResolver.UnwrapLink(result));
          return result;
        }
        result = context.Host.Resolver.FindCanonicalUserType(tryName);
        if (result != null) {
          if (context.Host.ShowWarnings && (position != null))
            context.Host.CheckFileNameCase(position, name, result);
          result = ParseHelpers.FilterVisibleType(context, OverloadResolver.UnwrapLink(result));
          return result;
        }
      } else {
        result = context.Host.FindTypeByName(context.Session.label + "." + tryName);
        if (result != null) {
          if (context.Host.ShowWarnings && (position != null))
            context.Host.CheckFileNameCase(position, name, result);
          result = ParseHelpers.FilterVisibleType(context, OverloadResolver.UnwrapLink(result));
          return result;
        }
        result = context.Host.Resolver.FindCanonicalUserType(context.Session.label + "." + tryName);
        if (result != null) {
          if (context.Host.ShowWarnings && (position != null))
            context.Host.CheckFileNameCase(position, name, result);
          result = ParseHelpers.FilterVisibleType(context, OverloadResolver.UnwrapLink(result));
          return result;
        }
      }
    
      // Name-list entries are tried from last to first, so later entries take precedence.
      for (int u = context.Session.nameList.Count - 1; u >= 0; u--) {
        String tryUsing = context.Session.nameList[u] + "." + tryName;
      
        result = context.Host.FindTypeByName(tryUsing);
        if (result != null) {
          if (context.Host.ShowWarnings && (position != null))
            context.Host.CheckFileNameCase(position, name, result);
          result = ParseHelpers.FilterVisibleType(context, OverloadResolver.UnwrapLink(result));
          return result;
        }
      
        result = context.Host.Resolver.FindCanonicalUserType(tryUsing);
        if (result != null) {
          if (context.Host.ShowWarnings && (position != null))
            context.Host.CheckFileNameCase(position, name, result);
          result = ParseHelpers.FilterVisibleType(context, OverloadResolver.UnwrapLink(result));
          return result;
        }
      }
    } else {
      // A dotted name is tried under the session label before the final unprefixed search.
      result = context.Host.FindTypeByName(context.Session.label + "." + localizedName);
      if (result != null) {
        if (context.Host.ShowWarnings && (position != null))
          context.Host.CheckFileNameCase(position, name, result);
        result = ParseHelpers.FilterVisibleType(context, OverloadResolver.UnwrapLink(result));
        return result;
      }
      result = context.Host.Resolver.FindCanonicalUserType(context.Session.label + "." + localizedName);
      if (result != null) {
        if (context.Host.ShowWarnings && (position != null))
          context.Host.CheckFileNameCase(position, name, result);
        result = ParseHelpers.FilterVisibleType(context, OverloadResolver.UnwrapLink(result));
        return result;
      }
    }

    // Last fallback for any name not found earlier: the name exactly as given.
    result = context.Host.FindTypeByName(localizedName);
    if (result != null) {
      if (context.Host.ShowWarnings && (position != null))
        context.Host.CheckFileNameCase(position, name, result);
      result = ParseHelpers.FilterVisibleType(context, OverloadResolver.UnwrapLink(result));
      return result;
    }

    result = context.Host.Resolver.FindCanonicalUserType(localizedName);
    if (result != null) {
      if (context.Host.ShowWarnings && (position != null))
        context.Host.CheckFileNameCase(position, name, result);
      result = ParseHelpers.FilterVisibleType(context, OverloadResolver.UnwrapLink(result));
      return result;
    }

    return null;
  }

  /// <summary>
  /// Returns the class holding the session's globals, cached in Session.parentNode. If it does not
  /// exist yet, it is created only when create is true; otherwise null is returned.
  /// </summary>
  internal static ClassSymbol GetOrCreateGlobalClass(ScopeContext context, Boolean create) {
    if (context.Session.parentNode != null) {
      return context.Session.parentNode;
    }
    // With ShowHints off, no global class is looked up. Asking to create one reports
    // GlobalsNotAllowed and marks the host as fatally failed.
    if (!context.Host.ShowHints) {
      if (create) {
        context.Host.ReportError(context.Session, OpCode.GlobalsNotAllowed, "");
        context.Host.HasFatalError = true;
      }
      return null;
    }
    String name, key;
    // The choice tests the title, while the key is built from the label, so label N gives key
    // N.__GLOBAL.
    if (context.Session.title.Length == 0) {
      key = GlobalClassNameUpper;
      name = GlobalClassName;
    } else {
      key = context.Session.label + "." + GlobalClassNameUpper;
      name = context.Session.title + "." + GlobalClassName;
    }
    var wasBuilt = context.Session.isBuilt;
    // isBuilt is cleared around the lookup so that LookupTypeInContext really searches instead of
    // returning a forward symbol, and it is restored afterwards.
    context.Session.isBuilt = false;
    // The as cast turns a hit that is not a ClassSymbol into null, which leads to a new class
    // being created.
    context.Session.parentNode = LookupTypeInContext(context, name, key, null) as ClassSymbol;
    context.Session.isBuilt = wasBuilt;
    if (context.Session.parentNode != null) {
      return context.Session.parentNode;
    }
    if (!create) {
      return null;
    }
    var globals = new ClassSymbol(context.Session, context.Host);
    // Cached on the session, so later calls return this instance without another lookup.
    context.Session.parentNode = globals;
    globals.Ancestor = context.Host.FObjectTypeDef;
    globals.AssignAsType(name, key);
    globals.IsStatic = true;
    globals.IsSealed = true;
    globals.IsCompilerGenerated = true;
    // Each generated global class gets a private class constructor with an empty body.
    var initializer = globals.AddMethod();
    initializer.Session = context.Session;
    initializer.Body = new ScopeBlock2((ElementBase2)null);
    initializer.MethodKind = MethodKind2.ClassConstructor;
    initializer.Access = MemberAccess.Private;
    // Registered with the host and added to the session's candidate list.
    context.Host.RegisterType(globals);
    context.Session.candidates.Add(globals);
    return globals;
  }

  /// <summary>
  /// Returns the resolver's list of alternatives for a name, or null while isBuilt is set. An
  /// undotted name is tried under the session label (or as it is when the label is empty), then
  /// under each name-list entry from last to first. Anything not found there, and every dotted
  /// name, is then tried as given.
  /// </summary>
  internal static TypeReference[] FindTypeOverloads(ScopeContext context, String canonicalName) {
    if (context.Session.isBuilt)
      return null;
    if (canonicalName.IndexOf('.') == -1) {
      TypeReference[] result;
      if (context.Session.label.Length == 0) {
        result = context.Host.Resolver.FindListOfAlternatesFor(canonicalName);
      } else {
        result = context.Host.Resolver.FindListOfAlternatesFor(context.Session.label + "." + canonicalName);
      }
      if (result != null) {
        return result;
      }
      for (int u = context.Session.nameList.Count - 1; u >= 0; u--) {
        String tryUsing = context.Session.nameList[u] + "." + canonicalName;
        result = context.Host.Resolver.FindListOfAlternatesFor(tryUsing);
        if (result != null) {
          return result;
        }
      }
    }
    return context.Host.Resolver.FindListOfAlternatesFor(canonicalName);
  }
  
}
