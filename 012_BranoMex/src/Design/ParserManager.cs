namespace Design
{
	using System.Collections.Generic;
	using BranoMex.Prirara.TokenWrapper;
	using SyntaxTree;

	/// <summary>
	/// The parser a design model tokenizes its buffer with (IDesignModel.ParserManager): the
	/// scanner settings of its low-level parser, a full tokenizing pass, and the notice that a line
	/// tokenizer has re-tokenized some lines on its own.
	/// </summary>
	public class ParserManager
	{
		private readonly Tokenizer tokenizer = new Tokenizer();

		public ParserManager(LowLevelParser lowLevelParser)
		{
			LowLevelParser = lowLevelParser;
		}

		public LowLevelParser LowLevelParser { get; private set; }

		/// <summary>Raised by NotifyLinesChanged with the lines a line tokenizer rebuilt.</summary>
		public event LinesChangedHandler LinesChanged;

		public List<TokenItem> Tokenize(string code)
		{
			return tokenizer.ProcessText("", code, LowLevelParser.DefineCollection, true, LowLevelParser.Style);
		}

		public void NotifyLinesChanged(object sender, LineList lines)
		{
			LinesChangedHandler handler = LinesChanged;
			if (handler != null)
				handler(sender, lines);
		}
	}

	public delegate void LinesChangedHandler(object sender, LineList lines);

	/// <summary>
	/// The scanner settings of the parser a buffer belongs to, as Tokenizer.ProcessText takes them:
	/// DefineCollection whether the language extensions (and their conditional symbols) are on,
	/// Style whether directives come back as tokens.
	/// </summary>
	public class LowLevelParser
	{
		public bool DefineCollection;
		public bool Style;
	}
}
