using BranoMex.Prirara.Cirrus;
using BranoMex.Prirara;
using CoreModel;
using FrontEnd;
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
    /// Turns an anonymous method cast to a delegate type into the delegate it stands for (the
    /// rewritten closure, as an anonymous method passed for a delegate parameter becomes);
    /// false after an error.
    /// </summary>
    public static bool ConvertAnonymousMethod(CompilerProject project, ScopeContext scope, TypeReference delegateType, ref ExpressionNode expression)
    {
        ExpressionNode converted = ExpressionResolver.ResolveCall(project, scope, delegateType, (TypeSymbol)expression, null, null);
        if (converted == null)
            return false;
        expression = converted;
        return true;
    }

    /// <summary>
    /// Checks the value a binary operation became (the typed node, its folded constant or the
    /// conditional an and/or turned into), as the other rewritten operations are checked.
    /// </summary>
    public static bool FinishBinaryExpression(CompilerProject project, ScopeContext scope, ref ExpressionNode expression)
    {
        return CallBinder.Check(project, scope, expression);
    }
}
