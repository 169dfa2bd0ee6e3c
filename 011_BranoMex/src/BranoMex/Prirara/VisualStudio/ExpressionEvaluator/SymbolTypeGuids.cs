/*
 * GUID constants naming which kind of symbols to list; DebugTypeObject.EnumChildren compares its
 * refiid against them to choose parameters, locals, the this pointer or a combination.
 */
using System;
using Microsoft.VisualStudio.Debugger.Interop;

namespace BranoMex.Prirara.VisualStudio.ExpressionEvaluator
{
    internal class SymbolTypeGuids
    {
        internal static Guid SymbolType_Variable = new Guid("B200F725-E725-4C53-B36A-1EC27AEF12EF");
        internal static Guid SymbolType_VariableWithFrameFallback = new Guid("196DB21F-5F22-45A9-B5A3-32CDDB30DB06");
        internal static Guid SymbolType_Parameter = new Guid("804BCCEA-0475-4AE7-8A46-1862688AB863");
        /// <summary>
        /// KnownProperties selects the combined list of this, parameters and locals, headed by the
        /// current exception when there is one.
        /// </summary>
        internal static Guid SymbolType_KnownProperties = new Guid("E74721BB-10C0-40F5-807F-920D37F95419");
        internal static Guid SymbolType_AllKnownProperties = new Guid("939729a8-4cb0-4647-9831-7ff465240d5f");
        internal static Guid StaticMembers = new Guid("223ae797-bd09-4f28-8241-2763bdc5f713");
        internal static Guid SymbolType_ThisPointer = new Guid("ADD901FD-BFC9-48B2-B0C7-68B459539D7A");
    }
}
