/*
 * Represents an anonymous type as a type reference whose fields are AnonymousClassMember objects
 * held in a fixed array. It can be built from an anonymous type expression, from parallel name and
 * type arrays, or by copying another anonymous class's members and appending one more. Name lookup
 * and member listing both walk that array. Whether the type is a value type, and so which base
 * type it reports, depends on the expression node, which only the first constructor sets.
 */
namespace ParseTree {
  using System;

  public class AnonymousClass : CoreModel.TypeReference, CodeCompletion.ISourceElement {
    private AnonymousTypeExpression node;
    private AnonymousClassMember[] members;

    public AnonymousClass(CodeCompletion.SymbolContext context, CodeCompletion.CodeCompletionProvider provider, AnonymousTypeExpression typeNode)
      : base (context.Document, provider)  {
      this.node = typeNode;
      AnonymousClass self = this;
      AnonymousTypeMember[] memberNodes = typeNode.Arguments;
      int count;
      // An expression with no arguments yields a class with no members.
      if (memberNodes != null) {
        count = memberNodes.Length;
      }
      else {
        count = 0;
      }
      self.members = new AnonymousClassMember[count];
      int i;
      int last = this.members.Length - 1;
      i = 0;
      if (i <= last) {
        last++;
        do  {
          // Each member infers its own type and name from its argument node in the given context.
          this.members[i] = new AnonymousClassMember(provider, context, this, typeNode.Arguments[i]);
          i++;
        } while (i != last);
      }
      return;
    }

    public AnonymousClass(CodeCompletion.SymbolContext context, CodeCompletion.CodeCompletionProvider provider, string[] names, CoreModel.TypeReference[] types)
      : base (context.Document, provider)  {
      // Uses the same resource string for both names.
      base.SetNames(BranoMex.Prirara.Compiler.Properties.Resources.AnonymousTypeName, BranoMex.Prirara.Compiler.Properties.Resources.AnonymousTypeName);
      AnonymousClass self = this;
      string[] nameList = names;
      int count;
      if (names != null) {
        count = nameList.Length;
      }
      else {
        count = 0;
      }
      self.members = new AnonymousClassMember[count];
      int i;
      int last = this.members.Length - 1;
      i = 0;
      if (i <= last) {
        last++;
        do  {
          // The types array must have at least as many entries as names. Entry i pairs names[i]
          // with types[i], and the upper name is computed here.
          this.members[i] = new AnonymousClassMember(this, names[i], CoreModel.Helpers.ToUpperFast(names[i]), types[i]);
          i++;
        } while (i != last);
      }
      return;
    }

    public AnonymousClass(CodeCompletion.SymbolContext context, CodeCompletion.CodeCompletionProvider provider, AnonymousClass baseClass, string memberName, CoreModel.TypeReference memberType)
      : base (context.Document, provider)  {
      base.SetNames(BranoMex.Prirara.Compiler.Properties.Resources.AnonymousTypeName, BranoMex.Prirara.Compiler.Properties.Resources.AnonymousTypeName);
      if (baseClass == null) {
        this.members = new AnonymousClassMember[1];
      }
      else {
        // Copies the earlier members and leaves the last slot for the new one. For example, a base
        // with 2 members gives an array of 3 with the new member at index 2. With no base, the
        // class has only the new member.
        this.members = new AnonymousClassMember[baseClass.members.Length + 1];
        Array.Copy(baseClass.members, this.members, baseClass.members.Length);
      }
      AnonymousClassMember[] target = this.members;
      AnonymousClassMember[] source = this.members;
      int count;
      if (source != null) {
        count = source.Length;
      }
      else {
        count = 0;
      }
      target[count - 1] = new AnonymousClassMember(this, memberName, CoreModel.Helpers.ToUpperFast(memberName), memberType);
      return;
    }

    public bool IsExternal() {
      return false;
    }

    public override bool HasVar(CoreModel.TypeFindMethodsMask scope, string name) {
      return this.GetVar(scope, name) != null;
    }

    public override CoreModel.FieldSymbol GetVar(CoreModel.TypeFindMethodsMask scope, string name) {
      int nameHash = CoreModel.Helpers.GetStringHash(name);
      CoreModel.FieldSymbol result = default(CoreModel.FieldSymbol);
      int last = this.members.Length - 1;
      int i;
      i = 0;
      if (i <= last) {
        last++;
        do  {
          // The hash is taken from name as passed and compared with each member's hash of its
          // upper name. The string compare is also against UpperName, so callers must pass an
          // upper-cased name to get a match. The scope mask is not consulted.
          if (nameHash == this.members[i].Index && this.members[i].UpperName == name) {
            return this.members[i];
          }
          i++;
        } while (i != last);
      }
      return result;
    }

    public override void GetMembers(ref CoreModel.MemberEntry[] entries) {
      // Replaces the caller's array with one entry per member, each a public field entry labelled
      // with the member's original-case name.
      entries = new CoreModel.MemberEntry[this.members.Length];
      int i;
      int last = this.members.Length - 1;
      i = 0;
      if (i <= last) {
        last++;
        do  {
          entries[i] = new CoreModel.MemberEntry(this.members[i].Label, System.Reflection.MemberTypes.Field, CoreModel.AccessLevel.Public, false, this.members[i]);
          entries[i].Kind = CoreModel.MemberEntryKind.Field;
          i++;
        } while (i != last);
      }
      return;
    }

    /// <summary>An anonymous class is a class, not a type declared in a method scope.</summary>
    public override bool HasMethodScope {
      get { return false; }
    }

    public override string FullName {
      get {
        return "Anonymous Class";
      }
    }

    public AnonymousClassMember[] Members {
      get {
        return this.members;
      }
    }

    public SyntaxNode Node {
      get {
        return this.node;
      }
    }

    public string SourceText {
      get {
        return "";
      }
    }

    public override bool IsValueType {
      get {
        return this.node != null && this.node.IsStruct;
      }
    }

    public override CoreModel.TypeReference ParentType {
      get {
        bool? isStruct;
        // A missing node counts as not a struct, so classes built from names or by extension
        // report ObjectType as parent.
        isStruct = ((this.node != null) ? ((bool?)this.node.IsStruct) : ((bool?)default(bool?)));
        if ((isStruct ?? false)) {
          return base.Owner.ValueTypeBase;
        }
        else {
          return base.Owner.ObjectType;
        }
      }
    }

    public override bool IsClassDefinition {
      get {
        return true;
      }
    }

    public override CoreModel.TypeKind Kind {
      get {
        return CoreModel.TypeKind.Regular;
      }
    }
  }


}
