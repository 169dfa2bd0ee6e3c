namespace Compiler.Printing {
  using System;
  using System.Text;
  using Compiler.CodeModel;
  using BranoMex.Prirara.Compiler.Properties;

  public class Printer {

    /// <summary>
    /// All members are static, and this constructor keeps the class from being instantiated.
    /// </summary>
    private Printer() { }

    /// <summary>
    /// Dispatches on ValueKind and casts to the node class tied to that kind. A node whose
    /// ValueKind does not match its class raises InvalidCastException. A null value prints "null",
    /// and kinds not listed print COUnknown instead of throwing. context may be null; the local and
    /// parameter formatters then fall back to positional names.
    /// </summary>
    public static String Format(Element context, Node value) {
      if (value == null) 
        return "null";

      switch (value.ValueKind) {

        case ValueKind.Constant: return DisplayNames.GetDisplayTypeName(((ConstantValue)value).Type) + "." + ((ConstantValue)value).Name;

        case ValueKind.WithVariable: return FormatStringConstant(context, (ExpressionWrapper)value);

        case ValueKind.Binary: return FormatBinary(context, (BinaryNode)value);

        case ValueKind.Unary: return FormatUnary(context, (UnaryNode)value);

        case ValueKind.NewArray: return FormatArrayCreation(context, (ArrayAccessNode)value);

        case ValueKind.Literal: return FormatLiteral(context, (LiteralExpression)value);

        case ValueKind.MemberAccess: return FormatMemberAccess(context, (ParamRefNode)value);

        case ValueKind.Conditional: return FormatConditional(context, (ConditionalExpression)value);

        case ValueKind.LocalVariable: return FormatLocalVar(context, (ConstantHandle)value);

        case ValueKind.Nil: return FormatNil(context, (LiteralNode)value);

        case ValueKind.Parameter: return FormatParamRef(context, (ArgumentLoad)value);

        case ValueKind.MethodReference: return FormatMethodRef(context, (MethodCallNode)value);

        case ValueKind.Call: return FormatCall(context, (CallNode)value);

        case ValueKind.Self: return FormatSelf(context, (NullExpression)value);

        case ValueKind.StaticMember: return FormatStaticMember(context, (FieldAccessExpression)value);

        case ValueKind.Indexer: return FormatIndexed(context, (ArgumentsNode)value);

        // Wrapper kinds print only their inner value, with no marker of their own.
        case ValueKind.AssignmentTarget: return Format(context, ((AssignmentTarget)value).Expression);

        case ValueKind.TypeName: return FormatTypeName(context, (LocalVariableExpression)value);

        case ValueKind.TypeOf: return FormatTypeOf(context, (ParameterExpression)value);

        case ValueKind.MethodOf: return FormatMethodOf(context, (CallExpression)value);

        case ValueKind.Length: return FormatLength(context, (CastExpression)value);

        case ValueKind.In: return FormatIn(context, (MemberAccessExpression)value);

        case ValueKind.Result: return "Result";

        case ValueKind.ArrayLiteral: return FormatArrayLiteral(context, (ArrayExpression)value);

        case ValueKind.AnonymousField: return Format(context, ((AnonymousFieldValue)value).Field.Value);

        case ValueKind.SizeOf: return "sizeOf(" + DisplayNames.GetDisplayTypeName(((ReturnExpression)value).Type) + ")";

        case ValueKind.Range: return FormatRange(context, (BinaryExpression)value);

        case ValueKind.Default: return "default(" + DisplayNames.GetDisplayTypeName(((NullableExpr)value).Type) + ")";

        case ValueKind.ByRef: return Format(context, ((ByRefArgument)value).Value);

        case ValueKind.Statement: return Resources.COStatement;

        case ValueKind.ElementAccess: return FormatElementAccess(context, (AssignOpNode)value);

        case ValueKind.AddressOf: return FormatAddressOf(context, (ConstNode)value);

        case ValueKind.Dereference: return FormatDereference(context, (AddressOfExpression)value);

        case ValueKind.FieldOf: return FormatFieldOf(context, (AssignmentExpression)value);

        case ValueKind.ConstructorOf: return FormatConstructorOf(context, (IndexExpression)value);

        case ValueKind.AnonymousMethod: return FormatAnonymousMethod(context, (TypeSymbol)value);

        case ValueKind.LambdaParameter: return FormatLambdaParameter(context, (ConstantNode)value);

        case ValueKind.Coalesce: return FormatCoalesce(context, (CompositeValue)value);

        case ValueKind.Unquote: return FormatUnquote(context, (TypeOfExpression)value);

        case ValueKind.Identifier:
        case ValueKind.NewClass:
        case ValueKind.New:
        case ValueKind.GenericArguments:
        case ValueKind.Inherited:
        case ValueKind.Arguments: return FormatChain(context, (TypedExpression)value);

        case ValueKind.ChainedComparison: return FormatChainedComparison(context, (ConditionalExpression2)value);

        default: return Resources.COUnknown;
      }
    }

    private static String FormatUnquote(Element context, TypeOfExpression node) {
      if (node.Type != null)
        return "unquote<" + DisplayNames.GetDisplayTypeName(node.Type) + ">(" + Format(context, node.Expression) + ")";
      return "unquote(" + Format(context, node.Expression) + ")";
    }

    private static String FormatCoalesce(Element context, CompositeValue node) {
      var lResult = new StringBuilder();
      lResult.Append("coalesce(");
      for (var i = 0; i < node.Items.Count; i++) {
        if (i != 0)
          lResult.Append(", ");
        lResult.Append(Format(context, node.Items[i].Value));
      }
      lResult.Append(")");
      return lResult.ToString();
    }

    private static String FormatLambdaParameter(Element context, ConstantNode node) {
      // A negative Index stands for the implicit result. Any other value must index
      // Owner.MemberList.
      if (node.Index < 0)
        return "result";
      return node.Owner.MemberList[node.Index].Name;
    }

    /// <summary>
    /// Prints only the signature, with " begin end" standing in for the body. A parameter without a
    /// Type still prints "name: ".
    /// </summary>
    private static String FormatAnonymousMethod(Element context, TypeSymbol node) {
      var lResult = new StringBuilder();
      lResult.Append("method (");
      for (var i = 0; i < node.MemberList.Count; i++) {
        if (i != 0)
          lResult.Append("; ");
        lResult.Append(node.MemberList[i].Name);
        lResult.Append(": ");
        if (node.MemberList[i].Type != null)
          lResult.Append(DisplayNames.GetDisplayTypeName(node.MemberList[i].Type));
      }
      lResult.Append(")");
      if (node.MemberList.ReturnType != null) {
        lResult.Append(": ");
        lResult.Append(DisplayNames.GetDisplayTypeName(node.MemberList.ReturnType));
      }
      lResult.Append(" begin end");
      return lResult.ToString();
    }

    private static String FormatDereference(Element context, AddressOfExpression node) {
      return Format(context, node.Operand) + "^";
    }

    private static String FormatAddressOf(Element context, ConstNode node) {
      return "@" + Format(context, node.Operand);
    }

    private static String FormatElementAccess(Element context, AssignOpNode node) {
      return Format(context, node.Array) + "[" + Format(context, node.Index) + "]";
    }

    private static String FormatRange(Element context, BinaryExpression node) {
      return Format(context, node.Left) + " .. " + Format(context, node.Right);
    }

    private static String FormatChainedComparison(Element context, ConditionalExpression2 node) {
      return "(" + Format(context, node.Condition)
        + " " + Operators.OperatorSymbol(node.TrueType) + " " + Format(context, node.WhenTrue)
        + " " + Operators.OperatorSymbol(node.TrueType) + " " + Format(context, node.WhenFalse) + ")";
    }

    /// <summary>
    /// Walks the Next links from this node and builds one dotted chain. lNeedsDot decides whether
    /// an identifier gets a "." before it. "inherited " and "new " clear it, so "inherited Foo" has
    /// no dot. Identifiers, generic arguments and printed argument lists set it. Example:
    /// Expression a, then Identifier Foo, then Arguments (1) gives "a.Foo(1)".
    /// </summary>
    private static String FormatChain(Element context, TypedExpression node) {
      var lResult = new StringBuilder();
      var lNeedsDot = false;
      if (node.Expression != null) {
        lResult.Append(Format(context, node.Expression));
        lNeedsDot = true;
      }
      while (node != null) {
        switch (node.ValueKind) {
          case ValueKind.Inherited:
            lResult.Append("inherited ");
            lNeedsDot = false;
            break;
          case ValueKind.NewClass:
            lResult.Append("new class(...)");
            break;
          case ValueKind.New:
            lResult.Append("new ");
            lNeedsDot = false;
            break;
          case ValueKind.GenericArguments:
            lResult.Append("<");
            for (var i = 0; i < ((ArrayExpression2)node).Elements.Count; i++) {
              if (i != 0)
                lResult.Append(", ");
              lResult.Append(DisplayNames.GetDisplayTypeName((TypeRef)((ArrayExpression2)node).Elements[i]));
            }
            lResult.Append(">");
            lNeedsDot = true;
            break;
          case ValueKind.Identifier:
            if (lNeedsDot)
              lResult.Append(".");
            lResult.Append(((StringExpression)node).Text);
            lNeedsDot = true;
            break;
          case ValueKind.Arguments:
            // When Parameters is null, nothing is printed, not even "()", and lNeedsDot is left as
            // it was.
            if (((LambdaExpression)node).Parameters != null) {
              lResult.Append("(");
              for (var i = 0; i < ((LambdaExpression)node).Parameters.Count; i++) {
                if (i != 0)
                  lResult.Append(", ");
                lResult.Append(Format(context, ((LambdaExpression)node).Parameters[i].Value));
              }
              lResult.Append(")");
              lNeedsDot = true;
            }
            break;
          // Any kind outside the chain kinds makes the whole chain print as COUnknown, and the
          // text built so far is dropped.
          default:
            return Resources.COUnknown;
        }
        // The walk stops at the first Next that is not a TypedExpression, including null.
        node = node.Next as TypedExpression;
      }
      return lResult.ToString();
    }

    private static String FormatArrayLiteral(Element context, ArrayExpression node) {

      var lResult = "[";
      for (var i = 0; i < node.Count; i++) {
        if (i != 0)
          lResult += ", ";
        lResult += Format(context, node[i]);
      }
      return lResult + "]";
      
    }

    public static String FormatStringConstant(Element context, ExpressionWrapper node) {
      // A null or empty variable name falls back to COWithVariable.
      if (node.Variable != null && node.Variable.Name != null && node.Variable.Name != "")
        return node.Variable.Name;
      return Resources.COWithVariable;
    }

    public static String FormatLength(Element context, CastExpression node) {
      return "Length(" + Format(context, node.Operand) + ")";
    }

    public static String FormatBinary(Element context, BinaryNode node) {
      // Implicit operators print only the left operand. All other binaries are fully parenthesised
      // so nesting stays unambiguous, as in ((a + b) * c).
      if (node.Operator == BinaryOperator.Implicit)
        return Format(context, node.Left);
      return "(" + Format(context, node.Left) + " " + Operators.OperatorSymbol(node.Operator) + " " + Format(context, node.Right) + ")";
    }

    public static String FormatIn(Element context, MemberAccessExpression node) {
      return "(" + Format(context, node.Target) + " in " + Format(context, node.Member) + ")";
    }

    public static String FormatUnary(Element context, UnaryNode node) {
      switch (node.Operator) 
      {
        case UnaryOperator.Assigned:      return "assigned(" + Format(context, node.Operand) + ")";
        case UnaryOperator.Cast:
        // Cast and Conversion share the function-style form TypeName(x).
        case UnaryOperator.Conversion:    return DisplayNames.GetDisplayTypeName(node.Type) + "(" + Format(context, node.Operand) + ")";
        case UnaryOperator.Not:           return "not " + Format(context, node.Operand);
        case UnaryOperator.UnaryMinus: return "- " + Format(context, node.Operand);
        default                     : return Resources.COUnknown;
      }
    }

    public static String FormatLiteral(Element context, LiteralExpression node) {
      if (node.Value == null)
        return Resources.COUnknown;

      // This check runs before the Kind switch, so a value whose type index is 203 always prints
      // through Int64Value, whatever its Kind.
      if (node.Value.Type != null && node.Value.Type.Index == 203)
      {
        return node.Value.Int64Value.ToString();
      }
      
      switch (node.Value.Kind) {
        case 4  : return node.Value.ByteValue.ToString();
        case 3  : return node.Value.SByteValue.ToString();
        case 6  : return node.Value.UInt16Value.ToString();
        case 5  : return node.Value.Int16Value.ToString();
        case 8  : return node.Value.UInt32Value.ToString();
        case 7  : return node.Value.Int32Value.ToString();
        case 10 :
        case 16 : return node.Value.UInt64Value.ToString();
        case 9  :
        case 15 : return node.Value.Int64Value.ToString();
        // Number ToString uses the current culture, so the decimal separator of Single and Double
        // output follows it.
        case 11 : return node.Value.SingleValue.ToString();
        case 12 : return node.Value.DoubleValue.ToString();
        // Embedded single quotes are doubled, so it's prints as 'it''s'.
        case 13 : return "'" + node.Value.StringValue.Replace("'","''") + "'";
        case 2  : return "'" + node.Value.CharValue.ToString() + "'";
        case 1  : return node.Value.BooleanValue ? "true" : "false";
        default : return Resources.COUnknown;
      }
    }

    public static String FormatArrayCreation(Element context, ArrayAccessNode node) {
      var lResult = "new " + DisplayNames.GetDisplayTypeName(node.ElementType) + "[";
      // Dimensions are comma separated, as "new Integer[3, 4]".
      for (int i = 0; i < node.Dimensions.Count; i++) {
        lResult += Format(context, node.Dimensions[i].Value);
        if (i != node.Dimensions.Count - 1)
          lResult += ", ";
      }
      return lResult + "]";
    }

    public static String FormatMemberAccess(Element context, ParamRefNode node) {

      // Members accessed on self print without "self.", so self.Count prints as "Count".
      if (node.Instance.ValueKind == ValueKind.Self)
        return node.Member.Name;
       return Format(context, node.Instance)  + "."+ node.Member.Name  ;
    }

    public static String FormatConditional(Element context, ConditionalExpression node) {
      return "iif(" + Format(context, node.Condition) + "," + Format(context, node.WhenTrue) + "," + Format(context, node.WhenFalse) + ")";
    }

    /// <summary>
    /// Without a context, locals print by position, as "LocalVar2". Otherwise context.Method must
    /// be a MethodDefinition, and Index must be valid in its Locals.
    /// </summary>
    public static String FormatLocalVar(Element context, ConstantHandle node) {
      if (context == null)
      {
        return "LocalVar" + node.Index.ToString();
      }
      else
      {
        return ((MethodDefinition)context.Method).Locals[node.Index].Name;
      }
    }

    public static String FormatNil(Element context, LiteralNode node) {
      return "nil";
    }

    /// <summary>
    /// Without a context, parameters print by position, as "Param0". Otherwise Position must be
    /// valid in context.Method.Parameters.
    /// </summary>
    public static String FormatParamRef(Element context, ArgumentLoad node) {
      if (context == null)
      {
        return "Param" + node.Position.ToString();
      }
      else
      {
        return context.Method.Parameters[node.Position].Name;
      }
    }

    public static String FormatCall(Element context, CallNode node) {
      // When Expression is set, only that expression is printed and the call's own parts are
      // ignored.
      if (node.Expression != null)
        return Format(context, node.Expression);

       String lResult;

      var lIsPattern = false;
      switch (node.Kind) {
        case CallKind.Constructor: {
            // A constructor call with exactly two arguments whose second is a method reference is
            // printed as a delegate construction instead.
            if (node.Arguments.Count == 2 && node.Arguments[1].Value is MethodCallNode) {
              return FormatDelegateConstructor(context, node);
            } else {
              lResult = "new ";
              if (node.Method != null)
                lResult += DisplayNames.GetDisplayTypeName(node.Method.Owner);
              else if (node.InstanceType != null)
                lResult += DisplayNames.GetDisplayTypeName(node.InstanceType);
              else
                lResult += Format(context, node.Target);
            }
          }; break;

        default: {
            
            // For an extension call, the first argument is the receiver. It is printed before the
            // dot and skipped in the argument list below, giving "list.Where(x)" rather than an
            // owner-qualified call. With only that one argument, the result is "x.Foo()".
            if (node.Method != null && node.Kind == CallKind.Extension && node.Arguments.Count > 0){
                lIsPattern = true;
                lResult = Format(context,(node.Arguments[0].Value));
            } else if (node.Target != null) {
              lResult = Format(context, node.Target);
            } else {
              lResult = DisplayNames.GetDisplayTypeName(node.Method.Owner);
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
              // Accessor names drop everything up to and including the first underscore.
              // "get_Count" becomes "Count" and "add_Click" becomes "Click". A name without an
              // underscore is kept whole.
              if (lName.IndexOf('_') >= 0)
                lName = lName.Substring(lName.IndexOf('_') + 1);
            }
            lResult += lName;
          }; break;

      }

      // With no arguments, no brackets are printed at all, so a getter prints as "obj.Count" and a
      // plain call as "obj.Foo". Event calls print as "x.Click += handler" with no closing mark.
      // Property calls use [ ]; all others use ( ).
      if (node.Arguments.Count > 0)
      {
        switch (node.Kind) 
        {
          case CallKind.EventAdd: lResult += " += "; break;
          case CallKind.EventRemove: lResult += " -= "; break;
          case CallKind.PropertyGetter:
          case CallKind.PropertySetter:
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
    /// Argument 0 is the target instance and argument 1 the method. A null or nil target prints the
    /// method qualified by a type. That type is the method node's Type when set, otherwise the
    /// method's owner. Example: "new EventHandler(self.OnClick)".
    /// </summary>
    private static String FormatDelegateConstructor(Element context, CallNode node) {
      var lResult = "new ";
      if (node.Method != null)
        lResult += DisplayNames.GetDisplayTypeName(node.Method.Owner);
      else if (node.InstanceType != null)
        lResult += DisplayNames.GetDisplayTypeName(node.InstanceType);
      else
        lResult += Format(context,node.Target);

      lResult += "(";
      
      var lEventAccess = node.Arguments[1].Value as MethodCallNode;
      if (node.Arguments[0].Value != null && node.Arguments[0].Value.ValueKind != ValueKind.Nil) {
        lResult += Format(context,node.Arguments[0].Value) + ".";

        if (lEventAccess.Method != null)
          lResult += lEventAccess.Method.Name;
        else
          lResult += lEventAccess.MethodName;

      } else {
         if (lEventAccess.Method != null) {
          if (lEventAccess.Type != null ) {
            lResult += DisplayNames.GetDisplayTypeName(lEventAccess.Type);
          } else {
            lResult += DisplayNames.GetDisplayTypeName( lEventAccess.Method.Owner);
          }
          lResult += "." + lEventAccess.Method.Name;
        } else {
    
          lResult += DisplayNames.GetDisplayTypeName(lEventAccess.Type) + "." + lEventAccess.MethodName;
        }

      }
      lResult += ")";
      return lResult;
    }

    /// <summary>
    /// A resolved method prints through FormatMethod. An unresolved one prints only its name
    /// followed by "(...)".
    /// </summary>
    public static String FormatMethodRef(Element context, MethodCallNode node) {
      if (node.Method != null) {
        return "@"+DisplayNames.FormatMethod(node.Method);
      }

      return "@"+node.MethodName+"(...)";
    }
    public static String FormatSelf(Element context, NullExpression node) {
      return  "self";
    }
    public static String FormatStaticMember(Element context, FieldAccessExpression node) {
      // The field name is left unqualified when its owner is the context's OwnerType or the
      // declaring type of the context's method. Otherwise it is prefixed with the owner type name.
      if (context != null)
      {
        if (node.Field.Owner == context.OwnerType 
          || (context.Method != null &&  node.Field.Owner == context.Method.DeclaringType))
          return node.Field.Name;
      }
      return DisplayNames.GetDisplayTypeName(node.Field.Owner) + "." + node.Field.Name;
    }
    public static String FormatIndexed(Element context, ArgumentsNode node) {
      var lResult = Format(context, node.Target);
      // Each index gets its own brackets, as a[1][2], never a[1, 2].
      for (var i = 0; i < node.Count; i++)
        lResult += "[" + Format(context, node[i]) + "]";
      
      return lResult;
    }
    public static String FormatTypeName(Element context, LocalVariableExpression node) {
      return DisplayNames.GetDisplayTypeName(node.Type);
    }
    public static string FormatTypeOf(Element context, ParameterExpression node) {
      return "typeof(" + DisplayNames.GetDisplayTypeName(node.Type ) + ")";
    }
    public static string FormatMethodOf(Element context, CallExpression node) {
      return "methodOf(" + DisplayNames.FormatMethod(node.Callee,false) + ")";
    }

    private static string FormatConstructorOf(Element context, IndexExpression node) {
      return "constructorOf(" + DisplayNames.FormatMethod(node.Target,false) + ")";
    }
    private static string FormatFieldOf(Element context, AssignmentExpression node) {
      // The Target type is used when present; otherwise the field's own owner qualifies the name.
      return "fieldOf(" + DisplayNames.GetDisplayTypeName(node.Target != null ? node.Target : node.Value.Owner) + "." +node.Value.Name+")";
    }
  }
}
