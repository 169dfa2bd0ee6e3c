/*
 * Renders a resolved expression tree as readable source-like text. Format switches on each node's
 * ValueKind and passes the node, cast to its concrete type, to a matching helper. Helpers call
 * back into Format for their operands, so nested expressions print through the same dispatch. The
 * ResolutionContext is passed down unchanged; helpers read it for local, parameter and
 * current-type names, and when it is null they fall back to positional names such as Param0 or to
 * type-qualified members. Kinds with no case, and shapes a helper does not handle, print as
 * Resources.COUnknown.
 */
namespace Compiler.Printing {
  using System;
  using System.Text;
  using CoreModel;
  using CodeModel;
  using BranoMex.Prirara.Compiler.Properties;

  public class Printer {

    /// <summary>
    /// The constructor is private because every member is static, so the class is never
    /// instantiated.
    /// </summary>
    private Printer() { }

    /// <summary>
    /// This is the single dispatch point for every node, and operands printed by the helpers
    /// re-enter here. A null node prints as the word null rather than failing.
    /// </summary>
    public static String Format(ResolutionContext context, ExpressionNode value) {
      if (value == null) 
        return "null";

      switch (value.ValueKind) {

        case ValueKind.NamedConstant: return Helpers.GetDisplayTypeName(((Prirara.Compiler.ConstantValue)value).Type) + "." + ((Prirara.Compiler.ConstantValue)value).Name;

        case ValueKind.Wrapped: return FormatStringConstant(context, (ExpressionWrapper)value);

        case ValueKind.Binary: return FormatBinary(context, (BinaryNode)value);

        case ValueKind.Unary: return FormatUnary(context, (UnaryNode)value);

        case ValueKind.NewArray: return FormatArrayCreation(context, (ArrayAccessNode)value);

        case ValueKind.Constant: return FormatLiteral(context, (ConstantInitializer)value);

        case ValueKind.MemberAccess: return FormatMemberAccess(context, (ParamRefNode)value);

        case ValueKind.Conditional: return FormatConditional(context, (ConditionalExpression)value);

        case ValueKind.Local: return FormatLocalVar(context, (ConstantHandle)value);

        case ValueKind.Nil: return FormatNil(context, (LiteralNode)value);

        case ValueKind.Argument: return FormatParamRef(context, (ArgumentLoad)value);

        case ValueKind.MethodAddress: return FormatMethodRef(context, (MethodCallNode)value);

        case ValueKind.Call: return FormatCall(context, (CallNode)value);

        case ValueKind.Self: return FormatSelf(context, (Prirara.Compiler.NullExpression)value);

        case ValueKind.FieldAccess: return FormatStaticMember(context, (FieldAccessExpression)value);

        case ValueKind.ArrayIndex: return FormatIndexed(context, (ArgumentsNode)value);

        // Assignment, AnonymousField and OutArgument nodes add no text of their own; they print
        // only the expression they wrap.
        case ValueKind.Assignment: return Format(context, ((AssignmentTarget)value).Expression);

        case ValueKind.TypeName: return FormatTypeName(context, (CoreModel.LocalVariableExpression)value);

        case ValueKind.Parameter: return FormatTypeOf(context, (Prirara.Compiler.ParameterExpression)value);

        case ValueKind.MethodOf: return FormatMethodOf(context, (Prirara.Compiler.CallExpression)value);

        case ValueKind.Cast: return FormatLength(context, (Prirara.Compiler.CastExpression)value);

        case ValueKind.In: return FormatIn(context, (Prirara.Compiler.MemberAccessExpression)value);

        // Result, Return, NullableValue and Statement are rendered inline from fixed text plus,
        // where present, the display name of the node's type.
        case ValueKind.Result: return "Result";

        case ValueKind.InlineArray: return FormatArrayLiteral(context, (ArrayExpression)value);

        case ValueKind.AnonymousField: return Format(context, ((AnonymousFieldValue)value).Field.Value);

        case ValueKind.Return: return "sizeOf(" + Helpers.GetDisplayTypeName(((Prirara.Compiler.ReturnExpression)value).Type) + ")";

        case ValueKind.Range: return FormatRange(context, (CoreModel.BinaryExpression)value);

        case ValueKind.NullableValue: return "default(" + Helpers.GetDisplayTypeName(((NullableExpr)value).Type) + ")";

        case ValueKind.OutArgument: return Format(context, ((ByRefArgument)value).Inner);

        case ValueKind.Statement: return Resources.COStatement;

        case ValueKind.AssignOperator: return FormatElementAccess(context, (AssignOpNode)value);

        case ValueKind.AddressOf: return FormatAddressOf(context, (ConstNode)value);

        case ValueKind.Dereference: return FormatDereference(context, (AddressOfExpression)value);

        case ValueKind.FieldOf: return FormatFieldOf(context, (Prirara.Compiler.AssignmentExpression)value);

        case ValueKind.Index: return FormatConstructorOf(context, (Prirara.Compiler.IndexExpression)value);

        case ValueKind.AnonymousMethod: return FormatAnonymousMethod(context, (TypeSymbol)value);

        case ValueKind.ParameterReference: return FormatLambdaParameter(context, (ConstantNode)value);

        case ValueKind.CollectionLiteral: return FormatCoalesce(context, (CompositeValue)value);

        case ValueKind.TypeOf: return FormatUnquote(context, (TypeOfExpression)value);

        // These six kinds all start a linked chain of typed expressions, which FormatChain walks
        // from this node onward.
        case ValueKind.String:
        case ValueKind.NewClass:
        case ValueKind.New:
        case ValueKind.Array:
        case ValueKind.Inherited:
        case ValueKind.Lambda: return FormatChain(context, (Prirara.Compiler.TypedExpression)value);

        case ValueKind.ChainedComparison: return FormatChainedComparison(context, (Prirara.Compiler.ConditionalExpression2)value);

        default: return Resources.COUnknown;
      }
    }

    /// <summary>
    /// The type argument is optional. Example: with a type T and operand x this gives
    /// unquote&lt;T&gt;(x), and without a type it gives unquote(x).
    /// </summary>
    private static String FormatUnquote(ResolutionContext context, TypeOfExpression node) {
      if (node.Type != null)
        return "unquote<" + Helpers.GetDisplayTypeName(node.Type) + ">(" + Format(context, node.Expression) + ")";
      return "unquote(" + Format(context, node.Expression) + ")";
    }

    private static String FormatCoalesce(ResolutionContext context, CompositeValue node) {
      var lResult = new StringBuilder();
      lResult.Append("coalesce(");
      // The comma goes before every item except the first, so two items give coalesce(a, b) and no
      // items give coalesce().
      for (var i = 0; i < node.Items.Count; i++) {
        if (i != 0)
          lResult.Append(", ");
        lResult.Append(Format(context, node.Items[i].Value));
      }
      lResult.Append(")");
      return lResult.ToString();
    }

    private static String FormatLambdaParameter(ResolutionContext context, ConstantNode node) {
      // A negative ParameterIndex prints as result. Otherwise the index selects an entry of the
      // owner's MemberList, and it must lie in range.
      if (node.ParameterIndex < 0)
        return "result";
      return node.Owner.MemberList[node.ParameterIndex].Name;
    }

    /// <summary>
    /// Prints only the signature and an empty body. Parameters are separated by semicolons and
    /// written as name: type, with the type left blank when null. Example: members a of type T and
    /// b with no type give method (a: T; b: ) begin end, plus : R before begin when ResultType is
    /// R.
    /// </summary>
    private static String FormatAnonymousMethod(ResolutionContext context, TypeSymbol node) {
      var lResult = new StringBuilder();
      lResult.Append("method (");
      for (var i = 0; i < node.MemberList.Count; i++) {
        if (i != 0)
          lResult.Append("; ");
        lResult.Append(node.MemberList[i].Name);
        lResult.Append(": ");
        if (node.MemberList[i].Type != null)
          lResult.Append(Helpers.GetDisplayTypeName(node.MemberList[i].Type));
      }
      lResult.Append(")");
      if (node.MemberList.ResultType != null) {
        lResult.Append(": ");
        lResult.Append(Helpers.GetDisplayTypeName(node.MemberList.ResultType));
      }
      lResult.Append(" begin end");
      return lResult.ToString();
    }

    /// <summary>
    /// The caret is appended after the operand, so x prints as x^.
    /// </summary>
    private static String FormatDereference(ResolutionContext context, AddressOfExpression node) {
      return Format(context, node.Operand) + "^";
    }

    private static String FormatAddressOf(ResolutionContext context, ConstNode node) {
      return "@" + Format(context, node.Operand);
    }

    private static String FormatElementAccess(ResolutionContext context, AssignOpNode node) {
      return Format(context, node.Target) + "[" + Format(context, node.Value) + "]";
    }

    private static String FormatRange(ResolutionContext context, CoreModel.BinaryExpression node) {
      return Format(context, node.Left) + " .. " + Format(context, node.Right);
    }

    /// <summary>
    /// The output is fully parenthesized, and each comparison operator symbol comes from its own
    /// operator kind. Example: (a op1 b op2 c).
    /// </summary>
    private static String FormatChainedComparison(ResolutionContext context, Prirara.Compiler.ConditionalExpression2 node) {
      return "(" + Format(context, node.Condition)
        + " " + ConstantValue.OperatorSymbol(node.TrueType) + " " + Format(context, node.WhenTrue)
        + " " + ConstantValue.OperatorSymbol(node.FalseType) + " " + Format(context, node.WhenFalse) + ")";
    }

    /// <summary>
    /// Walks the chain through Next and appends one fragment per node. lNeedsDot records whether
    /// the text so far ends in something a member name must be joined to with a dot.
    /// </summary>
    private static String FormatChain(ResolutionContext context, Prirara.Compiler.TypedExpression node) {
      var lResult = new StringBuilder();
      var lNeedsDot = false;
      // A leading receiver expression is printed first, and any following name is dotted onto it.
      if (node.Expression != null) {
        lResult.Append(Format(context, node.Expression));
        lNeedsDot = true;
      }
      // Example trace: receiver x sets lNeedsDot, a String node Foo appends .Foo, and a Lambda
      // with arguments 1 and 2 appends (1, 2), giving x.Foo(1, 2).
      while (node != null) {
        switch (node.ValueKind) {
          case ValueKind.Inherited:
            // The clear flag after inherited and new makes the next name follow the space
            // directly. Example: inherited Foo, not inherited .Foo.
            lResult.Append("inherited ");
            lNeedsDot = false;
            break;
          case ValueKind.NewClass:
            // NewClass leaves lNeedsDot as it was, so the next name is dotted only if one was
            // needed before.
            lResult.Append("new class(...)");
            break;
          case ValueKind.New:
            lResult.Append("new ");
            lNeedsDot = false;
            break;
          case ValueKind.Array:
            // An Array node prints its elements as type arguments in angle brackets, and each
            // element is cast to TypeReference.
            lResult.Append("<");
            for (var i = 0; i < ((Prirara.Compiler.ArrayExpression2)node).Elements.Count; i++) {
              if (i != 0)
                lResult.Append(", ");
              lResult.Append(Helpers.GetDisplayTypeName((TypeReference)((Prirara.Compiler.ArrayExpression2)node).Elements[i]));
            }
            lResult.Append(">");
            lNeedsDot = true;
            break;
          case ValueKind.String:
            if (lNeedsDot)
              lResult.Append(".");
            lResult.Append(((Prirara.Compiler.StringExpression)node).Text);
            lNeedsDot = true;
            break;
          case ValueKind.Lambda:
            // A Lambda with null Parameters appends nothing and leaves lNeedsDot unchanged, so a
            // bare name stays without parentheses.
            if (((Prirara.Compiler.LambdaExpression)node).Parameters != null) {
              lResult.Append("(");
              for (var i = 0; i < ((Prirara.Compiler.LambdaExpression)node).Parameters.Count; i++) {
                if (i != 0)
                  lResult.Append(", ");
                lResult.Append(Format(context, ((Prirara.Compiler.LambdaExpression)node).Parameters[i].Value));
              }
              lResult.Append(")");
              lNeedsDot = true;
            }
            break;
          default:
            // Any other kind in the chain discards the text built so far and returns the unknown
            // marker for the whole chain.
            return Resources.COUnknown;
        }
        // The walk stops at the first Next that is not a Prirara.Compiler.TypedExpression, including null.
        node = node.Next as Prirara.Compiler.TypedExpression;
      }
      return lResult.ToString();
    }

    private static String FormatArrayLiteral(ResolutionContext context, ArrayExpression node) {

      // With no elements the loop adds nothing and the result is [].
      var lResult = "[";
      for (var i = 0; i < node.Count; i++) {
        if (i != 0)
          lResult += ", ";
        lResult += Format(context, node[i]);
      }
      return lResult + "]";
      
    }

    public static String FormatStringConstant(ResolutionContext context, ExpressionWrapper node) {
      // A variable with a non-null, non-empty name prints as that name; every other case prints
      // Resources.COWithVariable.
      if (node.Variable != null && node.Variable.Name != null && node.Variable.Name != "")
        return node.Variable.Name;
      return Resources.COWithVariable;
    }

    public static String FormatLength(ResolutionContext context, Prirara.Compiler.CastExpression node) {
      return "Length(" + Format(context, node.Operand) + ")";
    }

    public static String FormatBinary(ResolutionContext context, BinaryNode node) {
      // An Implicit operator prints only the left operand, and the right side is not formatted at
      // all.
      if (node.Operator == OperatorKind.Implicit)
        return Format(context, node.Left);
      // Every other binary operator is wrapped in parentheses, giving (L op R) with op taken from
      // ConstantValue.OperatorSymbol, so nesting stays unambiguous.
      return "(" + Format(context, node.Left) + " " + ConstantValue.OperatorSymbol(node.Operator) + " " + Format(context, node.Right) + ")";
    }

    public static String FormatIn(ResolutionContext context, Prirara.Compiler.MemberAccessExpression node) {
      return "(" + Format(context, node.Target) + " in " + Format(context, node.Member) + ")";
    }

    public static String FormatUnary(ResolutionContext context, UnaryNode node) {
      switch (node.Operator) 
      {
        case OperatorKind.Assigned:      return "assigned(" + Format(context, node.Operand) + ")";
        case OperatorKind.Cast:
        // Cast and Convert share one form, written as a call on the target type's display name,
        // such as T(x).
        case OperatorKind.Convert:    return Helpers.GetDisplayTypeName(node.Type) + "(" + Format(context, node.Operand) + ")";
        case OperatorKind.Not:           return "not " + Format(context, node.Operand);
        case OperatorKind.UnaryMinus: return "- " + Format(context, node.Operand);
        default                     : return Resources.COUnknown;
      }
    }

    public static String FormatLiteral(ResolutionContext context, ConstantInitializer node) {
      if (node.Value == null)
        return Resources.COUnknown;

      // A declared type whose TypeCode is 203 is read through AsInt64 before the Kind switch, so
      // this check wins over the Kind value.
      if (node.Value.DeclaredType != null && node.Value.DeclaredType.TypeCode == 203)
      {
        return node.Value.AsInt64.ToString();
      }
      
      // Each Kind number selects the accessor used to read the stored value, and several numbers
      // share one accessor. A Kind with no case prints the unknown marker.
      switch (node.Value.Kind) {
        case 4  : return node.Value.AsByte.ToString();
        case 3  : return node.Value.AsSByte.ToString();
        case 6  : return node.Value.AsUInt16.ToString();
        case 5  : return node.Value.AsInt16.ToString();
        case 8  : return node.Value.AsUInt32.ToString();
        case 7  : return node.Value.AsInt32.ToString();
        case 10 :
        case 16 : return node.Value.AsUInt64.ToString();
        case 9  :
        case 15 : return node.Value.AsInt64.ToString();
        // Single and Double use the parameterless ToString, so the decimal separator follows the
        // current culture.
        case 11 : return node.Value.AsSingle.ToString();
        case 12 : return node.Value.AsDouble.ToString();
        // Quotes inside a string are doubled. Example: the text it's prints as 'it''s'.
        case 13 : return "'" + node.Value.AsString.Replace("'","''") + "'";
        // A char is wrapped in quotes as is, with no doubling of a quote character.
        case 2  : return "'" + node.Value.AsChar.ToString() + "'";
        case 1  : return node.Value.AsBoolean ? "true" : "false";
        default : return Resources.COUnknown;
      }
    }

    public static String FormatArrayCreation(ResolutionContext context, ArrayAccessNode node) {
      // Dimensions are comma-separated inside one pair of brackets, as in new T[a, b]. With no
      // dimensions the result is new T[].
      var lResult = "new " + Helpers.GetDisplayTypeName(node.ElementType) + "[";
      for (int i = 0; i < node.Dimensions.Count; i++) {
        lResult += Format(context, node.Dimensions[i].Value);
        if (i != node.Dimensions.Count - 1)
          lResult += ", ";
      }
      return lResult + "]";
    }

    public static String FormatMemberAccess(ResolutionContext context, ParamRefNode node) {

      // An access on self drops the receiver and prints only the member name.
      if (node.Instance.ValueKind == ValueKind.Self)
        return node.Member.Name;
       return Format(context, node.Instance)  + "."+ node.Member.Name  ;
    }

    public static String FormatConditional(ResolutionContext context, ConditionalExpression node) {
      // The three parts are joined with commas and no spaces, giving iif(c,t,f).
      return "iif(" + Format(context, node.Condition) + "," + Format(context, node.WhenTrue) + "," + Format(context, node.WhenFalse) + ")";
    }

    public static String FormatLocalVar(ResolutionContext context, ConstantHandle node) {
      // Without a context the local is named by its position, so LocalIndex 2 prints as LocalVar2.
      // With a context the name comes from the method's Locals.
      if (context == null)
      {
        return "LocalVar" + node.LocalIndex.ToString();
      }
      else
      {
        // context.Method must be a MethodDefinition, and LocalIndex must be a valid index into its
        // Locals.
        return ((MethodDefinition)context.Method).Locals[node.LocalIndex].Name;
      }
    }

    public static String FormatNil(ResolutionContext context, LiteralNode node) {
      return "nil";
    }

    public static String FormatParamRef(ResolutionContext context, ArgumentLoad node) {
      // Without a context the argument prints as Param plus its Index. With a context the Index
      // selects a name from CurrentMember.Parameters.
      if (context == null)
      {
        return "Param" + node.Index.ToString();
      }
      else
      {
        return context.CurrentMember.Parameters[node.Index].Name;
      }
    }

    public static String FormatCall(ResolutionContext context, CallNode node) {
      // When Expression is set it takes over the whole output, and Kind and Arguments are ignored.
      if (node.Expression != null)
        return Format(context, node.Expression);

       String lResult;

      var lIsPattern = false;
      switch (node.Kind) {
        case CallKind.Constructor: {
            // A constructor call whose second of exactly two arguments is a MethodCallNode is
            // printed as a delegate creation by FormatDelegateConstructor.
            if (node.Arguments.Count == 2 && node.Arguments[1].Value is MethodCallNode) {
              return FormatDelegateConstructor(context, node);
            } else {
              lResult = "new ";
              // The constructed type name is taken, in order of preference, from the resolved
              // Method's declaring type, then InstanceType, then the formatted Self.
              if (node.Method != null)
                lResult += Helpers.GetDisplayTypeName(node.Method.DeclaringType);
              else if (node.InstanceType != null)
                lResult += Helpers.GetDisplayTypeName(node.InstanceType);
              else
                lResult += Format(context, node.Self);
            }
          }; break;

        default: {
            
            // For an extension call the first argument becomes the receiver, and lIsPattern makes
            // the argument loop skip it. Example: Ext(a, b) prints as a.Ext(b), and Ext(a) prints
            // as a.Ext().
            if (node.Method != null && node.Kind == CallKind.Extension && node.Arguments.Count > 0){
                lIsPattern = true;
                lResult = Format(context,(node.Arguments[0].Value));
            } else if (node.Self != null) {
              lResult = Format(context, node.Self);
            } else {
              // With neither an extension receiver nor Self, the call is qualified by a type name,
              // from Method if resolved and otherwise from InstanceType.
              lResult = Helpers.GetDisplayTypeName(node.Method != null ? node.Method.DeclaringType : node.InstanceType);
            }

            lResult += ".";
            String lName;


            if (node.Method != null)
              lName = node.Method.Name;
            else
              lName = node.MethodName;
            if (node.Kind == CallKind.PropertyGetter
                || node.Kind == CallKind.PropertySetter
                || node.Kind == CallKind.EventAdd
                || node.Kind == CallKind.EventRemove) {
              // For accessor kinds, everything up to and including the first underscore is
              // dropped. Example: get_Item becomes Item, and add_Click becomes Click. A name with
              // no underscore is kept whole.
              if (lName.IndexOf('_') >= 0)
                lName = lName.Substring(lName.IndexOf('_') + 1);
            }
            lResult += lName;
          }; break;

      }

      // With no arguments nothing follows the name, so a getter prints as obj.Name and a
      // parameterless call also has no parentheses.
      if (node.Arguments.Count > 0)
      {
        switch (node.Kind) 
        {
          // Event handlers print in assignment form, such as obj.Click += h, and the closing
          // switch adds nothing after them.
          case CallKind.EventAdd: lResult += " += "; break;
          case CallKind.EventRemove: lResult += " -= "; break;
          case CallKind.PropertyGetter:
          case CallKind.PropertySetter:
            // Property accessors with arguments use brackets, so an indexed getter prints as
            // obj.Item[i].
            lResult += "["; break;
          default: lResult += "("; break;
        }
        for (Int32 i = lIsPattern ? 1 : 0; i < node.Arguments.Count; i++)
        {
          lResult += Format(context, node.Arguments[i].Value);
          if (i != node.Arguments.Count - 1)
            lResult += ", ";
        }
        switch (node.Kind) {
          case CallKind.EventAdd: break;
          case CallKind.EventRemove: break;
          case CallKind.PropertyGetter:
          case CallKind.PropertySetter:
            lResult += "]"; break;
          default: lResult += ")"; break;
        }
      }
      return lResult;
    }

    /// <summary>
    /// Argument 0 is the target object and argument 1 is the method pointer. Example: a target o
    /// and method M give new T(o.M).
    /// </summary>
    private static String FormatDelegateConstructor(ResolutionContext context, CallNode node) {
      var lResult = "new ";
      if (node.Method != null)
        lResult += Helpers.GetDisplayTypeName(node.Method.DeclaringType);
      else if (node.InstanceType != null)
        lResult += Helpers.GetDisplayTypeName(node.InstanceType);
      else
        lResult += Format(context,node.Self);

      lResult += "(";
      
      var lEventAccess = node.Arguments[1].Value as MethodCallNode;
      // A null or Nil target marks a static method. In that case the method is qualified by a type
      // name instead of an object.
      if (node.Arguments[0].Value != null && node.Arguments[0].Value.ValueKind != ValueKind.Nil) {
        lResult += Format(context,node.Arguments[0].Value) + ".";

        if (lEventAccess.Method != null)
          lResult += lEventAccess.Method.Name;
        else
          lResult += lEventAccess.MethodName;

      } else {
         if (lEventAccess.Method != null) {
          // For a resolved method, InstanceType is preferred over the method's declaring type as
          // the qualifier.
          if (lEventAccess.InstanceType != null ) {
            lResult += Helpers.GetDisplayTypeName(lEventAccess.InstanceType);
          } else {
            lResult += Helpers.GetDisplayTypeName( lEventAccess.Method.DeclaringType);
          }
          lResult += "." + lEventAccess.Method.Name;
        } else {
    
          // For an unresolved method the qualifier comes from InstanceType and the name from
          // MethodName.
          lResult += Helpers.GetDisplayTypeName(lEventAccess.InstanceType) + "." + lEventAccess.MethodName;
        }

      }
      lResult += ")";
      return lResult;
    }

    public static String FormatMethodRef(ResolutionContext context, MethodCallNode node) {
      // A resolved method is printed through Helpers.FormatMethod, and an unresolved one prints
      // its bare name followed by (...).
      if (node.Method != null) {
        return "@"+Helpers.FormatMethod(node.Method);
      }

      return "@"+node.MethodName+"(...)";
    }
    public static String FormatSelf(ResolutionContext context, Prirara.Compiler.NullExpression node) {
      return  "self";
    }
    public static String FormatStaticMember(ResolutionContext context, FieldAccessExpression node) {
      // A field declared on the current type, or on the current method's declaring type, prints
      // unqualified. With a null context it is always prefixed with its type.
      if (context != null)
      {
        if (node.Field.DeclaringType == context.CurrentType 
          || (context.Method != null &&  node.Field.DeclaringType == context.Method.DeclaringType))
          return node.Field.Name;
      }
      return Helpers.GetDisplayTypeName(node.Field.DeclaringType) + "." + node.Field.Name;
    }
    public static String FormatIndexed(ResolutionContext context, ArgumentsNode node) {
      var lResult = Format(context, node.ArrayOperand);
      // Each index gets its own brackets, so indices 1 and 2 print as a[1][2] rather than a[1, 2].
      for (var i = 0; i < node.Count; i++)
        lResult += "[" + Format(context, node[i]) + "]";
      
      return lResult;
    }
    public static String FormatTypeName(ResolutionContext context, CoreModel.LocalVariableExpression node) {
      return Helpers.GetDisplayTypeName(node.Type);
    }
    public static string FormatTypeOf(ResolutionContext context, Prirara.Compiler.ParameterExpression node) {
      return "typeof(" + Helpers.GetDisplayTypeName(node.Type ) + ")";
    }
    public static string FormatMethodOf(ResolutionContext context, Prirara.Compiler.CallExpression node) {
      return "methodOf(" + Helpers.FormatMethod(node.Callee,false) + ")";
    }

    private static string FormatConstructorOf(ResolutionContext context, Prirara.Compiler.IndexExpression node) {
      return "constructorOf(" + Helpers.FormatMethod(node.Target,false) + ")";
    }
    private static string FormatFieldOf(ResolutionContext context, Prirara.Compiler.AssignmentExpression node) {
      // The qualifier is Target when present and otherwise the field's declaring type, giving
      // fieldOf(T.Name).
      return "fieldOf(" + Helpers.GetDisplayTypeName(node.Target != null ? node.Target : node.Value.DeclaringType) + "." +node.Value.Name+")";
    }
  }
}
