namespace Eco.ObjectImplementation
{
	using System.ComponentModel;
	using Eco.ObjectRepresentation;

	/// <summary>
	/// Interface for the symbol table used by ECO for the execution of a C# object.
	/// </summary>
	public interface IContent : INotifyPropertyChanged
	{
		/// <summary>
		/// Members are reached by their loopback index, in the same way as ILoopBack.
		/// </summary>
		object get_MemberByIndex(int index);
		void set_MemberByIndex(int index, object value);
		IObjectInstance AsIObject();
		/// <summary>
		/// These two methods check the state of the loopback link between the content and its
		/// object.
		/// </summary>
		void AssertLoopbackUnassigned();
        void LoopbackValid();
	}
}
