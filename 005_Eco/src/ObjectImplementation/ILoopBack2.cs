using Eco.ObjectRepresentation;

namespace Eco.ObjectImplementation
{
	///<summary>
	/// Extends <see cref="ILoopBack"/> with the method <see cref="SetContent"/>
	/// </summary>
	public interface ILoopBack2 : ILoopBack
	{
		/// <summary>
		/// Assigns an object with an ECO symbol table.
		/// </summary>
		/// <param name="content">The symbol table connected with the C# object.</param>
 		void SetContent( IContent content );
	}
}
