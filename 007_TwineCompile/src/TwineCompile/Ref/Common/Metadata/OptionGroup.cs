#pragma warning disable 1591

namespace TwineCompile.Ref.Common.Metadata {
    using System.Xml.Serialization;

    
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("txsd", "0.0.0.0")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    public class OptionGroup {
        
        private string descriptionField;
        
        private string helpKeywordField;
        
        private bool hiddenField = false;
        
        private string nameField;
        
        private Option[] optionField;
        
        private OptionGroup[] optionGroup1Field;
        
        /// <remarks/>
        public string Description {
            get {
                return this.descriptionField;
            }
            set {
                this.descriptionField = value;
            }
        }
        
        /// <remarks/>
        public string HelpKeyword {
            get {
                return this.helpKeywordField;
            }
            set {
                this.helpKeywordField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        [System.ComponentModel.DefaultValueAttribute(false)]
        public bool Hidden {
            get {
                return this.hiddenField;
            }
            set {
                this.hiddenField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string Name {
            get {
                return this.nameField;
            }
            set {
                this.nameField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute("Option")]
        public Option[] Option {
            get {
                return this.optionField;
            }
            set {
                this.optionField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute("OptionGroup")]
        public OptionGroup[] OptionGroup1 {
            get {
                return this.optionGroup1Field;
            }
            set {
                this.optionGroup1Field = value;
            }
        }
    }
}

#pragma warning restore 1591
