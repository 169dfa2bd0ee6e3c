// The signature scan the method tip (MethodTipSession) shows: the provider's parameter hints for
// the call at the caret (009's GetParameterHints, its ParseTree.MethodSignature overloads) together with
// the call's bracketed argument list, whose children the tip walks to find the current parameter.
namespace App.Interop
{
    using System.Collections.Generic;
    using global::CodeCompletion;
    using SyntaxTree;

    /// <summary>
    /// The role a node plays in a signature's argument list: ntiType is the "(" that opens a
    /// call's arguments, ntiInherited the "[" that opens an index's; anything else is ntiNone.
    /// </summary>
    public enum ParserEntryType
    {
        ntiNone,
        ntiType,
        ntiInherited,
    }

    /// <summary>Where a node lies in the text (its start and code end) and the role it plays in an argument list.</summary>
    public struct NodeRange
    {
        public TextPosition Start;
        public TextPosition End;
        public ParserEntryType leType;

        /// <summary>The position lies in the node: at or after its start and before its end.</summary>
        public bool IsInside(int line, int column)
        {
            TextPosition position = new TextPosition(line, column);
            return position >= Start && position < End;
        }
    }

    /// <summary>One parameter of an overload: its name, its declaration ("name: Type") and its hint.</summary>
    public class ScanParameter
    {
        public ScanParameter(global::ParseTree.ParameterSignature parameter)
        {
            Name = parameter.Name;
            TypeName = parameter.Text;
            DisplayString = parameter.Hint;
        }

        public string Name { get; private set; }
        public string TypeName { get; private set; }
        public string DisplayString { get; private set; }
    }

    /// <summary>One overload: its caption, its result text (" : Type"), its hint and its parameters.</summary>
    public class ScanSignature
    {
        public ScanSignature(global::ParseTree.MethodSignature signature)
        {
            DisplayString = signature.Caption;
            ReturnType = signature.ResultText;
            Description = signature.Hint;
            Parameters = new List<ScanParameter>();
            foreach (global::ParseTree.ParameterSignature parameter in signature.Parameters)
                Parameters.Add(new ScanParameter(parameter));
        }

        public string DisplayString { get; private set; }
        public string ReturnType { get; private set; }
        public string Description { get; private set; }
        public List<ScanParameter> Parameters { get; private set; }
    }

    /// <summary>
    /// The overloads of the call at a position, the node holding its bracketed arguments
    /// (Parameters), whether they are in square brackets (IsSquared) and where the call starts
    /// (NameRange).
    /// </summary>
    public class ScanPosition
    {
        private readonly List<ScanSignature> signatures = new List<ScanSignature>();

        public global::ParseTree.SyntaxNode Parameters { get; set; }
        public bool IsSquared { get; set; }
        public TextPosition NameRange { get; set; }

        public int Count
        {
            get { return signatures.Count; }
        }

        public ScanSignature this[int index]
        {
            get { return signatures[index]; }
        }

        public void Add(ScanSignature signature)
        {
            signatures.Add(signature);
        }
    }

    public static class MethodTipScan
    {
        /// <summary>The "(" or "[" child of node that opens an argument list around the position, or null.</summary>
        private static global::ParseTree.SyntaxNode OpeningBracket(global::ParseTree.SyntaxNode node, TextPosition position)
        {
            foreach (global::ParseTree.SyntaxNode child in node.Children)
            {
                if (child.Range.leType != ParserEntryType.ntiNone && child.Range.Start < position)
                {
                    global::ParseTree.NodeList matches = ((global::ParseTree.IMatchingToken)child).Matches;
                    if (matches.Count == 0 || position <= (TextPosition)matches[0].GetStartPoint())
                        return child;
                }
            }
            return null;
        }

        extension(global::CodeCompletion.CodeCompletionProvider provider)
        {
            /// <summary>
            /// The signatures of the call at the position (GetParameterHints) and the innermost
            /// node around it whose bracketed arguments the position is in.
            /// </summary>
            public ScanPosition FindSignature(ItemKind document, TextPosition position)
            {
                ScanPosition result = new ScanPosition();
                global::ParseTree.CustomAttributeCollection hints = provider.GetParameterHints(document, position);
                if (hints != null)
                    foreach (global::ParseTree.MethodSignature signature in hints.GetSignatures())
                        result.Add(new ScanSignature(signature));
                global::ParseTree.SyntaxNode root = document.Root;
                global::ParseTree.SyntaxNode node = root == null ? null : root.Find(position, true);
                for (; node != null; node = node.Parent)
                {
                    global::ParseTree.SyntaxNode bracket = OpeningBracket(node, position);
                    if (bracket != null)
                    {
                        result.Parameters = node;
                        result.IsSquared = bracket.Range.leType == ParserEntryType.ntiInherited;
                        result.NameRange = node.GetStartPoint();
                        break;
                    }
                }
                if (result.Parameters == null)
                    result.NameRange = hints != null ? (TextPosition)hints.StartPoint : position;
                return result;
            }
        }

        extension(global::ParseTree.MessageCode)
        {
            /// <summary>The kind of the "(" and ")" tokens of a call (ParenthesisNode).</summary>
            public static global::ParseTree.MessageCode ntType { get { return global::ParseTree.MessageCode.ParenthesisNode; } }

            /// <summary>The kind of the "[" and "]" tokens of an index (BracketNode).</summary>
            public static global::ParseTree.MessageCode ntInherited { get { return global::ParseTree.MessageCode.BracketNode; } }
        }

        extension(global::ParseTree.SyntaxNode node)
        {
            /// <summary>
            /// Where the node lies, and for an opening "(" or "[" (one whose match follows it) the
            /// role it plays: ntiType or ntiInherited.
            /// </summary>
            public NodeRange Range
            {
                get
                {
                    NodeRange range = new NodeRange();
                    range.Start = node.GetStartPoint();
                    range.End = node.GetEndPoint(true);
                    global::ParseTree.IMatchingToken paired = node as global::ParseTree.IMatchingToken;
                    if (paired != null && (node is global::ParseTree.ParenthesisNode || node is global::ParseTree.BracketNode)
                        && (paired.Matches.Count == 0 || range.Start < (TextPosition)paired.Matches[0].GetStartPoint()))
                        range.leType = node is global::ParseTree.BracketNode ? ParserEntryType.ntiInherited : ParserEntryType.ntiType;
                    return range;
                }
            }
        }
    }
}
