/*
 * Presents one method parameter to the code model. Kind, default value and type are read from the
 * wrapped Parameter. Text points exist only for a source parameter with a range and are null
 * otherwise. The element also serves as the attribute lookup for its own AttributeCollection,
 * forwarding entries and their count to the parameter's imported definition. IsExternal follows
 * the parent of the parameter's owner.
 */
using System;
using System.Runtime.InteropServices;
using DTE = EnvDTE;
using DTE80 = EnvDTE80;
using DTECM = EnvDTE.vsCMElement;
using BranoMex.Prirara.CodeModel;
using BranoMex.Prirara.VisualStudio.Utilities;
using Metadata;
using TreeNode = CodeCompletion.ParameterElement; // a parameter declared in source; one from metadata has no range
using ParameterDefinition = Metadata.MetadataParameter; // an imported parameter: its Cecil definition holds the attributes and index

namespace BranoMex.Prirara.VisualStudio.CodeModel {
	public class ParameterElement : CodeElementItem, IIndexedLookup, DTE.CodeParameter, DTE80.CodeParameter2 {
		private Parameter parameter;
		private void SetType(DTE.CodeTypeRef value) { external("ParameterElement.SetType"); }
		private DTE.CodeTypeRef GetTypeRef() { return new TypeReferenceElement(Model, this, parameter.ParameterType); }

		private void SetParameterKind(DTE80.vsCMParameterKind value) { external("ParameterElement.SetParameterKind"); }
		/// <summary>
		/// Pass flags decide first: Const, Var and Out map to In, Ref and Out. Under any other
		/// flags, a default value makes the parameter Optional before the params-array check, so a
		/// parameter with both reports Optional.
		/// </summary>
		private DTE80.vsCMParameterKind GetParameterKind() {
			switch (parameter.PassFlags) {
				case ParameterFlags.Const: return DTE80.vsCMParameterKind.vsCMParameterKindIn;
				case ParameterFlags.Var: return DTE80.vsCMParameterKind.vsCMParameterKindRef;
				case ParameterFlags.Out: return DTE80.vsCMParameterKind.vsCMParameterKindOut;
				default: {
						if (parameter.DefaultValue != null)
							return DTE80.vsCMParameterKind.vsCMParameterKindOptional;
						else if (parameter.IsParamArray)
							return DTE80.vsCMParameterKind.vsCMParameterKindParamArray;
						else
							return DTE80.vsCMParameterKind.vsCMParameterKindNone;
					}

			}
		}

		private void SetDefaultValue(string value) { external("ParameterElement.SetDefaultValue"); }
		private string GetDefaultValue() {
			// When the parameter has no default value, DefaultValue is null
			// and this returns an empty string.
			if (parameter.DefaultValue == null) return string.Empty;
			return parameter.DefaultValue.ToString();
		}

		/// <summary>
		/// Passes this element as both parent and lookup, so every attribute item is read through
		/// GetEntry and Length below.
		/// </summary>
		private DTE.CodeElements GetAttributes() { return new AttributeCollection(Model, this, this); }

		protected override DTE.TextPoint GetEndPoint() {
			DTE.TextPoint res = null;
			if (parameter is TreeNode) res = ToTextPoint(((TreeNode)parameter).Range.GetEndPoint(true));
			return res;
		}

		protected override DTE.TextPoint GetStartPoint() {
			DTE.TextPoint res = null;
			if (parameter is TreeNode) res = ToTextPoint(((TreeNode)parameter).Range.GetStartPoint());
			return res;
		}

		public ParameterElement(ProjectNode aProject, object parent, Parameter parameter) : base(aProject, parent) { this.parameter = parameter; }
		protected override string GetName() { return parameter.Name; }

		public DTE.CodeAttribute AddAttribute(string Name, string Value, object Position) { external("ParameterElement.AddAttribute"); return null; }
		/// <summary>
		/// Entries and their count come from the imported definition. The casts here, in Length and
		/// in ParameterIndex throw InvalidCastException for a Parameter that is not a
		/// MetadataParameter.
		/// </summary>
		public CoreModel.CustomAttribute GetEntry(int index) { return ((ParameterDefinition)parameter).GetEntry(index); }
		public int Length { get { return ((ParameterDefinition)parameter).Length; } }

		public override bool IsExternal {
			get {
				// A parameter is external exactly when the parent of its owning member is.
				return parameter.Owner.Parent.IsExternal;
			}
		}

		/// <summary>
		/// Marked SpecialName in metadata; both explicit interface Parent properties below go
		/// through it, casting Parent to CodeElement.
		/// </summary>
		[global::System.Runtime.CompilerServices.SpecialName]
		public DTE.CodeElement get_CPParent() {
			return (DTE.CodeElement)Parent;
		}

		#region CodeParameter Members
		DTE.CodeElement DTE.CodeParameter.Parent { get { return get_CPParent(); } }
		DTE.CodeElement DTE80.CodeParameter2.Parent { get { return get_CPParent(); } }
		public DTE80.vsCMParameterKind ParameterKind {
			get { return GetParameterKind(); }
			set { SetParameterKind(value); }
		}
		public string DefaultValue {
			get { return GetDefaultValue(); }
			set { SetDefaultValue(value); }
		}
		public DTE.CodeTypeRef Type {
			get { return GetTypeRef(); }
			set { SetType(value); }
		}
		public DTE.CodeElements Attributes {
			get { return GetAttributes(); }
		}
		#endregion

		#region CodeElement members
		public override DTE.vsCMElement Kind {
			get { return EnvDTE.vsCMElement.vsCMElementParameter; }
		}
		#endregion

		/// <summary>
		/// Reads the index from the imported definition, so it needs the same parameter kind as
		/// GetEntry.
		/// </summary>
		public int ParameterIndex {
			get { return ((ParameterDefinition)parameter).Index; }
		}
	}
}
