/*
 * Wraps a deserialized OptionGroup behind the IOptionGroup interface, resolving its name and
 * description through TaskResources with the owning TaskMetadata. Child groups and options are
 * wrapped lazily on first request and cached, so repeated calls return arrays over the same
 * wrapper objects, each carrying the same metadata.
 */
using System.Collections.Generic;
using System.Text;


namespace TwineCompile.Ref.Common.Metadata
{
    class OptionGroupInterop: IOptionGroup
    {
        /// <summary>
        /// Source group; its contents are read live, except for the cached child lists.
        /// </summary>
        private OptionGroup group;
        private List<OptionGroupInterop> groups;
        private List<OptionInterop> options;
        private TaskMetadata metadata;

        public OptionGroupInterop(OptionGroup group, TaskMetadata metadata)
        {
            this.group = group;
            this.metadata = metadata;
        }

        #region IOptionGroup Members

        public string Description()
        {
            return TaskResources.GetString(metadata, group.Description);
        }

        public TwineCompile.Ref.Common.Metadata.IOptionGroup[] Groups()
        {
            // Built only once. A group with no children still gets an empty list, so later calls
            // skip this block and return an empty array.
            if (groups == null)
            {
                groups = new List<OptionGroupInterop>();

                if (group.OptionGroup1 != null)
                {
                    for (int i = 0; i < group.OptionGroup1.Length; i++)
                        groups.Add(new OptionGroupInterop(group.OptionGroup1[i], metadata));
                }
            }

            return groups.ToArray();
        }

        public string HelpKeyword()
        {
            return group.HelpKeyword;
        }

        public bool Hidden()
        {
            return group.Hidden;
        }

        public string Name()
        {
            return TaskResources.GetString(metadata, group.Name); 
        }

        public TwineCompile.Ref.Common.Metadata.IToolOption[] Options()
        {
            if (options == null)
            {
                options = new List<OptionInterop>();

                if (group.Option != null)
                {
                    for (int i = 0; i < group.Option.Length; i++)
                        options.Add(new OptionInterop(group.Option[i], group, metadata));
                }
            }

            return options.ToArray();
        }

        #endregion
    }
}
