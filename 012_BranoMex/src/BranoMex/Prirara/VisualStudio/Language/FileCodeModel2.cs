/*
 * Lists the members of a file's implementation block as automation code elements.
 * ImplementationCodeElement, named "implementation", gives a new CodeElementCollection over its
 * block on each read of Children. The collection keeps only the block's ClassMemberNode items and
 * hands each out as a NamedCodeElement of kind function. It registers each new element in the
 * model's ElementMap, so later lookups of the same node return the same object. A NamedCodeElement
 * takes its name and its start and end points from its syntax node.
 */
using System.Collections.Generic;
using EnvDTE;
using SyntaxTree;

namespace BranoMex.Prirara.VisualStudio.Language
{
    class ImplementationCodeElement : CodeElementItem
    {
        private readonly MarkerListHolder mCodeElement;

        public ImplementationCodeElement(CodeModelBase fileCodeModel, object parent, MarkerListHolder comment)
            : base(fileCodeModel, parent)
        {
            mCodeElement = comment;
        }

        CodeElements CreateImportsChildren()
        {
            return new CodeElementCollection(Model, this, mCodeElement);
        }
        #region CodeElement

        protected override TextPoint GetEndPoint()
        {
            TextPoint result = default(TextPoint);
            return result;
        }

        protected override TextPoint GetStartPoint()
        {
            TextPoint result = default(TextPoint);
            return result;
        }

        protected override string GetName()
        {
            return "implementation";
        }

        protected override void SetName(string value)
        {
        }

        #endregion

        #region EnvDTE.CodeElement

        /// <summary>
        /// Rebuilt on every read, so it reflects the block as it is at that moment.
        /// </summary>
        public override CodeElements Children
        {
            get
            {
                return CreateImportsChildren();
            }
        }

        public override vsCMElement Kind
        {
            get { return vsCMElement.vsCMElementOther; }
        }

        #endregion
    }

    class CodeElementCollection : CodeElementsBase
    {
        private readonly MarkerListHolder issues;
        private readonly List<ClassMemberNode> elements;

        /// <summary>
        /// A null holder gives an empty collection. Otherwise the holder is enumerated as a
        /// SyntaxNode and only ClassMemberNode items are kept, in order. For example, items A (a
        /// member), B (not a member) and C (a member) give Count 2, with index 0 for A and index 1
        /// for C.
        /// </summary>
        public CodeElementCollection(CodeModelBase fileCodeModel, object parent, MarkerListHolder elementCol)
            : base(fileCodeModel, parent)
        {
            elements = new List<ClassMemberNode>();
            issues = elementCol;
            if (issues != null)
            {
                foreach (SyntaxNode element in (SyntaxNode)issues)
                {
                    SyntaxNode node = element;
                    if (!(node is ClassMemberNode))
                        continue;
                    elements.Add((ClassMemberNode)node);
                }
            }
        }

        #region CodeElementsBase

        /// <summary>
        /// The index is zero-based and counts only the kept members; the List throws for an index
        /// out of range. A newly created element gets this collection's Parent as its parent, not
        /// the collection itself.
        /// </summary>
        protected override EnvDTE.CodeElement GetItem(int index)
        {
            EnvDTE.CodeElement result;
            ClassMemberNode node = elements[index];

            result = Model.GetElement<EnvDTE.CodeElement>(node);
            if (result == null)
            {
                result = new NamedCodeElement(Model, this.Parent, node);
                Model.ElementMap[node] = (CodeModelObject)result;
            }

            return result;
        }

        public override int Count
        {
            get { return elements.Count; }
        }
        #endregion
    }

    class NamedCodeElement : CodeElementItem
    {
        private readonly ClassMemberNode mCodeElement;

        public NamedCodeElement(CodeModelBase fileCodeModel, object parent, ClassMemberNode data)
            : base(fileCodeModel, parent)
        {
            mCodeElement = data;
        }

        #region CodeElement
        protected override TextPoint GetEndPoint()
        {
            return ToTextPoint(mCodeElement.GetEndPoint(true));
        }

        protected override TextPoint GetStartPoint()
        {
            return ToTextPoint(mCodeElement.GetStartPoint());
        }

        /// <summary>
        /// Returns the method's name as its header writes it ("TOrder.Add"), or its kind when the
        /// header has no name (such as "constructor").
        /// </summary>
        protected override string GetName()
        {
            return mCodeElement.GetName();
        }

        protected override void SetName(string value)
        {
        }


        #endregion

        #region EnvDTE.CodeElement

        /// <summary>
        /// Every kept member is reported as a function, whatever kind of member its node is.
        /// </summary>
        public override vsCMElement Kind
        {
            get { return vsCMElement.vsCMElementFunction; }
        }

        #endregion
    }
}
