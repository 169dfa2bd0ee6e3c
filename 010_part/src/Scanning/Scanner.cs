namespace Scanning
{
  using System;
  using System.Collections.Generic;
  using System.Text;
  using Tokens;

  /// <summary>
  /// A scanner error (unterminated string or comment, unknown character), thrown only when
  /// Scanner.RaiseErrors is set.
  /// </summary>
  public class ScannerException : Exception
  {
    private int line;
    private int column;

    public ScannerException(string message, int line, int column) : base(message)
    {
      this.line = line;
      this.column = column;
    }

    public int Line { get { return line; } }
    public int Column { get { return column; } }
  }

  /// <summary>
  /// Splits Pascal-style source into tokens, one at a time: Start reads the first, Next each
  /// following one. Token is the kind; a word that is a keyword only in some places (a soft
  /// keyword) comes back as Identifier with its keyword kind in SpecialToken, which is Invalid
  /// otherwise. Lines and columns are 1-based; the end position is the one just after the token.
  /// Whitespace, line breaks, comments and directives are skipped unless the Return* switches ask
  /// for them.
  /// </summary>
  public class Scanner
  {
    private static readonly Dictionary<string, TokenKind> reservedWords = new Dictionary<string, TokenKind>
    {
      { "AND", TokenKind.And },
      // the visibility sections and modifiers (the type and member parsers read them as Token);
      // "assembly" stays soft (System.Reflection.Assembly is a name; the parsers read it as SoftToken)
      { "PRIVATE", TokenKind.Private },
      { "PROTECTED", TokenKind.Protected },
      { "PUBLIC", TokenKind.Public },
      { "PUBLISHED", TokenKind.Published },
      { "AS", TokenKind.As },
      { "BEGIN", TokenKind.Begin },
      { "CASE", TokenKind.Case },
      { "CLASS", TokenKind.Class },
      { "CONST", TokenKind.Const },
      { "CONSTRUCTOR", TokenKind.Constructor },
      { "DIV", TokenKind.Div },
      { "DO", TokenKind.Do },
      { "DOWNTO", TokenKind.Downto },
      { "ELSE", TokenKind.Else },
      { "END", TokenKind.End },
      { "EXCEPT", TokenKind.Except },
      { "FINALIZATION", TokenKind.Finalization },
      { "FINALLY", TokenKind.Finally },
      { "FOR", TokenKind.For },
      { "FUNCTION", TokenKind.Function },
      { "IF", TokenKind.If },
      { "IMPLEMENTATION", TokenKind.Implementation },
      { "IN", TokenKind.In },
      { "INHERITED", TokenKind.Inherited },
      { "INITIALIZATION", TokenKind.Initialization },
      { "INTERFACE", TokenKind.Interface },
      { "IS", TokenKind.Is },
      { "LIBRARY", TokenKind.Library },
      { "METHOD", TokenKind.Method },
      { "MOD", TokenKind.Mod },
      { "NAMESPACE", TokenKind.Namespace },
      { "NIL", TokenKind.Nil },
      { "NOT", TokenKind.Not },
      { "OF", TokenKind.Of },
      { "OPERATOR", TokenKind.Operator },
      { "OR", TokenKind.Or },
      { "OUT", TokenKind.Out },
      { "PACKED", TokenKind.Packed },
      { "PROCEDURE", TokenKind.Procedure },
      { "PROPERTY", TokenKind.Property },
      { "RAISE", TokenKind.Raise },
      { "RECORD", TokenKind.Record },
      { "REPEAT", TokenKind.Repeat },
      { "SET", TokenKind.Set },
      { "SHL", TokenKind.Shl },
      { "SHR", TokenKind.Shr },
      { "THEN", TokenKind.Then },
      { "TO", TokenKind.To },
      { "TRY", TokenKind.Try },
      { "TYPE", TokenKind.Type },
      { "UNIT", TokenKind.Unit },
      { "UNTIL", TokenKind.Until },
      { "USES", TokenKind.Uses },
      { "VAR", TokenKind.Var },
      { "WHILE", TokenKind.While },
      { "WITH", TokenKind.With },
      { "XOR", TokenKind.Xor }
    };

    private static readonly Dictionary<string, TokenKind> softKeywords = new Dictionary<string, TokenKind>
    {
      { "ABSTRACT", TokenKind.Abstract },
      { "ASPECT", TokenKind.Aspect },
      { "ARRAY", TokenKind.Array }, // soft: the parsers take it as a type only before "of" or "[" (System.Array is a name)
      { "ASSEMBLY", TokenKind.Assembly },
      { "ASYNC", TokenKind.Async },
      { "AWAIT", TokenKind.Await },
      { "BREAK", TokenKind.Break },
      { "BY", TokenKind.By },
      { "CONTINUE", TokenKind.Continue },
      { "DELEGATE", TokenKind.Delegate },
      { "DEPRECATED", TokenKind.Deprecated },
      { "DESC", TokenKind.Desc },
      { "ASC", TokenKind.Asc },
      { "DISTINCT", TokenKind.Distinct },
      { "DYNAMIC", TokenKind.Dynamic },
      { "EACH", TokenKind.Each },
      { "EMPTY", TokenKind.Empty },
      { "ENSURE", TokenKind.Ensure },
      { "ENUM", TokenKind.Enum },
      { "EVENT", TokenKind.Event },
      { "EXIT", TokenKind.Exit },
      { "EXTENSION", TokenKind.Extension },
      { "EXTERNAL", TokenKind.External },
      { "FALSE", TokenKind.False },
      { "FINALIZER", TokenKind.Finalizer },
      { "FLAGS", TokenKind.Flags },
      { "FROM", TokenKind.From },
      { "FUTURE", TokenKind.Future },
      { "GLOBAL", TokenKind.Global },
      { "GROUP", TokenKind.Group },
      { "INDEX", TokenKind.Index },
      { "INTO", TokenKind.Into },
      { "INVARIANTS", TokenKind.Invariants },
      { "JOIN", TokenKind.Join },
      { "LOCKING", TokenKind.Locking },
      { "LOOP", TokenKind.Loop },
      { "MATCHING", TokenKind.Matching },
      { "MODULE", TokenKind.Module },
      { "NESTED", TokenKind.Nested },
      { "NEW", TokenKind.New },
      { "NULLABLE", TokenKind.Nullable },
      { "ON", TokenKind.On },
      { "ORDER", TokenKind.Order },
      { "PARALLEL", TokenKind.Parallel },
      { "PARAMS", TokenKind.Params },
      { "PARTIAL", TokenKind.Partial },
      { "PINNED", TokenKind.Pinned },
      { "PLATFORM", TokenKind.Platform },
      { "QUERYABLE", TokenKind.Queryable },
      { "REFERENCE", TokenKind.Reference },
      { "REQUIRE", TokenKind.Require },
      { "RESULT", TokenKind.Result },
      { "REVERSE", TokenKind.Reverse },
      { "SEALED", TokenKind.Sealed },
      { "SELECT", TokenKind.Select },
      { "SELF", TokenKind.Self },
      { "SEQUENCE", TokenKind.Sequence },
      { "SKIP", TokenKind.Skip },
      { "STATIC", TokenKind.Static },
      { "STEP", TokenKind.Step },
      { "TAKE", TokenKind.Take },
      { "TARGET", TokenKind.Target },
      { "SOURCE", TokenKind.Source },
      { "TRUE", TokenKind.True },
      { "TYPEOF", TokenKind.Typeof },
      { "UNSAFE", TokenKind.Unsafe },
      { "USING", TokenKind.Using },
      { "WHERE", TokenKind.Where },
      { "YIELD", TokenKind.Yield },
      { "ADD", TokenKind.Add },
      { "REMOVE", TokenKind.Remove },
      { "READ", TokenKind.Read },
      { "WRITE", TokenKind.Write },
      { "DEFAULT", TokenKind.Default },
      { "DESTRUCTOR", TokenKind.Destructor },
      { "FINAL", TokenKind.Final },
      { "IMPLEMENTS", TokenKind.Implements },
      { "IMPLIES", TokenKind.Implies },
      { "ITERATOR", TokenKind.Iterator },
      { "LET", TokenKind.Let },
      { "LOCKED", TokenKind.Locked },
      { "OLD", TokenKind.Old },
      { "OVERRIDE", TokenKind.Override },
      { "REINTRODUCE", TokenKind.Reintroduce },
      { "FORWARD", TokenKind.Forward },
      { "VIRTUAL", TokenKind.Virtual },
      { "STRICT", TokenKind.Strict },
      { "STDCALL", TokenKind.Stdcall },
      { "CDECL", TokenKind.Cdecl },
      { "SAFECALL", TokenKind.Safecall },
      { "SIZEOF", TokenKind.SizeOf },
      { "EQUALS", TokenKind.EqualsKeyword },
      { "OBJECT", TokenKind.Object },
      { "STRING", TokenKind.String }
    };

    /// <summary>Whether the word (any case) is a reserved word, which an identifier must escape with '&amp;'.</summary>
    public static bool IsReservedWord(string word)
    {
      return word != null && reservedWords.ContainsKey(word.ToUpperInvariant());
    }

    private string source = "";
    private string fileName = "";
    private int position;
    private int line;
    private int column;

    private TokenKind token;
    private TokenKind specialToken;
    private string tokenText = "";
    private int startLine, startColumn, endLine, endColumn;
    private int startOffset, endOffset;

    private bool raiseErrors = true;
    private bool returnWhitespace;
    private bool returnComments;
    private bool returnDirectives;
    private bool returnNewLines;
    private bool allowExtensions = true;
    private bool includeDirectives = true;
    private bool allowUnicode = true;

    public string Source
    {
      get { return source; }
      set { source = value ?? ""; }
    }

    public string FileName
    {
      get { return fileName; }
      set { fileName = value; }
    }

    /// <summary>
    /// When set, a lexical error throws ScannerException; otherwise the bad text comes back as an
    /// Invalid token and scanning goes on.
    /// </summary>
    public bool RaiseErrors { get { return raiseErrors; } set { raiseErrors = value; } }
    public bool ReturnWhitespace { get { return returnWhitespace; } set { returnWhitespace = value; } }
    public bool ReturnComments { get { return returnComments; } set { returnComments = value; } }
    public bool ReturnDirectives { get { return returnDirectives; } set { returnDirectives = value; } }

    /// <summary>
    /// Line breaks as NewLine tokens (otherwise they count as whitespace). Start clears it.
    /// </summary>
    public bool ReturnNewLines { get { return returnNewLines; } set { returnNewLines = value; } }

    /// <summary>
    /// The language extensions of the scanner: the compound assignments += and -=.
    /// </summary>
    public bool AllowExtensions { get { return allowExtensions; } set { allowExtensions = value; } }

    /// <summary>
    /// Whether {$...} and (*$...*) are directives; when cleared they are plain comments.
    /// </summary>
    public bool IncludeDirectives { get { return includeDirectives; } set { includeDirectives = value; } }

    /// <summary>Whether identifiers may hold letters beyond ASCII (on by default).</summary>
    public bool AllowUnicode { get { return allowUnicode; } set { allowUnicode = value; } }

    public TokenKind Token { get { return token; } }
    public TokenKind SpecialToken { get { return specialToken; } }
    public string TokenText { get { return tokenText; } }
    public int StartLine { get { return startLine; } }
    public int StartColumn { get { return startColumn; } }
    public int EndLine { get { return endLine; } }
    public int EndColumn { get { return endColumn; } }
    /// <summary>The offsets in Source of the token's first character and of the one just after it.</summary>
    public int StartOffset { get { return startOffset; } }
    public int EndOffset { get { return endOffset; } }

    /// <summary>
    /// The reading state (place and current token), for a caller that reads ahead and goes back
    /// with RestoreState.
    /// </summary>
    public object SaveState()
    {
      return new object[] { position, line, column, token, specialToken, tokenText, startLine, startColumn, endLine, endColumn, startOffset, endOffset };
    }

    public void RestoreState(object state)
    {
      object[] s = (object[])state;
      position = (int)s[0]; line = (int)s[1]; column = (int)s[2];
      token = (TokenKind)s[3]; specialToken = (TokenKind)s[4]; tokenText = (string)s[5];
      startLine = (int)s[6]; startColumn = (int)s[7]; endLine = (int)s[8]; endColumn = (int)s[9];
      startOffset = (int)s[10]; endOffset = (int)s[11];
    }

    /// <summary>
    /// Goes back to the beginning of Source and reads the first token. Line breaks are not
    /// returned as tokens unless ReturnNewLines is set again afterwards.
    /// </summary>
    public void Start()
    {
      position = 0;
      line = 1;
      column = 1;
      returnNewLines = false;
      Next();
    }

    /// <summary>
    /// Reads the next token; at the end of the source it stays on EndOfFile.
    /// </summary>
    public void Next()
    {
      while (true)
      {
        ReadToken();
        switch (token)
        {
          case TokenKind.Whitespace:
            if (returnWhitespace)
              return;
            break;
          case TokenKind.NewLine:
            if (returnNewLines)
              return;
            if (returnWhitespace)
            {
              token = TokenKind.Whitespace;
              return;
            }
            break;
          case TokenKind.Comment:
          case TokenKind.DocComment:
            if (returnComments)
              return;
            break;
          case TokenKind.Directive:
            if (returnDirectives)
              return;
            break;
          default:
            return;
        }
      }
    }

    private char Current
    {
      get { return position < source.Length ? source[position] : '\0'; }
    }

    private char PeekChar(int offset)
    {
      return position + offset < source.Length ? source[position + offset] : '\0';
    }

    /// <summary>
    /// Moves one character on, keeping line and column; "\r\n", "\r" and "\n" each end a line.
    /// </summary>
    private void Advance()
    {
      char c = source[position++];
      if (c == '\n' || (c == '\r' && Current != '\n'))
      {
        line++;
        column = 1;
      }
      else
        column++;
    }

    private void ReadToken()
    {
      specialToken = TokenKind.Invalid;
      startLine = line;
      startColumn = column;
      int start = position;
      token = Scan();
      tokenText = source.Substring(start, position - start);
      startOffset = start;
      endOffset = position;
      endLine = line;
      endColumn = column;
      if (token == TokenKind.Identifier)
      {
        string key = tokenText.TrimStart('&').ToUpperInvariant();
        TokenKind keyword;
        if (tokenText[0] == '&')
        {
          // "&begin" is an identifier that happens to be spelled like a keyword.
        }
        else if (reservedWords.TryGetValue(key, out keyword))
          token = keyword;
        else if (softKeywords.TryGetValue(key, out keyword))
          specialToken = keyword;
      }
    }

    private TokenKind Error(string message)
    {
      if (raiseErrors)
        throw new ScannerException(message, startLine, startColumn);
      return TokenKind.Invalid;
    }

    private TokenKind Scan()
    {
      if (position >= source.Length)
        return TokenKind.EndOfFile;
      char c = Current;
      if (c == '\r' || c == '\n')
      {
        if (c == '\r' && PeekChar(1) == '\n')
          position++;
        Advance();
        return TokenKind.NewLine;
      }
      if (char.IsWhiteSpace(c))
      {
        while (position < source.Length && char.IsWhiteSpace(Current) && Current != '\r' && Current != '\n')
          Advance();
        return TokenKind.Whitespace;
      }
      if ((char.IsLetter(c) && (allowUnicode || c < 128)) || c == '_' || (c == '&' && (char.IsLetter(PeekChar(1)) || PeekChar(1) == '_')))
      {
        Advance();
        while ((char.IsLetterOrDigit(Current) && (allowUnicode || Current < 128)) || Current == '_')
          Advance();
        return TokenKind.Identifier;
      }
      if (char.IsDigit(c) || c == '$')
        return ScanNumber();
      if (c == '\'' || c == '#' || c == '"')
        return ScanString();
      if (c == '{')
        return ScanBlockComment("}", 1);
      if (c == '(' && PeekChar(1) == '*')
        return ScanBlockComment("*)", 2);
      if (c == '/' && PeekChar(1) == '/')
      {
        bool doc = PeekChar(2) == '/' && PeekChar(3) != '/';
        while (position < source.Length && Current != '\r' && Current != '\n')
          Advance();
        return doc ? TokenKind.DocComment : TokenKind.Comment;
      }
      return ScanSymbol();
    }

    /// <summary>
    /// Decimal integers and reals ("1", "1.5", "2e10", but "1..2" is a range), "$FF" hexadecimal.
    /// </summary>
    private TokenKind ScanNumber()
    {
      if (Current == '$')
      {
        Advance();
        if (!Uri.IsHexDigit(Current))
          return Error("hexadecimal digit expected");
        while (Uri.IsHexDigit(Current))
          Advance();
        return TokenKind.Number;
      }
      while (char.IsDigit(Current))
        Advance();
      int start = position;
      if (Current == '.' && char.IsDigit(PeekChar(1)))
      {
        Advance();
        while (char.IsDigit(Current))
          Advance();
      }
      if ((Current == 'e' || Current == 'E') && (char.IsDigit(PeekChar(1)) || ((PeekChar(1) == '+' || PeekChar(1) == '-') && char.IsDigit(PeekChar(2)))))
      {
        Advance();
        if (Current == '+' || Current == '-')
          Advance();
        while (char.IsDigit(Current))
          Advance();
      }
      return position > start ? TokenKind.RealLiteral : TokenKind.Number;
    }

    /// <summary>
    /// A string is a run of quoted parts ('it''s', "text") and character codes (#13, #$0A); a run
    /// that is one character code only is a CharLiteral.
    /// </summary>
    private TokenKind ScanString()
    {
      bool quoted = false;
      while (true)
      {
        char c = Current;
        if (c == '#')
        {
          Advance();
          if (Current == '$')
          {
            Advance();
            if (!Uri.IsHexDigit(Current))
              return Error("hexadecimal digit expected");
            while (Uri.IsHexDigit(Current))
              Advance();
          }
          else
          {
            if (!char.IsDigit(Current))
              return Error("character code expected");
            while (char.IsDigit(Current))
              Advance();
          }
        }
        else if (c == '\'' || c == '"')
        {
          quoted = true;
          Advance();
          while (true)
          {
            if (position >= source.Length || Current == '\r' || Current == '\n')
              return Error("unterminated string");
            if (Current == c)
            {
              Advance();
              if (Current == c)
              {
                Advance();
                continue;
              }
              break;
            }
            Advance();
          }
        }
        else
          break;
      }
      return quoted ? TokenKind.StringLiteral : TokenKind.CharLiteral;
    }

    private TokenKind ScanBlockComment(string terminator, int openerLength)
    {
      bool directive = includeDirectives && PeekChar(openerLength) == '$';
      for (int i = 0; i < openerLength; i++)
        Advance();
      while (true)
      {
        if (position >= source.Length)
          return Error("unterminated comment");
        if (string.CompareOrdinal(source, position, terminator, 0, terminator.Length) == 0)
        {
          for (int i = 0; i < terminator.Length; i++)
            Advance();
          return directive ? TokenKind.Directive : TokenKind.Comment;
        }
        Advance();
      }
    }

    private TokenKind ScanSymbol()
    {
      char c = Current;
      char next = PeekChar(1);
      TokenKind kind;
      int length = 1;
      switch (c)
      {
        case '(': kind = TokenKind.OpenParen; break;
        case ')': kind = TokenKind.CloseParen; break;
        case '[': kind = TokenKind.OpenBracket; break;
        case ']': kind = TokenKind.CloseBracket; break;
        case ',': kind = TokenKind.Comma; break;
        case ';': kind = TokenKind.Semicolon; break;
        case '^': kind = TokenKind.Caret; break;
        case '@': kind = TokenKind.At; break;
        case '=': kind = TokenKind.Equal; break;
        case '*': kind = TokenKind.Asterisk; break;
        case '/': kind = TokenKind.Slash; break;
        case '&': kind = TokenKind.Ampersand; break;
        case '?': kind = TokenKind.Question; break;
        case '!':
          if (next == '!') { kind = TokenKind.MethodTypeParameterRef; length = 2; }
          else kind = TokenKind.TypeParameterRef;
          break;
        case ':':
          if (next == '=') { kind = TokenKind.Assign; length = 2; }
          else kind = TokenKind.Colon;
          break;
        case '.':
          if (next == '.') { kind = TokenKind.DotDot; length = 2; }
          else kind = TokenKind.Dot;
          break;
        case '<':
          if (next == '>') { kind = TokenKind.NotEqual; length = 2; }
          else if (next == '=') { kind = TokenKind.LessOrEqual; length = 2; }
          else kind = TokenKind.LessThan;
          break;
        case '>':
          if (next == '=') { kind = TokenKind.GreaterOrEqual; length = 2; }
          else kind = TokenKind.GreaterThan;
          break;
        case '+':
          if (allowExtensions && next == '=') { kind = TokenKind.PlusAssign; length = 2; }
          else kind = TokenKind.Plus;
          break;
        case '-':
          if (next == '>') { kind = TokenKind.Arrow; length = 2; }
          else if (allowExtensions && next == '=') { kind = TokenKind.MinusAssign; length = 2; }
          else kind = TokenKind.Minus;
          break;
        default:
          Advance();
          return Error("unexpected character '" + c + "'");
      }
      for (int i = 0; i < length; i++)
        Advance();
      return kind;
    }
  }
}
