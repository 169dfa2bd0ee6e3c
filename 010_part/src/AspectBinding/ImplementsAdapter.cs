/*
 * Exposes one interface-implementation entry to aspect code: the stored ConstantExpression holds
 * the interface method, the interface type and the implementing method, and each property wraps
 * its part through the CompilerHost.
 */
namespace AspectBinding {
  using System;

  using BranoMex.Prirara.Cirrus;
  using BranoMex.Prirara.Cirrus.Values;

	internal class ImplementsAdapter : TypeWrapperBase, IImplements {
    internal Prirara.Compiler.ConstantExpression implementation;
		public ImplementsAdapter(CompilerHost host, Prirara.Compiler.ConstantExpression entry) : base(host) { implementation = entry; }
    public IMethod InterfaceMethod { get { return Host.WrapMethod(implementation.Container); } }
		public IType InterfaceType { get { return Host.WrapType(implementation.ValueType); } }
		/// <summary>
		/// Owner is read back with an "as" cast, so an owner that is not a MethodDefinition reaches
		/// WrapMethod as null.
		/// </summary>
		public IMethod Method { get { return Host.WrapMethod(implementation.Owner as CoreModel.MethodDefinition); } }
	}
}
