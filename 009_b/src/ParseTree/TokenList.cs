/*
 * Turns a token stream into a list the parser can walk. Tokens arrive through the ITokenSink Add,
 * which merges adjacent string and character literals into one StringLiteralToken holding its
 * decoded value. Conditional, region and external-source directives are wrapped and linked by
 * index to their partners as they are appended. One cursor, mPosition, is shared by all navigation
 * methods, which move it and return the token there or null off either end. The trivia-aware
 * variants call back into the given syntax node so that it consumes whitespace, comments and
 * directives.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using BranoMex.Prirara.TokenWrapper;
using TokenKind = Tokens.TokenKind;

namespace ParseTree
{
  public class TokenList : List<BranoMex.Prirara.TokenWrapper.TokenItem>, BranoMex.Prirara.TokenWrapper.ITokenSink
  {
    /// <summary>
    /// A comment token may end with this marker; Add splits the marker off into its own
    /// external-source directive token.
    /// </summary>
    private const String cEndExternalSource = "{#ENDEXTERNALSOURCE}";

    /// <summary>
    /// The string literal being built while consecutive string or character tokens arrive. It and
    /// mPendingValue are flushed into the list when another token comes or loading ends.
    /// </summary>
    private StringLiteralToken mPendingString;
    private String mPendingValue;
    /// <summary>
    /// Next and Previous move this without bounds, so it can pass Count or drop below zero; only
    /// the Position setter checks the range.
    /// </summary>
    private Int32 mPosition;
    /// <summary>
    /// Names are stored through NormalizeName, and IsDefined normalizes the same way, so both sides
    /// compare in one form.
    /// </summary>
    private StringCollection mDefines;
    private ParserState mState;
    private SyntaxNode mCurrentNode;
    private BranoMex.Prirara.TokenWrapper.TokenItem mLastToken;

    public TokenList()
    {
      mDefines = new StringCollection();
    }

    public TokenList(TokenItemCollection aTokens) : this()
    {
      LoadFrom(aTokens);
    }

    public TokenList(LineCollection aLines) : this()
    {
      LoadFrom(aLines);
    }

    #region Directives

    /// <summary>
    /// Wraps the token and, for an else or a closing directive, links it to its opener by list
    /// index before appending it. Because the directive goes in last, Count is its own index when
    /// the links are written. Openers are found by scanning backward for the nearest one of a
    /// matching kind that is still unlinked, which pairs nested blocks innermost first.
    /// </summary>
    void AddDirective(BranoMex.Prirara.TokenWrapper.TokenItem aToken)
    {
      var lDirective = new DirectiveToken(this, aToken);
      Int32 lIndex;

      switch (lDirective.Kind)
      {
        case ElementKind.Else:
        {
          var lKinds = new[] { ElementKind.IfDef, ElementKind.IfNDef, ElementKind.If };

          lIndex = Count;

          // Each pass restarts just before the last hit, so openers that already have an else are
          // passed over. For example, with an if at 2 and an if at 5 that already has an else, the
          // second pass lands on 2.
          do
            lIndex = FindOpenDirective(lIndex, lKinds);
          while (lIndex != -1 && ((DirectiveToken)this[lIndex]).ElseIndex != -1);

          if (lIndex > -1)
          {
            ((DirectiveToken)this[lIndex]).ElseIndex = Count;
            lDirective.StartIndex = lIndex;
          }
          break;
        }

        // An end-if closes the nearest if or else that has no EndIndex yet. Closing an else also
        // closes its if and links the end-if to both. Closing an if directly sets its ElseIndex to
        // -2 when it was -1, which also stops a later else from pairing with it.
        case ElementKind.EndIf:
        {
          var lKinds = new[] { ElementKind.IfDef, ElementKind.IfNDef, ElementKind.If, ElementKind.Else };

          lIndex = Count;

          do
            lIndex = FindOpenDirective(lIndex, lKinds);
          while (lIndex != -1 && ((DirectiveToken)this[lIndex]).EndIndex != -1);

          if (lIndex > -1)
          {
            var lOpening = (DirectiveToken)this[lIndex];

            lOpening.EndIndex = Count;

            if (lOpening.Kind == ElementKind.Else)
            {
              lDirective.StartIndex = lOpening.StartIndex;
              lDirective.ElseIndex = lIndex;

              if (lOpening.StartIndex != -1)
                ((DirectiveToken)this[lOpening.StartIndex]).EndIndex = Count;
            }
            else
            {
              lDirective.StartIndex = lIndex;

              if (lOpening.ElseIndex == -1)
                lOpening.ElseIndex = -2;
            }
          }
          break;
        }

        // Region and external-source ends pair the same way with the nearest unclosed opener of
        // their own kind. With no match, the directive is added unlinked.
        case ElementKind.EndRegion:
        {
          var lKinds = new[] { ElementKind.Region };

          lIndex = Count;

          do
            lIndex = FindOpenDirective(lIndex, lKinds);
          while (lIndex != -1 && ((DirectiveToken)this[lIndex]).EndIndex != -1);

          if (lIndex > -1)
          {
            ((DirectiveToken)this[lIndex]).EndIndex = Count;
            lDirective.StartIndex = lIndex;
          }
          break;
        }

        case ElementKind.EndExternalSource:
        {
          var lKinds = new[] { ElementKind.ExternalSource };

          lIndex = Count;

          do
            lIndex = FindOpenDirective(lIndex, lKinds);
          while (lIndex != -1 && ((DirectiveToken)this[lIndex]).EndIndex != -1);

          if (lIndex > -1)
          {
            ((DirectiveToken)this[lIndex]).EndIndex = Count;
            lDirective.StartIndex = lIndex;
          }
          break;
        }
      }

      Add(lDirective);
    }

    /// <summary>
    /// Scans from aBefore - 1 down to 0 for a directive whose kind is in aKinds, returning -1 when
    /// none is found; the as-cast passes over ordinary tokens.
    /// </summary>
    int FindOpenDirective(int aBefore, ElementKind[] aKinds)
    {
      for (var i = aBefore - 1; i > -1; i--)
      {
        var lDirective = this[i] as DirectiveToken;

        if (lDirective != null && Array.IndexOf(aKinds, lDirective.Kind) >= 0)
          return i;
      }

      return -1;
    }

    public void ClearDefines()
    {
      mDefines.Clear();
    }

    public void AddDefine(string aName)
    {
      mDefines.Add(Strings.PascalLiterals.NormalizeName(aName));
    }

    public bool IsDefined(string aName)
    {
      return mDefines.Contains(Strings.PascalLiterals.NormalizeName(aName));
    }

    #endregion

    #region Loading

    /// <summary>
    /// Merges runs of string and character literal tokens. The first one is copied into a new
    /// pending token, and each later one appends its text, extends the end position and marks the
    /// result StringLiteral. For example, a string token followed by a character token give one
    /// token whose Text is both texts joined and whose Value is the unquoted string plus the
    /// character.
    /// </summary>
    void BranoMex.Prirara.TokenWrapper.ITokenSink.Add(BranoMex.Prirara.TokenWrapper.TokenItem aToken)
    {
      BranoMex.Prirara.TokenWrapper.TokenItem lTrailingDirective = null;

      if (aToken.Kind == TokenKind.StringLiteral || aToken.Kind == TokenKind.CharLiteral)
      {
        if (mPendingString == null)
        {
          mPendingString = new StringLiteralToken();
          aToken.AssignTo(mPendingString);

          // The first token sets the value: a string is unquoted, a lone "#" gives an empty value,
          // and any other character token gives the one character from its code.
          if (aToken.Kind == TokenKind.StringLiteral)
            mPendingValue = Strings.PascalLiterals.Unquote(aToken.Text);
          else if (aToken.Text == "#")
            mPendingValue = "";
          else
            mPendingValue = new String(Strings.PascalLiterals.CharFromCode(aToken.Text), 1);
        }
        else
        {
          if (aToken.Kind == TokenKind.StringLiteral)
            mPendingValue += Strings.PascalLiterals.Unquote(aToken.Text);
          else
            mPendingValue += new String(Strings.PascalLiterals.CharFromCode(aToken.Text), 1);

          mPendingString.Text = String.Concat(mPendingString.Text, aToken.Text);
          mPendingString.EndLine = aToken.EndLine;
          mPendingString.EndColumn = aToken.EndColumn;
          mPendingString.Kind = TokenKind.StringLiteral;
        }
      }
      else
      {
        // Any other token first flushes the pending literal, so the merged string lands before it;
        // Value is assigned after Add on the same object.
        if (mPendingString != null)
        {
          Add(mPendingString);
          mPendingString.Value = mPendingValue;
          mPendingString = null;
        }

        // The comment is cut back to its own text, and a clone placed right after it becomes an
        // ExternalSourceDirective. For example, a 30-character comment ending in the 20-character
        // marker keeps 10 characters, and the clone starts 10 columns later.
        if (aToken.Kind == TokenKind.Comment && aToken.Text.EndsWith(cEndExternalSource, StringComparison.Ordinal))
        {
          aToken.Text = aToken.Text.Substring(0, aToken.Text.Length - cEndExternalSource.Length);
          aToken.EndColumn = aToken.EndColumn - cEndExternalSource.Length;

          lTrailingDirective = aToken.Clone();
          lTrailingDirective.StartColumn = lTrailingDirective.StartColumn + aToken.Text.Length;
          lTrailingDirective.Text = cEndExternalSource;
          lTrailingDirective.Kind = TokenKind.ExternalSourceDirective;
        }

        var lKind = aToken.Kind;

        if (lKind == TokenKind.Directive || lKind == TokenKind.ExternalSourceDirective)
          AddDirective(aToken);
        else
          Add(aToken);

        // The split-off directive is added after the comment so that it meets its ExternalSource
        // opener in source order.
        if (lTrailingDirective != null)
          AddDirective(lTrailingDirective);
      }
    }

    /// <summary>
    /// Feeds tokens through the sink Add, skipping None tokens and the same object repeated back to
    /// back. It then flushes any literal still pending, since otherwise only a following token
    /// would flush it.
    /// </summary>
    public void LoadFrom(TokenItemCollection aTokens)
    {
      // Drops a literal left half built by an earlier load; the list itself isn't cleared, so a
      // second load appends.
      mPendingString = null;

      if (Capacity < aTokens.Count)
        Capacity = aTokens.Count + 64;

      BranoMex.Prirara.TokenWrapper.TokenItem lLastToken = null;

      if (aTokens != null)
        foreach (BranoMex.Prirara.TokenWrapper.TokenItem lToken in aTokens)
          if (lToken != lLastToken && lToken.Kind != TokenKind.None)
          {
            ((BranoMex.Prirara.TokenWrapper.ITokenSink)this).Add(lToken);
            lLastToken = lToken;
          }

      if (mPendingString != null)
      {
        Add(mPendingString);
        mPendingString.Value = mPendingValue;
        mPendingString = null;
      }
    }

    /// <summary>
    /// Uses the same feeding rule over the tokens behind each line item, so one token object
    /// referenced by adjacent items is added only once.
    /// </summary>
    public void LoadFrom(LineCollection aLines)
    {
      mPendingString = null;
      // Reserves about 16 slots per line up front; for example, 100 lines reserve 1600.
      Capacity = aLines.Count * 16;

      BranoMex.Prirara.TokenWrapper.TokenItem lLastToken = null;

      for (var i = 0; i < aLines.Count; i++)
        for (var j = 0; j < aLines[i].Count; j++)
        {
          var lToken = aLines[i][j].Context;

          if (lToken != lLastToken && lToken.Kind != TokenKind.None)
          {
            ((BranoMex.Prirara.TokenWrapper.ITokenSink)this).Add(lToken);
            lLastToken = lToken;
          }
        }

      if (mPendingString != null)
      {
        Add(mPendingString);
        mPendingString.Value = mPendingValue;
        mPendingString = null;
      }
    }

    #endregion

    #region Positions

    /// <summary>
    /// Setting the current value returns at once; any other value must lie in 0..Count, where Count
    /// means just past the last token.
    /// </summary>
    private void SetPosition(int aPosition)
    {
      if (mPosition == aPosition)
        return;

      if (aPosition < 0 || aPosition > Count)
        throw new IndexOutOfRangeException();

      mPosition = aPosition;
    }

    /// <summary>
    /// Also true once Next has moved the cursor past the end.
    /// </summary>
    public bool IsEof
    {
      get { return Count == 0 || mPosition >= Count; }
    }

    public bool IsBof
    {
      get { return Count == 0 || mPosition == 0; }
    }

    /// <summary>
    /// Tests whether a line and column fall inside a token's span, with both ends included. On a
    /// multi-line token, the start line counts from the start column, the end line up to the end
    /// column, and the lines between count whole. For example, a token from 3:10 to 5:2 contains
    /// 3:12, 4:1 and 5:2 but not 5:3.
    /// </summary>
    private bool IsInRange(int aLine, int aColumn, int aStartLine, int aStartColumn, int aEndLine, int aEndColumn)
    {
      var lResult = false;

      if (aStartLine == aEndLine)
      {
        if (aLine == aStartLine && aColumn >= aStartColumn && aColumn <= aEndColumn)
          lResult = true;
      }
      else
      {
        if (aLine == aStartLine && aColumn >= aStartColumn)
          lResult = true;

        if (aLine == aEndLine && aColumn <= aEndColumn)
          lResult = true;

        if (aLine > aStartLine && aLine < aEndLine)
          lResult = true;
      }

      return lResult;
    }

    /// <summary>
    /// A linear scan that returns the first token whose span holds the point, or -1; the cursor
    /// isn't moved.
    /// </summary>
    public int FindLineIndex(int aLine, int aColumn)
    {
      for (var i = 0; i < Count; i++)
      {
        var lToken = this[i];

        if (IsInRange(aLine, aColumn, lToken.StartLine, lToken.StartColumn, lToken.EndLine, lToken.EndColumn))
          return i;
      }

      return -1;
    }

    #endregion

    #region Navigation

    /// <summary>
    /// Resets the cursor to 0 and, when asked, lets the node consume leading trivia. Returns null
    /// for an empty list or one that holds only trivia.
    /// </summary>
    public BranoMex.Prirara.TokenWrapper.TokenItem First(SyntaxNode aNode, bool aSkipTrivia)
    {
      if (Count > 0)
      {
        mPosition = 0;

        if (aSkipTrivia)
        {
          SkipTrivia(aNode);

          if (mPosition >= Count)
            return null;
        }

        return this[mPosition];
      }

      return null;
    }

    public BranoMex.Prirara.TokenWrapper.TokenItem First(SyntaxNode aNode)
    {
      return First(aNode, true);
    }

    /// <summary>
    /// Moves the cursor to the last token, backing over line comments when asked. Returns null when
    /// nothing else remains, which leaves the cursor at -1.
    /// </summary>
    public BranoMex.Prirara.TokenWrapper.TokenItem Last(bool aSkipComments)
    {
      if (Count > 0)
      {
        mPosition = Count - 1;

        while (aSkipComments && mPosition >= 0 && this[mPosition].Kind == TokenKind.LineComment)
          mPosition--;

        return mPosition >= 0 ? this[mPosition] : null;
      }

      return null;
    }

    public BranoMex.Prirara.TokenWrapper.TokenItem Last()
    {
      return Last(true);
    }

    public BranoMex.Prirara.TokenWrapper.TokenItem Next()
    {
      mPosition++;

      return mPosition < Count ? this[mPosition] : null;
    }

    /// <summary>
    /// Steps once, then has the node consume trivia, so the cursor rests on the next significant
    /// token or past the end.
    /// </summary>
    public BranoMex.Prirara.TokenWrapper.TokenItem Next(SyntaxNode aNode, bool aSkipTrivia)
    {
      mPosition++;

      if (aSkipTrivia)
        SkipTrivia(aNode);

      return mPosition < Count ? this[mPosition] : null;
    }

    /// <summary>
    /// Steps forward past whitespace, comments, line breaks and directives without calling any
    /// node; returns null at the end.
    /// </summary>
    public BranoMex.Prirara.TokenWrapper.TokenItem NextSignificant()
    {
      while (true)
      {
        var lToken = Next();

        if (lToken == null)
          return null;

        switch (lToken.Kind)
        {
          case TokenKind.Whitespace:
          case TokenKind.Directive:
          case TokenKind.Comment:
          case TokenKind.LineBreak:
          case TokenKind.ExternalSourceDirective:
            continue;

          default:
            return lToken;
        }
      }
    }

    public BranoMex.Prirara.TokenWrapper.TokenItem Next(SyntaxNode aNode)
    {
      return Next(aNode, true);
    }

    /// <summary>
    /// Each node call must consume its trivia and advance mPosition, because the loop stops only on
    /// a non-trivia token or at the end; a call that left the cursor in place would keep the loop
    /// running.
    /// </summary>
    public void SkipTrivia(SyntaxNode aNode)
    {
      var lContinue = true;

      while (lContinue && mPosition < Count)
      {
        switch (this[mPosition].Kind)
        {
          case TokenKind.Directive:
          case TokenKind.ExternalSourceDirective:
            aNode.ParseDirective();
            break;

          case TokenKind.Whitespace:
          case TokenKind.LineBreak:
            aNode.ParseWhitespace();
            break;

          case TokenKind.Comment:
            aNode.ParseComments();
            break;

          default:
            lContinue = false;
            break;
        }
      }
    }

    public BranoMex.Prirara.TokenWrapper.TokenItem Previous()
    {
      return Previous(true);
    }

    /// <summary>
    /// Steps back, then backs over line comments when asked. Returns null once before the start,
    /// which leaves the cursor negative.
    /// </summary>
    public BranoMex.Prirara.TokenWrapper.TokenItem Previous(bool aSkipComments)
    {
      mPosition--;

      while (aSkipComments && mPosition >= 0 && this[mPosition].Kind == TokenKind.LineComment)
        mPosition--;

      return mPosition >= 0 ? this[mPosition] : null;
    }

    /// <summary>
    /// Looks ahead without moving the cursor, skipping line comments, directives, whitespace and
    /// line breaks; returns null when nothing else follows.
    /// </summary>
    public BranoMex.Prirara.TokenWrapper.TokenItem PeekNext()
    {
      var lIndex = mPosition + 1;

      while (lIndex < Count
        && (this[lIndex].Kind == TokenKind.LineComment
          || this[lIndex].Kind == TokenKind.Directive
          || this[lIndex].Kind == TokenKind.Whitespace
          || this[lIndex].Kind == TokenKind.LineBreak))
        lIndex++;

      return lIndex < Count ? this[lIndex] : null;
    }

    /// <summary>
    /// Returns the kind of the first later token whose kind is in aKinds, passing over all others,
    /// or None if there is none. For example, with kinds {A, B} and later tokens C, B, A, it
    /// returns B.
    /// </summary>
    public TokenKind PeekNext(TokenKind[] aKinds)
    {
      for (var i = mPosition + 1; i < Count; i++)
        if (Array.IndexOf(aKinds, this[i].Kind) >= 0)
          return this[i].Kind;

      return TokenKind.None;
    }

    public TokenKind CurrentKind()
    {
      return mPosition < Count && Count != 0 ? this[mPosition].Kind : TokenKind.None;
    }

    public BranoMex.Prirara.TokenWrapper.TokenItem Current
    {
      get { return mPosition < Count ? this[mPosition] : null; }
    }

    public int Position
    {
      get { return mPosition; }
      set { SetPosition(value); }
    }

    public ParserState State
    {
      get { return mState; }
      set { mState = value; }
    }

    // The parse nodes read the list by these names.

    public TokenKind PeekKind()
    {
      return CurrentKind();
    }

    public BranoMex.Prirara.TokenWrapper.TokenItem CurrentToken
    {
      get { return Current; }
    }

    public bool AtEnd
    {
      get { return IsEof; }
    }

    public void Define(string aName)
    {
      AddDefine(aName);
    }

    /// <summary>
    /// The node being parsed, set by the nodes as they start on their tokens.
    /// </summary>
    public void SetCurrentNode(SyntaxNode aNode)
    {
      mCurrentNode = aNode;
    }

    public SyntaxNode CurrentNode
    {
      get { return mCurrentNode; }
    }

    public TokenKind Peek()
    {
      return CurrentKind();
    }

    public BranoMex.Prirara.TokenWrapper.TokenItem Token
    {
      get { return Current; }
    }

    public BranoMex.Prirara.TokenWrapper.TokenItem Advance(SyntaxNode aNode)
    {
      return Next(aNode);
    }

    public TokenKind CurrentTokenKind()
    {
      return CurrentKind();
    }

    public BranoMex.Prirara.TokenWrapper.TokenItem Context
    {
      get { return Current; }
    }

    /// <summary>
    /// Reads the current token and moves past it and the trivia after it; gives the kind read
    /// (None at the end), and keeps the token as LastToken. The declaration section and class
    /// block parsers read their keywords this way.
    /// </summary>
    public TokenKind NextToken()
    {
      // Captured before moving, so the kind returned is that of the token left behind, while the
      // cursor rests on the next significant one.
      mLastToken = Current;
      NextSignificant();
      return mLastToken != null ? mLastToken.Kind : TokenKind.None;
    }

    /// <summary>The token NextToken read last; null before the first read.</summary>
    public BranoMex.Prirara.TokenWrapper.TokenItem LastToken
    {
      get { return mLastToken; }
    }

    /// <summary>
    /// Unlike the parameterless overload, this one lets the node consume trivia, returns the token
    /// reached rather than a kind, and leaves LastToken unchanged.
    /// </summary>
    public BranoMex.Prirara.TokenWrapper.TokenItem NextToken(SyntaxNode aNode)
    {
      return Next(aNode);
    }

    public void SkipWhitespace(SyntaxNode aNode)
    {
      SkipTrivia(aNode);
    }

    /// <summary>
    /// Set by a caller that reads a lone expression (a watch or an evaluated expression) rather
    /// than a source file: every statement is read as an expression and any token may start a
    /// name. Off by default.
    /// </summary>
    public bool IsExpressionOnly { get; set; }

    /// <summary>
    /// Shares mState with State, so setting either one changes both.
    /// </summary>
    public ParserState Flags
    {
      get { return mState; }
      set { mState = value; }
    }

    public bool IsEndOfFile
    {
      get { return IsEof; }
    }

    public bool Finished
    {
      get { return IsEof; }
    }

    #endregion
  }
}
