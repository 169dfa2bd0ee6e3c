/*
 * Turns an external aspect attribute type into a live attribute instance and applies it to model
 * members. The constructor accepts only a type loaded from a Mono.Cecil module and asks the
 * owner's runner to create the instance from its assembly-qualified name. It then tests the type
 * against the owner's decorator types to fill Flags. AssociateWith later hands each member to the
 * runner's ProcessInterface or ProcessImplementation, at most once per member for each of the two
 * passes. Exceptions from the runner are reported to the host and set its Aborted flag.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.IO;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Runtime.Versioning;
using System.Security;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using System.Security.Permissions;
using System.Windows.Forms;
using System.Xml.Serialization;

using Metadata;
using Prirara.Compiler;
using CoreModel;
using ModuleScope = Mono.Cecil.ModuleDefinition; // an imported type's module (MetadataTypeReference.Reference.Scope)

namespace AspectBinding
{
	public class AttributeApplier
	{
		private AspectBinder OwnerValue;
		private BranoMex.Prirara.Cirrus.Implementation.AttributeReference AttributeLinkedValue;
		private AttributeFlags FlagsValue;
		private SourceLocation CodeNodeValue;
		/// <summary>
		/// Per-member bit mask of the passes already run: bit 1 is the interface pass and bit 2 the
		/// implementation pass, so 3 means both are done.
		/// </summary>
		private Dictionary<CodeModel.ModelElement, int> AssociatedValue;
		private OverloadResolver.AttributeInfo InfoValue;
		public AttributeFlags Flags
		{
			get
			{
				return FlagsValue;
			}
			set
			{
				FlagsValue = value;
			}
		}
		public OverloadResolver.AttributeInfo Info
		{
			get
			{
				return InfoValue;
			}
			set
			{
				InfoValue = value;
			}
		}
		public AttributeApplier(AspectBinder owner, SourceLocation node, TypeReference type, object[] args)
		{
			AssociatedValue = new Dictionary<CodeModel.ModelElement, int>();
			CodeNodeValue = node;
			OwnerValue = owner;
			// The runner needs the defining module's file name and assembly name. A type that is
			// not external, or whose scope is not a ModuleDefinition, is reported as
			// InvalidAspectType, and the constructor returns with Flags still empty.
			if (!type.IsExternal || !(((MetadataTypeReference)type).Reference.Scope is ModuleScope))
			{
				OwnerValue.Host.Error(CodeNodeValue, OpCode.InvalidAspectType, Helpers.GetDisplayTypeName(type));
				return;
			}
			ModuleScope scope = ((MetadataTypeReference)type).Reference.Scope as ModuleScope;
			BranoMex.Prirara.Cirrus.Implementation.Runner runner = OwnerValue.Runner;
			OwnerValue.Host.LoadedAssemblies.Add(scope.FileName);
			AttributeLinkedValue = runner.CreateAttribute(type.FullName + ", " + scope.Assembly.Name.FullName, args);
			// When the owner has an autoGenMethodDecorator and the type is compatible with it,
			// each implementation flag set below also sets its matching interface flag. Fields
			// have no implementation check, so FieldInterfaceFor comes only from its own test.
			bool alsoInterface = OwnerValue.autoGenMethodDecorator != null && OwnerValue.autoGenMethodDecorator.IsCompatibleWith(type, null);
			if (OwnerValue.typeInterfaceDecorator.IsCompatibleWith(type, null))
			{
				FlagsValue |= AttributeFlags.InterfaceFor;
			}
			if (OwnerValue.methodInterfaceDecorator.IsCompatibleWith(type, null))
			{
				FlagsValue |= AttributeFlags.MethodInterfaceFor;
			}
			if (OwnerValue.fieldInterfaceDecorator.IsCompatibleWith(type, null))
			{
				FlagsValue |= AttributeFlags.FieldInterfaceFor;
			}
			if (OwnerValue.eventInterfaceDecorator.IsCompatibleWith(type, null))
			{
				FlagsValue |= AttributeFlags.EventInterfaceFor;
			}
			if (OwnerValue.propertyInterfaceDecorator.IsCompatibleWith(type, null))
			{
				FlagsValue |= AttributeFlags.PropertyInterfaceFor;
			}
			if (OwnerValue.typeImplementationDecorator.IsCompatibleWith(type, null))
			{
				FlagsValue |= AttributeFlags.ImplementationFor;
				if (alsoInterface)
				{
					FlagsValue |= AttributeFlags.InterfaceFor;
				}
			}
			if (OwnerValue.methodImplementationDecorator.IsCompatibleWith(type, null))
			{
				FlagsValue |= AttributeFlags.MethodImplementationFor;
				if (alsoInterface)
				{
					FlagsValue |= AttributeFlags.MethodInterfaceFor;
				}
			}
			if (OwnerValue.eventImplementationDecorator.IsCompatibleWith(type, null))
			{
				FlagsValue |= AttributeFlags.EventImplementationFor;
				if (alsoInterface)
				{
					FlagsValue |= AttributeFlags.EventInterfaceFor;
				}
			}
			if (OwnerValue.propertyImplementationDecorator.IsCompatibleWith(type, null))
			{
				FlagsValue |= AttributeFlags.PropertyImplementationFor;
				if (alsoInterface)
				{
					FlagsValue |= AttributeFlags.PropertyInterfaceFor;
				}
			}
		}
		/// <summary>
		/// Forwards a named argument to the owner's runner for the instance the constructor
		/// created.
		/// </summary>
		internal void SetAttributeNamedParameter(string Name, object value)
		{
			OwnerValue.runner.SetAttributeNamedParameter(AttributeLinkedValue, Name, value);
		}
		/// <summary>
		/// Interface picks the pass. Trace for one member m: (m, true) stores 1 and dispatches; a
		/// repeat (m, true) returns at once; (m, false) then stores 3 and dispatches. A member
		/// whose kind matches no case, or whose flag is not set, is still marked.
		/// </summary>
		public void AssociateWith(CodeModel.ModelElement Member, bool Interface)
		{
			int association;
			if (!AssociatedValue.TryGetValue(Member, out association))
			{
				association = 0;
			}
			if (Interface)
			{
				if ((association & 1) != 0)
				{
					return;
				}
				association |= 1;
			}
			else
			{
				if ((association & 2) != 0)
				{
					return;
				}
				association |= 2;
			}
			// The bit is stored before dispatch, so a member whose processing throws counts as
			// done and is not tried again in that pass.
			AssociatedValue[Member] = association;
			try
			{
				// The owner's services are given this applier's source location and this applier
				// as scope before the member is wrapped and handed to the runner.
				OwnerValue.services.CurrentPosition = CodeNodeValue;
				OwnerValue.services.Scope = this;
				switch (Member.ElementKind)
				{
					case MemberKind.Type:
					{
						if (Interface)
						{
							if ((FlagsValue & AttributeFlags.InterfaceFor) != 0)
							{
								OwnerValue.Runner.ProcessInterface(AttributeLinkedValue, (BranoMex.Prirara.Cirrus.ITypeDefinition)OwnerValue.services.WrapType((TypeReference)Member));
							}
						}
						else if ((FlagsValue & AttributeFlags.ImplementationFor) != 0)
						{
							OwnerValue.Runner.ProcessImplementation(AttributeLinkedValue, (BranoMex.Prirara.Cirrus.ITypeDefinition)OwnerValue.services.WrapType((TypeReference)Member));
						}
						break;
					}
					case MemberKind.Method:
					{
						if (Interface)
						{
							if ((FlagsValue & AttributeFlags.MethodInterfaceFor) != 0)
							{
								OwnerValue.Runner.ProcessInterface(AttributeLinkedValue, (BranoMex.Prirara.Cirrus.IMethodDefinition)OwnerValue.services.WrapMethod((MethodSymbol)Member));
							}
						}
						else if ((FlagsValue & AttributeFlags.MethodImplementationFor) != 0)
						{
							OwnerValue.Runner.ProcessImplementation(AttributeLinkedValue, (BranoMex.Prirara.Cirrus.IMethodDefinition)OwnerValue.services.WrapMethod((MethodSymbol)Member));
						}
						break;
					}
					// Constants and fields share the field wrapper and have only an interface
					// step; in the implementation pass they fall through to break.
					case MemberKind.Constant:
					case MemberKind.Field:
					{
						if (Interface && (FlagsValue & AttributeFlags.FieldInterfaceFor) != 0)
						{
							OwnerValue.Runner.ProcessInterface(AttributeLinkedValue, (BranoMex.Prirara.Cirrus.IFieldDefinition)OwnerValue.services.WrapField((FieldSymbol)Member));
						}
						break;
					}
					case MemberKind.Event:
					{
						if (Interface)
						{
							if ((FlagsValue & AttributeFlags.EventInterfaceFor) != 0)
							{
								OwnerValue.Runner.ProcessInterface(AttributeLinkedValue, (BranoMex.Prirara.Cirrus.IEventDefinition)OwnerValue.services.WrapEvent((CoreModel.IEvent)Member));
							}
						}
						else if ((FlagsValue & AttributeFlags.EventImplementationFor) != 0)
						{
							OwnerValue.Runner.ProcessImplementation(AttributeLinkedValue, (BranoMex.Prirara.Cirrus.IEventDefinition)OwnerValue.services.WrapEvent((CoreModel.IEvent)Member));
						}
						break;
					}
					case MemberKind.Property:
					{
						if (Interface)
						{
							if ((FlagsValue & AttributeFlags.PropertyInterfaceFor) != 0)
							{
								OwnerValue.Runner.ProcessInterface(AttributeLinkedValue, (BranoMex.Prirara.Cirrus.IPropertyDefinition)OwnerValue.services.WrapProperty((CoreModel.IProperty)Member));
							}
						}
						else if ((FlagsValue & AttributeFlags.PropertyImplementationFor) != 0)
						{
							OwnerValue.Runner.ProcessImplementation(AttributeLinkedValue, (BranoMex.Prirara.Cirrus.IPropertyDefinition)OwnerValue.services.WrapProperty((CoreModel.IProperty)Member));
						}
						break;
					}
				}
			}
			catch (Exception ex)
			{
				// Exceptions are not rethrown. The message is reported at the attribute's
				// location, and Aborted is set on the host.
				OwnerValue.Host.Error(CodeNodeValue, OpCode.ExceptionDuringAspect, ex.Message);
				OwnerValue.Host.Aborted = true;
			}
		}
	}
}
