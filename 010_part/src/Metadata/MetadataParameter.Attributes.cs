namespace Metadata
{
    using System.Collections.Generic;
    using CoreModel;

    public partial class MetadataParameter
    {
        private List<AspectDeclaration> attributes;

        /// <summary>The parameter's custom attributes, read by the importer on first use (a result has none).</summary>
        private List<AspectDeclaration> Attributes
        {
            get
            {
                if (attributes == null)
                    attributes = definition != null && definition.HasCustomAttributes ? importer.ReadAttributes(definition.CustomAttributes, ownerType) : new List<AspectDeclaration>();
                return attributes;
            }
        }

        /// <summary>The number of custom attributes (the DTE parameter's attribute collection).</summary>
        public int Length { get { return Attributes.Count; } }

        public CustomAttribute GetEntry(int index) { return Attributes[index]; }

        /// <summary>The parameter's place in its method's signature; -1 for a result.</summary>
        public int Index { get { return definition != null ? definition.Index : -1; } }
    }
}
