/*
 * Presents a TaskMetadata object through the IToolMetadata interface, wrapping its groups, options
 * and input parameters in interop classes. Groups and options are built once and cached after the
 * metadata passes TaskMetadata.Validate. A failed validation throws with the validation message
 * and leaves the cache empty, so the next call validates again. Parameter lists and single-option
 * lookups are rebuilt on every call.
 */
using System;
using System.Collections.Generic;

namespace TwineCompile.Ref.Common.Metadata
{
    class ToolMetadataInterop: IToolMetadata
    {
        private TaskMetadata metadata;

        List<IOptionGroup> groups = null;
        List<IToolOption> options = null;

        public ToolMetadataInterop(TaskMetadata metadata)
        {
            this.metadata = metadata;
        }

        #region IToolMetadata Members

        public string Description()
        {
            return metadata.Description;
        }

        public string[] FileExtensions()
        {
            return metadata.FileExtension;
        }

        public TwineCompile.Ref.Common.Metadata.IOptionGroup[] GetGroups()
        {
            string error;

            if (groups == null)
            {
                if (!TaskMetadata.Validate(metadata, out error))
                    throw new Exception(error);

                groups = new List<IOptionGroup>();

                if (metadata.OptionGroup == null)
                    return null;

                for (int i = 0; i < metadata.OptionGroup.Length; i++)
                    groups.Add(new OptionGroupInterop(metadata.OptionGroup[i], metadata));
            }

            return groups.ToArray();
        }

        public TwineCompile.Ref.Common.Metadata.IToolOption GetOption(string name)
        {
            // Accepts names with or without the property prefix. With prefix "P_", both "P_Debug"
            // and "Debug" become "Debug" and are looked up as "P_Debug".
            if (name.StartsWith(this.PropertyPrefix())) 
                name = name.Substring(this.PropertyPrefix().Length);

            Option option = metadata.GetOption(PropertyPrefix() + name);
            
            if (option == null)
                return null;

            // A fresh wrapper is returned on each call, with no parent group attached.
            return new OptionInterop(option, null, metadata);
        }

        public TwineCompile.Ref.Common.Metadata.IToolOption[] GetOptions()
        {
            string error;

            if (options == null)
            {
                if (!TaskMetadata.Validate(metadata, out error))
                    throw new Exception(error);

                options = new List<IToolOption>();

                if (metadata.Option != null)
                {
                    // Only options listed directly on the metadata are wrapped here; grouped
                    // options are reached through the group wrappers.
                    foreach(Option option in metadata.Option)
                        options.Add(new OptionInterop(option, null, metadata));
                }
            }

            return options.ToArray();
        }

        public TwineCompile.Ref.Common.Metadata.IToolParameter[] GetParameters()
        {
            if (metadata.Inputs == null)
                return null;

            // The array is sized from Inputs and filled in order, so it lines up one-to-one with
            // the metadata's input list. Null Inputs gives null rather than an empty array.
            IToolParameter[] parameters = new IToolParameter[metadata.Inputs.Length];

            int index = 0;

            foreach (TaskParameter p in metadata.Inputs)
            {
                parameters[index] = new ParameterInterop(p, metadata);
                index++;
            }

            return parameters;
        }

        public TwineCompile.Ref.Common.Metadata.IToolParameter[] Inputs()
        {
            if (metadata.Inputs == null)
                return null;

            // Builds the same fresh array as GetParameters.
            IToolParameter[] parameters = new IToolParameter[metadata.Inputs.Length];

            int index = 0;
            foreach (TaskParameter p in metadata.Inputs)
            {
                parameters[index] = new ParameterInterop(p, metadata);
                index++;
            }

            return parameters;
        }

        public string Name()
        {
            return metadata.Name;
        }

        public string PropertyPrefix()
        {
            return metadata.PropertyPrefix;
        }

        #endregion
    }
}
