/*
 * Wraps a deserialized Option as an IToolOption tree. The constructor recursively wraps each
 * nested option, giving every child the same group and a link back to its parent. Descriptions
 * pass through TaskResources, and names carry the metadata's property prefix.
 */
using System.Collections.Generic;
using System.Text;
using TwineCompile.Ref.Common.Metadata;

namespace TwineCompile.Ref.Common.Metadata
{
    class OptionInterop : IToolOption
    {
        private List<IToolOption> subOptions = new List<IToolOption>();
        private IOptionArgument argument;
        private string groupName;
        /// <summary>
        /// True when either the option or its group is hidden.
        /// </summary>
        private bool hidden=false;
        private Option option;
        private IToolOption parent;
        private TaskMetadata taskMetadata;

        public OptionInterop(Option option, OptionGroup group, TaskMetadata taskMetadata)
        {
            this.option = option;
            this.taskMetadata = taskMetadata;

            // With no group, groupName stays null and hidden depends only on the option.
            if (group != null)
            {
                groupName = group.Name;
                hidden = group.Hidden;
            }

            hidden |= option.Hidden;

            if (option.Option1 != null)
            {
                foreach (Option o in option.Option1)
                {
                    // Each child is given the group, not this option, so it inherits the group's
                    // hidden flag but not a hidden flag set on this parent option.
                    OptionInterop newOption = new OptionInterop(o, group, taskMetadata);
                    newOption.parent = this;
                    subOptions.Add(newOption);
                }
            }

            if (option.Argument != null)
            {
                // Stays null when the option takes no argument, and Argument() then returns null.
                argument = new ArgumentInterop(option.Argument, taskMetadata);
            }
        }
        
        #region IToolOption Members

        public IOptionArgument Argument()
        {
            return argument;
        }

        public bool ArgumentRequired()
        {
            return option.ArgumentRequired;
        }

        public int ChildCount()
        {
            return this.subOptions.Count;
        }

        public string DefaultValue()
        {
            return option.DefaultValue;
        }

        public string Description()
        {
            return TaskResources.GetString(taskMetadata, option.Description);
        }

        public string DisabledText()
        {
            return option.DisabledText;
        }

        public string EnabledText()
        {
            return option.EnabledText;
        }

        public bool ExcludeFromDefaultSave()
        {
            return option.ExcludeFromDefaultSave;
        }

        public IToolOption GetChild(int index)
        {
            // Indexes the list directly, so an index outside 0 to ChildCount()-1 throws.
            return subOptions[index];
        }

        public string GroupName()
        {
            return groupName;
        }

        public bool Hidden()
        {
            return hidden;
        }

        public string LongDescription()
        {
            return TaskResources.GetString(taskMetadata, option.LongDescription);
        }

        public string Name()
        {
            // The metadata's PropertyPrefix is prepended, so prefix "P" and option "Foo" give
            // "PFoo".
            return taskMetadata.PropertyPrefix + option.Name;
        }

        public IToolOption Parent()
        {
            return this.parent;
        }
        #endregion
    }
}
