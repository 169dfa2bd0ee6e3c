using System.Collections.Generic;

/// <summary>The namespace listing the DTE code model reads of the provider: a namespace's sub-namespaces and types.</summary>
internal static class PriraraCodeModelProviderNames
{
    public static string[] GetSubNamespaces(this global::CodeCompletion.CodeCompletionProvider provider, string name)
    {
        return provider.GetNamespaceChildren(name);
    }

    public static List<CoreModel.TypeReference> GetTypes(this global::CodeCompletion.CodeCompletionProvider provider, string name)
    {
        return provider.GetTypesInNamespace(name);
    }
}
