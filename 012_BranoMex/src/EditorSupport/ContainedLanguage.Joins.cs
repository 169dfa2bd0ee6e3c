namespace EditorSupport
{
    using System;
    using System.Text;

    /// <summary>
    /// What ContainedLanguage's event-handler support (IVsContainedLanguageCodeSupport) reads
    /// on the provider (a handler's editor position, the compatible handlers, a delegate's parameter list as
    /// a handler declares it) and on the parsed unit (the type declared under a name).
    /// </summary>
    public static class ContainedLanguageJoins
    {
        extension(CodeCompletion.CodeCompletionProvider provider)
        {
            /// <summary>Where the handler methodName of className for the event is (FindEventHandler), as an editor position.</summary>
            public bool FindEventHandlerPosition(string className, string typeName, string eventName, string methodName, out global::SyntaxTree.TextPosition position)
            {
                ParseTree.SourcePosition found;
                bool result = provider.FindEventHandler(className, typeName, eventName, methodName, out found);
                position = found;
                return result;
            }

            /// <summary>
            /// The names of className's methods that can handle the event: each method name the
            /// type holds (once) that FindEventHandler accepts as a handler of the event's delegate.
            /// </summary>
            public string[] GetCompatibleHandlers(string className, string typeName, string eventName)
            {
                System.Collections.Generic.List<string> handlers = new System.Collections.Generic.List<string>();
                CoreModel.TypeReference classType = provider.FindType(CoreModel.StringHelper.Clean(className));
                if (classType == null)
                    return handlers.ToArray();
                CoreModel.MemberEntry[] entries = null;
                classType.GetMembers(ref entries);
                if (entries == null)
                    return handlers.ToArray();
                foreach (CoreModel.MemberEntry entry in entries)
                {
                    CoreModel.MethodSymbol method = entry.Symbol as CoreModel.MethodSymbol;
                    if (method == null || method.IsConstructor || handlers.Contains(method.Name))
                        continue;
                    ParseTree.SourcePosition position;
                    if (provider.FindEventHandler(className, typeName, eventName, method.Name, out position))
                        handlers.Add(method.Name);
                }
                return handlers.ToArray();
            }

            /// <summary>
            /// The delegate's Invoke parameters as a handler method declares them, e.g.
            /// "(sender: System.Object; e: System.EventArgs)"; empty for no delegate or no parameters.
            /// </summary>
            public string GetHandlerParameterList(CoreModel.TypeReference delegateType)
            {
                if (delegateType == null)
                    return "";
                CoreModel.MethodList invokes = new CoreModel.MethodList();
                delegateType.GetMethods(CoreModel.TypeFindMethodsMask.None, "INVOKE", invokes);
                if (invokes.Count == 0)
                    return "";
                CoreModel.IParameterizedMember invoke = (CoreModel.IParameterizedMember)invokes.GetItem(0);
                if (invoke.ParameterCount == 0)
                    return "";
                StringBuilder text = new StringBuilder("(");
                for (int i = 0; i < invoke.ParameterCount; i++)
                {
                    CoreModel.ParameterSymbol parameter = invoke.GetParameter(i);
                    if (i > 0)
                        text.Append("; ");
                    if (parameter.IsParams)
                        text.Append("params ");
                    else if (parameter.Modifier == CoreModel.ParameterMode.Var)
                        text.Append("var ");
                    else if (parameter.Modifier == CoreModel.ParameterMode.Out)
                        text.Append("out ");
                    text.Append(parameter.Name);
                    text.Append(": ");
                    text.Append(BranoMex.Prirara.VisualStudio.Utilities.NameUtil.DisplayName(parameter.Type));
                }
                return text.Append(")").ToString();
            }
        }

        extension(ParseTree.CompilationUnit unit)
        {
            /// <summary>The first type declared under name (case-insensitive, as the language reads names); null when none is.</summary>
            public ParseTree.Scope FindTypeDeclaration(string name)
            {
                return FindScope(unit, name);
            }
        }

        private static ParseTree.Scope FindScope(ParseTree.SyntaxNode node, string name)
        {
            foreach (ParseTree.SyntaxNode child in node.Children)
            {
                if (child == null)
                    continue;
                ParseTree.Scope type = child as ParseTree.Scope;
                if (type != null && string.Equals(type.Name, name, StringComparison.OrdinalIgnoreCase))
                    return type;
                ParseTree.Scope nested = FindScope(child, name);
                if (nested != null)
                    return nested;
            }
            return null;
        }
    }
}
