#pragma warning disable 1591

namespace TwineCompile.Ref.Common.Metadata {
    using System;
    using System.Xml.Serialization;

    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("txsd", "0.0.0.0")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    public class OutputParsing
    {

        private string[] errorsField;

        private string[] hintsField;

        private string[] ignoreField;

        private bool reportCountsToIDEField = false;

        private bool translatableField = false;

        private string[] warningsField;

        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute("Errors")]
        public string[] Errors
        {
            get
            {
                return this.errorsField;
            }
            set
            {
                this.errorsField = value;
            }
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute("Hints")]
        public string[] Hints
        {
            get
            {
                return this.hintsField;
            }
            set
            {
                this.hintsField = value;
            }
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute("Ignore")]
        public string[] Ignore
        {
            get
            {
                return this.ignoreField;
            }
            set
            {
                this.ignoreField = value;
            }
        }

        /// <remarks/>
        [System.ComponentModel.DefaultValueAttribute(false)]
        public bool ReportCountsToIDE
        {
            get
            {
                return this.reportCountsToIDEField;
            }
            set
            {
                this.reportCountsToIDEField = value;
            }
        }

        /// <remarks/>
        [System.ComponentModel.DefaultValueAttribute(false)]
        public bool Translatable
        {
            get
            {
                return this.translatableField;
            }
            set
            {
                this.translatableField = value;
            }
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute("Warnings")]
        public string[] Warnings
        {
            get
            {
                return this.warningsField;
            }
            set
            {
                this.warningsField = value;
            }
        }
    }
}

#pragma warning restore 1591
