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
}
