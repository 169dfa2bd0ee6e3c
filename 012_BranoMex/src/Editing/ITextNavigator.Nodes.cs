namespace Editing
{
	public partial interface ITextNavigator
	{
		/// <summary>Shows a parse node: in this view when it is in this view's file, else opens its file there.</summary>
		void NavigateTo(SyntaxNode point);
	}
}
