namespace BackEnd
{
    using System.Collections.Generic;

    internal partial class AssemblyGenerator
    {
        /// <summary>
        /// The managed resources to embed (the compile parameter "ManagedResources", held by the
        /// base). Declared here, not on CodeGenerator, because the code generator's own static
        /// emitters read the message texts as Resources (Properties.Resources).
        /// </summary>
        public List<BranoMex.Prirara.Output.AbstractOutput.Resource> Resources
        {
            get { return this.ManagedResources; }
            set { this.ManagedResources = value; }
        }
    }
}
