/*
 * Binds interface methods to the class methods that implement them, checks overrides and hiding
 * against a class's parent, and builds compiler-generated forwarding methods.
 * EnsureTypeMembersResolved drives the pass for one class: it handles the parent class first, then
 * each collected interface through CheckAbstractMemberImplementation and ResolveMemberLookup, then
 * nested types, and finally checks each source method with ValidateMethodImplementation. The
 * ConstantExpression entries in a class's Implementations list act as implements clauses:
 * ResolveAccessorBindings fills in the member each one binds, and ResolveMemberLookup reads them
 * first. ImplementAbstractMembers adds stub methods, clauses and accessor properties or events
 * that forward an interface to a delegate member. One MethodList buffer is passed down and cleared
 * between uses, and errors go to the CompilerProject, usually with HasFatalError set.
 */
using CoreModel;
using FrontEnd;
using CodeModel;
using Metadata;
// This file's operator enum is the model's OperatorKind.
using UnaryOperator = CoreModel.OperatorKind;
// This file's TypeSymbol is the model's type (not CodeModel.TypeSymbol).
using TypeSymbol = CoreModel.TypeReference;
// A method's and an implements clause's visibility is the model's AccessLevel.
using MemberVisibility = CoreModel.AccessLevel;
// An event accessor a lookup asks for, a parameter's passing mode.
using EventAccessor = CoreModel.EventProcKind;
using ParameterModifier = CoreModel.ParameterMode;
namespace BranoMex.Prirara.Compiler
{
  using System.Collections.Generic;
  using global::Prirara.Compiler;
  // An implements clause's operand; the printer that names a value in a message.
  using ValueNode = CoreModel.ExpressionNode;
  using ValueFormatter = global::Compiler.Printing.Printer;
  // the member an interface is delegated to (a method, a property or a field)
  using IMemberRef = CoreModel.MemberDefinition;
  // a property or an event an interface's accessor belongs to
  using IMemberSymbol = CoreModel.ITypeMember;

  /// <summary>
  /// Only static members and a private constructor, so the class is never instantiated and holds no
  /// per-call state; every method works on the symbols and the CompilerProject it is given.
  /// </summary>
  internal class MemberResolver
  {
    /// <summary>
    /// Upper-case names of the two object overrides that EnsureTypeMembersResolved pairs up;
    /// methods are compared by UpperName, so case in source does not matter.
    /// </summary>
    private static readonly string GetHashCodeUpperName = "GETHASHCODE";
    private static readonly string EqualsUpperName = "EQUALS";
    /// <summary>
    /// Hashes are computed once so each method can be rejected by NameHash before the string
    /// comparison, the same order as the checks on method names below.
    /// </summary>
    private static readonly int GetHashCodeHash = SymbolHelpers.GetStringHash(GetHashCodeUpperName);
    private static readonly int EqualsHash = SymbolHelpers.GetStringHash(EqualsUpperName);

    /// <summary>
    /// Private so that no instance can be created.
    /// </summary>
    private MemberResolver()
    {
    }

    #region Interface lookup

    /// <summary>
    /// Returns false only when the interface method is an accessor of some property but the
    /// implementation is a user-written method that is not a property accessor; compiler-generated
    /// stubs pass, so a forwarding stub may implement a property accessor. Every other case returns
    /// true.
    /// </summary>
    internal static bool ValidateAccessorAccess(CompilerProject project, TypeSymbol type, MethodSymbol interfaceMethod, MethodSymbol implementation)
    {
      // GetPropertyForMethod returning non-null marks a method as a property accessor on its
      // declaring type.
      if (interfaceMethod.DeclaringType.GetPropertyForMethod(interfaceMethod) != null && implementation.DeclaringType.GetPropertyForMethod(implementation) == null) {
        // Implementations that are not MethodDefinition (imported methods) never fail this check.
        var definition = implementation as MethodDefinition;
        if (definition != null && !definition.IsCompilerGenerated) {
          return false;
        }
      }
      return true;
    }

    /// <summary>
    /// Finds the member of type, or of one of its ancestors, that implements interfaceMethod,
    /// returning false when none does. Source classes are searched through their implements clauses
    /// and then by name; other types are asked through GetInterfaceImpl and then by name. With
    /// allowStubs, a match that is not public or lives in a generic class gets a new clause
    /// recorded. The recursion at the end walks ParentType with allowStubs false, so clauses are
    /// only added on the class first asked.
    /// </summary>
    internal static bool ResolveMemberLookup(CompilerProject project, ClassSymbol owner, TypeSymbol context, bool allowStubs, TypeSymbol type, TypeSymbol interfaceType, MethodSymbol interfaceMethod)
    {
      string upperName = interfaceMethod.UpperName;
      // An imported class (a parent read from metadata) has no source methods: it is asked as other types are below.
      if (type != null && type.Kind == TypeKind.Class && !type.IsExternal) {
        var classSymbol = (ClassSymbol)type;
        // Explicit clauses win over name matching: a clause whose Container is already this
        // interface method settles the lookup at once.
        for (int i = 0; i < classSymbol.Implementations.Count; i++) {
          // The owner type of the interface method as seen through interfaceType; when the project
          // gives none, interfaceType itself is compared instead.
          TypeSymbol implementedType = project.GetMemberOwnerType(interfaceType, interfaceMethod);
          if (implementedType == null) {
            implementedType = interfaceType;
          }
          ConstantExpression clause = classSymbol.Implementations[i];
          if (clause.Container == interfaceMethod) {
            // The type comparison only applies when the clause names a generic instance, so a
            // class implementing two instantiations of one generic interface binds each clause to
            // its own instantiation; a clause with no type or a non-generic type matches directly.
            if (clause.ValueType == null || clause.ValueType.Kind != TypeKind.GenericInstance || OverloadResolver.TypesEqual(implementedType, clause.ValueType, false)) {
              var implementation = (MethodDefinition)clause.Owner;
              // A method with no virtuality becomes virtual and final so it can fill an interface
              // slot while still being closed to overrides; the same promotion is made for name
              // matches below.
              if (implementation.Virtuality == MethodFlags.None) {
                implementation.Virtuality = MethodFlags.Virtual;
                implementation.IsFinal = true;
              }
              return ValidateAccessorAccess(project, type, interfaceMethod, implementation);
            }
          }
        }

        int hash = SymbolHelpers.GetStringHash(upperName);
        // Walks methods from last to first, so when several methods match, the one declared last
        // is taken.
        for (int i = classSymbol.MethodCount - 1; i >= 0; i--) {
          MethodDefinition method = classSymbol.GetMethod(i);
          // Static methods never implement an interface method; name, generic parameter count and
          // parameter list must all agree.
          if (!method.IsStatic && method.NameHash == hash && method.UpperName == upperName && method.GenericParameterCount == interfaceMethod.GenericParameterCount && SymbolHelpers.ParametersMatch(context, method, interfaceMethod, true, false)) {
            if (method.Virtuality == MethodFlags.None) {
              method.Virtuality = MethodFlags.Virtual;
              method.IsFinal = true;
            }
            // Non-public methods and methods of generic classes cannot be bound by name alone, so
            // an explicit clause is recorded for them; when stubs are not allowed (an ancestor
            // searched by the recursive call) the match is skipped and the search continues.
            if (method.Visibility != MemberVisibility.Public || method.OwnerClass.GenericParameterCount != 0) {
              if (!allowStubs) {
                continue;
              }
              var clause = new ConstantExpression();
              clause.Container = interfaceMethod;
              clause.Owner = method;
              clause.ValueType = project.GetMemberOwnerType(interfaceType, interfaceMethod);
              method.OwnerClass.Implementations.Add(clause);
            }
            // The implementing method takes the interface method's exact spelling; names were
            // matched on upper case, so only the case can change here.
            method.SetName(interfaceMethod.Name, interfaceMethod.UpperName);
            CheckSignatureCompatibility(project, method, interfaceMethod, method, null);
            return ValidateAccessorAccess(project, type, interfaceMethod, method);
          }
        }
      }
      else {
        // The owner type of the interface method; when the project gives none, the method's own
        // DeclaringType is used.
        TypeSymbol declaringType = project.GetMemberOwnerType(interfaceType, interfaceMethod);
        if (declaringType == null) {
          declaringType = interfaceMethod.DeclaringType;
        }
        // Imported types and non-class types report their implementations through
        // GetInterfaceImpl; such an implementation must be virtual, otherwise the error is fatal
        // and the lookup fails.
        MethodSymbol implementation = type.GetInterfaceImpl(declaringType, type, interfaceMethod);
        if (implementation != null) {
          if (!implementation.IsVirtual) {
            project.ReportError(type.Location, OpCode.ImplementationNotVirtual, SymbolHelpers.FormatMethod(interfaceMethod));
            project.HasFatalError = true;
            return false;
          }
          return true;
        }

        // Fallback when no explicit implementation is found: every method of the type with the
        // same upper-case name is a candidate, again tried from last to first.
        var candidates = new MethodList();
        type.GetMethods(MemberFilter.All, upperName, candidates);
        for (int i = candidates.Count - 1; i >= 0; i--) {
          implementation = candidates.Get(i);
          if (SymbolHelpers.ParametersMatch(project, context, implementation, interfaceMethod, true, false) && implementation.GenericParameterCount == interfaceMethod.GenericParameterCount) {
            // A non-virtual match, or one whose name differs only in case, cannot fill the slot
            // itself, so a public virtual stub with the interface's name is generated in owner to
            // forward to it.
            if (!implementation.IsVirtual || implementation.Name != interfaceMethod.Name) {
              PopulateMethodSignature(project, owner, context, interfaceMethod, implementation);
            }
            CheckSignatureCompatibility(project, owner.Location, interfaceMethod, implementation, null);
            return ValidateAccessorAccess(project, type, interfaceMethod, implementation);
          }
        }
      }
      // When nothing in this type matches, the parent is tried with allowStubs false; a type with
      // no parent ends the search with false.
      return type.ParentType != null && ResolveMemberLookup(project, owner, context, false, type.ParentType, interfaceType, interfaceMethod);
    }

    /// <summary>
    /// Builds a compiler-generated public virtual method in owner that takes the interface method's
    /// name, generic parameters and parameters and forwards every argument to target. The stub is
    /// final when target is not virtual. Types are instantiated in context, with the stub's own
    /// generic parameters standing for the interface method's, so a parameter typed by the
    /// interface's T becomes a parameter typed by the stub's copy of T.
    /// </summary>
    public static void PopulateMethodSignature(CompilerProject project, ClassSymbol owner, TypeSymbol context, MethodSymbol interfaceMethod, MethodSymbol target)
    {
      MethodDefinition stub = CompilerProject.CreateMethod(owner, interfaceMethod.Name, interfaceMethod.Name, MethodKind2.Implementation, false, MemberVisibility.Public);
      stub.Virtuality = MethodFlags.Virtual;
      stub.IsCompilerGenerated = true;
      stub.IsReintroduced = true; // beside the target it forwards to: no hiding warning
      if (!target.IsVirtual) {
        stub.IsFinal = true;
      }

      // Stays null for a non-generic interface method, and that null is what the call and
      // InstantiateType receive as generic arguments.
      List<TypeSymbol> genericArguments = null;
      var call = new CallNode();
      if (interfaceMethod.GenericParameterCount > 0) {
        genericArguments = new List<TypeSymbol>(interfaceMethod.GenericParameterCount);
      }
      for (int i = 0; i < interfaceMethod.GenericParameterCount; i++) {
        // Each copied generic parameter keeps the source's name, default-constructor and reference
        // flags; constraints are instantiated in context with no generic arguments.
        GenericParameterSymbol source = interfaceMethod.GetGenericParameter(i);
        GenericParam parameter = stub.AddGenericParameter();
        parameter.SetName(source.FullName, source.UpperFullName);
        parameter.SetHasDefaultConstructor(source.EmptyPublicCtors);
        parameter.SetIsReference(source.IsReference);
        for (int j = 0; j < source.ConstraintCount; j++) {
          parameter.AddConstraint(project.InstantiateType(context, (IList<TypeSymbol>)null, source.GetConstraint(j)));
        }
        genericArguments.Add(parameter);
      }

      // The call's Self is a NullExpression and its target type is target's owner as seen from
      // context.
      call.TargetType = project.GetMemberOwnerType(context, target);
      call.Method = target;
      call.Self = new NullExpression();
      call.Arguments.GenericArguments = genericArguments;
      call.ResultType = project.InstantiateType(context, genericArguments, interfaceMethod.Result.Type);
      stub.Parameters.ResultType = call.ResultType;
      // Parameter i of the stub is passed on as ArgumentLoad(i), with the stub's parameter type
      // and the interface parameter's passing mode, so arguments keep their order and their ref or
      // out kind.
      for (int i = 0; i < interfaceMethod.ParameterCount; i++) {
        IParameterSymbol parameter = interfaceMethod.GetParameter(i);
        CompilerProject.AddParameter(stub, parameter.Name, parameter.UpperName, project.InstantiateType(context, genericArguments, parameter.Type), parameter.Modifier);
        call.Arguments.Add(new ArgumentLoad(i), stub.GetParameter(i).Type, parameter.Modifier);
      }

      // The body is one assignment: with a result type its target is a DefaultValueNode and the
      // call's value goes there; with no result type the target stays unset and the call stands
      // alone.
      var body = new BlockNode2((ElementBase2)null);
      stub.Body = body;
      var assign = new AssignNode(body);
      body.Add(assign);
      if (call.ResultType != null) {
        assign.Target = new DefaultValueNode();
      }
      assign.Value = call;
    }

    #endregion

    #region Type checks

    /// <summary>
    /// Runs the member checks for one class at most once: the stage is raised to 4 before any work,
    /// so a repeat call, or a recursion reaching the same class, returns at once. methods is a
    /// shared scratch buffer that the callees fill and empty.
    /// </summary>
    internal static void EnsureTypeMembersResolved(CompilerProject project, ClassSymbol type, MethodList methods)
    {
      if (type.ResolveStage >= 4) {
        return;
      }
      type.ResolveStage = 4;

      TypeSymbol parent = type.ParentType;
      // A parent that is a generic instance is replaced by its generic definition, whose
      // ClassSymbol is what gets checked.
      if (parent != null && parent.Kind == TypeKind.GenericInstance) {
        parent = parent.GenInstType;
      }
      if (parent != null && parent.Kind == TypeKind.Class) {
        // Ancestors are finished before this class, so overrides and interface lookups here see
        // parents whose methods are already marked virtual or renamed; the buffer is cleared
        // because the recursion may leave entries in it.
        EnsureTypeMembersResolved(project, parent as ClassSymbol, methods);
        methods.Clear();
      }

      // The interfaces' own ancestors (IB = interface(IA)) are implemented by the class too, each checked once.
      List<TypeSymbol> faces = new List<TypeSymbol>();
      TypeValidator.CollectInterfaces(type, faces);
      for (int i = 0; i < faces.Count; i++) {
        // A missing implementation is reported by the callee, which always returns true, so the
        // result is not looked at here.
        CheckAbstractMemberImplementation(project, type, faces[i], methods);
      }

      if (type.NestedTypes != null) {
        // Nested types are done last to first; delegates and interfaces are skipped because they
        // have no members to check here.
        for (int i = type.NestedTypes.Count - 1; i >= 0; i--) {
          var nested = (ClassSymbol)type.NestedTypes[i];
          if (!nested.IsDelegate && !nested.IsInterface) {
            EnsureTypeMembersResolved(project, nested, methods);
          }
        }
      }

      // Only types with a Session (those built from source) get their own methods checked.
      if (type.Session != null) {
        MethodDefinition equalsMethod = null;
        MethodDefinition getHashCodeMethod = null;
        for (int i = 0; i < type.MethodCount; i++) {
          MethodDefinition method = type.GetMethod(i);
          // Class constructors are exempt; any other method that fails validation marks the
          // project as fatally failed, and the loop still checks the rest.
          if (method.MethodKind != MethodKind2.ClassConstructor && !ValidateMethodImplementation(project, type, method)) {
            project.HasFatalError = true;
          }
          if (method.Virtuality == MethodFlags.Override) {
            // The Equals override counted here takes exactly one parameter of the project's object
            // type passed In; a GetHashCode override must take none.
            if (method.NameHash == EqualsHash && method.UpperName == EqualsUpperName && method.ParameterCount == 1 && method.Signature[0].Type == project.FObjectTypeDef && method.Signature[0].Modifier == ParameterModifier.In) {
              equalsMethod = method;
            }
            if (method.NameHash == GetHashCodeHash && method.UpperName == GetHashCodeUpperName && method.ParameterCount == 0) {
              getHashCodeMethod = method;
            }
          }
        }
        // Exactly one of the pair being overridden raises the rejection, on whichever of the two
        // exists; both or neither raise nothing.
        if ((getHashCodeMethod == null) != (equalsMethod == null)) {
          project.AddRejection(equalsMethod ?? getHashCodeMethod, MessageId.EqualsWithoutGetHashCode, "");
        }
      }
    }

    /// <summary>
    /// Collects the abstract methods of interfaceType into methods and reports each one that
    /// ResolveMemberLookup cannot bind for type, with stubs allowed. A null interface does nothing.
    /// Always returns true and leaves methods empty for the next caller.
    /// </summary>
    internal static bool CheckAbstractMemberImplementation(CompilerProject project, ClassSymbol type, TypeSymbol interfaceType, MethodList methods)
    {
      if (interfaceType == null) {
        return true;
      }
      interfaceType.GetAbstractMethods(methods);
      // The context pairs the interface with the class so that types in the interface's signatures
      // are instantiated as the class sees them.
      TypeSymbol context = new CompositeType(project, new TypeSymbol[] { interfaceType, type });
      for (int i = 0; i < methods.Count; i++) {
        if (!ResolveMemberLookup(project, type, context, true, type, interfaceType, methods.Get(i))) {
          MethodSymbol method = methods.Get(i);
          // Accessors get a message naming the property or event rather than the method: the
          // prefix is cut off, 4 characters for get_, set_ and add_ and 7 for remove_, so
          // get_Count is reported as Count. Any other accessor name, and every plain method, gets
          // the method-not-implemented message.
          if (method.IsAccessor) {
            string name = method.Name;
            if (name.StartsWith("get_")) {
              project.ReportError(type, OpCode.PropertyReadNotImplemented, SymbolHelpers.GetDisplayTypeName(method.DeclaringType) + "." + name.Substring(4));
            }
            else if (name.StartsWith("set_")) {
              project.ReportError(type, OpCode.PropertyWriteNotImplemented, SymbolHelpers.GetDisplayTypeName(method.DeclaringType) + "." + name.Substring(4));
            }
            else if (name.StartsWith("add_")) {
              project.ReportError(type, OpCode.EventAddNotImplemented, SymbolHelpers.GetDisplayTypeName(method.DeclaringType) + "." + name.Substring(4));
            }
            else if (name.StartsWith("remove_")) {
              project.ReportError(type, OpCode.EventRemoveNotImplemented, SymbolHelpers.GetDisplayTypeName(method.DeclaringType) + "." + name.Substring(7));
            }
            else {
              project.ReportError(type, OpCode.MethodNotImplemented, SymbolHelpers.FormatMethod((TypeSymbol)type, method, null, true));
            }
          }
          else {
            project.ReportError(type, OpCode.MethodNotImplemented, SymbolHelpers.FormatMethod((TypeSymbol)type, method, null, true));
          }
          project.HasFatalError = true;
        }
      }
      methods.Clear();
      return true;
    }

    #endregion

    #region Implements clauses

    /// <summary>
    /// Text appended to a not-found message so the reader knows which accessor of a property or
    /// event was meant; a plain method gets an empty suffix.
    /// </summary>
    internal static string GetAccessorSuffix(AccessorKind kind)
    {
      switch (kind) {
        case AccessorKind.EventAdd:
          return " (event add)";
        case AccessorKind.EventRemove:
          return " (event remove)";
        case AccessorKind.PropertyRead:
          return " (property read)";
        case AccessorKind.PropertyWrite:
          return " (property write)";
        default:
          return "";
      }
    }

    /// <summary>
    /// Binds every implements clause of type, then of each nested type, last to first. When
    /// ResolveAccessorBinding returns false the clause has been removed from the list, so i is
    /// stepped back to visit the entry that moved into its place.
    /// </summary>
    internal static void ResolveAccessorBindings(CompilerProject project, ClassSymbol type)
    {
      for (int i = 0; i < type.Implementations.Count; i++) {
        ConstantExpression clause = type.Implementations[i];
        if (!ResolveAccessorBinding(project, type, clause)) {
          i--;
        }
      }
      if (type.NestedTypes != null) {
        for (int i = type.NestedTypes.Count - 1; i >= 0; i--) {
          ResolveAccessorBindings(project, (ClassSymbol)type.NestedTypes[i]);
        }
      }
    }

    /// <summary>
    /// Binds one implements clause: finds the member of clause.ValueType named by clause.Target and
    /// stores it in Container. Clauses already bound, or with no type, are left alone. Errors are
    /// reported and mostly return true; false means this clause was removed from type's
    /// Implementations while a following clause was tried instead.
    /// </summary>
    internal static bool ResolveAccessorBinding(CompilerProject project, ClassSymbol type, ConstantExpression clause)
    {
      if (clause.Container != null || clause.ValueType == null) {
        return true;
      }
      // A clause with a type but no resolved Target names nothing to implement.
      if (clause.Target == null) {
        project.ReportError(clause.Location, OpCode.ImplementedMemberNotFound, SymbolHelpers.GetDisplayTypeName(clause.ValueType));
        project.HasFatalError = true;
        return true;
      }
      // Implements clauses may not carry their own visibility; this error is fatal but binding
      // still goes on, so later errors on the same clause are reported too.
      if (clause.Visibility != MemberVisibility.Unspecified) {
        project.ReportError(clause.Location, OpCode.VisibilityNotAllowedOnImplements, "");
        project.HasFatalError = true;
      }

      var ownerMethod = clause.Owner as MethodDefinition;
      var declaredOwner = clause.Owner;
      // A non-virtual owner method becomes virtual and final, the same promotion
      // ResolveMemberLookup makes. When the owner is a property or an event the cast gives null
      // and nothing changes.
      if (ownerMethod != null && ownerMethod.Virtuality == MethodFlags.None) {
        ownerMethod.Virtuality = MethodFlags.Virtual;
        ownerMethod.IsFinal = true;
      }

      // A property or event owner is replaced by its accessor for the clause's kind:
      // ContainingType for a read, ExplicitOwner for a write, Getter for an event add and Adder
      // for an event remove.
      if (!(clause.Owner is MethodDefinition)) {
        switch (clause.AccessorKind) {
          case AccessorKind.PropertyRead:
            clause.Owner = ((PropertyDefinition)clause.Owner).ContainingType;
            break;
          case AccessorKind.PropertyWrite:
            clause.Owner = ((PropertyDefinition)clause.Owner).ExplicitOwner;
            break;
          case AccessorKind.EventAdd:
            clause.Owner = ((EventDefinition)clause.Owner).Getter;
            break;
          case AccessorKind.EventRemove:
            clause.Owner = ((EventDefinition)clause.Owner).Adder;
            break;
        }
      }
      // The owner must end as a method; a property without the requested accessor gets a not-found
      // error naming the member as written in source.
      if (!(clause.Owner is MethodDefinition)) {
        project.ReportError(clause, OpCode.ImplementedMemberNotFound, declaredOwner.SourceName);
        project.HasFatalError = true;
        return true;
      }

      TypeSymbol implementedType = clause.ValueType;
      var candidates = new MethodList();
      // Candidates are gathered by the clause's kind: methods by name, properties with a read or
      // write flag, or event accessors with Add or Remove. Any other kind is a fatal error with no
      // message.
      switch (clause.AccessorKind) {
        case AccessorKind.Method:
          implementedType.GetMethods(SymbolHelpers.BuildRelationFlags(true, false), clause.Target.UpperName, candidates);
          break;
        case AccessorKind.PropertyRead:
          implementedType.GetProperties(SymbolHelpers.BuildRelationFlags(true, false), clause.Target.UpperName, false, candidates);
          break;
        case AccessorKind.PropertyWrite:
          implementedType.GetProperties(SymbolHelpers.BuildRelationFlags(true, false), clause.Target.UpperName, true, candidates);
          break;
        case AccessorKind.EventAdd:
          implementedType.GetEventProcs(SymbolHelpers.BuildRelationFlags(true, false), clause.Target.UpperName, EventAccessor.Add, candidates);
          break;
        case AccessorKind.EventRemove:
          implementedType.GetEventProcs(SymbolHelpers.BuildRelationFlags(true, false), clause.Target.UpperName, EventAccessor.Remove, candidates);
          break;
        default:
          project.HasFatalError = true;
          return true;
      }

      // Only members declared on the implemented type itself are kept; a generic instance is
      // compared through its generic definition, because candidate DeclaringTypes are definitions.
      TypeSymbol declaringType = implementedType;
      if (declaringType != null && declaringType.Kind == TypeKind.GenericInstance) {
        declaringType = declaringType.GenInstType;
      }
      for (int i = candidates.Count - 1; i >= 0; i--) {
        if (candidates.Get(i).DeclaringType != declaringType) {
          candidates.RemoveAt(i);
        }
      }

      if (candidates.Count == 0) {
        // When a property accessor has no match here and the clause's Next is also among the owner
        // class's clauses, this clause is removed and Next is resolved instead. If Next binds, the
        // result tells the caller whether this clause is still in the list.
        if (clause.AccessorKind == AccessorKind.PropertyWrite || clause.AccessorKind == AccessorKind.PropertyRead) {
          if (clause.Next != null && clause.Owner.OwnerClass.Implementations.Contains(clause.Next)) {
            clause.Owner.OwnerClass.Implementations.Remove(clause);
            ResolveAccessorBinding(project, clause.Owner.OwnerClass, clause.Next);
            if (clause.Next.Container != null) {
              return type.Implementations.Contains(clause);
            }
          }
        }
        project.ReportError(clause.Location, OpCode.ImplementedMemberNotFound, SymbolHelpers.GetDisplayTypeName(implementedType) + "." + clause.Target.Name + GetAccessorSuffix(clause.AccessorKind));
        project.HasFatalError = true;
        return type.Implementations.Contains(clause);
      }

      // Candidates whose generic constraints do not fit the owner method are dropped, using a
      // context that pairs the implemented type with the class.
      project.FilterByGenericConstraints(null, new CompositeType(project, new TypeSymbol[] { implementedType, type }), candidates, clause.Owner as MethodDefinition, false);
      if (candidates.Count == 0) {
        project.ReportError(clause.Location, OpCode.ImplementedMemberNotFound, SymbolHelpers.GetDisplayTypeName(implementedType) + "." + clause.Target.Name + GetAccessorSuffix(clause.AccessorKind));
        project.HasFatalError = true;
        return true;
      }

      // The first candidate left is chosen and its generic parameters are checked against the
      // owner's; the implemented type is passed so messages name it.
      CheckSignatureCompatibility(project, clause.Location, candidates.Get(0), (MethodDefinition)clause.Owner, implementedType);
      clause.Container = candidates.Get(0);
      if (clause.Container == null) {
        project.ReportError(clause, OpCode.ImplementedMemberNotFound, clause.Owner.SourceName);
        project.HasFatalError = true;
        return true;
      }
      // ValueType is narrowed to the owner of the bound member as seen through the implemented
      // type, falling back to the implemented type when there is none.
      clause.ValueType = project.GetMemberOwnerType(implementedType, clause.Container);
      if (clause.ValueType == null) {
        clause.ValueType = implementedType;
      }

      int index = type.Implementations.IndexOf(clause);
      // The same member bound by two clauses is an error, except when both name generic instances
      // of differing types, so each instantiation of a generic interface may be implemented once.
      for (int i = 0; i < type.Implementations.Count; i++) {
        if (i != index) {
          ConstantExpression other = type.Implementations[i];
          if (other.Container == clause.Container) {
            if (other.ValueType == null || clause.ValueType == null || other.ValueType.Kind != TypeKind.GenericInstance || OverloadResolver.TypesEqual(clause.ValueType, other.ValueType, false)) {
              project.ReportError(clause, OpCode.MemberImplementedTwice, SymbolHelpers.GetDisplayTypeName(clause.ValueType) + "." + clause.Target.Name);
              project.HasFatalError = true;
            }
          }
        }
      }

      // The class must derive from the interface it claims to implement; the clause stays bound
      // either way.
      if (!OverloadResolver.IsDerivedFrom(type, clause.ValueType)) {
        project.ReportError(clause, OpCode.InterfaceNotImplemented, SymbolHelpers.GetDisplayTypeName(clause.ValueType));
        project.HasFatalError = true;
        return true;
      }
      return true;
    }

    #endregion

    #region Signature checks

    /// <summary>
    /// Compares the generic parameters of expected and actual and reports only the first mismatch:
    /// a differing count, then a differing default-constructor flag, reference flag or constraint
    /// count, then an expected constraint with no equal among actual's. With implementedType the
    /// message also names that type; message parts are joined with "|".
    /// </summary>
    public static void CheckSignatureCompatibility(CompilerProject project, SourceLocation location, MethodSymbol expected, MethodSymbol actual, TypeSymbol implementedType)
    {
      if (expected.GenericParameterCount != actual.GenericParameterCount) {
        project.HasFatalError = true;
        project.ReportError(location, OpCode.GenericParameterCountMismatch, "");
        return;
      }

      // Grows with actual's generic parameters, so each expected constraint is instantiated with
      // actual's parameters up to and including the one being checked before it is compared.
      var arguments = new List<TypeSymbol>();
      for (int i = 0; i < expected.GenericParameterCount; i++) {
        GenericParameterSymbol expectedParameter = expected.GetGenericParameter(i);
        GenericParameterSymbol actualParameter = actual.GetGenericParameter(i);
        arguments.Add(actualParameter);

        if (expectedParameter.EmptyPublicCtors != actualParameter.EmptyPublicCtors || expectedParameter.IsReference != actualParameter.IsReference || expectedParameter.ConstraintCount != actualParameter.ConstraintCount) {
          project.HasFatalError = true;
          if (implementedType != null) {
            project.ReportError(location, OpCode.GenericConstraintMismatchIn, actualParameter.UpperFullName + "|" + SymbolHelpers.FormatMethod(actual) + "|" + SymbolHelpers.GetDisplayTypeName(implementedType));
            return;
          }
          project.ReportError(location, OpCode.GenericConstraintMismatch, actualParameter.UpperFullName + "|" + SymbolHelpers.FormatMethod(actual));
          return;
        }

        // Every expected constraint must equal some constraint of the actual parameter; a matching
        // constraint is cleared to null, so a non-null value after the inner loop marks the
        // mismatch.
        for (int j = 0; j < expectedParameter.ConstraintCount; j++) {
          TypeSymbol constraint = project.InstantiateType(actual.DeclaringType, arguments, expectedParameter.GetConstraint(j));
          for (int k = 0; k < actualParameter.ConstraintCount; k++) {
            if (OverloadResolver.TypesEqual(constraint, actualParameter.GetConstraint(k), false)) {
              constraint = null;
              break;
            }
          }
          if (constraint != null) {
            project.HasFatalError = true;
            if (implementedType != null) {
              project.ReportError(location, OpCode.GenericConstraintMismatchIn, actualParameter.FullName + "|" + SymbolHelpers.FormatMethod(actual) + "|" + SymbolHelpers.GetDisplayTypeName(implementedType));
              return;
            }
            project.ReportError(location, OpCode.GenericConstraintMismatch, actualParameter.FullName + "|" + SymbolHelpers.FormatMethod(actual));
            return;
          }
        }
      }
    }

    /// <summary>
    /// Checks one source method against its class's parent. For a new or virtual method it warns
    /// when a parent method with the same signature is hidden without reintroduce; for an override
    /// it requires a matching parent method that is virtual, not sealed and not more visible, and
    /// then adopts its name. Imported methods always pass. Returns false on errors that make the
    /// method unusable.
    /// </summary>
    internal static bool ValidateMethodImplementation(CompilerProject project, ClassSymbol type, MethodDefinition method)
    {
      var inherited = new MethodList();
      if (method.IsExternal) {
        return true;
      }
      if (type.ParentType != null) {
        if (method.MethodKind == MethodKind2.Constructor) {
          // Constructors are looked up among the parent's constructors and other methods by
          // upper-case name, both with the relation of this class to its parent, which governs
          // which parent members are visible.
          type.ParentType.GetConstructors(SymbolHelpers.GetTypeRelation(type.SelfType, type.ParentType, true), inherited);
        }
        else {
          type.ParentType.GetMethods(SymbolHelpers.GetTypeRelation(type.SelfType, type.ParentType, true), method.UpperName, inherited);
        }
      }
      // hasSameSignature is taken after the setter-signature filter and hasMatch after the
      // generic-constraint filter, so a method may hide a parent method without being able to
      // override it.
      project.FilterBySetterSignature(null, type.ParentType, inherited, method);
      bool hasSameSignature = inherited.Count > 0;
      project.FilterByGenericConstraints(null, type.ParentType, inherited, method, false);
      bool hasMatch = inherited.Count > 0;

      switch (method.Virtuality) {
        case MethodFlags.None:
        case MethodFlags.Virtual:
        case MethodFlags.Abstract:
          // Only plain, non-static methods without IsReintroduced get the hiding warning.
          if (hasSameSignature && method.MethodKind == MethodKind2.Method && !method.IsReintroduced && !method.IsStatic) {
            // Special-name methods with an underscore are accessors: the text before the first
            // underscore picks a property warning for GET or SET and an event warning for anything
            // else, and the name after the underscore is reported, so get_Count is reported as
            // Count.
            if (method.HasSpecialName && method.UpperName.IndexOf('_') > 0) {
              string prefix = method.UpperName.Substring(0, method.UpperName.IndexOf('_'));
              if (prefix == "GET" || prefix == "SET") {
                project.ReportIssue(method, ElementType.AccessorHidesInheritedProperty, method.SourceName.Substring(method.SourceName.IndexOf('_') + 1));
              }
              else {
                project.ReportIssue(method, ElementType.AccessorHidesInheritedEvent, method.SourceName.Substring(method.SourceName.IndexOf('_') + 1));
              }
            }
            else {
              project.ReportIssue(method, ElementType.MethodHidesInherited, method.SourceName);
            }
          }
          break;

        case MethodFlags.Override:
          if (!hasMatch) {
            // An override with no matching parent method may be one accessor of a property that
            // has both of them, ContainingType and ExplicitOwner. The first such accessor records
            // Read or Write in the property's Signature and becomes plain virtual instead of an
            // override; a second one finds Signature already set and fails.
            var property = method.AccessorOwner as PropertyDefinition;
            if (property != null && property.ContainingType != null && property.ExplicitOwner != null) {
              if (property.Signature == IMethodSignature.None) {
                if (property.ContainingType == method) {
                  property.Signature = IMethodSignature.Read;
                }
                else {
                  property.Signature = IMethodSignature.Write;
                }
                method.Virtuality = MethodFlags.Virtual;
              }
              else {
                project.ReportError(method, OpCode.PropertyAccessorAlreadyOverridden, property.SourceName);
                project.HasFatalError = true;
                return false;
              }
            }
            else {
              // Chooses between two messages: the parent has a member of that name with no fitting
              // signature, or none at all.
              bool parentHasMember = method.MethodKind == MethodKind2.Constructor
                ? type.ParentType.HasConstructor(SymbolHelpers.GetTypeRelation((TypeSymbol)type, type.ParentType, true))
                : type.ParentType.HasMethod(SymbolHelpers.GetTypeRelation((TypeSymbol)type, type.ParentType, true), method.UpperName);
              // For a metaclass's NEW the messages name no method.
              if (type.IsMetaClassFor != null && method.UpperName == "NEW") {
                if (parentHasMember) {
                  project.ReportError(method, OpCode.NoMatchingMethodToOverride, "");
                }
                else {
                  project.ReportError(method, OpCode.NoMethodToOverride, "");
                }
              }
              else if (parentHasMember) {
                project.ReportError(method, OpCode.NoMatchingMethodToOverride, method.SourceName);
              }
              else {
                project.ReportError(method, OpCode.NoMethodToOverride, method.SourceName);
              }
              return false;
            }
          }
          else {
            // The first remaining parent method is the one overridden.
            MethodSymbol inheritedMethod = inherited.Get(0);
            if (!inheritedMethod.IsVirtual) {
              project.ReportError(method, OpCode.CannotOverrideNonVirtual, method.SourceName);
              return false;
            }
            if (inheritedMethod.IsSealed) {
              project.ReportError(method, OpCode.CannotOverrideSealed, method.SourceName);
              return false;
            }
            // A larger AccessLevel than the override's counts as reducing visibility, and Assembly
            // over Protected is treated the same. A Protected override of an AssemblyOrProtected
            // method from an imported type is allowed, and a metaclass NEW takes the parent's
            // visibility instead of failing.
            if (inheritedMethod.Visibility > method.Visibility || (inheritedMethod.Visibility == MemberVisibility.Assembly && method.Visibility == MemberVisibility.Protected)) {
              if (inheritedMethod.Visibility != MemberVisibility.AssemblyOrProtected || method.Visibility != MemberVisibility.Protected || !inheritedMethod.DeclaringType.IsExternal) {
                if (inheritedMethod.DeclaringType.IsMetaClassFor != null && inheritedMethod.UpperName == "NEW") {
                  method.Visibility = inheritedMethod.Visibility;
                }
                else {
                  project.ReportError(method, OpCode.CannotReduceVisibility, method.SourceName);
                  return false;
                }
              }
            }
            CheckSignatureCompatibility(project, method, inheritedMethod, method, null);
            // The override takes the parent method's spelling, so only the case of its name can
            // change.
            method.SetName(inheritedMethod.Name, inheritedMethod.UpperName);
            if (method.IsAccessor) {
              CheckPropertyAccessorPair(project, method, inheritedMethod);
            }
          }
          break;
      }
      return true;
    }

    /// <summary>
    /// Warns when an overriding property supplies only one of its two accessors while the inherited
    /// property has both a read and a write method. The check runs only when the override's
    /// accessor belongs to a property and the inherited method belongs to one.
    /// </summary>
    internal static void CheckPropertyAccessorPair(CompilerProject project, MethodDefinition method, MethodSymbol inheritedMethod)
    {
      var property = method.AccessorOwner as PropertyDefinition;
      IPropertySymbol inheritedProperty = inheritedMethod.DeclaringType.GetPropertyForMethod(inheritedMethod);
      if (property == null || inheritedProperty == null) {
        return;
      }
      // Properties without a valid source location are skipped, and the inequality holds when
      // exactly one of ContainingType and ExplicitOwner is set.
      if (property.Location.IsValid && (property.ContainingType == null) != (property.ExplicitOwner == null) && inheritedProperty.ReadMethod != null && inheritedProperty.WriteMethod != null) {
        project.ReportIssue(property.Location, ElementType.PropertyOverridesSingleAccessor, "");
      }
    }

    #endregion

    #region Interface delegation

    /// <summary>
    /// Resolves the operand of an implements clause once: the operand is cleared before resolving,
    /// so later calls return true without work. A local gives the clause its ValueType; a constant
    /// gives both the ValueType and the Target; anything else is reported and fails.
    /// </summary>
    internal static bool ResolveMemberReference(CompilerProject project, ScopeContext scope, ClassSymbol type, ConstantExpression clause)
    {
      // Names are resolved in the scope of the clause's source file when it has one, otherwise in
      // the scope of the type's Session, with the context marked as an implements clause.
      scope = ScopeContext.Resolve(clause.Location.File != null ? project.SourceFilesByName[clause.Location.FileKey] : (Session)type.Session, scope, type, null);
      scope.Kind = ContextKind.ImplementsClause;
      ValueNode value = clause.Operand;
      if (clause.Operand == null) {
        return true;
      }
      clause.Operand = null;
      if (!ValueResolver.ResolveValueRef(project, scope, ref value)) {
        return false;
      }
      switch (value.ValueKind) {
        case ValueKind.Local:
          clause.ValueType = ((LocalVariableExpression)value).Type;
          break;
        case ValueKind.Constant:
          clause.ValueType = ((ConstantValue)value).Type;
          clause.Target = (ConstantValue)value;
          break;
        default:
          project.ReportError(clause.Location, OpCode.ImplementedMemberNotFound, ValueFormatter.Describe(scope, value));
          return false;
      }
      return true;
    }

    /// <summary>
    /// Implements interfaceType for type by forwarding to delegateMember, a method, a property or a
    /// field: for each abstract method not already bound by a clause, a compiler-generated stub is
    /// added that casts the delegate's value to the interface and calls the method on it.
    /// Unspecified visibility gives private stubs with qualified names, and a name clash is then
    /// fatal; otherwise stubs keep the plain names, a clash drops the stub, and properties and
    /// events are built around accessor stubs.
    /// </summary>
    internal static bool ImplementAbstractMembers(CompilerProject project, ScopeContext scope, ClassSymbol type, TypeSymbol interfaceType, IMemberRef delegateMember, MemberVisibility visibility)
    {
      bool isImplemented = false;
      // The interface is compared with each of the type's interfaces after both are instantiated
      // in the type, so a generic interface written in terms of the type's own parameters is still
      // found.
      TypeSymbol resolvedInterface = project.InstantiateType((TypeSymbol)type, interfaceType);
      for (int i = 0; i < type.InterfaceCount; i++) {
        TypeSymbol implemented = project.InstantiateType((TypeSymbol)type, type.GetInterface(i));
        if (OverloadResolver.TypesEqual(implemented, resolvedInterface, false)) {
          isImplemented = true;
          break;
        }
      }

      if (delegateMember.IsStatic) {
        project.ReportError(delegateMember, OpCode.StaticMemberCannotImplement, "");
        project.HasFatalError = true;
        return false;
      }
      var delegateProperty = delegateMember as PropertyDefinition;
      if (delegateProperty != null && delegateProperty.Parameters.Count > 0) {
        project.ReportError(delegateMember, OpCode.IndexedPropertyCannotImplement, "");
        project.HasFatalError = true;
        return false;
      }
      // A property with no ContainingType (the read accessor, per the check below) has nothing to
      // read the delegate from; this returns false without a message.
      if (delegateProperty != null && delegateProperty.ContainingType == null) {
        return false;
      }
      if (!isImplemented) {
        project.ReportError(delegateMember, OpCode.InterfaceNotImplemented, "");
        project.HasFatalError = true;
        return false;
      }

      if (interfaceType is ClassSymbol) {
        TypeValidator.ValidateTypeSemantics(project, (ClassSymbol)interfaceType);
      }
      if (delegateMember is ItemRecord) {
        ((ItemRecord)delegateMember).Static = true;
      }

      var abstractMethods = new MethodList();
      // Interface links are processed before its abstract methods are read.
      MemberBuilder.ProcessInterfaceLinks(project, scope, interfaceType);
      interfaceType.GetAbstractMethods(abstractMethods);
      TypeSymbol context = new CompositeType(project, new TypeSymbol[] { interfaceType, type.SelfType });

      List<IMemberSymbol> accessorOwners = null;
      List<MethodSymbol[]> accessorPairs = null;

      for (int i = 0; i < abstractMethods.Count; i++) {
        MethodSymbol method = abstractMethods.Get(i);
        for (int j = 0; j < type.Implementations.Count; j++) {
          ConstantExpression existingClause = type.Implementations[j];
          // A method already bound by a clause is skipped; when the clause has a type, it counts
          // only if that type equals the method's owner as seen through interfaceType, so another
          // instantiation of the same interface does not block it.
          if (existingClause.Container != null && existingClause.Container == method) {
            if (existingClause.ValueType != null) {
              if (!OverloadResolver.TypesEqual(existingClause.ValueType, project.GetMemberOwnerType(interfaceType, existingClause.Container) ?? method.DeclaringType, false, null, false)) {
                continue;
              }
            }
            method = null;
            break;
          }
        }
        if (method == null) {
          continue;
        }

        MethodDefinition stub = type.AddMethod();
        stub.Location.CopyFrom(delegateMember.Location);
        string name;
        string upperName;
        // With unspecified visibility the stub is named with the interface's qualified name plus
        // the method name, keeping it apart from the class's own members.
        if (visibility == MemberVisibility.Unspecified) {
          name = GenericBinder.QualifyName(project, method, interfaceType, method.DeclaringType.FullName) + "." + method.Name;
          upperName = GenericBinder.QualifyName(project, method, interfaceType, method.DeclaringType.UpperFullName) + "." + method.UpperName;
          stub.Visibility = MemberVisibility.Private;
        }
        else {
          name = method.Name;
          upperName = method.UpperName;
          stub.Visibility = visibility;

          IMemberSymbol accessorOwner = null;
          // Accessors are recognised by upper-case prefix: GET_ and SET_ look up a property and
          // ADD_, REMOVE_ and RAISE_ an event on the interface.
          if (method.IsAccessor) {
            if (upperName.StartsWith("GET_") || upperName.StartsWith("SET_")) {
              accessorOwner = interfaceType.GetPropertyForMethod(method);
            }
            else if (upperName.StartsWith("ADD_") || upperName.StartsWith("REMOVE_") || upperName.StartsWith("RAISE_")) {
              accessorOwner = interfaceType.GetEventForMethod(method);
            }
          }
          if (accessorOwner != null) {
            if (accessorOwners == null) {
              accessorOwners = new List<IMemberSymbol>();
              accessorPairs = new List<MethodSymbol[]>();
            }
            // Each owner keeps 8 slots as 4 pairs of interface accessor and stub. The search looks
            // only at even slots 0, 2 and 4, so a property with get and set fills slots 0 and 1
            // with the getter and its stub, then 2 and 3 with the setter and its stub; when those
            // three pairs are full, pair 6 and 7 is used.
            MethodSymbol[] pairs;
            int ownerIndex = accessorOwners.IndexOf(accessorOwner);
            if (ownerIndex == -1) {
              pairs = new MethodSymbol[8];
              accessorOwners.Add(accessorOwner);
              accessorPairs.Add(pairs);
            }
            else {
              pairs = accessorPairs[ownerIndex];
            }
            int slot = 0;
            while (slot < 6 && pairs[slot] != null) {
              slot += 2;
            }
            pairs[slot] = method;
            pairs[slot + 1] = stub;
          }
        }

        stub.SetName(name, upperName);
        stub.IsReintroduced = true;
        stub.Session = type.Session;
        stub.IsStatic = false;
        stub.IsCompilerGenerated = true;

        // Generic parameters copy the flags and constraints of the interface method, instantiated
        // in context, and are finished before the signature uses them.
        for (int g = 0; g < method.GenericParameterCount; g++) {
          GenericParam parameter = stub.AddGenericParameter();
          GenericParameterSymbol source = method.GetGenericParameter(g);
          parameter.SetHasDefaultConstructor(source.EmptyPublicCtors);
          parameter.SetIsReference(source.IsReference);
          for (int c = 0; c < source.ConstraintCount; c++) {
            parameter.AddConstraint(project.InstantiateType(context, source.GetConstraint(c)));
          }
          parameter.FinishConstraints();
        }

        stub.Signature.ResultType = project.InstantiateType(context, method.Result.Type);
        for (int p = 0; p < method.ParameterCount; p++) {
          SymbolDefinition parameter = stub.Signature.AddParameter();
          IParameterSymbol source = method.GetParameter(p);
          // Unnamed interface parameters are named Parameter plus their position, so parameter 0
          // becomes Parameter0 and PARAMETER0.
          if (source.Name != null && source.Name.Length > 0) {
            parameter.Initialize(source.Name, source.UpperName);
          }
          else {
            parameter.Initialize("Parameter" + p.ToString(), "PARAMETER" + p.ToString());
          }
          parameter.Modifier = source.Modifier;
          parameter.Type = project.InstantiateType(context, source.Type);
        }

        // A method with the same name, parameters and generic parameter count already in the type
        // blocks the stub: with qualified names this is a fatal error that returns false,
        // otherwise the stub is removed and the existing method is left to implement the interface
        // method.
        for (int m = 0; m < type.MethodCount; m++) {
          MethodDefinition existing = type.GetMethod(m);
          if (existing != stub && existing.NameHash == stub.NameHash && existing.UpperName == stub.UpperName && SymbolHelpers.ParametersMatch(context, existing, stub, false, false) && existing.GenericParameterCount == stub.GenericParameterCount) {
            if (visibility == MemberVisibility.Unspecified) {
              project.ReportError(delegateMember, OpCode.DuplicateImplementation, SymbolHelpers.GetDisplayTypeName(method.DeclaringType));
              project.HasFatalError = true;
              type.RemoveMethod(stub);
              return false;
            }
            type.RemoveMethod(stub);
            stub = null;
            break;
          }
        }

        if (stub != null) {
          // The clause records that the stub implements method, typed with method's owner as seen
          // through interfaceType, so ResolveMemberLookup and later calls here find it.
          var clause = new ConstantExpression();
          type.Implementations.Add(clause);
          clause.Container = method;
          clause.Owner = stub;
          clause.ValueType = project.GetMemberOwnerType(interfaceType, method);
          clause.AccessorKind = AccessorKind.Method;
          clause.Location.CopyFrom(delegateMember.Location);

          var body = new BlockNode2((ElementBase2)null);
          body.Location.CopyFrom(stub.Location);
          stub.Body = body;
          var assign = new AssignNode(body);
          assign.Location.CopyFrom(stub.Location);
          body.Add(assign);
          // As in PopulateMethodSignature, the call's value goes to a DefaultValueNode only when
          // the interface method has a result type.
          if (method.Result.Type != null) {
            assign.Target = new DefaultValueNode();
            assign.Target.Location.CopyFrom(stub.Location);
          }

          var call = new CallNode();
          call.Location.CopyFrom(stub.Location);
          call.Kind = CallKind.Interface;
          call.TargetType = project.GetMemberOwnerType(interfaceType, method);
          call.Method = method;
          for (int g = 0; g < stub.GenericParameterCount; g++) {
            call.Arguments.GenericArguments.Add(stub.GetGenericParameter(g));
          }
          assign.Value = call;

          // The receiver of the interface call is the delegate's value cast to interfaceType: a
          // direct call for a method, a direct call of the property's ContainingType for a
          // property, and a field reference for anything else. Each is given a NullExpression as
          // Self.
          var cast = new UnaryNode();
          call.Self = cast;
          cast.Location.CopyFrom(stub.Location);
          cast.Type = interfaceType;
          cast.Operator = UnaryOperator.Cast;
          if (delegateMember is MethodDefinition) {
            var delegateMethod = (MethodDefinition)delegateMember;
            var selfCall = new CallNode();
            selfCall.Location.CopyFrom(stub.Location);
            selfCall.Self = new NullExpression();
            selfCall.Kind = CallKind.Direct;
            selfCall.Method = delegateMethod;
            selfCall.TargetType = type.SelfType;
            selfCall.ResultType = project.InstantiateType(context, delegateMethod.Signature.ResultType);
            cast.Operand = selfCall;
          }
          else if (delegateMember is PropertyDefinition) {
            var property = (PropertyDefinition)delegateMember;
            var getterCall = new CallNode();
            getterCall.Location.CopyFrom(stub.Location);
            getterCall.Self = new NullExpression();
            getterCall.Kind = CallKind.Direct;
            getterCall.Method = property.ContainingType;
            getterCall.TargetType = type.SelfType;
            getterCall.ResultType = project.InstantiateType(context, property.ContainingType.Signature.ResultType);
            cast.Operand = getterCall;
          }
          else {
            var fieldRef = new ParamRefNode();
            fieldRef.Location.CopyFrom(stub.Location);
            fieldRef.Self = new NullExpression();
            fieldRef.Field = (ItemRecord)delegateMember;
            cast.Operand = fieldRef;
          }

          call.ResultType = project.InstantiateType(context, method.Result.Type);
          // Each stub parameter is loaded by position and passed with the interface parameter's
          // mode and instantiated type.
          for (int p = 0; p < method.ParameterCount; p++) {
            ArgumentSlot slot = call.Arguments.Add();
            slot.Modifier = method.GetParameter(p).Modifier;
            var load = new ArgumentLoad();
            slot.Value = load;
            slot.Type = project.InstantiateType(context, method.GetParameter(p).Type);
            load.Index = p;
            load.Location.CopyFrom(stub.Location);
          }
        }
      }

      // Builds one property or event per interface accessor owner found above, with the same name
      // and instantiated types.
      if (accessorOwners != null) {
        for (int i = 0; i < accessorOwners.Count; i++) {
          MethodSymbol[] pairs = accessorPairs[i];

          var property = accessorOwners[i] as IPropertySymbol;
          if (property != null) {
            PropertyDefinition newProperty = type.AddProperty();
            newProperty.Parameters.ResultType = project.InstantiateType(context, property.Result.Type);
            for (int p = 0; p < property.ParameterCount; p++) {
              IParameterSymbol parameter = property.GetParameter(p);
              newProperty.Parameters.AddParameter(parameter.Name, parameter.UpperName, project.InstantiateType(context, parameter.Type), parameter.Modifier);
            }
            newProperty.SetName(property.Name, property.UpperName);
            // Pairs are scanned until the first empty slot; the stub for the interface's read
            // method becomes ContainingType and the one for its write method ExplicitOwner. The
            // property's visibility is raised to its widest accessor's.
            for (int s = 0; s < pairs.Length / 2; s++) {
              if (pairs[s * 2] == null) {
                break;
              }
              if (pairs[s * 2] == property.ReadMethod) {
                newProperty.ContainingType = pairs[s * 2 + 1] as MethodDefinition;
                if (newProperty.ContainingType != null && newProperty.ContainingType.Visibility > newProperty.Visibility) {
                  newProperty.Visibility = newProperty.ContainingType.Visibility;
                }
              }
              else if (pairs[s * 2] == property.WriteMethod) {
                newProperty.ExplicitOwner = pairs[s * 2 + 1] as MethodDefinition;
                if (newProperty.ExplicitOwner != null && newProperty.ExplicitOwner.Visibility > newProperty.Visibility) {
                  newProperty.Visibility = newProperty.ExplicitOwner.Visibility;
                }
              }
            }
          }

          var eventSymbol = accessorOwners[i] as IEventSymbol;
          if (eventSymbol != null) {
            EventDefinition newEvent = type.AddEvent();
            newEvent.EventType = project.InstantiateType(context, eventSymbol.EventType);
            newEvent.SetName(eventSymbol.Name, eventSymbol.UpperName);
            // The stub for the interface's Adder becomes Getter and the one for its Remover
            // becomes Adder, and the event's visibility is raised to match the wider of the two.
            for (int s = 0; s < pairs.Length / 2; s++) {
              if (pairs[s * 2] == eventSymbol.Adder) {
                newEvent.Getter = pairs[s * 2 + 1] as MethodDefinition;
                if (newEvent.Getter != null && newEvent.Getter.Visibility > newEvent.Visibility) {
                  newEvent.Visibility = newEvent.Getter.Visibility;
                }
              }
              else if (pairs[s * 2] == eventSymbol.Remover) {
                newEvent.Adder = pairs[s * 2 + 1] as MethodDefinition;
                if (newEvent.Adder != null && newEvent.Adder.Visibility > newEvent.Visibility) {
                  newEvent.Visibility = newEvent.Adder.Visibility;
                }
              }
            }
          }
        }
      }
      return true;
    }

    #endregion
  }
}
