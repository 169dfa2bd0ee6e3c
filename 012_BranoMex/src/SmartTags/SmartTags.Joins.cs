// The names the smart tags (ImplementInterfaceAction, ImplementAbstractAction,
// AddParentConstraintAction) read the code model by: an ancestor reference of a class declaration
// (TypeRefNode = ParseTree.IReturnReference), the document's type loader (mScopeLoader), the declaration's
// ancestor list (Ancestors.Items.get_Entry(i)).
global using TypeRefNode = ParseTree.IReturnReference;

namespace SmartTags
{
    using System.Collections.Generic;

    /// <summary>Loads the types a class declaration's ancestor references name, through the document's completion provider.</summary>
    public sealed class ScopeLoader
    {
        private readonly ParseTree.CodeDocument document;

        public ScopeLoader(ParseTree.CodeDocument document)
        {
            this.document = document;
        }

        /// <summary>The type the reference names; ByRefParamException when the provider finds none (the smart tags then skip that ancestor).</summary>
        public CoreModel.TypeReference LoadExpectation(ParseTree.IReturnReference reference)
        {
            CoreModel.TypeReference type = reference == null || document.Host == null ? null : document.Host.FindType(null, null, document, reference.Name);
            if (type == null)
                throw new ByRefParamException(reference == null ? "" : reference.GetString(false));
            return type;
        }
    }

    /// <summary>An ancestor reference that names no type the loader finds.</summary>
    public class ByRefParamException : System.Exception
    {
        public ByRefParamException(string reference) : base(reference)
        {
        }
    }

    public static class SmartTagJoins
    {
        extension(ParseTree.CodeDocument document)
        {
            /// <summary>A loader of the types the document's declarations name.</summary>
            public ScopeLoader mScopeLoader { get { return new ScopeLoader(document); } }
        }

        extension(List<ParseTree.IReturnReference> ancestors)
        {
            /// <summary>The ancestor references themselves (the list).</summary>
            public List<ParseTree.IReturnReference> Items { get { return ancestors; } }
        }

        /// <summary>The ancestor reference at index.</summary>
        public static ParseTree.IReturnReference get_Entry(this List<ParseTree.IReturnReference> ancestors, int index)
        {
            return ancestors[index];
        }

        extension(CoreModel.TypeReference type)
        {
            /// <summary>Whether the type has abstract members a class deriving from it could implement.</summary>
            public bool HasImplementableParentMembers
            {
                get
                {
                    CoreModel.MethodList methods = new CoreModel.MethodList();
                    type.GetAbstractMethods(methods);
                    return methods.Count > 0;
                }
            }
        }
    }
}
