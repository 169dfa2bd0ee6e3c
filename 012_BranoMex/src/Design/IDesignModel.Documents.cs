namespace Design
{
	public partial interface IDesignModel
	{
		/// <summary>
		/// The buffer's code document (its parse and code model), under the names its readers give
		/// it: Item (the view filter), ali (completion), ParsedDocument (BufferUtil.Document),
		/// Editor (the code window manager's active document).
		/// </summary>
		ItemKind Item { get; }

		ItemKind ali { get; }

		ItemKind ParsedDocument { get; }

		ItemKind Editor { get; }
	}
}
