/*
 * Presents a TaskParameter through the IToolParameter interface. Its description passes through
 * TaskResources with the owning metadata, and its name and type are passed straight through.
 */
using System;
using System.Text;
using Microsoft.Build.Utilities;
using TwineCompile.Ref.Common.Metadata;

namespace TwineCompile.Ref.Common.Metadata
{
    class ParameterInterop : IToolParameter
    {
        TaskParameter param;
        TaskMetadata taskMetadata;

        public ParameterInterop(TaskParameter param, TaskMetadata taskMetadata)
        {
            this.taskMetadata = taskMetadata;
            this.param = param;
        }

        #region IToolParameter Members

        public string Description()
        {
            return TaskResources.GetString(taskMetadata, param.Description);
        }

        public string Name()
        {
            return param.Name;
        }

        public int Type()
        {
            // Returns the numeric value of the parameter's TaskParameterType.
            return (int)param.Type;
        }
        #endregion
    }
}
