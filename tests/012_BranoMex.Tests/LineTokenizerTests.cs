using System;
using System.Linq;
using BranoMex.Prirara.TokenWrapper;
using Design;
using Editing;
using Microsoft.VisualStudio.TextManager.Interop;
using SyntaxTree;
using Xunit;
using EditorSupport;

namespace BranoMex.Prirara.VisualStudio.Tests
{
	public class LineTokenizerTests
	{
		// The host's buffer, as the editor hands it to the line tokenizer: only the reads it makes.
		class Buffer : IDesignModel
		{
			readonly string[] lines;
			public Buffer(string title, params string[] lines) { Title = title; this.lines = lines; }
			public string Title { get; }
			public int LineCount => lines.Length;
			public int GetIndex(int line) => lines[line].Length;
			public string GetLineText(int line) => lines[line];
			public string GetNameOf(TextRange range) =>
				string.Join("\r\n", Enumerable.Range(range.StartLine, range.EndLine - range.StartLine + 1).Select(i =>
					lines[i].Substring(i == range.StartLine ? range.StartColumn : 0).Substring(0, (i == range.EndLine ? range.EndColumn : lines[i].Length) - (i == range.StartLine ? range.StartColumn : 0))));
			public ParserManager ParserManager => null;
			public void Load() => throw new NotSupportedException();
			public void Save() => throw new NotSupportedException();
			public void Validate() => throw new NotSupportedException();
			public IVsTextLines TextLines => throw new NotSupportedException();
			public object BufferObject => throw new NotSupportedException();
			public string TextBuffer => Title;
			public ParseTree.CodeDocument Item => throw new NotSupportedException();
			public ParseTree.CodeDocument ali => throw new NotSupportedException();
			public ParseTree.CodeDocument ParsedDocument => throw new NotSupportedException();
			public ParseTree.CodeDocument Editor => throw new NotSupportedException();
			public string GetName() => throw new NotSupportedException();
			public string GetNameAt(int line) => throw new NotSupportedException();
			public TextRange Insert(string text, TextRange range) => throw new NotSupportedException();
			public TextRange Insert(string text, TextPosition position) => throw new NotSupportedException();
			public void InsertText(string text, TextRange range) => throw new NotSupportedException();
			public void ReplaceText(string text, TextRange range) => throw new NotSupportedException();
			public void ReplaceText(string text, TextPosition position) => throw new NotSupportedException();
			public void DeleteText(TextRange range) => throw new NotSupportedException();
			public void Add(TextRange range) => throw new NotSupportedException();
			public void IndentTo(TextPosition position, int column) => throw new NotSupportedException();
			public bool IsReady => throw new NotSupportedException();
			public void Rename(string text) => throw new NotSupportedException();
			public void Attach(object element) => throw new NotSupportedException();
			public string Resolve(string constantName) => throw new NotSupportedException();
		}

		[Fact]
		public void AMultilineCommentIsFiledOnEveryLineItCoversAndTheTokensAfterItStayFindable()
		{
			var tokenizer = new LineTokenizer(new Buffer("unit1.pas", "begin { one", "two", "three } x := 1;", "end."));
			try
			{
				Assert.True(tokenizer[0].Multiline && tokenizer[0].IsComment);
				Assert.True(tokenizer[1].Multiline && tokenizer[1].IsComment);
				Assert.Equal(TokenType.Comment, tokenizer[1].Single().Type);
				Assert.Same(tokenizer[0].Last.Token, tokenizer[2].First.Token);
				Assert.Equal("x", tokenizer.PositionToToken(2, 9).Text); // x is 8..9; a boundary gives the token filed first
				Assert.Equal(TokenType.Keyword, tokenizer.PositionToToken(3, 1).Type);
				Assert.Same(tokenizer, LineTokenizer.Instances["unit1.pas"]);
			}
			finally
			{
				tokenizer.Release();
			}
			Assert.False(LineTokenizer.Instances.ContainsKey("unit1.pas"));
		}
	}
}
