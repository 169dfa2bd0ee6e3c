using System.Linq;
using App.Interop;
using BranoMex.Prirara.TokenWrapper;
using Microsoft.VisualStudio.TextManager.Interop;
using Xunit;

namespace BranoMex.Prirara.VisualStudio.Tests
{
	public class ColorableItemTests
	{
		static string NameOf(TokenType type)
		{
			string name;
			new ColorableItem(type).GetDisplayName(out name);
			return name;
		}

		[Fact]
		public void TheSevenColourItemsFollowTokenTypesOneToSeven()
		{
			// LanguageService.Init builds its items from (TokenType)(i + 1), i = 0..6.
			string[] names = Enumerable.Range(0, 7).Select(i => NameOf((TokenType)(i + 1))).ToArray();
			Assert.Equal(new[] { "Keyword", "Comment", "XML Doc Comment", "Identifier", "String", "Number", "Operator" }, names);
			Assert.Null(NameOf(TokenType.Text));
			Assert.Null(NameOf(TokenType.Symbol));
		}

		[Fact]
		public void ScannedTokensGetTheColourOfTheirKind()
		{
			var tokens = new Tokenizer().Tokenize("a.pas", "/// doc\r\nbegin x := 'a' + 1; // c", false, false, true)
				.Where(t => t.Type != TokenType.Whitespace && t.Type != TokenType.Text).ToArray();
			Assert.Equal("XML Doc Comment|Keyword|Identifier|Operator|String|Operator|Number||Comment",
				string.Join("|", tokens.Select(t => NameOf(t.Type))));
			COLORINDEX[] fg = new COLORINDEX[1], bg = new COLORINDEX[1];
			new ColorableItem(tokens[0].Type).GetDefaultColors(fg, bg);
			Assert.Equal(COLORINDEX.CI_DARKGREEN, fg[0]);
		}
	}
}
