// The names the view filter (IVsTextViewHandler) reads on 009's code model: a document's parse
// state (b.ConstantKind; Parsed = no parse pending), a node that pairs with others (a bracket:
// b.IMatchingToken, its Matches and MatchKind).
global using ParseState = b.ConstantKind;
global using PairedNode = b.IMatchingToken;

namespace App.Interop
{
    public static class ViewFilterCodeModelNames
    {
        extension(global::b.IMatchingToken paired)
        {
            /// <summary>The nodes that pair with this one (Matches).</summary>
            public global::b.NodeList Pairs { get { return paired.Matches; } }

            /// <summary>What pairs (MatchKind: Value1, a bracket, is PairKind.Brace; Value0 none).</summary>
            public global::SyntaxTree.PairKind Kind { get { return (global::SyntaxTree.PairKind)(int)paired.MatchKind; } }
        }
    }
}
