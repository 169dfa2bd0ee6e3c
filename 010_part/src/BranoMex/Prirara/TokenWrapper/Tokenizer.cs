/*
 * Wraps a Scanner so a source string becomes a flat list of TokenItem records with zero-based
 * positions. It also holds a static table of operator names, descriptions and kinds. Each Tokenize
 * overload sets up the one shared scanner, starts it, and copies each reported token into the
 * caller's list until the end-of-file token, which is itself added. Calls on one instance share
 * and reset that scanner's state.
 */
using Scanning;
using Tokens;

namespace BranoMex.Prirara.TokenWrapper
{
  public partial class Tokenizer
  {
    /// <summary>
    /// The one scanner used by every Tokenize call; each call sets its source, file name and
    /// options again before Start.
    /// </summary>
    private Scanner scanner;

    public Tokenizer()
    {
      scanner = new Scanner();
      scanner.RaiseErrors = false;
      // Whitespace, comments, directives and newlines are requested as tokens along with ordinary
      // code tokens.
      scanner.ReturnWhitespace = true;
      scanner.ReturnComments = true;
      scanner.ReturnDirectives = true;
      scanner.ReturnNewLines = true;
    }

    public void Tokenize(TokenItemCollection items, string fileName, string source, bool allowExtensions, bool reserved, bool includeDirectives)
    {
      // The collection is cleared first, so afterwards it holds only this source's tokens.
      items.Clear();
      scanner.AllowExtensions = allowExtensions;
      scanner.Source = source;
      scanner.FileName = fileName;
      scanner.IncludeDirectives = includeDirectives;
      scanner.Start();
      scanner.ReturnNewLines = true;
      while (true)
      {
        TokenItem item = new TokenItem();
        item.StartLine = (int)scanner.StartLine - 1;
        item.StartColumn = (int)scanner.StartColumn - 1;
        item.EndLine = (int)scanner.EndLine - 1;
        item.EndColumn = (int)scanner.EndColumn - 1;
        item.Text = scanner.TokenText;
        // When the scanner reports a special kind other than Invalid, that kind is stored instead
        // of the plain token kind.
        item.Kind = (scanner.SpecialToken == TokenKind.Invalid ? scanner.Token : scanner.SpecialToken);
        items.Add(item);
        // The check comes after Add, so the end-of-file token is always the last item and every
        // call adds at least one item.
        if (scanner.Token == TokenKind.EndOfFile)
        {
          return;
        }
        scanner.Next();
      }
    }

    /// <summary>
    /// Same loop as the collection overload, but the list is not cleared, so the new tokens are
    /// appended after any already present.
    /// </summary>
    public void Tokenize(TokenList items, string fileName, string source, bool allowExtensions, bool reserved, bool includeDirectives)
    {
      scanner.AllowExtensions = allowExtensions;
      scanner.Source = source;
      scanner.FileName = fileName;
      scanner.IncludeDirectives = includeDirectives;
      scanner.Start();
      scanner.ReturnNewLines = true;
      while (true)
      {
        TokenItem item = new TokenItem();
        item.StartLine = (int)scanner.StartLine - 1;
        item.StartColumn = (int)scanner.StartColumn - 1;
        item.EndLine = (int)scanner.EndLine - 1;
        item.EndColumn = (int)scanner.EndColumn - 1;
        item.Text = scanner.TokenText;
        item.Kind = (scanner.SpecialToken == TokenKind.Invalid ? scanner.Token : scanner.SpecialToken);
        items.Add(item);
        if (scanner.Token == TokenKind.EndOfFile)
        {
          return;
        }
        scanner.Next();
      }
    }

    public TokenItemCollection Tokenize(string fileName, string source, bool allowExtensions, bool reserved, bool includeDirectives)
    {
      TokenItemCollection result = new TokenItemCollection();
      // Reserves room for about one token per five characters plus 16, e.g. a 1000-character
      // source gets 216 slots; the list still grows past that when needed.
      result.Capacity = source.Length / 5 + 16;
      Tokenize(result, fileName, source, allowExtensions, reserved, includeDirectives);
      return result;
    }

    /// <summary>
    /// One array shared by all instances, with its 23 entries sorted by Name.
    /// </summary>
    public static OperatorInfo[] Operators = new OperatorInfo[]
    {
      new OperatorInfo("Add", "Addition (+)", OperatorKind.Binary),
      new OperatorInfo("BitwiseAnd", "Bitwise And", OperatorKind.Binary),
      new OperatorInfo("BitwiseNot", "BitwiseNot (not)", OperatorKind.Unary),
      new OperatorInfo("BitwiseOr", "Bitwise Or", OperatorKind.Binary),
      new OperatorInfo("BitwiseXor", "Bitwise Xor", OperatorKind.Binary),
      new OperatorInfo("Decrement", "Decrement (--)", OperatorKind.Unary),
      new OperatorInfo("Divide", "Division (/)", OperatorKind.Binary),
      new OperatorInfo("Equal", "Equality (=)", OperatorKind.Comparison),
      new OperatorInfo("Explicit", "Explicit", OperatorKind.Conversion),
      new OperatorInfo("Greater", "Greater than (>)", OperatorKind.Comparison),
      new OperatorInfo("GreaterOrEqual", "Greater or Equal (>=)", OperatorKind.Comparison),
      new OperatorInfo("Implicit", "Implicit", OperatorKind.Conversion),
      new OperatorInfo("Increment", "Increment (++)", OperatorKind.Unary),
      new OperatorInfo("Less", "Less than (<)", OperatorKind.Comparison),
      new OperatorInfo("LessOrEqual", "Less or Equal (<=)", OperatorKind.Comparison),
      new OperatorInfo("Minus", "Unary Minus (-)", OperatorKind.Unary),
      new OperatorInfo("Modulus", "Modulus (mod)", OperatorKind.Binary),
      new OperatorInfo("Multiply", "Multiplication (*)", OperatorKind.Binary),
      new OperatorInfo("NotEqual", "Inequality (<>)", OperatorKind.Comparison),
      new OperatorInfo("Plus", "Unary Plus (+)", OperatorKind.Unary),
      new OperatorInfo("ShiftLeft", "Shift Left (shl)", OperatorKind.Binary),
      new OperatorInfo("ShiftRight", "Shift Right (shr)", OperatorKind.Binary),
      new OperatorInfo("Subtract", "Subtraction (-)", OperatorKind.Binary),
    };

    /// <summary>
    /// One row of the operator table, holding a name, a display description and the operator's
    /// kind.
    /// </summary>
    public class OperatorInfo
    {
      public string Name;
      public string Description;
      public OperatorKind Kind;

      public OperatorInfo(string name, string description, OperatorKind kind)
      {
        Name = name;
        Description = description;
        Kind = kind;
      }
    }

    /// <summary>
    /// Conversion covers the Implicit and Explicit entries; the values are fixed at 0 to 3.
    /// </summary>
    public enum OperatorKind : int
    {
      Unary = 0,
      Binary = 1,
      Conversion = 2,
      Comparison = 3,
    }
  }
}
