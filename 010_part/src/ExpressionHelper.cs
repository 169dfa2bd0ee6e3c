using BranoMex.Prirara.Cirrus;
using BranoMex.Prirara;
using ڄ;
using ᅂ;
using CodeModel;
using Metadata;

public abstract class ExpressionHelper
{
    private ExpressionHelper()
    {
    }

    /// <summary>
    /// Builds a constructor call on the given type with the arguments in order as positional
    /// parameters, and returns null when binding fails.
    /// </summary>
    public static ExpressionNode BuildCallExpression(ScopeContext context, TypeReference type, params ExpressionNode[] arguments)
    {
        CallNode call = new CallNode()
        {
            Self = new LocalVariableExpression((SourceLocation)null, type),
            OwnerType = type,
            Kind = CallKind.Constructor
        };
        // A null argument array binds as a call with no arguments.
        if (arguments != null) {
            for (int i = 0; i < arguments.Length; i++) {
                call.Arguments.Add(arguments[i], (TypeReference)null, ParameterMode.Positional);
            }
        }
        if (!CallBinder.Bind(context.Host, context, call))
        {
            return null;
        }
        return call;
    }

    /// <summary>
    /// An anonymous method cast to type: converted as a value passed where type is wanted
    /// (CompilerProject.CoerceExpression, which binds it to the delegate's Invoke). False after a
    /// reported error.
    /// </summary>
    public static bool ConvertAnonymousMethod(CompilerProject project, ScopeContext scope, TypeReference type, ref ExpressionNode expression)
    {
        return project.CoerceExpression(scope, type, ref expression);
    }

    /// <summary>
    /// A binary expression typed by hand (no operator method bound) gets its result type: a
    /// comparison, membership or type test is Boolean, as is a comparison folded into a constant;
    /// the arithmetic operators keep the operand type they were given.
    /// </summary>
    public static void FinishBinaryExpression(CompilerProject project, ScopeContext scope, ref ExpressionNode expression)
    {
        BinaryNode binary = expression as BinaryNode;
        if (binary == null && expression is ConstantInitializer)
            binary = ((ConstantInitializer)expression).Expression as BinaryNode;
        if (binary == null || !IsBooleanOperator(binary.Operator))
            return;
        if (expression is ConstantInitializer)
            ((ConstantInitializer)expression).Value.DeclaredType = project.CharType;
        else
            binary.Type = project.CharType;
    }

    private static bool IsBooleanOperator(OperatorKind op)
    {
        return (op >= OperatorKind.Equal && op <= OperatorKind.IsNot) || op == OperatorKind.NotIn;
    }
}
