/*
 * Builds the fields of an anonymous class, either from one argument of an anonymous type
 * expression or from a given name and type. The expression form infers the value's type through
 * the completion provider. It takes the name from an explicit name, or else from the expression's
 * last identifier. Both forms end by fixing the upper-case name and its hash, then copying name,
 * declaring type and type into the inherited field state.
 */
namespace ParseTree {
  using System;
  using System.Text;
  using System.ComponentModel;

  /// <summary>
  /// A single member of an anonymous class, exposed to completion as a public instance field: a
  /// field of the compiler's model, whose name, type and declaring type it sets.
  /// </summary>
  public class AnonymousClassMember : CoreModel.FieldSymbol, CodeCompletion.ISourceElement, CodeCompletion.IIndexedElement, CoreModel.IVariable  {
    private AnonymousTypeMember node;
    private string upperName;
    private int hash;
    private string name;
    private object tag;
    private AnonymousClass declaringType;
    private CoreModel.TypeReference memberType;

    public AnonymousClassMember(CodeCompletion.CodeCompletionProvider provider, CodeCompletion.SymbolContext context, AnonymousClass ownerType, AnonymousTypeMember memberNode) {
      declaringType = ownerType;
      node = memberNode;
      // The value's type is inferred first. An explicit type node on the member then replaces it
      // with the resolved declared type.
      CoreModel.ExpressionNode valueInfo = provider.InferExpressionType(context, memberNode.Expression);
      memberType = provider.GetExpressionType((CoreModel.DisplayContext)null, valueInfo);
      if (memberNode.TypeNode != null) {
        memberType = provider.ResolveTypeReference((CoreModel.MethodSymbol)context.Member, context.Scope, context.Document, memberNode.TypeNode);
      }
      if (memberNode.Name != null) {
        name = memberNode.Name.LastIdentifier;
      }
      else {
        // With no explicit name, the walk descends to the last child at each step. When that child
        // is not a code node it steps back to the previous sibling, and it stops at null or at a
        // node with no children.
        SyntaxNode current = memberNode.Expression;
        while (true) {
          if (current == null || current.ChildCount <= 0) {
            break;
          }
          current = current[current.ChildCount - 1];
          if (!current.IsCodeNode) {
            current = current.PrevSibling(true);
          }
        }
        // Only an identifier leaf gives the name; any other leaf, or running out of nodes, yields
        // the placeholder.
        if (current != null && current.NodeType == MessageCode.Identifier) {
          name = current.GetString(false);
        }
        else {
          name = "<unknown member>";
        }
      }
      upperName = CoreModel.Helpers.ToUpperFast(name);
      // Index returns this hash, which AnonymousClass.GetVar compares before the string check.
      hash = CoreModel.Helpers.GetStringHash(upperName);
      // Runs last because it copies name and memberType, which are only final at this point.
      SetField();
    }

    public AnonymousClassMember(AnonymousClass ownerType, string memberName, string memberUpperName, CoreModel.TypeReference type) {
      declaringType = ownerType;
      name = memberName;
      // The caller supplies the upper-case form, and the hash is derived from it rather than from
      // memberName.
      upperName = memberUpperName;
      hash = CoreModel.Helpers.GetStringHash(upperName);
      memberType = type;
      SetField();
    }

    private void SetField() {
      base.Name = name;
      base.DeclaringType = declaringType;
      FieldType = memberType;
    }

    public bool IsExternal() {
      return false;
    }

    public CoreModel.SlotInfo GetMemberSlot(int slot) {
      CoreModel.SlotInfo result = default(CoreModel.SlotInfo);
      return result;
    }

    public SyntaxNode Node {
      get {
        return node;
      }
    }

    public string SourceText {
      get {
        // Null for members built from a name and type, since they have no node.
        return ((node != null) ? node.GetString(false) : ((string)null));
      }
    }

    public string UpperName {
      get {
        return upperName;
      }
    }

    public int Index {
      get {
        return hash;
      }
    }

    public string Label {
      get {
        return name;
      }
    }

    public CoreModel.TypeReference MemberType {
      get {
        return memberType;
      }
    }

    public AttributeSectionCollection Attributes {
      get {
        return null;
      }
    }

    public ObsoleteAttribute ObsoleteInfo {
      get {
        return null;
      }
    }

    public object Tag {
      get {
        return tag;
      }
      set {
        tag = value;
      }
    }

    public CoreModel.TypeReference DeclaringType {
      get {
        return declaringType;
      }
    }

    public CoreModel.TypeReference ReturnType {
      get {
        return memberType;
      }
    }

    public bool IsStatic {
      get {
        return false;
      }
    }

    public bool IsAbstract {
      get {
        return false;
      }
    }

    public CoreModel.AccessLevel Visibility {
      get {
        return CoreModel.AccessLevel.Public;
      }
    }

    public EditorBrowsableState BrowsableState {
      get {
        return EditorBrowsableState.Always;
      }
    }

    public CoreModel.Category MemberKind {
      get {
        return CoreModel.Category.Field;
      }
    }

    public bool IsVirtual {
      get {
        return false;
      }
    }

    public bool IsHidden {
      get {
        return false;
      }
    }

    public int Index6 {
      get {
        return 0;
      }
    }

    public bool IsMember {
      get {
        return true;
      }
    }


  }
}
