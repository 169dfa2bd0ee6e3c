namespace ParseTree
{
    using System.Text;
    using CoreModel;

    /// <summary>
    /// The nesting path of a constructed generic type (KeywordRegistry.GetNestedTypeName hands
    /// generic instances here): the generic type's own path, then its arguments' paths in angle
    /// brackets, "Outer/Inner`1&lt;Arg&gt;".
    /// </summary>
    public static class GenericTypeNames
    {
        public static string GetName(TypeReference type)
        {
            GenericInstance instance = type as GenericInstance;
            if (instance == null)
                return KeywordRegistry.GetNestedTypeName(type);
            StringBuilder sb = new StringBuilder(KeywordRegistry.GetNestedTypeName(instance.GenericType));
            sb.Append('<');
            for (int i = 0; i < instance.TypeArguments.Count; i++)
            {
                if (i > 0)
                    sb.Append(',');
                sb.Append(KeywordRegistry.GetNestedTypeName(instance.TypeArguments[i]));
            }
            sb.Append('>');
            return sb.ToString();
        }
    }
}
