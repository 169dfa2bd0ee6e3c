using System;
using System.Collections.Generic;
using System.Xml.Serialization;

namespace TwineCompile.Ref.Common.Metadata
{
	[System.CodeDom.Compiler.GeneratedCodeAttribute("txsd", "0.0.0.0")]
	[System.SerializableAttribute()]
	[System.Diagnostics.DebuggerStepThroughAttribute()]
	[System.ComponentModel.DesignerCategoryAttribute("code")]
	[System.Xml.Serialization.XmlTypeAttribute(AnonymousType = true)]
	[System.Xml.Serialization.XmlRootAttribute(Namespace = "", IsNullable = false)]
	public class TaskMetadata
	{
		private string baseTaskClassField;

		private bool canBatchInputsField = false;

		private string descriptionField;

		private string[] fileExtensionField;

		private TaskParameter[] inputsField;

		private string inputSeparatorField = " ";

		private MetadataResource metadataLocationField;

		private string nameField;

		private Option[] optionField;

		private OptionGroup[] optionGroupField;

		private Dictionary<string, Option> options;

		private OutputParsing outputParsingField;

		private TaskParameter[] outputsField;

		private string pathToToolField;

		private string propertyPrefixField;

		private string responseFileSwitchField;

		public Option GetOption(string name)
		{
			HashOptions();
			Option opt = null;
			options.TryGetValue(name, out opt);
			return opt;
		}

		public Dictionary<string, Option> GetOptions()
		{
			HashOptions();
			return options;
		}

		private void HashGroup(OptionGroup group)
		{
			if (group.OptionGroup1 != null) {
				foreach (var g in group.OptionGroup1)
					HashGroup(g);
			}
			if (group.Option != null) {
				for (int i = 0; i < group.Option.Length; i++)
					HashOption(group.Option[i]);
			}
		}

		private void HashOption(Option o)
		{
			options.Add(o.Name, o);
			if (o.Option1 != null) {
				foreach (var c in o.Option1) {
					options.Add(c.Name, c);
					c.Parent = o;
				}
			}
		}

		private void HashOptions()
		{
			if (options != null) return;
			string msg = null;
			if (!Validate(this, out msg))
				throw new Exception(msg);
			options = new Dictionary<string, Option>();
			if (Option != null)
			{
				foreach (var o in Option)
					HashOption(o);
			}
			if (OptionGroup != null)
			{
				foreach (var og in OptionGroup)
					HashGroup(og);
			}
		}

		public static bool Validate(TaskMetadata m, out string errorMsg)
		{
			errorMsg = null;
			if (m.OptionGroup == null)
			{
				errorMsg = String.Format("Metadata for \"{0}\" requires at least one option group.", m.Name);
				return false;
			}
			foreach (var og in m.OptionGroup)
			{
				if (!ValidateGroup(m, og, out errorMsg))
					return false;
			}
			return true;
		}

		private static bool ValidateGroup(TaskMetadata m, OptionGroup og, out string errorMsg)
		{
			if (og.OptionGroup1 != null) {
				foreach (var g in og.OptionGroup1) {
					if (!ValidateGroup(m, g, out errorMsg))
						return false;
				}
			}
			if (og.Option != null) {
				foreach (var o in og.Option) {
					if (!ValidateOption(m, o, out errorMsg))
						return false;
				}
			}
			errorMsg = "";
			return true;
		}

		private static bool ValidateOption(TaskMetadata m, Option o, out string errorMsg)
		{
			errorMsg = null;
			if (o.Argument == null) {
				if (o.DefaultValue == null || !o.DefaultValue.Equals("true", StringComparison.OrdinalIgnoreCase))
					o.DefaultValue = "false";
			} else {
				switch (o.Argument.Type) {
					case ArgumentType.number:
						if (o.DefaultValue == null || o.DefaultValue.Length == 0)
							o.DefaultValue = "0";
						break;
					case ArgumentType.decimalnumber:
						break;
					case ArgumentType.valuelist:
						if (o.DefaultValue != null && o.DefaultValue.Length != 0)
							break;
						errorMsg = String.Format("Option \"{0}\" of type \"valuelist\" requires a default value", o.Name);
						return false;
				}
			}
			if (o.Option1 != null) {
				foreach (var c in o.Option1) {
					if (!ValidateOption(m, c, out errorMsg))
						return false;
				}
			}
			return true;
		}

		public string BaseTaskClass
		{
			get
			{
				return this.baseTaskClassField;
			}
			set
			{
				this.baseTaskClassField = value;
			}
		}

		[System.ComponentModel.DefaultValueAttribute(false)]
		public bool CanBatchInputs
		{
			get
			{
				return this.canBatchInputsField;
			}
			set
			{
				this.canBatchInputsField = value;
			}
		}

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

		[System.Xml.Serialization.XmlElementAttribute("FileExtension")]
		public string[] FileExtension
		{
			get
			{
				return this.fileExtensionField;
			}
			set
			{
				this.fileExtensionField = value;
			}
		}

		[System.Xml.Serialization.XmlElementAttribute("Inputs")]
		public TaskParameter[] Inputs
		{
			get
			{
				return this.inputsField;
			}
			set
			{
				this.inputsField = value;
			}
		}

		[System.ComponentModel.DefaultValueAttribute(" ")]
		public string InputSeparator
		{
			get
			{
				return this.inputSeparatorField;
			}
			set
			{
				this.inputSeparatorField = value;
			}
		}

		public MetadataResource MetadataLocation
		{
			get
			{
				return this.metadataLocationField;
			}
			set
			{
				this.metadataLocationField = value;
			}
		}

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

		[System.Xml.Serialization.XmlElementAttribute("Option")]
		public Option[] Option
		{
			get
			{
				return this.optionField;
			}
			set
			{
				this.optionField = value;
			}
		}

		[System.Xml.Serialization.XmlElementAttribute("OptionGroup")]
		public OptionGroup[] OptionGroup
		{
			get
			{
				return this.optionGroupField;
			}
			set
			{
				this.optionGroupField = value;
			}
		}

		public OutputParsing OutputParsing
		{
			get
			{
				return this.outputParsingField;
			}
			set
			{
				this.outputParsingField = value;
			}
		}

		[System.Xml.Serialization.XmlElementAttribute("Outputs")]
		public TaskParameter[] Outputs
		{
			get
			{
				return this.outputsField;
			}
			set
			{
				this.outputsField = value;
			}
		}

		public string PathToTool
		{
			get
			{
				return this.pathToToolField;
			}
			set
			{
				this.pathToToolField = value;
			}
		}

		public string PropertyPrefix
		{
			get
			{
				return this.propertyPrefixField;
			}
			set
			{
				this.propertyPrefixField = value;
			}
		}

		public string ResponseFileSwitch
		{
			get
			{
				return this.responseFileSwitchField;
			}
			set
			{
				this.responseFileSwitchField = value;
			}
		}
	}

	[System.SerializableAttribute()]
	[System.CodeDom.Compiler.GeneratedCodeAttribute("txsd", "0.0.0.0")]
	[System.Xml.Serialization.XmlTypeAttribute(AnonymousType = true)]
	public enum ArgumentType
	{
		@string,

		stringlist,

		filename,

		filelist,

		directory,

		directorylist,

		number,

		decimalnumber,

		valuelist,
	}

	[System.SerializableAttribute()]
	[System.CodeDom.Compiler.GeneratedCodeAttribute("txsd", "0.0.0.0")]
	[System.Xml.Serialization.XmlTypeAttribute(AnonymousType = true)]
	public enum MetadataResourceType
	{
		xmlfile,

		embeddedxmlfile,
	}

	[System.SerializableAttribute()]
	[System.CodeDom.Compiler.GeneratedCodeAttribute("txsd", "0.0.0.0")]
	[System.Xml.Serialization.XmlTypeAttribute(AnonymousType = true)]
	public enum TaskParameterType
	{
		@string,

		file,
	}

}
