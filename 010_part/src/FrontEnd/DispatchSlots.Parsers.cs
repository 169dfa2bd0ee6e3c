namespace FrontEnd
{
    /// <summary>
    /// The async adapter's methods under the names ExpressionParser2 tests a call against: the
    /// two ExecuteAsync forms that take the wait flag as their second argument (the generic one
    /// and the plain one), whose constant flag must stay a run-time value.
    /// </summary>
    internal static class DispatchSlotsParsers
    {
        extension(DispatchSlots slots)
        {
            /// <summary>ExecuteAsync&lt;T&gt;(future, wait) (TertiarySlot).</summary>
            public CoreModel.MethodSymbol WaitMethod { get { return slots.TertiarySlot; } }

            /// <summary>ExecuteAsync(action, wait) (SenarySlot).</summary>
            public CoreModel.MethodSymbol WaitAnyMethod { get { return slots.SenarySlot; } }
        }
    }
}
