namespace FrontEnd {
    // CompilerProject's members under the names TypeSynthesizer and the resolvers call them by.
    public partial class CompilerProject {
        /// <summary>The same as CreateMethod: a new method of owner with the given names, kind, static flag and access.</summary>
        internal static CoreModel.MethodDefinition AddMethod(CoreModel.ClassSymbol owner, string name, string upperName, CoreModel.MethodKind2 kind, bool isStatic, CoreModel.AccessLevel visibility) {
            return CreateMethod(owner, name, upperName, kind, isStatic, visibility);
        }
    
        /// <summary>
        /// A new unit's own list of conditional symbols for its engine (Session); InitializeScope
        /// clears it and fills it from Defines when the source is added. (UserDefines holds the
        /// default namespaces, AddDefines' list, which each unit adds to its uses.)
        /// </summary>
        internal System.Collections.Generic.List<string> Conditionals {
            get { return new System.Collections.Generic.List<string>(); }
        }

        /// <summary>The routine assert calls (GetEntryMethod: AssertClassName.AssertMethodName).</summary>
        internal CoreModel.MethodSymbol GetAssertMethod() {
            return GetEntryMethod();
        }

        /// <summary>
        /// coalesce(a, b, ...): each operand resolved in order, then checked as one initializer
        /// (ValidateInitializerItems), as the aspect side's coalesce does.
        /// </summary>
        internal bool ResolveCoalesce(ScopeContext scope, CoreModel.CompositeValue coalesce) {
            for (int i = 0; i < coalesce.Items.Count; i++) {
                if (!CallBinder.ResolveExpression(this, scope, coalesce.Items[i].Value))
                    return false;
            }
            return ValidateInitializerItems(scope, coalesce);
        }
    }
}

namespace AspectBinding {
    /// <summary>
    /// An anonymous method passed where a Cirrus StatementDelegate is wanted (CompilerProject's
    /// argument check; it already holds no parameters and no result): bound like any anonymous
    /// method to that delegate type (ExpressionResolver.ResolveCall).
    /// </summary>
    internal static class sn {
        internal static CoreModel.ExpressionNode fty(FrontEnd.CompilerProject project, ScopeContext scope, CodeModel.TypeSymbol anonymousMethod, bool quoted) {
            return global::ExpressionResolver.ResolveCall(project, scope, project.StatementDelegateType, anonymousMethod, null, null);
        }
    }
}
