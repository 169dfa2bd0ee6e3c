// The state the outlining (HiddenRegionBuilder) reads on a node's child list: 009's code model
// keeps no state on the list itself, so it is the owner's parse state (ParseState, ParseTree.ConstantKind):
// Value1 when the owner carries messages (HasNotification: it did not parse cleanly), else Parsed (Value0).
namespace App.Interop
{
    using System.Collections.Generic;

    public static class HiddenRegionChildListNames
    {
        /// <summary>The parse state of the node that owns the list (its first node's parent).</summary>
        public static ParseState GetState(this IList<global::ParseTree.SyntaxNode> children)
        {
            global::ParseTree.SyntaxNode owner = children.Count > 0 ? children[0].Parent : null;
            if (owner != null && owner.HasNotification)
                return ParseState.Value1;
            return ParseState.Parsed;
        }
    }
}
