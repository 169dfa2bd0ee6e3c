/*
 * Presents an aspect declaration attached to a code-model element through the Cirrus attribute
 * interfaces. Positional and named arguments live in the declaration's own lists, and each is
 * addressed by index. Incoming Cirrus values are turned into expressions by Host.BuildValue, and
 * stored expressions are turned back by Host.ToCirrusValue. ResolveMembers applies the edited
 * declaration to the target through the host context.
 */
using System;

#pragma warning disable 1591, 0419, 1574, 1587
namespace AspectBinding
{
	internal class AttributeWrapper : TypeWrapperBase, BranoMex.Prirara.Cirrus.IAttribute, BranoMex.Prirara.Cirrus.IAttributeDefinition
	{
		private CoreModel.AspectDeclaration declaration;

		private CodeModel.ModelElement target;

		/// <summary>
		/// Used as the context for every Host.BuildValue conversion in this wrapper.
		/// </summary>
		private CoreModel.DisplayContext displayContext;

		public AttributeWrapper(CompilerHost host, CoreModel.DisplayContext displayContext, CoreModel.AspectDeclaration declaration, CodeModel.ModelElement target)
			: base(host)
		{
			this.target = target;
			this.declaration = declaration;
			this.displayContext = displayContext;
		}

		public BranoMex.Prirara.Cirrus.IType Type
		{
			get
			{
				// With no bound constructor the declared type is reported; once a constructor is
				// set, its declaring type is reported instead.
				if (declaration.Constructor == null)
				{
					return Host.WrapType(declaration.Type);
				}
				return Host.WrapType(declaration.Constructor.DeclaringType);
			}
			set
			{
				// The constructor is cleared first so the getter above reports the new type rather
				// than the old constructor's declaring type.
				declaration.Constructor = null;
				declaration.Type = CompilerHost.UnwrapType(value);
			}
		}

		public void AddParameter(BranoMex.Prirara.Cirrus.Values.Value value)
		{
			CoreModel.ExpressionNode expression = Host.BuildValue(displayContext, null, value);
			// A value that BuildValue cannot convert is rejected here, and no argument is added.
			if (expression == null)
			{
				throw new System.ArgumentNullException("value");
			}
			declaration.Arguments.Add(expression, (CoreModel.TypeReference)null, CoreModel.ParameterMode.Positional);
		}

		public void ResolveMembers()
		{
			ScopeContext scope = Host.GetScope((CoreModel.ClassSymbol)null);
			// A failure here does not throw; it only sets HasErrors on the shared context, so
			// callers must check that flag.
			if (!Host.Context.ApplyAttribute(scope.aFile as Session, scope, declaration, target as CoreModel.SymbolOwner))
			{
				Host.Context.HasErrors = true;
			}
		}

		public void SetParameter(int index, BranoMex.Prirara.Cirrus.Values.Value value)
		{
			declaration.Arguments[index].Value = Host.BuildValue(displayContext, null, value);
		}

		public void DeleteParameter(int index)
		{
			declaration.Arguments.RemoveAt(index);
		}

		public void SetNamedParameterValue(int index, BranoMex.Prirara.Cirrus.Values.Value value)
		{
			declaration.NamedArguments[index].Value = Host.BuildValue(displayContext, null, value);
		}

		public void DeleteNamedParameter(int index)
		{
			declaration.NamedArguments.RemoveAt(index);
		}

		public void AddNamedParameter(string name, BranoMex.Prirara.Cirrus.Values.Value value)
		{
			CoreModel.NamedArgument argument = declaration.NamedArguments.Add();
			argument.Value = Host.BuildValue(displayContext, null, value);
			// The name is stored both as given and upper-cased.
			argument.SetNames(name, CoreModel.Helpers.ToUpperFast(name));
		}

		public bool GetNamedParameterIsProperty(int index)
		{
			// Any named argument that is not a field is reported as a property.
			return !declaration.NamedArguments[index].IsField;
		}

		public string GetNamedParameterName(int index)
		{
			return declaration.NamedArguments[index].RawName;
		}

		public BranoMex.Prirara.Cirrus.Values.Value GetNamedParameterValue(int index)
		{
			return Host.ToCirrusValue(declaration.NamedArguments[index].Value);
		}

		public BranoMex.Prirara.Cirrus.Values.Value GetParameter(int index)
		{
			return Host.ToCirrusValue(declaration.Arguments[index].Value);
		}

		public BranoMex.Prirara.Cirrus.IMethod Constructor
		{
			get
			{
				return Host.WrapMethod(declaration.Constructor);
			}
		}

		public int NamedParameterCount
		{
			get
			{
				return declaration.NamedArgumentCount;
			}
		}

		public int ParameterCount
		{
			get
			{
				return declaration.ArgumentCount;
			}
		}
	}
}
