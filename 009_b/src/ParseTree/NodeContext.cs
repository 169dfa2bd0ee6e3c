/*
 * Holds static settings shared by all parse nodes: a completion provider created on first read,
 * plus options and read-only state set from outside.
 */
namespace ParseTree
{
    public class NodeContext
    {
        private static CodeCompletion.CodeCompletionProvider m_CompletionProvider;

        private static CodeCompletion.CodeCompletionProvider GetCompletionProvider()
        {
            if (m_CompletionProvider == null)
                m_CompletionProvider = new CodeCompletion.CodeCompletionProvider("", null);

            return m_CompletionProvider;
        }

        public static CodeCompletion.CodeCompletionProvider CompletionProvider
        {
            get { return GetCompletionProvider(); }
            set { m_CompletionProvider = value; }
        }

        /// <summary>
        /// True once a provider exists, whether it was created by a read or assigned. Assigning
        /// null makes it false until the next read creates a new provider.
        /// </summary>
        public static bool HasDefaultScope
        {
            get { return m_CompletionProvider != null; }
        }

        public static IPropertyFlags Options { get; set; }

        public static IReadOnlyState ReadOnlyState { get; set; }

    }
}
