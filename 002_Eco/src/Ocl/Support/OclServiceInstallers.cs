/*
 * Adds two list operations, indexOf0 and at0, to both OCL and the action language. Each class
 * installs a separate new instance into each of the two services and declares its signature in
 * Init. In Evaluate, each reads the collection from Values[0] and the second argument from
 * Values[1]. indexOf0 returns the Integer from the collection's IndexOf, while at0 returns the
 * element found at the given index.
 */
using System;
using Eco.ObjectRepresentation;
using Eco.Services;
using Eco.Handles;
using Eco.UmlRt;
namespace Eco.Ocl.Support
{
	/// <summary>
	/// Handling of class IndexOf0.
	/// </summary>
	public class IndexOf0: OclOperationBase
	{
		/// <summary>
		/// Installs the operation in the languages.
		/// </summary>
		public static void InstallOperation(IEcoServiceProvider serviceProvider)
		{
			if (serviceProvider == null)
				throw new ArgumentNullException("serviceProvider");
			// Each of the two services gets its own instance.
			EcoServiceHelper.GetOclService(serviceProvider).InstallOperation(new IndexOf0());
			EcoServiceHelper.GetActionLanguageService(serviceProvider).InstallOperation(new IndexOf0());
		}
		/// <summary>
		/// Perform the operation.
		/// </summary>
		public override void Evaluate(IOclOperationParameters oclParameters)
		{
			if (oclParameters == null)
				throw new ArgumentNullException("oclParameters");
			IElementCollection col = oclParameters.Values[0].Element as IElementCollection;
			IElement element = oclParameters.Values[1].Element;
			// Whatever IndexOf returns for an element that is not in the collection is passed on
			// unchanged.
			var index = col.IndexOf(element);
			// The index is wrapped as a new constant of the Integer result type.
			oclParameters.Result.SetOwnedElement(Support.CreateNewConstant(ResultType, index));
		}
		protected override void Init()
		{
			IOclType[] parameterTypes = new IOclType[2];
			parameterTypes[0] = Support.ListType;
			parameterTypes[1] = Support.AnyType;
			InternalInit("indexOf0", parameterTypes, Support.IntegerType);
		}
	}
	/// <summary>
	/// Handling of class At0.
	/// </summary>
	public class At0: OclOperationBase
	{
		/// <summary>
		/// Installs the operation in the languages.
		/// </summary>
		public static void InstallOperation(IEcoServiceProvider serviceProvider)
		{
			if (serviceProvider == null)
				throw new ArgumentNullException("serviceProvider");
			EcoServiceHelper.GetOclService(serviceProvider).InstallOperation(new At0());
			EcoServiceHelper.GetActionLanguageService(serviceProvider).InstallOperation(new At0());
		}
		/// <summary>
		/// Perform the operation.
		/// </summary>
		public override void Evaluate(IOclOperationParameters oclParameters)
		{
			if (oclParameters == null)
				throw new ArgumentNullException("oclParameters");
			IElementCollection col = oclParameters.Values[0].Element as IElementCollection;
			// The unboxing cast requires the boxed value to be exactly an int.
			int index = (int)oclParameters.Values[1].Element.AsObject;
			IElement element = col[index];
			// The element is set as a reference, so the result is the collection's own element
			// rather than a new constant.
			oclParameters.Result.SetReferenceElement(element);
		}
		/// <summary>
		/// Initialize the operation.
		/// </summary>
		protected override void Init()
		{
			IOclType[] parameterTypes = new IOclType[2];
			parameterTypes[0] = Support.ListType;
			parameterTypes[1] = Support.IntegerType;
			// The result type is deduced from the element type of the source list, so at0 on a
			// list of some class yields that class.
			InternalInit("at0", parameterTypes, OclResultTypeDeduceMethod.ListElementTypeOfSource);
		}
	}
}
