#pragma warning disable 1591

namespace TwineCompile.Ref.Common.Metadata {
    using System;
    using System.Reflection;
    using System.Xml.Serialization;
    using Microsoft.Build.Framework;
    using Microsoft.Build.Utilities;

    /// <summary>
    /// One tool option of the task metadata. Name is the task property the value is read from;
    /// EnabledText is the switch written for a set option (DisabledText for a cleared flag), with
    /// the argument's Separator between switch and value.
    /// </summary>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("txsd", "0.0.0.0")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    public class Option {

        private Argument argumentField;

        private bool argumentRequiredField = false;

        private string defaultValueField;

        private string descriptionField;

        private string disabledTextField;

        private string enabledTextField;

        private bool excludeFromDefaultSaveField = false;

        private bool hiddenField = false;

        private string longDescriptionField;

        private string nameField;

        private Option[] option1Field;

        private Option parentField;

        /// <remarks/>
        public Argument Argument {
            get {
                return this.argumentField;
            }
            set {
                this.argumentField = value;
            }
        }

        /// <remarks/>
        [System.ComponentModel.DefaultValueAttribute(false)]
        public bool ArgumentRequired {
            get {
                return this.argumentRequiredField;
            }
            set {
                this.argumentRequiredField = value;
            }
        }

        /// <remarks/>
        public string DefaultValue {
            get {
                return this.defaultValueField;
            }
            set {
                this.defaultValueField = value;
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
        public string DisabledText {
            get {
                return this.disabledTextField;
            }
            set {
                this.disabledTextField = value;
            }
        }

        /// <remarks/>
        public string EnabledText {
            get {
                return this.enabledTextField;
            }
            set {
                this.enabledTextField = value;
            }
        }

        /// <remarks/>
        [System.ComponentModel.DefaultValueAttribute(false)]
        public bool ExcludeFromDefaultSave {
            get {
                return this.excludeFromDefaultSaveField;
            }
            set {
                this.excludeFromDefaultSaveField = value;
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
        public string LongDescription {
            get {
                return this.longDescriptionField;
            }
            set {
                this.longDescriptionField = value;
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
        public Option[] Option1 {
            get {
                return this.option1Field;
            }
            set {
                this.option1Field = value;
            }
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public Option Parent {
            get {
                return this.parentField;
            }
            set {
                this.parentField = value;
            }
        }

        /// <summary>
        /// Reads the task property named like this option and writes its switch. A flag (no
        /// argument) writes EnabledText when true and DisabledText when false. An argument writes
        /// EnabledText + Separator + value; a valuelist writes the EnabledText of the listed value;
        /// list types split on ValueSeparator and, with Split, write one switch per value. File
        /// and directory values, and arguments that require quotes, are quoted when needed; a value
        /// that holds quotes of its own is written as it is.
        /// </summary>
        public void AppendCommandLineSwitch(BaseTask task, CommandLineBuilder b) {
            PropertyInfo info = task.GetType().GetProperty(this.Name);
            if (info == null) {
                throw new ArgumentException(string.Format(
                    "Cannot locate property {1} for task {0}.", task.GetType().Name, this.Name));
            }
            object value = info.GetValue(task, null);

            if (this.Argument == null) {
                bool enabled = (value is bool) ? (bool)value : "true".Equals(value as string, StringComparison.OrdinalIgnoreCase);
                string text = enabled ? this.EnabledText : this.DisabledText;
                if (text != null && text.Length > 0) {
                    b.AppendSwitch(text);
                }
                return;
            }

            string valueText;
            ITaskItem[] items = value as ITaskItem[];
            if (items != null) {
                string[] specs = new string[items.Length];
                for (int i = 0; i < items.Length; i++) {
                    specs[i] = items[i].ItemSpec;
                }
                valueText = string.Join(this.Argument.ValueSeparator, specs);
            } else {
                valueText = (value == null) ? null : Convert.ToString(value, System.Globalization.CultureInfo.InvariantCulture);
            }
            if (valueText == null || valueText.Length == 0) {
                return;
            }

            if (this.Argument.Type == ArgumentType.valuelist) {
                if (this.Argument.ValueList != null) {
                    foreach (ValueList entry in this.Argument.ValueList) {
                        if (string.Equals(entry.Value, valueText, StringComparison.OrdinalIgnoreCase)) {
                            if (entry.EnabledText != null && entry.EnabledText.Length > 0) {
                                b.AppendSwitch(entry.EnabledText);
                            }
                            break;
                        }
                    }
                }
                return;
            }

            string switchName = (this.EnabledText ?? "") + (this.Argument.Separator ?? "");
            bool quoted = this.Argument.RequiresQuotes;
            bool isList = false;
            switch (this.Argument.Type) {
                case ArgumentType.filename:
                case ArgumentType.directory:
                    quoted = true;
                    break;
                case ArgumentType.filelist:
                case ArgumentType.directorylist:
                    quoted = true;
                    isList = true;
                    break;
                case ArgumentType.stringlist:
                    isList = true;
                    break;
            }

            string[] values = new string[] { valueText };
            if (isList) {
                values = valueText.Split(new string[] { this.Argument.ValueSeparator }, StringSplitOptions.RemoveEmptyEntries);
                if (!this.Argument.Split) {
                    values = new string[] { string.Join(this.Argument.ValueSeparator, values) };
                }
            }
            foreach (string v in values) {
                if (quoted && v.IndexOf('"') < 0) {
                    b.AppendSwitchIfNotNull(switchName, v);
                } else {
                    b.AppendSwitchUnquotedIfNotNull(switchName, v);
                }
            }
        }
    }
}

#pragma warning restore 1591
