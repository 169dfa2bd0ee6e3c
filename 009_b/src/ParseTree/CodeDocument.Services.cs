namespace ParseTree
{
    using System.Collections.Generic;

    // What the Visual Studio package (012) keeps on a document: named services it registers there
    // (a file's single-file generator registers as "cfinfo", the code window reads it back), the
    // mark of a generated file that is not part of the project (IsExternal), and the link to the
    // provider that holds it, cut when the file leaves the project (mParent = null).
    public partial class CodeDocument
    {
        private Dictionary<string, object> services;
        private bool detached;

        /// <summary>Registers obj under name on this document; null removes the entry.</summary>
        public void SetService(string name, object obj)
        {
            if (obj == null)
            {
                if (services != null) services.Remove(name);
                return;
            }
            if (services == null) services = new Dictionary<string, object>();
            services[name] = obj;
        }

        /// <summary>What is registered under name (SetService); null for nothing.</summary>
        public object GetProperty(string name)
        {
            object result;
            if (services != null && services.TryGetValue(name, out result))
                return result;
            return null;
        }

        /// <summary>Drops everything registered on the document (SetService).</summary>
        public void ClearAttributes()
        {
            services = null;
        }

        /// <summary>A generated file added to the pool without being one of the project's files.</summary>
        public bool IsExternal { get; set; }

        /// <summary>
        /// The provider that holds the document (Host) while it is in the project; null once the file
        /// was removed. Only null (detach) or the document's own host may be set.
        /// </summary>
        public CodeCompletion.CodeCompletionProvider mParent
        {
            get { return detached ? null : host; }
            set
            {
                if (value != null && value != host)
                    throw new System.ArgumentException("a document belongs to the provider that created it");
                detached = value == null;
            }
        }
    }
}
