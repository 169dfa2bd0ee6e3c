namespace SyntaxTree
{
	using System;

	/// <summary>
	/// Written here from its one reader, SingleFileGenerator.DoFireCodeModelChange: a code-model
	/// lookup that stops because the compile behind it was aborted. The generator then queues the
	/// file in FileRegistry to retry instead of counting it done. (Nothing in 009/010 throws it yet.)
	/// </summary>
	public class CompilationAbortedException : Exception
	{
		public CompilationAbortedException() : base("The compilation was aborted.")
		{
		}

		public CompilationAbortedException(string message) : base(message)
		{
		}
	}
}
