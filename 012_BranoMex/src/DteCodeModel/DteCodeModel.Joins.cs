// The DTE code elements' names for what the model holds (CodeEventElement, CodeVariableElement, PropertyCodeElement).
namespace DteCodeModel
{
    public static class DteCodeModelJoins
    {
        extension(ڄ.IEvent @event)
        {
            /// <summary>The event's remove accessor (SetMethod, as the hub's Remover reads it).</summary>
            public ڄ.MethodSymbol RemoveMethod { get { return @event.SetMethod; } }
        }

        extension(ڄ.IProperty property)
        {
            /// <summary>The property's read accessor (ReadMethod).</summary>
            public ڄ.MethodSymbol Getter { get { return property.ReadMethod; } }

            /// <summary>The property's write accessor (ImplementedAccessor, the hub's WriteMethod).</summary>
            public ڄ.MethodSymbol Setter { get { return property.ImplementedAccessor; } }
        }

        extension(ڄ.FieldSymbol symbol)
        {
            /// <summary>Whether the field is a constant (a ConstantSymbol).</summary>
            public bool Constant { get { return symbol is ڄ.ConstantSymbol; } }
        }
    }
}
