/*
 * Exposes one ValueList entry through IArgumentValueList. Description and LongDescription are
 * resolved through TaskResources with the task metadata, while EnabledText and Value are returned
 * as stored.
 */
using System.Text;

namespace TwineCompile.Ref.Common.Metadata
{
    class ValueListInterop: IArgumentValueList
    {
        private ValueList valueList;
        /// <summary>
        /// Needed only for the resource lookup of the two description texts.
        /// </summary>
        private TaskMetadata taskMetadata;

        public ValueListInterop(ValueList valueList, TaskMetadata taskMetadata)
        {
            this.valueList = valueList;
            this.taskMetadata = taskMetadata;
        }

        #region IArgumentValueList Members

        public string Description()
        {
            return TaskResources.GetString(taskMetadata, valueList.Description);
        }

        public string EnabledText()
        {
            return valueList.EnabledText;
        }

        public string LongDescription()
        {
            return TaskResources.GetString(taskMetadata, valueList.LongDescription);
        }

        public string Value()
        {
            return valueList.Value;
        }

        #endregion
    }
}
