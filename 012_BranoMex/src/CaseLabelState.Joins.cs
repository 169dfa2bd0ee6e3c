// The case-label state's readings of the code model (009): the buffer's parsed unit and a
// variable declaration's type node.
public static class CaseLabelStateNames
{
	extension(BranoMex.Prirara.VisualStudio.Utilities.BufferUtil buffer)
	{
		/// <summary>The root of the buffer's parsed unit (the document's Root), where a position's node is found.</summary>
		public ParseTree.CompilationUnit globalIdCollection
		{
			get { return buffer.Document == null ? null : buffer.Document.Root; }
		}
	}

	extension(ParseTree.LocalDeclaration declaration)
	{
		/// <summary>The declared type's node (Type); null when the declaration only infers its type.</summary>
		public ParseTree.IReturnReference TypeReference
		{
			get { return declaration.Type; }
		}
	}
}
