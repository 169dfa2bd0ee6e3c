using System;
using System.Reflection;
using System.Xml.Serialization;
using System.ComponentModel;
using Microsoft.Build.Utilities;
using Microsoft.Build.Framework;

namespace TwineCompile.Ref.Common.Metadata
{
	/// <remarks/>
	[System.CodeDom.Compiler.GeneratedCodeAttribute("txsd", "0.0.0.0")]
	[System.SerializableAttribute()]
	[System.Diagnostics.DebuggerStepThroughAttribute()]
	[System.ComponentModel.DesignerCategoryAttribute("code")]
	public class TaskParameter
	{
        private string descriptionField;

        /// <remarks/>
        public string Description
        {
            get
            {
                return this.descriptionField;
            }
            set
            {
                this.descriptionField = value;
            }
        }

        private bool excludeFromCommandLineField = false;
        /// <remarks/>
        [System.ComponentModel.DefaultValueAttribute(false)]
        public bool ExcludeFromCommandLine
        {
            get
            {
                return this.excludeFromCommandLineField;
            }
            set
            {
                this.excludeFromCommandLineField = value;
            }
        }

        private bool includeInDepCheckField = true;
        /// <remarks/>
        [System.ComponentModel.DefaultValueAttribute(true)]
        public bool IncludeInDepCheck
        {
            get
            {
                return this.includeInDepCheckField;
            }
            set
            {
                this.includeInDepCheckField = value;
            }
        }

        private string nameField;

        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string Name
        {
            get
            {
                return this.nameField;
            }
            set
            {
                this.nameField = value;
            }
        }
		
		/// <remarks/>
        private bool requiredField;

        [System.Xml.Serialization.XmlAttributeAttribute()]
        public bool Required
        {
            get
            {
                return this.requiredField;
            }
            set
            {
                this.requiredField = value;
            }
        }

        /// <remarks/>
        private bool requiredFieldSpecified;

        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool RequiredSpecified
        {
            get
            {
                return this.requiredFieldSpecified;
            }
            set
            {
                this.requiredFieldSpecified = value;
            }
        }
		
		/// <remarks/>
        private bool requiresQuotesField = false;

        public bool RequiresQuotes
        {
            get
            {
                return this.requiresQuotesField;
            }
            set
            {
                this.requiresQuotesField = value;
            }
        }

        /// <remarks/>
        private bool requiresQuotesFieldSpecified;

        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool RequiresQuotesSpecified
        {
            get
            {
                return this.requiresQuotesFieldSpecified;
            }
            set
            {
                this.requiresQuotesFieldSpecified = value;
            }
        }
		
		/// <remarks/>
        private string separatorField = "";
        
		public string Separator
        {
            get
            {
                return this.separatorField;
            }
            set
            {
                this.separatorField = value;
            }
        }

        /// <remarks/>
        private TaskParameterType typeField;

        [System.Xml.Serialization.XmlAttributeAttribute()]
        public TaskParameterType Type
        {
            get
            {
                return this.typeField;
            }
            set
            {
                this.typeField = value;
            }
        }

        /// <remarks/>
        private string valueSeparatorField = ";";
        
        public string ValueSeparator
        {
            get
            {
                return this.valueSeparatorField;
            }
            set
            {
                this.valueSeparatorField = value;
            }
        }

        private PropertyInfo PropertyInfo(BaseTask task)
        {
            PropertyInfo info = task.GetType().GetProperty(this.Name);
            if (info == null)
            {
                throw new ArgumentException(string.Format(
                    "Cannot locate property {1} for task {0}.", task.GetType().Name, this.Name));
            }
            return info;
        }

        public void AppendCommandLineSwitch(BaseTask task, CommandLineBuilder b)
        {
            ITaskItem[] paramValue = (ITaskItem[])this.PropertyInfo(task).GetValue(task, null);
            
            if (paramValue != null)
            {
                if (this.Separator != null && this.Separator.Length > 0)
                {
                    b.AppendSwitch(this.Separator);
                }
                
                if (this.RequiresQuotes && this.Type == TaskParameterType.file)
                {
                    b.AppendFileNamesIfNotNull(paramValue, this.ValueSeparator);
                }
                else
                {
                    for (int x = 0; x < paramValue.Length; x++)
                    {
                        b.AppendSwitch(paramValue[x].ItemSpec + (x < paramValue.Length - 1 ? this.ValueSeparator : ""));
                    }
                }
            }
        }

    }
}
