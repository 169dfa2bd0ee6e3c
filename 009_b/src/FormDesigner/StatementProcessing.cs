namespace FormDesigner
{
    using System.CodeDom;
    using ParseTree;
    using CodeModel;

    /// <summary>
    /// The form designer's view of the class it writes back to (FirstPassViewSetUpdater): the
    /// parsed unit, the designer's class info (whose finders give a field's and a method's nodes)
    /// and what the current pass found about the method it updates.
    /// </summary>
    internal class StatementProcessing
    {
        /// <summary>The method's statement already in the class, whose signature is rebound.</summary>
        internal SyntaxNode mMethodInClassStatement;
        /// <summary>The CodeDom method that statement belongs to.</summary>
        internal CodeMemberMethod mMethodInClassStatementParent;
        /// <summary>The conditional block around the method, when it has one.</summary>
        internal SyntaxNode mIfdefAroundMethod;
        private readonly DesignerClassInfo mClassInfo;

        internal StatementProcessing(DesignerClassInfo aClassInfo)
        {
            mClassInfo = aClassInfo;
        }

        /// <summary>The unit the class stands in.</summary>
        internal SyntaxNode ParsedUnit
        {
            get { return mClassInfo.ClassScope == null ? null : mClassInfo.ClassScope.Root; }
        }

        internal FieldNode GetIfdefEntryForField(string aName)
        {
            return mClassInfo.FindField(aName);
        }

        internal MethodHeaderNode GetStatementParentFrom(CodeMemberMethod aMethod)
        {
            return mClassInfo.FindMethodHeader(aMethod);
        }
    }

    internal static class DesignerNodeNames
    {
        extension(SyntaxNode node)
        {
            /// <summary>Whether one of the node's children is a conditional directive of the kind.</summary>
            internal bool ChildExistsOfType(ElementKind kind)
            {
                for (int i = 0; i < node.ChildCount; i++)
                {
                    var block = node[i] as DirectiveBlock;
                    if (block != null && block.Kind == kind)
                        return true;
                }
                return false;
            }
        }

        extension(SourcePosition position)
        {
            /// <summary>The first line of the node a builder added (IUnitBuilder.AddDeclarationInt).</summary>
            internal int GetNodeStartLine
            {
                get { return position.Line; }
            }

            /// <summary>The last line of that node.</summary>
            internal int GetNodeEndLine
            {
                get { return position.EndLine; }
            }
        }
    }
}
