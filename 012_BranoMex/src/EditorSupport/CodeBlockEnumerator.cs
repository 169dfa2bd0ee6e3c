/*
 * Flattens the directive blocks of a parsed compilation unit into a list of TextSpanAndCookie
 * entries and serves them through the IVsEnumCodeBlocks cursor methods. The public constructor
 * walks the tree once. Next, Skip and Reset move a single position index. Clone returns a new
 * enumerator over the same list object, starting at position zero.
 */
namespace EditorSupport {
    using System;
    using System.Collections.Generic;
    using Microsoft.VisualStudio;
    using Microsoft.VisualStudio.TextManager.Interop;
    
    public class CodeBlockEnumerator : IVsEnumCodeBlocks {
        private System.Collections.Generic.List<Microsoft.VisualStudio.TextManager.Interop.TextSpanAndCookie> blocks = new System.Collections.Generic.List<Microsoft.VisualStudio.TextManager.Interop.TextSpanAndCookie>();
        private int position = 0;

        private Microsoft.VisualStudio.TextManager.Interop.TextSpanAndCookie





                GetBlock(int index) {
            return blocks[index];
        }

        /// <summary>
        /// Recurses into every child except a qualifying DirectiveBlock, whose own subtree is not
        /// searched further. Only DirectiveBlock nodes whose token kind is Directive produce
        /// entries.
        /// </summary>
        private void CollectBlocks(global::ParseTree.SyntaxNode node) {
            Microsoft.VisualStudio.TextManager.Interop.TextSpanAndCookie block;
            // One struct variable is reused across iterations; List.Add stores a copy, so each
            // entry keeps its own values.
            TextSpanAndCookie empty = default(TextSpanAndCookie);
            block = empty;

            if ((node != null)) {
                foreach (global::ParseTree.SyntaxNode child in node) {
                    if (((child is global::ParseTree.DirectiveBlock) && ((((global::ParseTree.DirectiveBlock)(child)).Token.Kind == Tokens.TokenKind.Directive)))) {
                        global::ParseTree.DirectiveBlock token = ((global::ParseTree.DirectiveBlock)(child));
                        // The banner is split at its first space and the part before it becomes
                        // the cookie; for example, banner "7 main" gives cookie 7. A non-numeric
                        // prefix throws, which ends the walk in the constructor's catch and keeps
                        // the blocks found so far.
                        string[] parts = ((global::ParseTree.SyntaxNode)(token)).Banner.Split(new char[] {
                                    ' '}, 2);
                        block.ulHTMLCookie = uint.Parse(parts[0]);

                        ((global::ParseTree.SyntaxNode)(token)).StartPoint(out block.CodeSpan.iStartLine, out block.CodeSpan.iStartIndex);
                        // The end of the span is the start position of the directive token's
                        // EndNode.
                        global::ParseTree.SyntaxNode blockEnd = ((global::ParseTree.DirectiveToken)(((global::ParseTree.SyntaxNode)(token)).Token)).EndNode;
                        blockEnd.StartPoint(out block.CodeSpan.iEndLine, out block.CodeSpan.iEndIndex);
                        block.CodeSpan.iStartLine = (block.CodeSpan.iStartLine + 1);
                        block.CodeSpan.iStartIndex = 0;

                        blocks.Add(block);
                    } else
                        CollectBlocks(child);
                }
            }
        }

        private CodeBlockEnumerator
            (List<TextSpanAndCookie> source) {
            blocks = source;
        }

        public CodeBlockEnumerator
            (ParseTree.CompilationUnit root) {
            blocks = new System.Collections.Generic.List<Microsoft.VisualStudio.TextManager.Interop.TextSpanAndCookie>();
            position = 0;
            // Any exception during the walk is swallowed, leaving a partial or empty list.
            try {
                CollectBlocks(root);
            } catch (System.Exception) {
            }
        }

        /// <summary>
        /// The private constructor takes the list without copying it, so the clone shares its
        /// entries but not the cursor.
        /// </summary>
        public int Clone(out IVsEnumCodeBlocks clone) {
            clone = new CodeBlockEnumerator(blocks);
            return VSConstants.S_OK;
        }

        /// <summary>
        /// Copies up to count blocks into result, starting at the cursor. It returns 1 as soon as
        /// the list runs out, with fetched holding the number copied. For example, with 3 blocks,
        /// position 2 and count 4, one block is copied, fetched is 1 and the result is 1. An
        /// exception, such as a result array shorter than count, yields S_OK with fetched as far as
        /// it got.
        /// </summary>
        public int Next
            (uint count, Microsoft.VisualStudio.TextManager.Interop.TextSpanAndCookie[] result, out uint fetched) {
            fetched = 0;
            try {
                for (int index = 0; (index < count); index = (index + 1)) {
                    if ((position >= blocks.Count)) {
                        return 1;
                    }

                    result[index] = blocks[position];
                    position = (position + 1);

                    fetched = (fetched + 1);
                }

                return VSConstants.S_OK;
            } catch (System.Exception) {
            }

            return VSConstants.S_OK;
        }

        public int Reset() {
            position = 0;
            return VSConstants.S_OK;
        }

        /// <summary>
        /// Moves the cursor even past the end. It returns 1 when the new position reaches or passes
        /// the count; for example, 5 blocks, position 3 and Skip(2) give position 5 and a result of
        /// 1.
        /// </summary>
        public int Skip(uint count) {
            position = (position + ((int)(count)));
            if ((position >= blocks.Count))
                return 1;

            return 0;
        }

        /// <summary>
        /// The indexer reads by absolute index and ignores the cursor.
        /// </summary>
        public Microsoft.VisualStudio.TextManager.Interop.TextSpanAndCookie this[int index] {
            get {
                return GetBlock(index);
            }
        }

        public int Count {
            get {
                return blocks.Count;
            }
        }
    }
}
