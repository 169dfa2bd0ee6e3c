/*
 * A debugger property for an expression evaluator that decides which children a value shows when
 * expanded, and connects that value to the visualizer service and to string reads. EnumChildren
 * sends arrays to the context's element enumerator. For other values it builds a filtered field
 * enumeration plus extra nodes cloned from this property: a runtime-type node, an "inherited"
 * base-class node, a non-public members node and a static members node. It wraps them in a
 * PropertyInfoEnumerator. The visualizer methods create the service lazily on first use, and the
 * string methods cache the raw value's text once per instance.
 */
using System;
using System.Collections.Generic;
using Microsoft.VisualStudio.Debugger.Interop;
using DebugProperties;
using BranoMex.Prirara.VisualStudio.ExpressionEvaluator;
using BranoMex.Prirara.VisualStudio.ExpressionEvaluator.Properties;

internal class InternalDebugProperty : FieldPropertyBase, IHackDebugProperty3, IDebugProperty2, IPropertyProxyProvider {
	/// <summary>
	/// Member-count threshold: when the first enumeration returns fewer members than this,
	/// non-public members are fetched into the same list instead of a separate node.
	/// </summary>
	private const int DEFAULT_ARR_MAX_COUNT = 15;
	private const int S_OK = 0;
	private const int E_NOTIMPL = unchecked((int)0x80004001);
	private const int E_FAIL = unchecked((int)0x80004005);
	/// <summary>
	/// Mask for non-public members: protected, private and one extra modifier bit; it is OR-ed in
	/// or masked out to switch non-public members on or off in the filter.
	/// </summary>
	private const enum_FIELD_MODIFIERS NON_PUBLIC_ACCESS = enum_FIELD_MODIFIERS.FIELD_MOD_ACCESS_PROTECTED | enum_FIELD_MODIFIERS.FIELD_MOD_ACCESS_PRIVATE | (enum_FIELD_MODIFIERS)0x01000000;
	private const enum_FIELD_MODIFIERS PUBLIC_ACCESS = enum_FIELD_MODIFIERS.FIELD_MOD_ACCESS_NONE | enum_FIELD_MODIFIERS.FIELD_MOD_ACCESS_PUBLIC;

	/// <summary>
	/// Last enumerator built by EnumChildren; it is also the one handed back through ppEnum.
	/// </summary>
	private PropertyInfoEnumerator fEnumerator;
	private Microsoft.VisualStudio.Debugger.Interop.IEEVisualizerService fVisualizerService;
	/// <summary>
	/// Text of the raw value, filled by the first string call and reused by both string methods
	/// afterwards.
	/// </summary>
	private string fString;

	public InternalDebugProperty(ParsedExpression eval, IDebugField field, PropertyBase host, IDebugField[] altFields)
		: base(eval, field, host, altFields) {
	}

	/// <summary>
	/// Only context, field, owner and generic fields are passed, so callers set overrides, names
	/// and flags on the clone themselves.
	/// </summary>
	public override PropertyBase Clone() {
		return new InternalDebugProperty(Context, DebugField, Owner, GenericFields);
	}

	public override int EnumChildren(uint dwFields, uint dwRadix, ref Guid guidFilter, UInt64 dwAttribFilter,
		string pszNameFilter, uint dwTimeout, out IEnumDebugPropertyInfo2 ppEnum) {
		// True for a static type node or a node flagged to show statics; it suppresses the
		// inherited and static-members nodes and marks the non-public node static.
		bool implementsInterface = (this.IsStatic && this.IsType) || ShowStaticFlag;

			ppEnum = null;

		IEnumDebugFields enumMembers = null;
		List<FieldPropertyBase> newFields = null;

		bool useIndexOverride = this.IsArray;
		List<FieldPropertyBase> statics = null;
		// Plain array expansion stores the radix in the context before delegating, and skips all
		// member logic below.
		if (useIndexOverride && !this.ShowInherited && !this.ShowStatic) {
			Context.fArrIndex = dwRadix;
			ppEnum = Context.EnumArrayElements(this, (enum_DEBUGPROP_INFO_FLAGS)dwFields);

			// We have to return earily, cause the index variables
			// we will add don't need to get enumerated again.

			return S_OK;
		}

		// We'll override the real list of fields.

		Constants dwAddr = (Constants)dwAttribFilter;
		enum_FIELD_MODIFIERS modFilter;
		enum_FIELD_KIND kindFilter;
		// Only containers and dynamic types get a member enumeration; for anything else
		// enumMembers stays null and at most the static-members node is added.
		if (DebugField is IDebugContainerField || (Kind & enum_FIELD_KIND.FIELD_TYPE_DYNAMIC) != 0) {
			ParsedExpression.FromConstants(dwAddr, out modFilter, out kindFilter);
			// The kind filter is widened to every type kind but with methods removed, so methods
			// never appear as children.
			kindFilter |= enum_FIELD_KIND.FIELD_TYPE_MASK;
			kindFilter &= ~enum_FIELD_KIND.FIELD_TYPE_METHOD;

			// Inherited, static and type views first ask for non-public members only; the normal
			// view asks for public ones only, and statics are always allowed.
			if (ShowInherited || ShowStatic || IsType) {
				modFilter |= NON_PUBLIC_ACCESS;
				modFilter &= ~PUBLIC_ACCESS;
			} else {
				modFilter &= ~NON_PUBLIC_ACCESS;
			}
			modFilter |= enum_FIELD_MODIFIERS.FIELD_MOD_STATIC;

			((IDebugContainerField)GetMyType()).EnumFields(
				(uint)kindFilter,
				(uint)modFilter,
				pszNameFilter,
				NAME_MATCH.nmCaseInsensitive,
				out enumMembers);
			IEnumDebugFields nonPubbleMembers = null;
			uint cntMembers;
			if (enumMembers == null) cntMembers = 0;
			else enumMembers.GetCount(out cntMembers);
			// With 5 members found and ShowInherited false, the second query (non-public added)
			// replaces enumMembers, nonPubbleMembers stays null and no non-public node appears.
			// With 20 members in the normal view, non-public members go into nonPubbleMembers
			// instead.
			if (cntMembers < DEFAULT_ARR_MAX_COUNT && !ShowInherited) {
				modFilter |= NON_PUBLIC_ACCESS;

				// Need to override the filter now to get the rest.

				((IDebugContainerField)GetMyType()).EnumFields(
					(uint)kindFilter,
					(uint)modFilter,
					pszNameFilter,
					NAME_MATCH.nmCaseInsensitive,
					out enumMembers);
			} else if (!ShowInherited && !ShowStatic) {
				// The user is requesting a full list.
				modFilter |= NON_PUBLIC_ACCESS;
				modFilter &= ~PUBLIC_ACCESS;
				((IDebugContainerField)GetMyType()).EnumFields(
					(uint)kindFilter,
					(uint)modFilter,
					pszNameFilter,
					NAME_MATCH.nmCaseInsensitive,
					out nonPubbleMembers);
			}

			// cntMembers is reused here and now counts only the separately fetched non-public
			// members that drive the node added further down.
			if (nonPubbleMembers != null) {
				nonPubbleMembers.GetCount(out cntMembers);
			} else {
				cntMembers = 0;
			}

			IDebugField mainType = null;
			IDebugField kst = null;
			// Runtime-type node: with no override, no name filter and no inherited view, the
			// object's runtime type is resolved and compared by name with the static type. A
			// different type other than System.Object or System.ValueType yields a clone typed as
			// the runtime type.
			if ((this.OverrideField == null)) {
				if (((pszNameFilter == null) || pszNameFilter.Length == 0) && !ShowInherited) {
					var eo = Context.GetObject(this);
					if (eo != null) {
						Context.Binder.ResolveRuntimeType(eo, out kst);
						mainType = kst;
						kst = GetMyType();
						if ((mainType != null) && (kst != null)) {
							HACK_FIELD_INFO mThisType;
							HACK_FIELD_INFO vThisType;
							((IHACKDebugField)kst).GetInfo(enum_FIELD_INFO_FIELDS.FIF_NAME, out mThisType);
							((IHACKDebugField)mainType).GetInfo(enum_FIELD_INFO_FIELDS.FIF_NAME, out vThisType);
							if ((string.IsNullOrEmpty(mThisType.bstrName) == false) && 
								(mThisType.bstrName == vThisType.bstrName)) {
								// This is the same type just do nothing.
							} else {
								// Lets make sure that this is not just object.
								if ((vThisType.bstrName != "System.Object") &&
								    (vThisType.bstrName != "System.ValueType")) {
									var ft = (FieldPropertyBase)this.Clone();
									ft.OverrideType = mainType;
									// Generic arguments are resolved from the runtime type before
									// substitution so the override type gets concrete arguments.
									ft.ResolvedGenericFields = Context.GetGenericArguments(mainType);
									// The generic table must be resolved before
									// SubstituteGenericType is called, because that call uses it to
									// replace the override type.
									ft.OverrideType = Context.SubstituteGenericType(ft.ResolvedGenericFields, mainType);

									if (newFields == null) {
										newFields = new List<FieldPropertyBase>(2);
									}
									if (!this.IsStatic && ft.IsStatic) {
										ft.IgnoreStatic();
									}
									newFields.Add(ft);
								}
							}
							// Cleared so the base-class lookup below starts from its own result.
							mainType = null;
						}
					}
				}
			}

			// The base class is taken from the override field when it is a class field, otherwise
			// from this property's own type.
			IDebugClassField dcf = this.OverrideField as IDebugClassField;
			if ((dcf == null) || (!(OverrideField is IDebugClassField))) {
				mainType = GetMyType();
				dcf = mainType as IDebugClassField;
				mainType = null;
			}
			if (dcf != null) {
				mainType = Context.GetBaseClass(dcf, GetMyGenInfo());
				HACK_FIELD_INFO kstType;
				if (mainType != null) {
					((IHACKDebugField)mainType).GetInfo(enum_FIELD_INFO_FIELDS.FIF_NAME, out kstType);
				} else { 
					kstType = new HACK_FIELD_INFO();
					kstType.bstrName = null;
				}
				if (kstType.bstrName != null) {
					// A base of System.Object or System.ValueType gives no "inherited" node.
					if ((kstType.bstrName == "System.Object") ||
					    (kstType.bstrName == "System.ValueType")) {
						mainType = null;
					}
				}
			}


			// If there is a class type and its not Object, add it to the list.
			if (mainType != null) {
				if ((pszNameFilter == null) || pszNameFilter.Length == 0) {
					if (!ShowInherited && !implementsInterface) {
						// The "inherited" node carries the base class as its override type plus
						// that class's generic arguments.
						InternalDebugProperty ft = (InternalDebugProperty)this.Clone();
						ft.ResolvedGenericFields = Context.GetGenericArguments(mainType);
						ft.OverrideType = (IDebugClassField)mainType;
						ft.SetName("inherited");
						if (newFields == null) {
							newFields = new List<FieldPropertyBase>(2);
						}
						if (!this.IsStatic && ft.IsStatic) {
							ft.IgnoreStatic();
						}
						newFields.Add(ft);
					}
				}
			}

			// Non-public node: ShowInheritedFlag makes its own expansion take the ShowInherited
			// branches above. Its name ends up as the resource string, replacing the bracketed
			// type name.
			if (cntMembers > 0) {
				InternalDebugProperty ft = (InternalDebugProperty)this.Clone();
				ft.OverrideType = OverrideField;
				IDebugField tt = GetMyType();
				if (tt != null) {
					HACK_FIELD_INFO pInfo;
					((IHACKDebugField)tt).GetInfo(enum_FIELD_INFO_FIELDS.FIF_NAME, out pInfo);
					ft.SetName("[" + pInfo.bstrName + "]");
				}
				if (statics == null) {
					statics = new List<FieldPropertyBase>(2);
				}
				ft.ShowInheritedFlag = true;
				ft.SetName(Resources.msgEENonPublicMembers);
				if (implementsInterface) {
					ft.OverrideInfo.dwModifiers |= enum_FIELD_MODIFIERS.FIELD_MOD_STATIC;
				} else {
					ft.IgnoreStatic();
				}
				statics.Add(ft);
			}
		}

		// Show things we could not find in other ways.
		if (!implementsInterface && !ShowInherited && !useIndexOverride) {
			InternalDebugProperty ft = (InternalDebugProperty)this.Clone();
			ft.OverrideType = OverrideField;
			IDebugField tt = GetMyType();
			if (tt != null) {
				HACK_FIELD_INFO pInfo;
				((IHACKDebugField)tt).GetInfo(enum_FIELD_INFO_FIELDS.FIF_NAME, out pInfo);
				ft.SetName("[" + pInfo.bstrName + "]");
			}
			if (statics == null) {
				statics = new List<FieldPropertyBase>(3);
			}
			ft.ShowInheritedFlag = true;
			ft.ShowStaticFlag = true;
							ft.SetName(Resources.msgEEStaticMemebers);
			if (implementsInterface) {
				ft.OverrideInfo.dwModifiers |= enum_FIELD_MODIFIERS.FIELD_MOD_STATIC;
			} else {
				ft.IgnoreStatic();
			}
			statics.Add(ft);
		}

		// Lets produce a new enumerator and use it from now on.

		fEnumerator = new PropertyInfoEnumerator(this.Context, new DebugPropertyEnumerator(Context, this, GetMyGenInfo(),
			enumMembers, (enum_DEBUGPROP_INFO_FLAGS)dwFields, newFields == null ? null : newFields.ToArray(),
			statics == null ? null : statics.ToArray()
			), implementsInterface);
		ppEnum = fEnumerator;
		return S_OK;
	}

	public override int GetPropertyInfo(uint dwFields, uint dwRadix, uint dwTimeout, IDebugReference2[] rgpArgs,
		uint dwArgCount, DEBUG_PROPERTY_INFO[] pPropertyInfo) {
		// The base fills the info first, then the custom-viewer attribute is added only when the
		// visualizer reports at least one viewer. A failed lookup leaves the count at zero.
		base.GetPropertyInfo(dwFields, dwRadix, dwTimeout, rgpArgs, dwArgCount, pPropertyInfo);
		uint count;
		GetCustomViewerCount(out count);
		if (count > 0) {
			pPropertyInfo[0].dwAttrib |= enum_DBG_ATTRIB_FLAGS.DBG_ATTRIB_VALUE_CUSTOM_VIEWER;
		}
		return S_OK;
	}
	/// <summary>
	/// Object IDs are not supported by this property.
	/// </summary>
	public int CreateObjectID() {
		return E_NOTIMPL;
	}
	public int DestroyObjectID() {
		return E_NOTIMPL;
	}

	/// <summary>
	/// The service is created once, and only when every context piece it needs is present. An
	/// exception clears the provider on the shared context, so later lookups through that context
	/// stop trying.
	/// </summary>
	private void LookupVisualizerService() {
		if ((fVisualizerService == null) && (Context != null) && (Context.VisualizerServiceProvider != null) && (Context.SymbolProvider != null) && (Context.Address != null)) {
			try {
				Context.VisualizerServiceProvider.CreateVisualizerService(Context.Binder, Context.SymbolProvider, Context.Address, new VisualizerDataProvider(this), out fVisualizerService);
			} catch {
				Context.VisualizerServiceProvider = null;
			}
		}
	}

	public int GetCustomViewerCount(out uint pcViewers) {
		LookupVisualizerService();
		if (fVisualizerService == null) {
			pcViewers = 0;
			return E_FAIL;
		}
		return fVisualizerService.GetCustomViewerCount(out pcViewers);
	}

	public int GetCustomViewerList(uint celtSkip, uint celtRequested, DEBUG_CUSTOM_VIEWER[] rgViewers,
		out uint pceltFetched) {
		LookupVisualizerService();
		if (fVisualizerService == null) {
			pceltFetched = 0;
			return E_FAIL;
		}
		return fVisualizerService.GetCustomViewerList(celtSkip, celtRequested, rgViewers, out pceltFetched);
	}

	/// <summary>
	/// A null raw value caches an empty string, giving a length of 0.
	/// </summary>
	public int GetStringCharLength(out uint plen) {
		if (fString == null) {
			var tobj = GetRawValue();
			fString = (tobj != null ? tobj.ToString() : string.Empty);
		}
		plen = (uint)fString.Length;
		return S_OK;
	}

	/// <summary>
	/// Only the array overload returns text; this one reports failure with nothing fetched.
	/// </summary>
	public int GetStringChars(uint buflen, out string pstrString, out uint pceltFetched) {
		pceltFetched = 0;
		pstrString = null;
		return E_FAIL;
	}

	public int GetStringChars(uint buflen, ushort[] rgString, out uint pceltFetched) {
		if (fString == null) {
			var tobj = GetRawValue();
			fString = (tobj != null ? tobj.ToString() : string.Empty);
		}
		// buflen is clamped to the text length; for "abc" and buflen 10, three UTF-16 units are
		// copied and pceltFetched is 3. rgString must hold at least the clamped count.
		if (buflen > fString.Length) {
			buflen = (uint)fString.Length;
		}
		for (int i = 0; i < buflen; i++) {
			rgString[i] = fString[i];
		}
		pceltFetched = buflen;
		return S_OK;
	}
	/// <summary>
	/// Any exception thrown by the assignment is turned into E_FAIL, with its message passed back
	/// as the error text.
	/// </summary>
	public int SetValueAsStringWithError(string pszValue, uint dwRadix, uint dwTimeout, out string errorString) { 
		try {
			errorString = null;
			return Context.EvaluateAssignment(pszValue, dwTimeout, this);
		} catch (Exception e) {
			errorString = e.Message;
			return E_FAIL;
		}
	}

	public int GetPropertyProxy(uint dwFlags, out Microsoft.VisualStudio.Debugger.Interop.IPropertyProxyEESide ppEESideProperty) {
		LookupVisualizerService();
		if (fVisualizerService == null) {
			ppEESideProperty = null;
			return E_FAIL;
		}
		return fVisualizerService.GetPropertyProxy(dwFlags, out ppEESideProperty);
	}

	/// <summary>
	/// Holds the property only weakly, so the visualizer service does not keep it alive; every
	/// method returns E_FAIL once it has been collected.
	/// </summary>
	private class VisualizerDataProvider : Microsoft.VisualStudio.Debugger.Interop.IEEVisualizerDataProvider {
		private System.WeakReference fModel;

		public VisualizerDataProvider(InternalDebugProperty model) {
			fModel = new WeakReference(model, false);
		}

		public int CanSetObjectForVisualizer(out int ptrResult) {
			InternalDebugProperty model = fModel.Target as InternalDebugProperty;
			if (model == null) {
				ptrResult = 0;
				return E_FAIL;
			}


			// The result is read through model.DebugObject rather than from the return value of
			// GetObject.
			model.Context.GetObject(model);
			if (model.DebugObject == null) {
				ptrResult = 0;
				return E_FAIL;
			}

			model.DebugObject.IsReadOnly(out ptrResult);
			// The read-only flag is inverted: IsReadOnly returning 0 gives ptrResult 1, meaning
			// the object can be set.
			ptrResult = (ptrResult == 0) ? 1 : 0;
			return S_OK;

		}

		public int GetNewObjectForVisualizer(out Microsoft.VisualStudio.Debugger.Interop.IDebugObject ppdp) {
			InternalDebugProperty model = fModel.Target as InternalDebugProperty;
			if (model == null) {
				ppdp = null;
				return E_FAIL;
			}
			// This differs from GetObjectForVisualizer only in clearing DebugObject before calling
			// GetObject.
			model.DebugObject = null;
			ppdp = model.Context.GetObject(model);
			if (ppdp == null) {
				return E_FAIL;
			}
			return S_OK;
		}

		public int GetObjectForVisualizer(out Microsoft.VisualStudio.Debugger.Interop.IDebugObject ppdp) {
			InternalDebugProperty model = fModel.Target as InternalDebugProperty;
			if (model == null) {
				ppdp = null;
				return E_FAIL;
			}

			ppdp = model.Context.GetObject(model);
			if (ppdp == null) {
				return E_FAIL;
			}
			return S_OK;
		}

		public int SetObjectForVisualizer(Microsoft.VisualStudio.Debugger.Interop.IDebugObject ppdp, out string bstrError,
			out Microsoft.VisualStudio.Debugger.Interop.IDebugObject ppdpOut) {
			// Replacing the object from a visualizer is always refused with E_FAIL and no error
			// text.
			ppdpOut = null;
			bstrError = null;
			return E_FAIL;
		}
	}
}
