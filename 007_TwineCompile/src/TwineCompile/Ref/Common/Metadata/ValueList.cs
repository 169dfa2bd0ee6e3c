using System;
using System.Xml.Serialization;
using System.CodeDom.Compiler;
using System.ComponentModel;

namespace TwineCompile.Ref.Common.Metadata
{
    [Serializable()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [GeneratedCodeAttribute("txsd", "0.0.0.0")]
    [DesignerCategoryAttribute("code")]
    public class ValueList
    {
        private string descriptionField;
        private string enabledTextField;
        private string longDescriptionField;
        private string valueField;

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
        public string EnabledText
        {
            get
            {
                return this.enabledTextField;
            }
            set
            {
                this.enabledTextField = value;
            }
        }
        public string LongDescription
        {
            get
            {
                return this.longDescriptionField;
            }
            set
            {
                this.longDescriptionField = value;
            }
        }
        public string Value
        {
            get
            {
                return this.valueField;
            }
            set
            {
                this.valueField = value;
            }
        }
    }
}
