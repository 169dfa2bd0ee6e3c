namespace Eco.ObjectImplementation
{
	///<summary>
	/// Part of the interface for objects.
	/// <note role="implement">Implemented by the code to accommodate the
	/// possibility to let objcts access other objects by using ECO properties. There are no design time support for being able to create
	/// such objects.</note>
	/// </summary>
	public interface IInternalObjectContentFactory
	{
		/// <summary>
		/// Called when creating content for a .NET object fails, so that the partly built content
		/// can be handled.
		/// </summary>
		void CreateContentFailed(IContent obj, object dotNetObject);
		
		/// <summary>
		/// Builds the content that backs a generated object, which then reaches its members through
		/// the loopback.
		/// </summary>
		IContent CreateContent(ILoopBack dotNetObject);
	}
}
