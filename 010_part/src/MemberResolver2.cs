/*
 * Turns a member name that follows an expression into a bound expression node, reading the rest of
 * the access from the shared tokenizer: type arguments, argument lists, assigned values and event
 * handlers. ResolveMemberReference tries methods indexed by name whose first parameter accepts the
 * receiver's type. FindMemberInHierarchy walks a type's chain of generic parameters, parents and
 * base interfaces, trying each kind of member in a fixed order, and recurses into metaclasses and
 * the instance type of a metaclass. Both methods replace the ref expression and return Found,
 * return Failed after an error or parse failure, or return NotFound with neither the expression
 * nor the tokenizer moved. CheckMemberNameConflict only reports an instance member of the name
 * somewhere in a type chain.
 */
using CoreModel;
using FrontEnd;
using CodeModel;
using Metadata;
using Core;
// This file's TypeSymbol is the model's type (not CodeModel.TypeSymbol).
using TypeSymbol = CoreModel.TypeReference;
// A constant's node (the code model's ConstantInitializer) and an event as this file names them.
using ConstantExpression = CodeModel.ConstantInitializer;
using EventDefinition = Prirara.Compiler.EventDefinition;
using Tokens;
using System;
using System.Collections.Generic;

/// <summary>
/// Holds no state of its own. All shared state lives on the ScopeContext: the tokenizer, the host,
/// Kind and Flags. Kind and Flags are changed around nested parses and put back afterwards.
/// </summary>
internal static class MemberResolver2
{
  /// <summary>
  /// Expects the tokenizer to be on the member name: name is the spelling as written and upperName
  /// the normalized key used for every lookup. On Found, expression becomes an ExtensionMethod call
  /// whose first argument is the old expression. On NotFound, nothing is consumed.
  /// </summary>
  internal static ResolveResult ResolveMemberReference(ScopeContext context, string name, string upperName, ref ExpressionNode expression)
  {
    MethodList methods = new MethodList();
    // Collects every indexed method with this name, whatever its receiver. The filter below keeps
    // only those that can take the receiver.
    context.Source.AttributeIndex.CollectByName(upperName, methods);
    if (methods.Count > 0)
    {
      // When the receiver's type is unknown (null), no candidate can be checked, so the list is
      // cleared and the result is NotFound.
      TypeSymbol expressionType = context.Host.GetArgumentType(context.CurrentMethod, expression);
      if (expressionType != null)
      {
        // Runs backwards so that RemoveAt(i) only shifts items already visited. With three
        // candidates, removing index 2 leaves indexes 0 and 1 to be checked unchanged.
        for (int i = methods.Count - 1; i >= 0; i--)
        {
          MethodSymbol method = methods.GetItem(i);
          // A method without parameters has no slot for the receiver, so it can never match.
          if (method.ParameterCount == 0)
          {
            methods.RemoveAt(i);
          }
          else
          {
            TypeSymbol firstParameterType = method.GetParameter(0).Type;
            // Keeps a candidate only when its first parameter type exists and the receiver's type
            // is assignable to it.
            if (firstParameterType == null || !context.Host.IsAssignable(firstParameterType, expressionType, AttributeIndex.EmptyTypes))
              methods.RemoveAt(i);
          }
        }
      }
      else
      {
        methods.Clear();
      }
    }

    // Reached with a non-empty list only when at least one candidate survived the filter. An empty
    // list gives NotFound without touching the tokenizer.
    if (methods.Count > 0)
    {
      CallNode call = new CallNode();
      // The location is taken before Next, so the call is placed at the member name token.
      context.Source.Tokenizer.SetLocation(call.Location);
      call.Kind = CallKind.ExtensionMethod;
      context.Source.Tokenizer.Next();
      bool hasGenericMethod = false;
      // Any one generic candidate is enough to let a following '<' be read as type arguments.
      for (int i = methods.Count - 1; i >= 0; i--)
      {
        if (methods.GetItem(i).GenericParameterCount > 0)
          hasGenericMethod = true;
      }
      if (context.Source.Tokenizer.Token == TokenKind.LessThan)
      {
        // The '<' is parsed as a type list only when some candidate is generic and
        // SkipTypeArgumentList accepts it. Otherwise the token is left for the parse that follows.
        if (hasGenericMethod && ParseHelpers.SkipTypeArgumentList(context, 0))
        {
          call.Arguments.GenericArguments = ParseHelpers.ParseTypeNameList(context);
          if (call.Arguments.GenericArguments == null)
            return ResolveResult.Failed;
        }
      }
      // The receiver becomes argument 0 before the written arguments are added. Overload
      // resolution then matches it against the first parameter, the same slot the filter checked.
      call.Arguments.AddNew().Value = expression;
      if (!ExpressionParser.ParseDelimitedExpressionList(context, false, call.Arguments))
        return ResolveResult.Failed;
      ContextKind savedKind = context.Kind;
      // ExtensionCall is in force only while overloads are resolved. The caller's kind comes back
      // before anything else is parsed.
      context.Kind = ContextKind.ExtensionCall;
      context.Host.ResolveOverloads(context.Source, name, context, methods, call.Arguments);
      context.Kind = savedKind;
      // ResolveOverloads narrows the list in place. Empty means no overload applies, and otherwise
      // item 0 is taken as the chosen method.
      if (methods.Count == 0)
        return ResolveResult.Failed;
      call.Method = methods.GetItem(0);
      if (context.Host.ShowWarnings)
        context.Host.CheckFileNameCase(context.Source, name, call.Method);
      ObsoleteAttribute obsolete = call.Method.Obsolete;
      if (obsolete != null)
      {
        // An obsolete-as-error member sets HasFatalError but still yields the call as Found. A
        // plain obsolete member only raises a Deprecated issue.
        if (obsolete.IsError)
        {
          context.Host.ReportError(context.Source, OpCode.Value85, SymbolHelpers.FormatMethod(call.Method) + " " + obsolete.Message);
          context.Host.HasFatalError = true;
        }
        else
        {
          context.Host.ReportIssue(context.Source, ElementType.Deprecated, SymbolHelpers.FormatMethod(call.Method) + " " + obsolete.Message);
        }
      }
      // Conversions are applied once the method is chosen, using the explicit type arguments when
      // there are any.
      ValidatorBase.ApplyArgumentConversions(context.Host, context, call.OwnerType, call.Arguments.GenericArguments, call);
      // The call takes the method's declared result type, substituted with the explicit type
      // arguments when they were written. Without them the declared type is used as is.
      call.Type = call.Method.Result.Type;
      if (call.Arguments.GenericArguments != null)
        call.Type = context.Host.InstantiateType((GenericInstance)null, call.Arguments.GenericArguments, call.Type);
      expression = call;
      return ResolveResult.Found;
    }
    return ResolveResult.NotFound;
  }

  /// <summary>
  /// Expects the tokenizer on the member name, with expression as the receiver; it may be a type or
  /// namespace reference, judging by its ValueKind. staticOnly skips the whole instance-member
  /// block. The first matching member wins, so members of a derived type hide a parent's, and
  /// instance members hide same-named statics in the same type.
  /// </summary>
  internal static ResolveResult FindMemberInHierarchy(ScopeContext context, bool staticOnly, string name, string upperName, TypeSymbol type, ref ExpressionNode expression)
  {
    // startType is kept so that a generic parameter chain leading back to it can be stopped.
    TypeSymbol startType = type;
    TypeRelation relation = TypeRelation.Unrelated;
    if (startType != null)
      relation = SymbolHelpers.GetTypeRelation(context.CurrentMethod, startType, expression.ValueKind == ValueKind.Inherited || staticOnly);

    // For a generic parameter, each entry of its Interfaces list is searched first, then the
    // search moves on to its SubType. If T's SubType is U and U's SubType is a class C, the lookup
    // covers T's list, then U's list, and then the main loop searches C.
    while (type is GenericParameterSymbol)
    {
      TypeSymbol[] constraints = type.Interfaces;
      for (int i = 0; i < (constraints == null ? 0 : constraints.Length); i++)
      {
        ResolveResult constraintResult = FindMemberInHierarchy(context, staticOnly, name, upperName, constraints[i], ref expression);
        // The first constraint that gives Found or Failed ends the search. NotFound moves on to
        // the next constraint.
        if (constraintResult != ResolveResult.NotFound)
          return constraintResult;
      }
      type = ((GenericParameterSymbol)type).SubType;
      // Following SubType back to the start type ends the search with NotFound instead of looping
      // forever.
      if (ReferenceEquals(type, startType))
        return ResolveResult.NotFound;
    }

    CallNode call;
    ExpressionNode value;
    bool isIndexed;
    // Order for each type: instance event, property, field and method (unless staticOnly); then
    // metaclass members, nested class, constant, static event, static property, static field and
    // static method; then metaclass creation, constructor and the metaclass's instance type; and
    // finally the parent.
    while (type != null)
    {
      // HasProperty sets isIndexed through its ref argument, so the flag must start false for
      // every type.
      isIndexed = false;
      if (!staticOnly)
      {
        // The token after the name picks the access: '+=' adds, '-=' removes, '(' raises, and
        // anything else reads.
        if (type.HasEvent(relation, upperName))
        {
          context.Source.Tokenizer.Next();
          EventAccessKind access;
          if (context.Source.Tokenizer.Token == TokenKind.PlusAssign)
          {
            access = EventAccessKind.Add;
          }
          else if (context.Source.Tokenizer.Token == TokenKind.MinusAssign)
          {
            access = EventAccessKind.Remove;
          }
          else
          {
            if (context.Source.Tokenizer.Token != TokenKind.OpenParen)
              access = EventAccessKind.Read;
            else
              access = EventAccessKind.Raise;

            EventDefinition eventDefinition;
            // An event definition is looked up only on a class or on an instance of a generic
            // class. For other types it stays null, and only the EventRaise path below can
            // succeed.
            if (type is ClassSymbol || type is GenericInstance && ((GenericInstance)type).GenericType is ClassSymbol)
            {
              if (type is GenericInstance)
                eventDefinition = ((ClassSymbol)((GenericInstance)type).GenericType).FindEvent(false, upperName);
              else
                eventDefinition = ((ClassSymbol)type).FindEvent(false, upperName);
            }
            else
            {
              eventDefinition = null;
            }
            // a body can be bound before its type's members are: the event's storage and accessors are built when first used, as a property's
            if (eventDefinition != null)
              MemberBuilder.BuildEventAccessors(context.Host, context, (ClassSymbol)(type is GenericInstance ? ((GenericInstance)type).GenericType : type), eventDefinition);

            // When the event's body is a NamedTypedNode whose target field is visible under the
            // relation, a read or raise can use that field directly.
            if (eventDefinition != null && eventDefinition.EventBody is NamedTypedNode && SymbolHelpers.IsAccessible(((NamedTypedNode)eventDefinition.EventBody).Target.Visibility, relation))
            {
              // With a Setter present, only reads use the field, and a raise falls through to the
              // EventRaise call below.
              if (eventDefinition.Setter == null || access == EventAccessKind.Read)
              {
                if (context.Host.ShowWarnings)
                  context.Host.CheckFileNameCase(context.Source, name, eventDefinition);
                if (access == EventAccessKind.Read)
                {
                  // A read becomes a reference to the backing field on the receiver.
                  ParamRefNode eventField = new ParamRefNode();
                  eventField.Field = ((NamedTypedNode)eventDefinition.EventBody).Target;
                  eventField.Instance = expression;
                  context.Source.Tokenizer.SetLocation(eventField.Location);
                  expression = eventField;
                }
                else
                {
                  // A raise becomes an Invoke call on the backing field. Its arguments are the
                  // parenthesized list that follows.
                  call = new CallNode();
                  context.Source.Tokenizer.SetLocation(call.Location);
                  call.SetName("Invoke", "INVOKE");
                  ParamRefNode invokeTarget = new ParamRefNode();
                  call.Self = invokeTarget;
                  invokeTarget.Field = ((NamedTypedNode)eventDefinition.EventBody).Target;
                  invokeTarget.Instance = expression;
                  context.Source.Tokenizer.SetLocation(invokeTarget.Location);
                  if (!ExpressionParser.ParseDelimitedExpressionList(context, false, call.Arguments))
                    return ResolveResult.Failed;
                  expression = call;
                }
                return ResolveResult.Found;
              }
            }

            // Reached when the backing field is missing, not visible, or the event has a Setter. A
            // raise then becomes an EventRaise call named after the event.
            if (access == EventAccessKind.Raise)
            {
              call = new CallNode();
              context.Source.Tokenizer.SetLocation(call.Location);
              call.Kind = CallKind.EventRaise;
              call.Self = expression;
              call.SetName(name, upperName);
              call.OwnerType = type is ClassSymbol ? ((ClassSymbol)type).SelfType : type;
              context.Source.Tokenizer.SetLocation(call.Self.Location);
              if (!ExpressionParser.ParseDelimitedExpressionList(context, false, call.Arguments))
                return ResolveResult.Failed;
              expression = call;
              return ResolveResult.Found;
            }
            // A read that cannot go through a visible backing field is an error.
            context.Host.ReportError(context.Source, OpCode.Value84, "");
            return ResolveResult.Failed;
          }

          // Add or remove: this skips the '+=' or '-=' so the handler expression can be parsed.
          context.Source.Tokenizer.Next();
          call = new CallNode();
          context.Source.Tokenizer.SetLocation(call.Location);
          call.SetName(name, upperName);
          call.Self = expression;
          call.OwnerType = type is ClassSymbol ? ((ClassSymbol)type).SelfType : type;
          if (access == EventAccessKind.Add)
            call.Kind = CallKind.EventAdd;
          else
            call.Kind = CallKind.EventRemove;
          ContextKind savedKind = context.Kind;
          // The handler is parsed in a handler context that matches whether the current method is
          // static. The saved kind is restored before the null check, so a failed parse does not
          // leak it.
          context.Kind = context.CurrentMethod.IsStatic ? ContextKind.StaticEventHandler : ContextKind.EventHandler;
          // A method reference or delegate is resolved as a method group, so it can be converted to
          // the event's delegate type; an address-of (@M) is the unary @'s method reference.
          if (context.Source.Tokenizer.Token == TokenKind.Method || context.Source.Tokenizer.Token == TokenKind.Delegate)
            value = ResolutionRules.ResolveExpression(context, null, InferenceMode.MethodReference);
          else
            value = ExpressionParser.ParseFullExpression(context);
          context.Kind = savedKind;
          if (value == null)
            return ResolveResult.Failed;
          // The handler is the only argument of the EventAdd or EventRemove call.
          call.Arguments.AddNew().Value = value;
          expression = call;
          return ResolveResult.Found;
        }

        // The name "\0DEFAULT" picks the type's default property without asking HasProperty. It
        // has no name token to skip and is always indexed, so an argument list must follow.
        if (upperName == "\0DEFAULT" || type.HasProperty(relation, upperName, ref isIndexed))
        {
          call = new CallNode();
          // The call starts at the receiver when the receiver is a value. For a namespace, a type
          // or no receiver, it starts at the current token.
          if (expression != null && expression.ValueKind != ValueKind.Namespace && expression.ValueKind != ValueKind.Type)
            call.Location.CopyFrom(expression.Location);
          else
            context.Source.Tokenizer.SetLocation(call.Location);
          if (upperName != "\0DEFAULT")
            context.Source.Tokenizer.Next();
          else
            isIndexed = true;
          // Index arguments are parsed with true as the second argument, unlike the false used for
          // method and event argument lists.
          if (isIndexed && !ExpressionParser.ParseDelimitedExpressionList(context, true, call.Arguments))
            return ResolveResult.Failed;
          // For an assignment, the value is added after any index arguments: one index and a value
          // give two arguments, with the value last.
          if (context.Source.Tokenizer.Token == TokenKind.Assign)
          {
            context.Source.Tokenizer.Next();
            value = ExpressionParser.ParseFullExpression(context);
            if (value == null)
              return ResolveResult.Failed;
            call.Arguments.AddNew().Value = value;
            call.Kind = CallKind.PropertySet;
          }
          else
          {
            value = null;
            call.Kind = CallKind.PropertyGet;
          }
          if (upperName != "\0DEFAULT")
            call.SetName(name, upperName);
          else
            call.SetName(type.GetDefaultPropertyName(), SymbolHelpers.NormalizeName(type.GetDefaultPropertyName()));
          call.Self = expression;
          call.OwnerType = type is ClassSymbol ? ((ClassSymbol)type).SelfType : type; // where it was found, as a method's (an array's Length is System.Array's)
          // Asks whether this property, for a set or a get, maps to a field. If that field is
          // visible from its own declaring type, the access is rewritten as a direct field access.
          FieldSymbol propertyField = type.GetPropertyField(relation, call.UpperName, call.Kind == CallKind.PropertySet);
          if (propertyField != null && SymbolHelpers.IsAccessible(propertyField.Visibility, SymbolHelpers.GetTypeRelation(context.CurrentMethod, propertyField.DeclaringType, expression.ValueKind == ValueKind.Inherited || staticOnly)))
          {
            if (context.Host.ShowWarnings)
              context.Host.CheckFileNameCase(context.Source, name, propertyField.Name.Substring(3));
            ParamRefNode fieldReference = new ParamRefNode();
            fieldReference.Location.CopyFrom(call.Location);
            fieldReference.Instance = expression;
            fieldReference.Field = propertyField;
            if (call.Kind == CallKind.PropertySet)
            {
              // When RequiresValidation refuses the field target, a fatal error is reported, but
              // the assignment is still built and returned.
              if (!context.Host.RequiresValidation(context.CurrentMethod as MethodDefinition, fieldReference, true))
              {
                context.Host.HasFatalError = true;
                context.Host.ReportError(context.Source, OpCode.Value195, name);
              }
              // A set through the field becomes an assignment statement wrapped in a BlockNode.
              // Its location runs from the call's start to the current source position, so it
              // covers the value.
              BlockNode block = new BlockNode();
              AssignNode assignment = new AssignNode((ElementBase2)null);
              block.Statement = assignment;
              assignment.Position = context.Source.Tokenizer.GetPosition();
              assignment.Value = value;
              assignment.Target = fieldReference;
              assignment.Location.CopyFrom(call.Location);
              assignment.Location.ExtendTo(context.Source);
              expression = block;
              return ResolveResult.Found;
            }
            expression = fieldReference;
            return ResolveResult.Found;
          }
          // With no usable field, the access stays a PropertyGet or PropertySet call naming the
          // property.
          expression = call;
          return ResolveResult.Found;
        }

        if (type.HasVar(relation, upperName))
        {
          context.Source.Tokenizer.Next();
          // An instance field becomes a reference node holding the receiver as its instance.
          ParamRefNode variable = new ParamRefNode();
          context.Source.Tokenizer.SetLocation(variable.Location);
          variable.Instance = expression;
          variable.Field = type.GetVar(relation, upperName);
          if (context.Host.ShowWarnings)
            context.Host.CheckFileNameCase(context.Source, name, variable.Field);
          ObsoleteAttribute obsolete = variable.Field.Obsolete;
          if (obsolete != null)
          {
            // The obsolete message names the declaring type and the field. It is reported at the
            // field reference rather than at the source position.
            string message = SymbolHelpers.GetDisplayTypeName(variable.Field.DeclaringType) + "." + variable.Field.Name + " " + obsolete.Message;
            if (obsolete.IsError)
            {
              context.Host.ReportError(variable.Location, OpCode.Value85, message);
              context.Host.HasFatalError = true;
            }
            else
            {
              context.Host.ReportIssue(variable.Location, ElementType.Deprecated, message);
            }
          }
          expression = variable;
          return ResolveResult.Found;
        }

        if (type.HasMethod(relation, upperName))
        {
          context.Source.Tokenizer.Next();
          call = new CallNode();
          context.Source.Tokenizer.SetLocation(call.Location);
          // Type arguments are read only when the type has a generic method of this name and the
          // '<' is accepted. Kind switches to GenericMethodCall only from Default, and this method
          // does not switch it back.
          if (type.HasGenericMethod(relation, upperName) && context.Source.Tokenizer.Token == TokenKind.LessThan && ParseHelpers.SkipTypeArgumentList(context, 0))
          {
            if (context.Kind == ContextKind.Default)
              context.Kind = ContextKind.GenericMethodCall;
            call.Arguments.GenericArguments = ParseHelpers.ParseTypeNameList(context);
            if (call.Arguments.GenericArguments == null)
              return ResolveResult.Failed;
          }
          if (!ExpressionParser.ParseDelimitedExpressionList(context, false, call.Arguments))
            return ResolveResult.Failed;
          call.Kind = CallKind.Method;
          call.SetName(name, upperName);
          call.Self = expression;
          call.OwnerType = type is ClassSymbol ? ((ClassSymbol)type).SelfType : type;
          // NEW on a metaclass is wrapped in a cast to the type the metaclass is for, so the
          // result has the instance type.
          if (type.IsMetaClassFor != null && upperName == "NEW")
          {
            UnaryNode typeCast = new UnaryNode();
            context.Source.Tokenizer.SetLocation(typeCast.Location);
            typeCast.Type = type.IsMetaClassFor;
            typeCast.Kind = UnaryKind.TypeCast;
            typeCast.Operand = call;
            expression = typeCast;
          }
          else
          {
            // Any other method call may be replaced by the dynamic resolver when an argument is
            // dynamic.
            expression = ResolveDynamicCall(context, call);
          }
          return ResolveResult.Found;
        }
      }

      if (type.MetaClass != null)
      {
        // A member on the type's metaclass is reached through a metaclass instance built from the
        // receiver. The recursive lookup gets metaInstance, so a NotFound leaves expression
        // untouched.
        if (type.MetaClass.HasMethod(relation, upperName) || type.MetaClass.HasEvent(relation, upperName) || type.MetaClass.HasProperty(relation, upperName, ref isIndexed))
        {
          ExpressionNode metaInstance;
          if (expression is LocalVariableExpression)
          {
            // For a LocalVariableExpression receiver, the instance comes from a visible static
            // INSTANCE field when there is one. Otherwise an Instance property get is built on a
            // fresh reference to the metaclass and bound now.
            TypeSymbol metaClass = ((LocalVariableExpression)expression).Type.MetaClass;
            if (metaClass.HasVar(SymbolHelpers.GetTypeRelation(context.CurrentMethod, metaClass, false), "INSTANCE"))
            {
              FieldAccessExpression instanceField = new FieldAccessExpression();
              instanceField.Field = metaClass.GetVar(TypeRelation.Self, "INSTANCE");
              instanceField.Type = metaClass;
              metaInstance = instanceField;
            }
            else
            {
              CallNode instanceCall = new CallNode();
              metaInstance = instanceCall;
              instanceCall.Self = new LocalVariableExpression(context.Source.Location, metaClass);
              instanceCall.OwnerType = metaClass;
              instanceCall.Kind = CallKind.PropertyGet;
              instanceCall.SetName("Instance", "INSTANCE");
              if (!CallBinder.Bind(context.Host, context, instanceCall))
                return ResolveResult.Failed;
            }
          }
          else
          {
            // For other receivers, the instance comes from a MetaClassInstance call on the
            // receiver. When a getter exists, the call is cast to the metaclass; when there is
            // none, the uncast call is passed on.
            CallNode instanceCall = new CallNode();
            metaInstance = instanceCall;
            instanceCall.Self = expression;
            instanceCall.Kind = CallKind.MetaClassInstance;
            instanceCall.Method = MetaClassHelper.GetInstanceGetter(type);
            if (instanceCall.Method != null)
            {
              context.Source.Tokenizer.SetLocation(instanceCall.Location);
              instanceCall.Type = instanceCall.Method.Result.Type;
              UnaryNode typeCast = new UnaryNode();
              typeCast.Type = type.MetaClass;
              typeCast.Kind = UnaryKind.TypeCast;
              typeCast.Operand = metaInstance;
              metaInstance = typeCast;
            }
          }
          // NotFound from the metaclass falls through to the nested-class and static checks of the
          // same type.
          switch (FindMemberInHierarchy(context, false, name, upperName, type.MetaClass, ref metaInstance))
          {
            case ResolveResult.Failed:
              return ResolveResult.Failed;
            case ResolveResult.Found:
              expression = metaInstance;
              return ResolveResult.Found;
          }
        }
      }

      if (type.GetNestedClass(relation, upperName) != null || type.GetGenericNestedClass(relation, upperName) != null)
      {
        context.Source.Tokenizer.Next();
        if (context.Source.Tokenizer.Token == TokenKind.LessThan)
        {
          // Type arguments as written. The outer type's arguments are put in front of them below,
          // because the nested generic's parameter count is matched against the combined list.
          List<TypeSymbol> typeArguments = ParseHelpers.ParseTypeNameList(context);
          if (typeArguments == null)
            return ResolveResult.Failed;
          TypeSymbol[] candidates = type.GetGenericNestedClass(relation, upperName);
          if (candidates == null)
          {
            // A '<' after the name of a nested class with no generic form is an error.
            context.Host.ReportError(context.Source, OpCode.Value147, "");
            return ResolveResult.Failed;
          }
          GenericInstance outerInstance = null;
          if (candidates != null)
            outerInstance = context.Host.FindGenericInstance(type, candidates[0]);
          if (outerInstance != null)
          {
            // Inserting at increasing i keeps the outer arguments in order ahead of the written
            // ones: outer (A, B) and written (X) give (A, B, X).
            for (int i = 0; i < outerInstance.TypeArguments.Count; i++)
              typeArguments.Insert(i, outerInstance.TypeArguments[i]);
          }
          else
          {
            // A lone GenericArity argument asks for the uninstantiated nested definition. Its
            // arity is counted together with the outer's: arity 1 inside a type with two
            // parameters needs a candidate with three.
            if (typeArguments.Count == 1 && typeArguments[0] is GenericArity)
            {
              int arity = ((GenericArity)typeArguments[0]).Arity;
              if (type is GenericInstance)
                arity += ((GenericInstance)type).TypeArguments.Count;
              else
                arity += type.GenericParameterCount;
              for (int i = candidates.Length - 1; i >= 0; i--)
              {
                if (candidates[i].GenericParameterCount == arity)
                {
                  LocalVariableExpression arityReference = new LocalVariableExpression();
                  context.Source.Tokenizer.SetLocation(arityReference.Location);
                  arityReference.Type = candidates[i];
                  expression = arityReference;
                  return ResolveResult.Found;
                }
              }
              context.Host.ReportError(context.Source, OpCode.Value147, "");
              return ResolveResult.Failed;
            }
            // With no matching outer instance, the type's own arguments are prepended, or its own
            // generic parameters when it is a definition, so the nested type stays open over them.
            if (type is GenericInstance)
            {
              for (int i = 0; i < ((GenericInstance)type).TypeArguments.Count; i++)
                typeArguments.Insert(i, ((GenericInstance)type).TypeArguments[i]);
            }
            else
            {
              for (int i = 0; i < type.GenericParameterCount; i++)
                typeArguments.Insert(i, type.GetGenericParameter(i));
            }
          }

          LocalVariableExpression genericReference = new LocalVariableExpression();
          expression = genericReference;
          context.Source.Tokenizer.SetLocation(genericReference.Location);
          // Picks a candidate whose parameter count equals the combined argument count, scanning
          // from the end. No match is an error.
          for (int i = candidates.Length - 1; i >= 0; i--)
          {
            if (candidates[i].GenericParameterCount == typeArguments.Count)
            {
              genericReference.Type = candidates[i];
              break;
            }
          }
          if (genericReference.Type == null)
          {
            context.Host.ReportError(context.Source, OpCode.Value147, "");
            return ResolveResult.Failed;
          }
          if (context.Host.ShowWarnings)
            context.Host.CheckFileNameCase(context.Source, name, genericReference.Type);
          // The chosen definition is instantiated and its constraints are checked. Either failure
          // returns Failed, with expression already set to the reference.
          genericReference.Type = GenericBinder.Instantiate(context.Source, context.Source, genericReference.Type, typeArguments.ToArray());
          if (genericReference.Type == null)
            return ResolveResult.Failed;
          GenericInstance instance = (GenericInstance)genericReference.Type;
          if (!GenericBinder.CheckConstraints(context.Source, context.Source, null, context.CurrentType, instance, instance.GenericType, instance.TypeArguments))
            return ResolveResult.Failed;
          return ResolveResult.Found;
        }

        // A non-generic nested class becomes a type reference at the current token.
        LocalVariableExpression nestedReference = new LocalVariableExpression();
        expression = nestedReference;
        context.Source.Tokenizer.SetLocation(nestedReference.Location);
        nestedReference.Type = type.GetNestedClass(relation, upperName);
        if (nestedReference.Type == null)
        {
          context.Host.ReportError(context.Source, OpCode.Value147, "");
          return ResolveResult.Failed;
        }
        if (context.Host.ShowWarnings)
          context.Host.CheckFileNameCase(context.Source, name, nestedReference.Type);
        // If the type relates to an instance of the nested type's enclosing class, and that
        // instance has as many arguments as the nested type has parameters, the nested type is
        // instantiated with those arguments.
        GenericInstance enclosingInstance = context.Host.FindGenericInstance(type, nestedReference.Type.NestedIn);
        if (enclosingInstance != null && enclosingInstance.TypeArguments.Count == nestedReference.Type.GenericParameterCount)
        {
          TypeSymbol[] enclosingArguments = new TypeSymbol[enclosingInstance.TypeArguments.Count];
          for (int i = 0; i < enclosingArguments.Length; i++)
            enclosingArguments[i] = enclosingInstance.TypeArguments[i];
          nestedReference.Type = context.Host.InstantiateGeneric(nestedReference.Type, enclosingArguments);
        }
        else if (type.GenericParameterCount != 0 || type is GenericInstance)
        {
          TypeSymbol[] outerArguments;
          if (type.Kind == TypeKind.GenericInstance)
          {
            outerArguments = new TypeSymbol[type.GenInstParamCount];
            for (int i = 0; i < outerArguments.Length; i++)
              outerArguments[i] = type.GetGenInstParam(i);
          }
          else
          {
            outerArguments = new TypeSymbol[type.GenericParameterCount];
            for (int i = 0; i < outerArguments.Length; i++)
              outerArguments[i] = type.GetGenericParameter(i);
          }
          nestedReference.Type = context.Host.InstantiateGeneric(nestedReference.Type, outerArguments);
        }
        return ResolveResult.Found;
      }

      // A constant becomes a ConstantInitializer holding a copy of its value, typed by the
      // constant's type.
      if (type.HasConst(relation, upperName))
      {
        context.Source.Tokenizer.Next();
        ConstantExpression constant = new ConstantExpression();
        expression = constant;
        context.Source.Tokenizer.SetLocation(constant.Location);
        ConstantSymbol constantSymbol = type.GetConst(relation, upperName);
        if (context.Host.ShowWarnings)
          context.Host.CheckFileNameCase(context.Source, name, constantSymbol);
        // A constant still holding its value as written is evaluated first, as a qualified name's is.
        if (constantSymbol is EntryView && ((EntryView)constantSymbol).Attributes != null)
          MemberBuilder.ResolveVariableType(context.Host, null, constantSymbol.DeclaringType as ClassSymbol, (EntryView)constantSymbol, null);
        TypeSymbol constantType = constantSymbol.Type;
        // A wrapping ModifiedType is unwrapped so that the code of the underlying type is checked.
        // A null type or a code of -1 is reported as InvalidConstant.
        if (constantType is ModifiedType && ((ModifiedType)constantType).IsWrapper)
          constantType = ((ModifiedType)constantType).SubType;
        if (constantType == null || constantType.ConstantTypeCode == -1)
        {
          context.Host.AddDiagnostic(context.Source, ErrorCode.InvalidConstant, "");
          return ResolveResult.Failed;
        }
        // Any exception while creating or copying the value is reported as InvalidConstant rather
        // than passed on.
        try
        {
          constant.Value = new ConstantValue(constantType);
          constant.Value.CopyFrom(constantSymbol.Value);
        }
        catch
        {
          context.Host.AddDiagnostic(context.Source, ErrorCode.InvalidConstant, "");
          return ResolveResult.Failed;
        }
        return ResolveResult.Found;
      }

      // A static event follows the same steps as an instance event. Reads and Invoke go through a
      // FieldAccessExpression typed by the type, with no receiver instance.
      if (type.HasStaticEvent(relation, upperName))
      {
        context.Source.Tokenizer.Next();
        EventAccessKind staticAccess;
        if (context.Source.Tokenizer.Token == TokenKind.PlusAssign)
        {
          staticAccess = EventAccessKind.Add;
        }
        else if (context.Source.Tokenizer.Token == TokenKind.MinusAssign)
        {
          staticAccess = EventAccessKind.Remove;
        }
        else
        {
          if (context.Source.Tokenizer.Token != TokenKind.OpenParen)
            staticAccess = EventAccessKind.Read;
          else
            staticAccess = EventAccessKind.Raise;

          EventDefinition staticEvent;
          if (type is ClassSymbol || type is GenericInstance && ((GenericInstance)type).GenericType is ClassSymbol)
          {
            if (type is GenericInstance)
              staticEvent = ((ClassSymbol)((GenericInstance)type).GenericType).FindEvent(true, upperName);
            else
              staticEvent = ((ClassSymbol)type).FindEvent(true, upperName);
          }
          else
          {
            staticEvent = null;
          }
          if (staticEvent != null)
            MemberBuilder.BuildEventAccessors(context.Host, context, (ClassSymbol)(type is GenericInstance ? ((GenericInstance)type).GenericType : type), staticEvent);

          if (staticEvent != null && staticEvent.EventBody is NamedTypedNode && SymbolHelpers.IsAccessible(((NamedTypedNode)staticEvent.EventBody).Target.Visibility, relation))
          {
            if (staticEvent.Setter == null || staticAccess == EventAccessKind.Read)
            {
              if (context.Host.ShowWarnings)
                context.Host.CheckFileNameCase(context.Source, name, staticEvent);
              if (staticAccess == EventAccessKind.Read)
              {
                FieldAccessExpression eventField = new FieldAccessExpression();
                // A read takes the type's SelfType, while the Invoke target below uses SelfType
                // only for classes and the type itself otherwise.
                eventField.Type = type.SelfType;
                eventField.Field = ((NamedTypedNode)staticEvent.EventBody).Target;
                context.Source.Tokenizer.SetLocation(eventField.Location);
                expression = eventField;
              }
              else
              {
                call = new CallNode();
                context.Source.Tokenizer.SetLocation(call.Location);
                call.SetName("Invoke", "INVOKE");
                FieldAccessExpression invokeTarget = new FieldAccessExpression();
                call.Self = invokeTarget;
                invokeTarget.Field = ((NamedTypedNode)staticEvent.EventBody).Target;
                invokeTarget.Type = type is ClassSymbol ? ((ClassSymbol)type).SelfType : type;
                context.Source.Tokenizer.SetLocation(invokeTarget.Location);
                if (!ExpressionParser.ParseDelimitedExpressionList(context, false, call.Arguments))
                  return ResolveResult.Failed;
                expression = call;
              }
              return ResolveResult.Found;
            }
          }

          // As for instance events, a raise that cannot use a visible field becomes an EventRaise
          // call, and a read becomes an error.
          if (staticAccess == EventAccessKind.Raise)
          {
            call = new CallNode();
            context.Source.Tokenizer.SetLocation(call.Location);
            call.Kind = CallKind.EventRaise;
            call.Self = expression;
            call.SetName(name, upperName);
            call.OwnerType = type is ClassSymbol ? ((ClassSymbol)type).SelfType : type;
            context.Source.Tokenizer.SetLocation(call.Self.Location);
            if (!ExpressionParser.ParseDelimitedExpressionList(context, false, call.Arguments))
              return ResolveResult.Failed;
            expression = call;
            return ResolveResult.Found;
          }
          context.Host.ReportError(context.Source, OpCode.Value84, "");
          return ResolveResult.Failed;
        }

        context.Source.Tokenizer.Next();
        call = new CallNode();
        context.Source.Tokenizer.SetLocation(call.Location);
        call.SetName(name, upperName);
        call.Self = expression;
        call.OwnerType = type is ClassSymbol ? ((ClassSymbol)type).SelfType : type;
        if (staticAccess == EventAccessKind.Add)
          call.Kind = CallKind.EventAdd;
        else
          call.Kind = CallKind.EventRemove;
        ContextKind savedKind = context.Kind;
        // the handler is parsed in an event handler context, as an instance event's is
        context.Kind = context.CurrentMethod.IsStatic ? ContextKind.StaticEventHandler : ContextKind.EventHandler;
        if (context.Source.Tokenizer.Token == TokenKind.Method || context.Source.Tokenizer.Token == TokenKind.Delegate)
          value = ResolutionRules.ResolveExpression(context, null, InferenceMode.MethodReference);
        else
          value = ExpressionParser.ParseFullExpression(context);
        context.Kind = savedKind;
        if (value == null)
          return ResolveResult.Failed;
        call.Arguments.AddNew().Value = value;
        expression = call;
        return ResolveResult.Found;
      }

      // Same steps as the instance property. Here the inherited flag of the access check is set by
      // a NullExpression receiver or a static-only search, not by ValueKind.Inherited.
      if (upperName == "\0DEFAULT" || type.HasStaticProperty(relation, upperName, ref isIndexed))
      {
        call = new CallNode();
        if (expression != null && expression.ValueKind != ValueKind.Namespace && expression.ValueKind != ValueKind.Type)
          call.Location.CopyFrom(expression.Location);
        else
          context.Source.Tokenizer.SetLocation(call.Location);
        if (upperName != "\0DEFAULT")
          context.Source.Tokenizer.Next();
        else
          isIndexed = true;
        if (isIndexed && !ExpressionParser.ParseDelimitedExpressionList(context, true, call.Arguments))
          return ResolveResult.Failed;
        if (context.Source.Tokenizer.Token == TokenKind.Assign)
        {
          context.Source.Tokenizer.Next();
          value = ExpressionParser.ParseFullExpression(context);
          if (value == null)
            return ResolveResult.Failed;
          call.Arguments.AddNew().Value = value;
          call.Kind = CallKind.PropertySet;
        }
        else
        {
          value = null;
          call.Kind = CallKind.PropertyGet;
        }
        if (upperName != "\0DEFAULT")
          call.SetName(name, upperName);
        else
          call.SetName(type.GetDefaultPropertyName(), SymbolHelpers.NormalizeName(type.GetDefaultPropertyName()));
        call.Self = expression;
        call.OwnerType = type is ClassSymbol ? ((ClassSymbol)type).SelfType : type;
        // Only a field that the type maps for this static property, and that is visible from its
        // declaring type, turns the access into a direct static field access.
        FieldSymbol staticPropertyField = type.GetStaticPropertyField(relation, call.UpperName, call.Kind == CallKind.PropertySet);
        if (staticPropertyField != null && SymbolHelpers.IsAccessible(staticPropertyField.Visibility, SymbolHelpers.GetTypeRelation(context.CurrentMethod, staticPropertyField.DeclaringType, expression is NullExpression || staticOnly)))
        {
          if (context.Host.ShowWarnings)
            context.Host.CheckFileNameCase(context.Source, name, staticPropertyField.Name.Substring(3));
          FieldAccessExpression staticFieldAccess = new FieldAccessExpression();
          staticFieldAccess.Location.CopyFrom(call.Location);
          staticFieldAccess.Field = staticPropertyField;
          // The field access is typed by the class's SelfType for a class, or by the type itself
          // otherwise. The first test treats a type receiver, matched against the current type or
          // the current method's declaring type, as a LocalVariableExpression.
          if (expression != null && expression.ValueKind == ValueKind.Type
            && (ReferenceEquals(((LocalVariableExpression)expression).Type, context.CurrentType) || context.CurrentMethod != null && ReferenceEquals(((LocalVariableExpression)expression).Type, context.CurrentMethod.DeclaringType))
            && type.GenericParameterCount != 0 && ReferenceEquals(((LocalVariableExpression)expression).Type, type))
            staticFieldAccess.Type = ((ClassSymbol)type).SelfType;
          else if (type is ClassSymbol)
            staticFieldAccess.Type = ((ClassSymbol)type).SelfType;
          else
            staticFieldAccess.Type = type;
          if (call.Kind == CallKind.PropertySet)
          {
            // As with instance properties, a refused set reports a fatal error but still yields
            // the assignment block.
            if (!context.Host.RequiresValidation(context.CurrentMethod as MethodDefinition, staticFieldAccess, true))
            {
              context.Host.HasFatalError = true;
              context.Host.ReportError(context.Source, OpCode.Value195, name);
            }
            BlockNode block = new BlockNode();
            AssignNode assignment = new AssignNode((ElementBase2)null);
            block.Statement = assignment;
            assignment.Position = context.Source.Tokenizer.GetPosition();
            assignment.Value = value;
            assignment.Target = staticFieldAccess;
            assignment.Location.CopyFrom(call.Location);
            assignment.Location.ExtendTo(context.Source);
            expression = block;
            return ResolveResult.Found;
          }
          expression = staticFieldAccess;
          return ResolveResult.Found;
        }
        expression = call;
        return ResolveResult.Found;
      }

      // A static field becomes a FieldAccessExpression typed by the same rule as the static
      // property field above. Obsolete handling matches the instance field's.
      if (type.HasStaticVar(relation, upperName))
      {
        context.Source.Tokenizer.Next();
        FieldAccessExpression staticVariable = new FieldAccessExpression();
        context.Source.Tokenizer.SetLocation(staticVariable.Location);
        if (expression != null && expression.ValueKind == ValueKind.Type
          && (ReferenceEquals(((LocalVariableExpression)expression).Type, context.CurrentType) || context.CurrentMethod != null && ReferenceEquals(((LocalVariableExpression)expression).Type, context.CurrentMethod.DeclaringType))
          && type.GenericParameterCount != 0 && ReferenceEquals(((LocalVariableExpression)expression).Type, type))
          staticVariable.Type = ((ClassSymbol)type).SelfType;
        else if (type is ClassSymbol)
          staticVariable.Type = ((ClassSymbol)type).SelfType;
        else
          staticVariable.Type = type;
        staticVariable.Field = type.GetStaticVar(relation, upperName);
        if (context.Host.ShowWarnings)
          context.Host.CheckFileNameCase(context.Source, name, staticVariable.Field);
        ObsoleteAttribute staticObsolete = staticVariable.Field.Obsolete;
        if (staticObsolete != null)
        {
          string message = SymbolHelpers.GetDisplayTypeName(staticVariable.Field.DeclaringType) + "." + staticVariable.Field.Name + " " + staticObsolete.Message;
          if (staticObsolete.IsError)
          {
            context.Host.ReportError(staticVariable.Location, OpCode.Value85, message);
            context.Host.HasFatalError = true;
          }
          else
          {
            context.Host.ReportIssue(staticVariable.Location, ElementType.Deprecated, message);
          }
        }
        expression = staticVariable;
        return ResolveResult.Found;
      }

      // Same as the instance method, except that OwnerType is always the type's SelfType. The
      // result may also go through the dynamic resolver.
      if (type.HasStaticMethod(relation, upperName))
      {
        context.Source.Tokenizer.Next();
        call = new CallNode();
        context.Source.Tokenizer.SetLocation(call.Location);
        if (type.HasStaticGenericMethod(relation, upperName) && context.Source.Tokenizer.Token == TokenKind.LessThan && ParseHelpers.SkipTypeArgumentList(context, 0))
        {
          if (context.Kind == ContextKind.Default)
            context.Kind = ContextKind.GenericMethodCall;
          call.Arguments.GenericArguments = ParseHelpers.ParseTypeNameList(context);
          if (call.Arguments.GenericArguments == null)
            return ResolveResult.Failed;
        }
        if (!ExpressionParser.ParseDelimitedExpressionList(context, false, call.Arguments))
          return ResolveResult.Failed;
        call.Kind = CallKind.Method;
        call.SetName(name, upperName);
        call.Self = expression;
        call.OwnerType = type.SelfType;
        expression = ResolveDynamicCall(context, call);
        return ResolveResult.Found;
      }

      // Creating through a metaclass: binds an Instance property get on it, then calls New on that
      // instance with the named-argument list. The result is typed as FObjectTypeDef and cast to
      // the instance type.
      if (type.IsMetaClassFor != null && upperName == "\0CREATE")
      {
        context.Source.Tokenizer.Next();
        call = new CallNode();
        context.Source.Tokenizer.SetLocation(call.Location);
        CallNode instanceCall = new CallNode();
        call.Self = instanceCall;
        context.Source.Tokenizer.SetLocation(call.Self.Location);
        instanceCall.OwnerType = type.SelfType;
        instanceCall.SetName("Instance", "INSTANCE");
        instanceCall.Kind = CallKind.PropertyGet;
        instanceCall.Type = type;
        if (!CallBinder.Bind(context.Host, context, instanceCall))
          return ResolveResult.Failed;
        NamedArgumentList metaNamedArguments = null;
        if (!ExpressionParser.ParseNamedArgumentList(context, call.Arguments, ref metaNamedArguments))
          return ResolveResult.Failed;
        call.NamedArguments = metaNamedArguments;
        call.Kind = CallKind.Method;
        call.SetName("New", "NEW");
        call.Type = context.Host.FObjectTypeDef;
        if (!CallBinder.Bind(context.Host, context, call))
          return ResolveResult.Failed;
        UnaryNode typeCast = new UnaryNode();
        context.Source.Tokenizer.SetLocation(typeCast.Location);
        typeCast.Type = type.IsMetaClassFor;
        typeCast.Kind = UnaryKind.TypeCast;
        typeCast.Operand = call;
        expression = typeCast;
        return ResolveResult.Found;
      }

      // A "\0CREATE" with no accessible constructor reports one of three errors: for an interface,
      // a generic parameter, or any other type. It then fails without consuming the token.
      if (upperName == "\0CREATE")
      {
        if (!type.HasConstructor(relation))
        {
          if (type.IsInterface)
            context.Host.ReportError(context.Source, OpCode.Value190, SymbolHelpers.GetDisplayTypeName(type));
          else if (type is GenericParameterSymbol)
            context.Host.ReportError(context.Source, OpCode.Value166, SymbolHelpers.GetDisplayTypeName(type));
          else
            context.Host.ReportError(context.Source, OpCode.Value167, SymbolHelpers.GetDisplayTypeName(type));
          return ResolveResult.Failed;
        }
        context.Source.Tokenizer.Next();
        call = new CallNode();
        context.Source.Tokenizer.SetLocation(call.Location);
        call.Self = expression;
        call.OwnerType = type is ClassSymbol ? ((ClassSymbol)type).SelfType : type;
        NamedArgumentList namedArguments = null;
        if (!ExpressionParser.ParseNamedArgumentList(context, call.Arguments, ref namedArguments))
          return ResolveResult.Failed;
        call.NamedArguments = namedArguments;
        call.Kind = CallKind.Constructor;
        // A constructor call has an empty name. Its Type and OwnerType are the class's SelfType,
        // or the type itself for non-classes.
        call.SetName("", "");
        call.Type = type is ClassSymbol ? ((ClassSymbol)type).SelfType : type;
        call.OwnerType = call.Type;
        expression = call;
        return ResolveResult.Found;
      }

      // For a class, the type it is the metaclass for is searched for static members with the
      // InMetaClassLookup flag set, so that this search cannot recurse again. A null instance type
      // gives NotFound at once.
      if (type is ClassSymbol && (context.Flags & ModifierFlags.InMetaClassLookup) == 0)
      {
        ModifierFlags savedFlags = context.Flags;
        context.Flags = context.Flags | ModifierFlags.InMetaClassLookup;
        TypeSymbol instanceType = type.IsMetaClassFor;
        // When the class's SelfType is a generic instance, a generic instance type is first
        // instantiated with the same type arguments.
        if (instanceType != null && instanceType.GenericParameterCount > 0 && type.SelfType.Kind == TypeKind.GenericInstance)
          instanceType = context.Host.InstantiateGeneric(instanceType, ((GenericInstance)type.SelfType).TypeArguments);
        ResolveResult instanceResult = FindMemberInHierarchy(context, true, name, upperName, instanceType, ref expression);
        context.Flags = savedFlags;
        if (instanceResult != ResolveResult.NotFound)
          return instanceResult;
      }
      // Inside that nested lookup only the given type is searched; its parents are not walked.
      if ((context.Flags & ModifierFlags.InMetaClassLookup) != 0)
        break;

      if (type.IsInterface)
      {
        TypeSymbol[] interfaces = type.Interfaces;
        for (int i = 0; i < (interfaces == null ? 0 : interfaces.Length); i++)
        {
          ResolveResult interfaceResult = FindMemberInHierarchy(context, staticOnly, name, upperName, interfaces[i], ref expression);
          if (interfaceResult != ResolveResult.NotFound)
            return interfaceResult;
        }
        // An interface's ancestors are its base interfaces, searched above. The FObjectTypeDef that
        // follows is the parent for interfaces.
        type = context.Host.FObjectTypeDef;
      }
      else
      {
        type = type.ParentType;
      }
      // The relation is recomputed for each parent, so visibility is judged against the type that
      // declares the member.
      if (type != null)
        relation = SymbolHelpers.GetTypeRelation(context.CurrentMethod, type, expression.ValueKind == ValueKind.Inherited || staticOnly);
    }
    // Reached once the parent chain runs out, with the expression and tokenizer as they were on
    // entry.
    return ResolveResult.NotFound;
  }

  /// <summary>
  /// Returns the call unchanged unless some argument's type is dynamic and the host supplies a
  /// dynamic resolver. In that case the resolver's expression replaces the call.
  /// </summary>
  private static ExpressionNode ResolveDynamicCall(ScopeContext context, CallNode call)
  {
    bool hasDynamicArgument = false;
    for (int i = 0; i < call.Arguments.Count; i++)
    {
      TypeSymbol argumentType = context.Host.GetArgumentType(context.CurrentMethod, call.Arguments[i].Value);
      // The first dynamic argument is enough, so the scan stops there. Null argument types are
      // skipped.
      if (argumentType != null && argumentType.IsDynamic)
      {
        hasDynamicArgument = true;
        break;
      }
    }
    if (hasDynamicArgument)
    {
      ExpressionBuilder dynamicResolver = context.Host.GetDynamicResolver();
      if (dynamicResolver != null)
        return dynamicResolver.BuildCallExpression(context, call);
    }
    return call;
  }

  /// <summary>
  /// Walks the type and its parents, looking only at instance events, properties, fields and
  /// methods. On the first match it reports the conflict at location and returns true, and it never
  /// moves the tokenizer.
  /// </summary>
  internal static bool CheckMemberNameConflict(ScopeContext context, string name, string upperName, TypeSymbol type, SourceLocation location)
  {
    TypeRelation relation = TypeRelation.Unrelated;
    // isIndexed is only needed as HasProperty's ref argument, and its value is never read.
    bool isIndexed = false;
    for (; type != null; type = type.ParentType)
    {
      // Computed with the inherited flag set, so members visible to a descendant count as
      // conflicts.
      relation = SymbolHelpers.GetTypeRelation(context.CurrentMethod, type, true);
      if (type.HasEvent(relation, upperName) || type.HasProperty(relation, upperName, ref isIndexed) || type.HasVar(relation, upperName) || type.HasMethod(relation, upperName))
      {
        context.Host.ReportError(location, OpCode.Value211, name);
        return true;
      }
    }
    return false;
  }
}
