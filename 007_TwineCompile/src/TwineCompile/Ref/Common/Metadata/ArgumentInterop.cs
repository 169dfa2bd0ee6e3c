/*
 * Presents a deserialized Argument through the IOptionArgument interface. Text fields pass through
 * TaskResources with the owning TaskMetadata, and limits are converted to integers with open
 * defaults. Value lists are wrapped the same way.
 */
using System;
using System.Text;
using TwineCompile.Ref.Common.Metadata;

namespace TwineCompile.Ref.Common.Metadata
{
    class ArgumentInterop : IOptionArgument
    {
        private Argument argument;
        private TaskMetadata taskMetadata;

        public ArgumentInterop(Argument argument, TaskMetadata taskMetadata)
        {
            this.argument = argument;
            this.taskMetadata = taskMetadata;
        }
        
        #region IOptionArgument Members

        public bool AllowMerge()
        {
            return this.argument.AllowMerge;
        }

        public string Description()
        {
            return TaskResources.GetString(taskMetadata, argument.Description);
        }

        public string FileFilter()
        {
            return TaskResources.GetString(taskMetadata, argument.FileFilter);
        }

        public int LowerLimit()
        {
            // A missing lower limit means no bound, so Int32.MinValue is returned. A value of "5"
            // gives 5.
            if (argument.LowerLimit == null)
                return Int32.MinValue;

            return Convert.ToInt32(argument.LowerLimit);
        }

        public string Separator()
        {
            return this.argument.Separator;
        }

        public int Type()
        {
            // The enum's declaration index, so boolean gives 0, file gives 3 and unquotedstring
            // gives 6.
            return (int)argument.Type;
        }

        public int UpperLimit()
        {
            // A missing upper limit means no bound, so Int32.MaxValue is returned.
            if(argument.UpperLimit==null)
                return Int32.MaxValue;

            return Convert.ToInt32(argument.UpperLimit);
        }

        public IArgumentValueList[] ValueList()
        {
            // One ValueListInterop is built per entry, kept in the same order and sharing the same
            // metadata.
            IArgumentValueList[] valueList = new IArgumentValueList[argument.ValueList.Length];

            int r = 0;
            foreach (ValueList list in argument.ValueList)
            {
                valueList[r] = new ValueListInterop(list, taskMetadata);
                r++;
            }

            return valueList;
        }

        public string ValueSeparator()
        {
            return this.argument.ValueSeparator;
        }
        #endregion
    }
}
