/*
 * Aspect that, on a method, property, field or event, turns that member into code inside two
 * shared methods of its owning type: AutoGenHandleInterface and AutoGenHandleImplementation.
 * AddAutoGenMethod creates these once and later members reuse them, and the owner also gets the
 * IAutoGenMethodImplementationDecorator interface. In the interface phase each member is marked
 * with InjectIntoTargetAttribute. In the implementation phase the handlers build a with-block that
 * calls AddMethod, AddField, AddProperty or AddEvent on the aType parameter and copies the
 * member's settings onto the result. Method bodies become a ReplaceMethodBody call aimed at a
 * definition stored in a generated fld_ field. Property and event handlers run the method handlers
 * for their accessors first, so those blocks come earlier in the generated code.
 */
using System;
using BranoMex.Prirara.Cirrus.Statements;
using BranoMex.Prirara.Cirrus.Values;

namespace BranoMex.Prirara.Cirrus
{
	/// <summary>
	/// Allowed once per member, and Inherited lets overriding members carry it too.
	/// </summary>
	[AttributeUsage(AttributeTargets.Method | AttributeTargets.Property | AttributeTargets.Field | AttributeTargets.Event, AllowMultiple = false, Inherited = true)]
	public sealed class AutoInjectIntoTargetAttribute : Attribute, IMethodImplementationDecorator, IMethodInterfaceDecorator, IPropertyInterfaceDecorator, IPropertyImplementationDecorator, IEventInterfaceDecorator, IEventImplementationDecorator, IFieldInterfaceDecorator, IBaseAspect
	{
		/// <summary>
		/// These three options go into the generated method definitions through set_External,
		/// set_Final and set_Virtual instead of being taken from the decorated method, so they
		/// affect methods and property or event accessors but not fields.
		/// </summary>
		private Boolean fExternal;
		private Boolean fFinal;
		private VirtualMode fVirtual;

		public AutoInjectIntoTargetAttribute()
		{

		}

		public Boolean External
		{
			get { return fExternal; }
			set { fExternal = value; }
		}

		public VirtualMode Virtual
		{
			get { return fVirtual; }
			set { fVirtual = value; }
		}

		public Boolean Final
		{
			get { return fFinal; }
			set { fFinal = value; }
		}

		/// <summary>
		/// Returns through aIntf and aImpl the owner's AutoGenHandleInterface and
		/// AutoGenHandleImplementation methods, creating them and the interface on first use.
		/// </summary>
		private void AddAutoGenMethod(IServices Services, IMemberDefinition aMethod, out IMethodDefinition aIntf, out IMethodDefinition aImpl)
		{
			var lTarget = aMethod.Owner;
			// The interface is looked up by name, and if it cannot be found the owner is left
			// without it. The loop clears lIface when the owner already lists it, so the interface
			// is added at most once however many members carry this attribute.
			IType lIface = Services.GetType("BranoMex.Prirara.Cirrus.IAutoGenMethodImplementationDecorator");
			if (lIface != null)
			{
				for (int i = 0; i < lTarget.InterfaceCount; i++)
					if (lTarget.GetInterface(i) == lIface)
						lIface = null;
				if (lIface != null)
					lTarget.AddInterface(lIface);
			}
			// The first existing AutoGenHandleInterface is reused so every decorated member of the
			// type appends into one method. Only the first call creates it, as a public, virtual,
			// final method with aServices and aType parameters and an empty body.
			var lMethodsIntf = lTarget.GetMethods("AutoGenHandleInterface");
			if (lMethodsIntf == null || lMethodsIntf.Length == 0)
			{
				aIntf = lTarget.AddMethod("AutoGenHandleInterface", null, false);
				aIntf.AddParameter("aServices", ParameterModifier.In, Services.GetType("BranoMex.Prirara.Cirrus.IServices"));
				aIntf.AddParameter("aType", ParameterModifier.In, Services.GetType("BranoMex.Prirara.Cirrus.ITypeDefinition"));
				aIntf.Visibility = Visibility.Public;
				aIntf.Virtual = VirtualMode.Virtual;
				aIntf.Final = true;
				aIntf.ReplaceMethodBody(new BeginStatement());
			}
			else
				aIntf = lMethodsIntf[0] as IMethodDefinition;
			// Same create-or-reuse rule for the implementation-phase method, which receives the
			// ReplaceMethodBody calls.
			var lMethodsImpl = lTarget.GetMethods("AutoGenHandleImplementation");
			if (lMethodsImpl == null || lMethodsImpl.Length == 0)
			{
				aImpl = lTarget.AddMethod("AutoGenHandleImplementation", null, false);
				aImpl.AddParameter("aServices", ParameterModifier.In, Services.GetType("BranoMex.Prirara.Cirrus.IServices"));
				aImpl.AddParameter("aType", ParameterModifier.In, Services.GetType("BranoMex.Prirara.Cirrus.ITypeDefinition"));
				aImpl.Visibility = Visibility.Public;
				aImpl.Virtual = VirtualMode.Virtual;
				aImpl.Final = true;
				aImpl.ReplaceMethodBody(new BeginStatement());
			}
			else
				aImpl = lMethodsImpl[0] as IMethodDefinition;
		}

		/// <summary>
		/// Attaches InjectIntoTargetAttribute unless an attribute of that type is already present,
		/// so repeated calls add it once. If the type cannot be resolved, nothing is added.
		/// </summary>
		private void AddInjectAttribute(IServices Services, IAttributeDefinitionProvider aTarget)
		{
			ITypeReference lType = Services.GetType("BranoMex.Prirara.Cirrus.InjectIntoTargetAttribute");
			if (lType != null)
			{
				for (int i = 0; i < aTarget.AttributeCount; i++)
				{
					IAttribute lAttribute = aTarget.GetAttribute(i);
					if (lAttribute.Type == lType)
					{
						lType = null;
						break;
					}
				}
				if (lType != null)
				{
					var lAttribute = aTarget.AddAttribute();
					lAttribute.Type = lType;
					lAttribute.ResolveMembers();
				}
			}
		}

		/// <summary>
		/// Emits a block into AutoGenHandleInterface that adds a method with this method's name and
		/// static flag to aType (parameter 1) and copies its signature. When there is a body, it
		/// also emits a call into AutoGenHandleImplementation that gives the new method that body.
		/// </summary>
		void IMethodImplementationDecorator.HandleImplementation(IServices Services, IMethodDefinition aMethod)
		{
			var lTarget = aMethod.Owner;
			IMethodDefinition lSelf;
			IMethodDefinition lSelf2;
			AddAutoGenMethod(Services, aMethod, out lSelf, out lSelf2);
			// This is the original body as an anonymous-method value. When it is null, no field
			// and no implementation code are produced.
			Value lBlock = aMethod.MethodBodyToStatementAnonymous();
			// aVal is the with-local holding the definition returned by AddMethod, and
			// lStat.Items[0] refers to it in every generated assignment. Visibility and
			// SpecialName come from the decorated method, while Virtual, Final and External come
			// from this attribute.
			WithStatement lStat = new WithStatement("aVal", (IType)Services.GetType("BranoMex.Prirara.Cirrus.IMethodDefinition"), new ProcValue(new ParamValue(1), "AddMethod", new DataValue(aMethod.Name), new NilValue(), new DataValue(aMethod.Static)), null);
			lStat.Body = new BeginStatement(
				new AssignmentStatement(new ProcValue(new WithLocalValue(lStat.Items[0]), "set_Visibility", new DataValue((IType)Services.GetType("BranoMex.Prirara.Cirrus.Visibility"), (int)aMethod.Visibility))),
				new AssignmentStatement(new ProcValue(new WithLocalValue(lStat.Items[0]), "set_SpecialName", new DataValue(aMethod.SpecialName))),
				new AssignmentStatement(new ProcValue(new WithLocalValue(lStat.Items[0]), "set_Virtual", new DataValue((IType)Services.GetType("BranoMex.Prirara.Cirrus.VirtualMode"), (int)fVirtual))),
				new AssignmentStatement(new ProcValue(new WithLocalValue(lStat.Items[0]), "set_Final", new DataValue(fFinal))),
				new AssignmentStatement(new ProcValue(new WithLocalValue(lStat.Items[0]), "set_External", new DataValue(fExternal)))
				);

			String lTheirName = null;
			IFieldDefinition lField = null;
			if (lBlock != null)
			{
				// If the anonymous value is just a delegate creation around one method pointer,
				// the pointed-to method is called directly on self instead of through Invoke. In
				// either case the call receives aServices (parameter 0) and the field holding the
				// new definition.
				if ((lBlock.Kind == ValueKind.New) && (((NewValue)lBlock).Parameters.Count == 1) && (((NewValue)lBlock).Parameters[0].Kind == ValueKind.ProcPtr))
				{
					ProcPtrValue lPtr = ((NewValue)lBlock).Parameters[0] as ProcPtrValue;
					if (lPtr.Method != null)
					{
						// The field is named after the pointed-to method, so a pointer to Foo
						// gives fld_Foo, and that field is passed as the second argument.
						lTheirName = lPtr.Method.Name;
						lField = lTarget.AddField("fld_" + lTheirName, (IType)Services.GetType("BranoMex.Prirara.Cirrus.IMethodDefinition"), false);
						lBlock = new ProcValue(new SelfValue(), lPtr.Method, new ParamValue(0), new FieldValue(new SelfValue(), lField));
					}
					else
					{
						// With no resolved method, the call is bound by the pointer's name
						// instead.
						lTheirName = lPtr.Name;
						lField = lTarget.AddField("fld_" + lTheirName, (IType)Services.GetType("BranoMex.Prirara.Cirrus.IMethodDefinition"), false);
						lBlock = new ProcValue(new SelfValue(), lPtr.Name, new ParamValue(0), new FieldValue(new SelfValue(), lField));
					}
				}
				else
				{
					// Here lTheirName is still null, so the field name is built from the member
					// name and the current field count, keeping it distinct per member.
					lField = lTarget.AddField("fld_" + aMethod.Name + "_" + lTarget.FieldCount, (IType)Services.GetType("BranoMex.Prirara.Cirrus.IMethodDefinition"), false);
					// Otherwise the anonymous value itself is invoked with the same two arguments.
					// For a member Foo on a type that already has 3 fields, the field above is
					// fld_Foo_3.
					lBlock = new ProcValue(lBlock, "Invoke", new ParamValue(0), new FieldValue(new SelfValue(), lField));
				}
				// The call is wrapped so that, when the generated code runs, the definition stored
				// in the field has its body replaced by that call.
				lBlock = new ProcValue(new FieldValue(new SelfValue(), lField), "ReplaceMethodBody", lBlock);
			}

			// The result type travels as its full name and is resolved with GetContextType on the
			// new definition when the generated code runs. Methods without a result get no
			// set_Result.
			if (aMethod.Result != null)
				((BeginStatement)lStat.Body).Add(new AssignmentStatement(new ProcValue(new WithLocalValue(lStat.Items[0]), "set_Result", new ProcValue(new WithLocalValue(lStat.Items[0]), "GetContextType", new DataValue(aMethod.Result.Fullname)))));

			// Each parameter is re-added in order with its name, mode and type, and the type is
			// again resolved by full name.
			for (int p = 0; p < aMethod.ParameterCount; p++)
			{
				IParameter lParam = ((IMethod)aMethod).GetParameter(p);
				((BeginStatement)lStat.Body).Add(new AssignmentStatement(new ProcValue(new WithLocalValue(lStat.Items[0]), "AddParameter", new DataValue(lParam.Name), new DataValue((IType)Services.GetType("BranoMex.Prirara.Cirrus.ParameterModifier"), (int)lParam.Mode), new ProcValue(new WithLocalValue(lStat.Items[0]), "GetContextType", new DataValue(lParam.Type.Fullname)))));
			}

			// The field assignment is appended after all setup statements, so the field holds the
			// definition configured above.
			if (lBlock != null)
			{
				((BeginStatement)lStat.Body).Add(new AssignmentStatement(new FieldValue(new SelfValue(), lField), new WithLocalValue(lStat.Items[0])));
				lSelf2.SurroundMethodBody(null, new AssignmentStatement(lBlock), SurroundMethod.Never);
			}

			// This is added even when there is no body, so methods without a body are still
			// declared on aType.
			lSelf.SurroundMethodBody(null, lStat, SurroundMethod.Never);

		}

		/// <summary>
		/// The interface phase only marks the method. The generated code is built in
		/// HandleImplementation.
		/// </summary>
		void IMethodInterfaceDecorator.HandleInterface(IServices Services, IMethodDefinition aMethod)
		{
			AddInjectAttribute(Services, aMethod);
		}

		/// <summary>
		/// For fields everything is emitted here: an AddField block with visibility, type,
		/// read-only flag and initial value. No fld_ field is added to the owner and
		/// AutoGenHandleImplementation gets nothing.
		/// </summary>
		void IFieldInterfaceDecorator.HandleInterface(IServices Services, IFieldDefinition aField)
		{
			AddInjectAttribute(Services, aField);
			IMethodDefinition lIntf;
			IMethodDefinition lImpl;
			AddAutoGenMethod(Services, aField, out lIntf, out lImpl);
			// aField.InitialValue is passed as an expression in the set_InitialValue call, so it
			// is evaluated when the generated code runs.
			WithStatement lStat = new WithStatement("aVal", (IType)Services.GetType("BranoMex.Prirara.Cirrus.IFieldDefinition"), new ProcValue(new ParamValue(1), "AddField", new DataValue(aField.Name), new NilValue(), new DataValue(aField.Static)), null);

			lStat.Body = new BeginStatement(
				new AssignmentStatement(new ProcValue(new WithLocalValue(lStat.Items[0]), "set_Visibility", new DataValue((IType)Services.GetType("BranoMex.Prirara.Cirrus.Visibility"), (int)aField.Visibility))),
				new AssignmentStatement(new ProcValue(new WithLocalValue(lStat.Items[0]), "set_Type", new ProcValue(new WithLocalValue(lStat.Items[0]), "GetContextType", new DataValue(aField.Type.Fullname)))),
				new AssignmentStatement(new ProcValue(new WithLocalValue(lStat.Items[0]), "set_ReadOnly", new DataValue(aField.ReadOnly))),
				new AssignmentStatement(new ProcValue(new WithLocalValue(lStat.Items[0]), "set_InitialValue", aField.InitialValue))
				);

			lIntf.SurroundMethodBody(null, lStat, SurroundMethod.Never);
		}

		void IPropertyInterfaceDecorator.HandleInterface(IServices Services, IPropertyDefinition aProperty)
		{
			AddInjectAttribute(Services, aProperty);
		}

		/// <summary>
		/// Builds an AddProperty block with visibility, type, read-only flag and index parameters,
		/// then handles each accessor as a method before appending the block.
		/// </summary>
		void IPropertyImplementationDecorator.HandleImplementation(IServices Services, IPropertyDefinition aProperty, IMethodDefinition aRead, IMethodDefinition aWrite)
		{
			IMethodDefinition lIntf;
			IMethodDefinition lImpl;
			AddAutoGenMethod(Services, aProperty, out lIntf, out lImpl);
			WithStatement lStat = new WithStatement("aVal", (IType)Services.GetType("BranoMex.Prirara.Cirrus.IPropertyDefinition"), new ProcValue(new ParamValue(1), "AddProperty", new DataValue(aProperty.Name), new NilValue(), new DataValue(aProperty.Static)), null);
			lStat.Body = new BeginStatement(
				new AssignmentStatement(new ProcValue(new WithLocalValue(lStat.Items[0]), "set_Visibility", new DataValue((IType)Services.GetType("BranoMex.Prirara.Cirrus.Visibility"), (int)aProperty.Visibility))),
				new AssignmentStatement(new ProcValue(new WithLocalValue(lStat.Items[0]), "set_Type", new ProcValue(new WithLocalValue(lStat.Items[0]), "GetContextType", new DataValue(aProperty.Type.Fullname)))),
				new AssignmentStatement(new ProcValue(new WithLocalValue(lStat.Items[0]), "set_ReadOnly", new DataValue(aProperty.ReadOnly)))
				);
			for (int p = 0; p < aProperty.ParameterCount; p++)
			{
				IParameterDefinition lParam = aProperty.GetParameter(p);
				((BeginStatement)lStat.Body).Add(new AssignmentStatement(new ProcValue(new WithLocalValue(lStat.Items[0]), "AddParameter", new DataValue(lParam.Name), new DataValue((IType)Services.GetType("BranoMex.Prirara.Cirrus.ParameterModifier"), (int)lParam.Mode), new ProcValue(new WithLocalValue(lStat.Items[0]), "GetContextType", new DataValue(lParam.Type.Fullname)))));
			}

			// An implicit backing field goes through the field handler, which puts its AddField
			// block into AutoGenHandleInterface ahead of the property's own block.
			if (aProperty.ImplicitField)
				((IFieldInterfaceDecorator)this).HandleInterface(Services, aProperty.GetImplicitField());

			if (aProperty.ReadMethod != null)
			{
				// FieldCount is sampled before the accessor is handled. HandleImplementation adds
				// a field only when the accessor has a body, so a change means the newest field,
				// at FieldCount - 1, holds that accessor's definition. For example, 4 fields
				// before and 5 after wires GetField(4) as ReadMethod.
				int lC = aProperty.Owner.FieldCount;

				((IMethodInterfaceDecorator)this).HandleInterface(Services, aProperty.ReadMethod);
				((IMethodImplementationDecorator)this).HandleImplementation(Services, aProperty.ReadMethod);

				if (lC != aProperty.Owner.FieldCount)
					((BeginStatement)lStat.Body).Add(new AssignmentStatement(new ProcValue(new WithLocalValue(lStat.Items[0]), "set_ReadMethod", new FieldValue(new SelfValue(), aProperty.Owner.GetField(aProperty.Owner.FieldCount - 1)))));
			}

			if (aProperty.WriteMethod != null)
			{
				// Same field-count detection for the write accessor, wired through
				// set_WriteMethod.
				int lC = aProperty.Owner.FieldCount;

				((IMethodInterfaceDecorator)this).HandleInterface(Services, aProperty.WriteMethod);
				((IMethodImplementationDecorator)this).HandleImplementation(Services, aProperty.WriteMethod);

				if (lC != aProperty.Owner.FieldCount)
					((BeginStatement)lStat.Body).Add(new AssignmentStatement(new ProcValue(new WithLocalValue(lStat.Items[0]), "set_WriteMethod", new FieldValue(new SelfValue(), aProperty.Owner.GetField(aProperty.Owner.FieldCount - 1)))));
			}

			// The property block is appended last, after the accessor blocks added by the calls
			// above, so the fields it assigns as ReadMethod and WriteMethod are set earlier in the
			// generated method.
			lIntf.SurroundMethodBody(null, lStat, SurroundMethod.Never);
		}

		/// <summary>
		/// As with methods and properties, the interface phase only attaches
		/// InjectIntoTargetAttribute.
		/// </summary>
		void IEventInterfaceDecorator.HandleInterface(IServices Services, IEventDefinition anEvent)
		{
			AddInjectAttribute(Services, anEvent);
		}

		/// <summary>
		/// Follows the property scheme: an AddEvent block with visibility and type, the implicit
		/// field, and then the add, remove and raise accessors. Each present accessor is handled as
		/// a method and wired by field count through set_AddMethod, set_RemoveMethod or
		/// set_RaiseMethod.
		/// </summary>
		void IEventImplementationDecorator.HandleImplementation(IServices Services, IEventDefinition anEvent, IMethodDefinition aAdd, IMethodDefinition aRemove, IMethodDefinition aRaise)
		{
			IMethodDefinition lIntf;
			IMethodDefinition lImpl;
			AddAutoGenMethod(Services, anEvent, out lIntf, out lImpl);
			WithStatement lStat = new WithStatement("aVal", (IType)Services.GetType("BranoMex.Prirara.Cirrus.IEventDefinition"), new ProcValue(new ParamValue(1), "AddEvent", new DataValue(anEvent.Name), new NilValue(), new DataValue(anEvent.Static)), null);
			lStat.Body = new BeginStatement(
				new AssignmentStatement(new ProcValue(new WithLocalValue(lStat.Items[0]), "set_Visibility", new DataValue((IType)Services.GetType("BranoMex.Prirara.Cirrus.Visibility"), (int)anEvent.Visibility))),
				new AssignmentStatement(new ProcValue(new WithLocalValue(lStat.Items[0]), "set_Type", new ProcValue(new WithLocalValue(lStat.Items[0]), "GetContextType", new DataValue(anEvent.Type.Fullname))))
				);

			if (anEvent.ImplicitField)
				((IFieldInterfaceDecorator)this).HandleInterface(Services, anEvent.GetImplicitField());

			if (aAdd != null)
			{
				int lC = anEvent.Owner.FieldCount;

				((IMethodInterfaceDecorator)this).HandleInterface(Services, aAdd);
				((IMethodImplementationDecorator)this).HandleImplementation(Services, aAdd);

				if (lC != anEvent.Owner.FieldCount)
					((BeginStatement)lStat.Body).Add(new AssignmentStatement(new ProcValue(new WithLocalValue(lStat.Items[0]), "set_AddMethod", new FieldValue(new SelfValue(), anEvent.Owner.GetField(anEvent.Owner.FieldCount - 1)))));
			}
			if (aRemove != null)
			{
				int lC = anEvent.Owner.FieldCount;

				((IMethodInterfaceDecorator)this).HandleInterface(Services, aRemove);
				((IMethodImplementationDecorator)this).HandleImplementation(Services, aRemove);

				if (lC != anEvent.Owner.FieldCount)
					((BeginStatement)lStat.Body).Add(new AssignmentStatement(new ProcValue(new WithLocalValue(lStat.Items[0]), "set_RemoveMethod", new FieldValue(new SelfValue(), anEvent.Owner.GetField(anEvent.Owner.FieldCount - 1)))));
			}

			if (aRaise != null)
			{
				// The raise accessor is optional, and when it is null no set_RaiseMethod is
				// emitted.
				int lC = anEvent.Owner.FieldCount;

				((IMethodInterfaceDecorator)this).HandleInterface(Services, aRaise);
				((IMethodImplementationDecorator)this).HandleImplementation(Services, aRaise);

				if (lC != anEvent.Owner.FieldCount)
					((BeginStatement)lStat.Body).Add(new AssignmentStatement(new ProcValue(new WithLocalValue(lStat.Items[0]), "set_RaiseMethod", new FieldValue(new SelfValue(), anEvent.Owner.GetField(anEvent.Owner.FieldCount - 1)))));
			}

			// The event block is appended after all accessor blocks, so every field it reads is
			// assigned before it in AutoGenHandleInterface.
			lIntf.SurroundMethodBody(null, lStat, SurroundMethod.Never);
		}
	}
}
