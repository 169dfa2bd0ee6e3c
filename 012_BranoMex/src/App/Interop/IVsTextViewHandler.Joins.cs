// The names the view filter (IVsTextViewHandler) reads on 009's code model: a document's parse
// state (ParseTree.ConstantKind; Parsed = no parse pending), a node that pairs with others (a bracket:
// ParseTree.IMatchingToken, its Matches and MatchKind).
global using ParseState = ParseTree.ConstantKind;
global using PairedNode = ParseTree.IMatchingToken;

namespace App.Interop
{
    public static class ViewFilterCodeModelNames
    {
        extension(global::ParseTree.IMatchingToken paired)
        {
            /// <summary>The nodes that pair with this one (Matches).</summary>
            public global::ParseTree.NodeList Pairs { get { return paired.Matches; } }

            /// <summary>What pairs (MatchKind: Value1, a bracket, is PairKind.Brace; Value0 none).</summary>
            public global::SyntaxTree.PairKind Kind { get { return (global::SyntaxTree.PairKind)(int)paired.MatchKind; } }
        }
    }
}
