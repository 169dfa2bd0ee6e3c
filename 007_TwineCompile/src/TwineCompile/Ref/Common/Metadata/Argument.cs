namespace TwineCompile.Ref.Common.Metadata {
    using System.Xml.Serialization;
    
    
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("txsd", "0.0.0.0")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    public class Argument {
        
        private bool allowMergeField = false;
        
        private bool allowMergeFieldSpecified;
        
        private string descriptionField;
        
        private string fileFilterField;
        
        private string limitField;
        
        private string lowerLimitField;
        
        private string nameField;
        
        private bool requiresQuotesField = false;
        
        private bool requiresQuotesFieldSpecified;
        
        private string separatorField = "";
        
        private bool splitField;
        
        private bool splitFieldSpecified;
        
        private ArgumentType typeField;
        
        private string upperLimitField;
        
        private ValueList[] valueListField;
        
        private string valueSeparatorField = ";";

        /// <remarks/>
        public bool AllowMerge {
            get {
                return this.allowMergeField;
            }
            set {
                this.allowMergeField = value;
            }
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool AllowMergeSpecified {
            get {
                return this.allowMergeFieldSpecified;
            }
            set {
                this.allowMergeFieldSpecified = value;
            }
        }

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
        public string FileFilter {
            get {
                return this.fileFilterField;
            }
            set {
                this.fileFilterField = value;
            }
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute(DataType="integer")]
        public string Limit {
            get {
                return this.limitField;
            }
            set {
                this.limitField = value;
            }
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(DataType="integer")]
        public string LowerLimit {
            get {
                return this.lowerLimitField;
            }
            set {
                this.lowerLimitField = value;
            }
        }

        /// <remarks/>
        public string Name {
            get {
                return this.nameField;
            }
            set {
                this.nameField = value;
            }
        }

        /// <remarks/>
        public bool RequiresQuotes {
            get {
                return this.requiresQuotesField;
            }
            set {
                this.requiresQuotesField = value;
            }
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool RequiresQuotesSpecified {
            get {
                return this.requiresQuotesFieldSpecified;
            }
            set {
                this.requiresQuotesFieldSpecified = value;
            }
        }

        /// <remarks/>
        public string Separator {
            get {
                return this.separatorField;
            }
            set {
                this.separatorField = value;
            }
        }

        /// <remarks/>
        public bool Split {
            get {
                return this.splitField;
            }
            set {
                this.splitField = value;
            }
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool SplitSpecified {
            get {
                return this.splitFieldSpecified;
            }
            set {
                this.splitFieldSpecified = value;
            }
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public ArgumentType Type {
            get {
                return this.typeField;
            }
            set {
                this.typeField = value;
            }
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(DataType="integer")]
        public string UpperLimit {
            get {
                return this.upperLimitField;
            }
            set {
                this.upperLimitField = value;
            }
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute("ValueList")]
        public ValueList[] ValueList {
            get {
                return this.valueListField;
            }
            set {
                this.valueListField = value;
            }
        }

        /// <remarks/>
        public string ValueSeparator {
            get {
                return this.valueSeparatorField;
            }
            set {
                this.valueSeparatorField = value;
            }
        }
    }
}
