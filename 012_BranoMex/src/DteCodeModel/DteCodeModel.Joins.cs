// The DTE code elements' names for what the model holds (CodeEventElement, CodeVariableElement, PropertyCodeElement).
namespace DteCodeModel
{
    public static class DteCodeModelJoins
    {
        extension(CoreModel.IEvent @event)
        {
            /// <summary>The event's remove accessor (SetMethod, as the hub's Remover reads it).</summary>
            public CoreModel.MethodSymbol RemoveMethod { get { return @event.SetMethod; } }
        }

        extension(CoreModel.IProperty property)
        {
            /// <summary>The property's read accessor (ReadMethod).</summary>
            public CoreModel.MethodSymbol Getter { get { return property.ReadMethod; } }

            /// <summary>The property's write accessor (ImplementedAccessor, the hub's WriteMethod).</summary>
            public CoreModel.MethodSymbol Setter { get { return property.ImplementedAccessor; } }
        }

        extension(CoreModel.FieldSymbol symbol)
        {
            /// <summary>Whether the field is a constant (a ConstantSymbol).</summary>
            public bool Constant { get { return symbol is CoreModel.ConstantSymbol; } }
        }
    }
}
