// The designer's finder of a method's implementation is named MethodLocator (DesignerClassInfo)
// and MethodMatcher (FirstPassViewSetUpdater): one class.
global using MethodMatcher = ParseTree.MethodLocator;

namespace ParseTree
{
    /// <summary>
    /// Finds the implementation of a method declared in a class: the method body in the unit of
    /// the node given (a class or the parsed unit) whose header matches the declaration's.
    /// </summary>
    public static class MethodLocator
    {
        public static MethodDeclaration FindMatchingMethod(SyntaxNode scope, MethodHeaderNode header, CodeCompletion.CodeCompletionProvider provider)
        {
            MethodNode declaration = header == null ? null : header.Parent as MethodNode;
            CompilationUnit unit = scope == null ? null : (scope as CompilationUnit ?? scope.Root);
            if (declaration == null || unit == null)
                return null;
            return unit.FindImplementation(declaration, provider);
        }
    }

    public static class DeclarationSectionNames
    {
        extension(DeclarationSection section)
        {
            /// <summary>The section's type sections (UsesClauses), whose declarations the designer searches for its class.</summary>
            public System.Collections.Generic.List<TypeSection> Declarations
            {
                get { return section.UsesClauses; }
            }
        }
    }

    public static class UnitBuilderNames
    {
        extension(IUnitBuilder builder)
        {
            /// <summary>Takes a node out of the unit's text (Remove), as the form designer deletes a method's header and body.</summary>
            public void RemoveNode(SyntaxNode node)
            {
                builder.Remove(node);
            }
        }
    }
}
