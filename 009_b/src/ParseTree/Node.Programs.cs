/*
 * Builds parse-tree nodes for statements and designators. Statement.DoParse looks at the current
 * token and either reads an expression statement or hands off to one Parse method per keyword form
 * (case, for, with, if, async, while, raise, repeat, using, locking). It handles begin blocks,
 * exit, yield, break, continue, try and var itself. Each keyword form records its token kind in
 * keyword and adds every token and sub-node it reads as a child through Add or Consume. The parts
 * a later stage reads are also kept in fields: the main expression, an assignment target, a loop
 * collection, declared VariableDeclaration items and body statements. Nested bodies are new
 * Statement objects on the same TokenList, so the shared parser holds the position through the
 * whole recursion. Designator reads a chain of atoms joined by dots, colons or ranges, with
 * argument lists, array bounds and generic arguments after them, and honours the DisableColon and
 * DisableRange flags that case labels set.
 */
using System.Runtime.InteropServices;

namespace ParseTree
{
  [StructLayout( LayoutKind.Auto, CharSet = CharSet.Auto )]
  public sealed partial class Statement : SyntaxNode
  {
    /// <summary>
    /// Body statements of the single-body forms (for, with, if, async, while, using, locking),
    /// filled by AddStatement. It stays null when no body is read; case, repeat and begin blocks
    /// add their inner statements only as children, never here.
    /// </summary>
    private System.Collections.Generic.List<SyntaxNode> statements;
    /// <summary>
    /// The main expression: the if or while condition, the case selector, a counted for loop's end
    /// bound, the raise or locking operand, or the right side of an assignment.
    /// </summary>
    private ParseNode expression;
    /// <summary>
    /// Set by for, with and using when they declare something: a typed loop variable, an in or from
    /// loop, each with binding, or a using colon or assignment. A counted loop such as "for i := 1
    /// to n" with no type leaves it false.
    /// </summary>
    private bool hasVariables;
    /// <summary>
    /// Token kind that began the statement. It stays at the enum's default value for expression
    /// statements, empty statements and the end/until case of DoParse.
    /// </summary>
    private Tokens.TokenKind keyword;
    /// <summary>
    /// Set only by the with form whose items are plain expressions rather than name bindings.
    /// </summary>
    private bool isExpressionList;
    /// <summary>
    /// Set only by ParseExpressionStatement, whether or not an assignment follows the expression.
    /// </summary>
    private ParseNode leftExpression;
    /// <summary>
    /// Source of a for-in or for-from loop; null for counted loops and for every other statement
    /// kind.
    /// </summary>
    private ParseNode collection;
    /// <summary>
    /// Declared items in reading order, created lazily and null until the first one. Variables
    /// gives a null-free view.
    /// </summary>
    private System.Collections.Generic.List<VariableDeclaration> variables;
    /// <summary>
    /// Set when an expression statement lacks an assignment operator, by ReportError, or when
    /// DoParse meets a token that starts no statement. The loops in ParseCase, ParseFieldList,
    /// ParseRepeat and the begin block stop on it.
    /// </summary>
    private bool hasError;
    /// <summary>
    /// True only for a lone semicolon; DoParse sets it back to false before reading anything else.
    /// </summary>
    private bool isEmpty;

    #region Constructors

    public Statement()
    {
    }

    public Statement( TokenList parser, BranoMex.Prirara.TokenWrapper.TokenItem context )
      : base( parser, context )
    {
    }

    public Statement( TokenList parser )
      : base( parser )
    {
    }

    #endregion

    #region Private Methods

    /// <summary>
    /// Creates the list on first use, so a statement without a body keeps Statements null.
    /// </summary>
    private void AddStatement( SyntaxNode statement )
    {
      if( statements == null )
        statements = new System.Collections.Generic.List<SyntaxNode>();

      statements.Add( statement );
    }

    #endregion

    #region Protected Methods

    /// <summary>
    /// Reads "case selector [type] of arms [else statements] end". Each arm is a comma list of
    /// labels, each an expression optionally followed by ".." and an upper bound, then a colon,
    /// then one statement or a bare semicolon. A missing of or colon reports the expected token and
    /// stops without reading further. Running out of tokens before else or end attaches the
    /// end-of-file notification. Arm and else statements become children only.
    /// </summary>
    protected void ParseCase()
    {
      keyword = Parser.CurrentKind();
      // Kept so the closing end can be linked to it both ways through MatchingKeywords.
      KeywordNode caseKeyword = new KeywordNode( Parser, Parser.Context );
      Add( caseKeyword );
      Parser.Advance( this );
      // The selector; later readers get it through Expression.
      expression = ParseNode.ParseExpression( Parser );
      Add( expression );
      // An optional "type" word between the selector and of is taken as a keyword child.
      if( Parser.CurrentKind() == Tokens.TokenKind.Type )
        Consume( new KeywordNode( Parser, Parser.Context ) );
      if( Parser.CurrentKind() == Tokens.TokenKind.Of )
        Consume( new KeywordNode( Parser, Parser.Context ) );
      else
      {
        ReportExpected( Tokens.TokenKind.Of );
        return;
      }
      // One arm per pass; an else or end at the start of a pass ends the arm list without being
      // read here.
      while( true )
      {
        if( Parser.AtEnd )
        {
          AttachNotification( MessageKind.UnexpectedEndOfFile, BranoMex.Prirara.Compiler.Properties.Resources.ᪧ, MessageSeverity.Value1 );
          return;
        }
        if( Parser.CurrentKind() == Tokens.TokenKind.Else || Parser.CurrentKind() == Tokens.TokenKind.End )
          break;

        // While labels are read, Designator must not take ':' or '..' as suffixes. For "1..5, 7:
        // s", the first expression stops at "..", this loop consumes it as an operator and reads
        // 5, takes the comma, reads 7, and leaves the colon to close the label list.
        Parser.Flags = Parser.Flags | ParserState.DisableColon | ParserState.DisableRange;
        while( true )
        {
          // Stops the label loop once the statement has been marked failed.
          if( hasError )
            break;

          Add( ParseNode.ParseExpression( Parser ) );
          if( Parser.CurrentKind() == Tokens.TokenKind.DotDot )
          {
            Consume( new OperatorNode( Parser, Parser.Context ) );
            Add( ParseNode.ParseExpression( Parser ) );
          }
          if( Parser.CurrentKind() == Tokens.TokenKind.Comma )
            Consume( new CommaNode( Parser, Parser.Context ) );
          else
            break;
        }
        // Clears both bits so the arm's statement reads colons and ranges normally again.
        Parser.Flags = Parser.Flags & ~(ParserState.DisableColon | ParserState.DisableRange);
        if( Parser.CurrentKind() == Tokens.TokenKind.Colon )
          Consume( new ColonNode( Parser, Parser.Context ) );
        else
        {
          ReportExpected( Tokens.TokenKind.Colon );
          return;
        }
        // A semicolon right after the colon is an empty arm, kept as an EmptyStatementNode.
        // Otherwise a statement is read unless the arm ends at once, and SkipSeparator is called
        // before the next arm.
        if( Parser.CurrentKind() == Tokens.TokenKind.Semicolon )
          Consume( new EmptyStatementNode( Parser, Parser.Context ) );
        else
        {
          if( !IsAtStatementEnd() )
            Add( new Statement( Parser ) );
          SkipSeparator();
        }
      }
      // The else part may hold several statements and var sections, read until a section end or
      // the end of the tokens.
      if( Parser.CurrentKind() == Tokens.TokenKind.Else )
      {
        Consume( new KeywordNode( Parser, Parser.Context ) );
        while( true )
        {
          // A keyword that closes another block (until, except, finally, ...) ends the else part
          // too: it is left for that block, and the "end" check below reports the missing "end".
          if( IsAtSectionEnd() )
            break;

          // Var sections are read by LocalVarStatement; SkipSeparator is not called after them.
          if( Parser.CurrentKind() == Tokens.TokenKind.Var )
            Add( new LocalVarStatement( Parser ) );
          else
          {
            int start = Parser.Position;
            Add( new Statement( Parser ) );
            // A statement that starts with a token it does not know reads nothing; the token is
            // passed over here, as in a begin block.
            if( Parser.Position == start )
              SkipToken( true );
            SkipSeparator();
          }
          if( Parser.AtEnd )
            break;
        }
      }
      // The end is linked both ways to the case keyword; without it a missing end is reported.
      if( Parser.CurrentKind() == Tokens.TokenKind.End )
      {
        KeywordNode endKeyword = new KeywordNode( Parser, Parser.Context );
        Consume( endKeyword );
        endKeyword.MatchingKeywords.Add( caseKeyword );
        caseKeyword.MatchingKeywords.Add( endKeyword );
      }
      else
        ReportExpected( Tokens.TokenKind.End );
    }

    /// <summary>
    /// Reads "for" with an optional "parallel", "each [parallel] [matching]" or "matching", then
    /// one of three heads. The first is "each from ...", where the from-expression is the
    /// collection. The second is a counted "name [: type] := start to|downto end [step s]". The
    /// third is "name [: type] in|from collection [index name [: type]]". Then comes do and an
    /// optional body. For "for i := 1 to 10 step 2 do s", variables[0] has TypeRef i and
    /// Initializer 1, expression is 10, the step 2 is only a child and statements[0] is s.
    /// </summary>
    protected void ParseFor()
    {
      keyword = Parser.CurrentKind();
      Add( new KeywordNode( Parser, Parser.Context ) );
      Parser.Advance( this );
      bool isEach = false;
      if( Parser.CurrentKind() == Tokens.TokenKind.Parallel )
      {
        Add( new KeywordNode( Parser, Parser.Context ) );
        Parser.Advance( this );
      }
      else if( Parser.CurrentKind() == Tokens.TokenKind.Each )
      {
        // isEach is true when Consume returns a node; only then are "parallel" and "matching"
        // looked for after each.
        isEach = Consume( new KeywordNode( Parser, Parser.Context ) ) != null;
        if( Parser.CurrentKind() == Tokens.TokenKind.Parallel )
        {
          Add( new KeywordNode( Parser, Parser.Context ) );
          Parser.Advance( this );
        }
        if( Parser.CurrentKind() == Tokens.TokenKind.Matching )
          Consume( new KeywordNode( Parser, Parser.Context ) );
      }
      else if( Parser.CurrentKind() == Tokens.TokenKind.Matching )
        Consume( new KeywordNode( Parser, Parser.Context ) );

      // The from token is not consumed; the expression parser starts at it, the way from also
      // opens an expression statement in DoParse. No loop variable is declared here and
      // hasVariables stays false.
      if( isEach && Parser.CurrentKind() == Tokens.TokenKind.From )
      {
        collection = ParseNode.ParseExpression( Parser );
        Add( collection );
      }
      else
      {
        VariableDeclaration variable;
        QualifiedName name;
        // Context keywords are accepted as loop names, and in expression-only mode any token is.
        if( Parser.CurrentKind() == Tokens.TokenKind.ContextKeyword || Parser.CurrentKind() == Tokens.TokenKind.Identifier || Parser.IsExpressionOnly )
        {
          name = new QualifiedName( Parser, QualifiedNameMode.Default );
          Consume( name );
        }
        else
        {
          ReportExpected( Tokens.TokenKind.Identifier );
          return;
        }
        variable = new VariableDeclaration();
        if( variables == null )
          variables = new System.Collections.Generic.List<VariableDeclaration>();

        variables.Add( variable );
        // The loop variable's name is kept in TypeRef, which IndexName reads back.
        variable.TypeRef = name;
        if( Parser.CurrentKind() == Tokens.TokenKind.Colon )
        {
          Consume( new ColonNode( Parser, Parser.Context ) );
          hasVariables = true;
          variable.VariableType = new IReturnReference( Parser );
          Add( variable.VariableType );
        }
        if( Parser.CurrentKind() == Tokens.TokenKind.Assign )
        {
          Consume( new OperatorNode( Parser, Parser.Context ) );
          variable.Initializer = ParseNode.ParseExpression( Parser );
          Add( variable.Initializer );
          // Both directions are kept as an OperatorNode child; which one was written is visible
          // only from that child.
          if( Parser.CurrentKind() == Tokens.TokenKind.To || Parser.CurrentKind() == Tokens.TokenKind.Downto )
            Consume( new OperatorNode( Parser, Parser.Context ) );
          else
          {
            ReportExpected( Tokens.TokenKind.To );
            return;
          }
          // The end bound; a step expression is added as a child but stored in no field.
          expression = ParseNode.ParseExpression( Parser );
          Add( expression );
          if( Parser.CurrentKind() == Tokens.TokenKind.Step )
          {
            Consume( new KeywordNode( Parser, Parser.Context ) );
            Add( ParseNode.ParseExpression( Parser ) );
          }
        }
        else
        {
          // As with each, from is left for the expression parser, while in is consumed first.
          if( Parser.CurrentKind() == Tokens.TokenKind.From )
          {
            hasVariables = true;
            collection = ParseNode.ParseExpression( Parser );
          }
          else
          {
            if( Parser.CurrentKind() == Tokens.TokenKind.In )
              Consume( new OperatorNode( Parser, Parser.Context ) );
            else
            {
              ReportExpected( Tokens.TokenKind.In );
              return;
            }
            hasVariables = true;
            collection = ParseNode.ParseExpression( Parser );
          }
          Add( collection );
          // "index name [: type]" adds a second VariableDeclaration, so variables holds the loop
          // variable and then the index variable. The index name is read as a QualifiedName
          // without first checking that an identifier stands there.
          if( Parser.CurrentKind() == Tokens.TokenKind.Index )
          {
            Consume( new OperatorNode( Parser, Parser.Context ) );
            variable = new VariableDeclaration();
            if( variables == null )
              variables = new System.Collections.Generic.List<VariableDeclaration>();

            variables.Add( variable );
            variable.TypeRef = new QualifiedName( Parser, QualifiedNameMode.Default );
            Add( variable.TypeRef );
            if( Parser.CurrentKind() == Tokens.TokenKind.Colon )
            {
              Consume( new ColonNode( Parser, Parser.Context ) );
              variable.VariableType = new IReturnReference( Parser );
              Add( variable.VariableType );
            }
          }
        }
      }
      // do is required; without it the error is reported and no body is read.
      if( Parser.CurrentKind() == Tokens.TokenKind.Do )
        Consume( new KeywordNode( Parser, Parser.Context ) );
      else
      {
        ReportExpected( Tokens.TokenKind.Do );
        return;
      }
      // The body is optional, so a loop may end right after do. A body is kept both as a child and
      // in statements.
      if( !IsAtStatementEnd() )
      {
        Statement body = new Statement( Parser );
        Add( body );
        AddStatement( body );
      }
    }

    /// <summary>
    /// Reads "with" followed either by a comma list of expressions or by a comma list of
    /// "[matching] name [: type] [:= value]" bindings, then do and an optional body. The form is
    /// chosen once, by asking PeekNext about Do and Assign: Do selects the expression form,
    /// anything else the binding form.
    /// </summary>
    protected void ParseFieldList()
    {
      keyword = Parser.CurrentKind();
      Add( new KeywordNode( Parser, Parser.Context ) );
      Parser.Advance( this );
      VariableDeclaration variable;
      if( Parser.PeekNext( new Tokens.TokenKind[] { Tokens.TokenKind.Do, Tokens.TokenKind.Assign } ) == Tokens.TokenKind.Do )
        while( true )
        {
          // Expression form: each expression becomes an item with only an Initializer,
          // isExpressionList marks the statement, and hasVariables stays false.
          variable = new VariableDeclaration();
          if( variables == null )
            variables = new System.Collections.Generic.List<VariableDeclaration>();

          variables.Add( variable );
          isExpressionList = true;
          variable.Initializer = ParseNode.ParseExpression( Parser );
          Add( variable.Initializer );
          if( hasError )
            return;
          if( Parser.CurrentKind() == Tokens.TokenKind.Comma )
            Consume( new CommaNode( Parser, Parser.Context ) );
          else
            break;
        }
      else
        while( true )
        {
          if( hasError )
            break;

          // Binding form: hasVariables is set for every binding, even one with neither type nor
          // value.
          variable = new VariableDeclaration();
          hasVariables = true;
          if( variables == null )
            variables = new System.Collections.Generic.List<VariableDeclaration>();

          if( Parser.CurrentKind() == Tokens.TokenKind.Matching )
            Consume( new KeywordNode( Parser, Parser.Context ) );
          QualifiedName name;
          // Only a plain Identifier is taken as the name here, unlike the for loop, which also
          // accepts context keywords.
          if( Parser.CurrentKind() == Tokens.TokenKind.Identifier )
          {
            name = new QualifiedName( Parser, QualifiedNameMode.Default );
            Consume( name );
          }
          else
          {
            ReportExpected( Tokens.TokenKind.Identifier );
            return;
          }
          variable.TypeRef = name;
          // A binding is listed once its name is read: a "with" cut off before it has none.
          variables.Add( variable );
          if( Parser.CurrentKind() == Tokens.TokenKind.Colon )
          {
            Consume( new ColonNode( Parser, Parser.Context ) );
            hasVariables = true;
            variable.VariableType = new IReturnReference( Parser );
            Add( variable.VariableType );
          }
          if( Parser.CurrentKind() == Tokens.TokenKind.Assign )
          {
            Consume( new OperatorNode( Parser, Parser.Context ) );
            variable.Initializer = ParseNode.ParseExpression( Parser );
            Add( variable.Initializer );
          }
          if( Parser.CurrentKind() == Tokens.TokenKind.Comma )
            Consume( new CommaNode( Parser, Parser.Context ) );
          else
            break;
        }
      // do is required after either form; a missing do stops before the body.
      if( Parser.CurrentKind() == Tokens.TokenKind.Do )
        Consume( new KeywordNode( Parser, Parser.Context ) );
      else
      {
        ReportExpected( Tokens.TokenKind.Do );
        return;
      }
      if( !IsAtStatementEnd() )
      {
        Statement body = new Statement( Parser );
        Add( body );
        AddStatement( body );
      }
    }

    /// <summary>
    /// Reads "if condition then [statement] [else [statement]]". Branches are appended to
    /// statements in reading order, so when only the else branch is present, statements[0] is the
    /// else branch.
    /// </summary>
    protected void ParseIf()
    {
      keyword = Parser.CurrentKind();
      KeywordNode ifKeyword = new KeywordNode( Parser, Parser.Context );
      Add( ifKeyword );
      Parser.Advance( this );
      expression = ParseNode.ParseExpression( Parser );
      Add( expression );
      if( Parser.CurrentKind() == Tokens.TokenKind.Then )
        Consume( new KeywordNode( Parser, Parser.Context ) );
      else
      {
        ReportExpected( Tokens.TokenKind.Then );
        return;
      }
      Statement branch;
      // The then-branch stops before else because ParseExpressionStatement returns on else. In "if
      // a then if b then x else y", the inner ParseIf takes the else.
      if( !IsAtStatementEnd() )
      {
        branch = new Statement( Parser );
        Add( branch );
        AddStatement( branch );
      }
      // The else keyword and the if keyword are linked both ways; no end keyword closes an if.
      if( Parser.CurrentKind() == Tokens.TokenKind.Else )
      {
        KeywordNode elseKeyword = new KeywordNode( Parser, Parser.Context );
        Consume( elseKeyword );
        elseKeyword.MatchingKeywords.Add( ifKeyword );
        ifKeyword.MatchingKeywords.Add( elseKeyword );
        if( !IsAtStatementEnd() )
        {
          branch = new Statement( Parser );
          Add( branch );
          AddStatement( branch );
        }
      }
    }

    /// <summary>
    /// Reads "async" and an optional statement, kept as a child and in statements.
    /// </summary>
    protected void ParseAsync()
    {
      keyword = Parser.CurrentKind();
      Add( new KeywordNode( Parser, Parser.Context ) );
      Parser.Advance( this );
      if( !IsAtStatementEnd() )
      {
        Statement body = new Statement( Parser );
        Add( body );
        AddStatement( body );
      }
    }

    /// <summary>
    /// Reads "while condition do [statement]"; a missing do is reported and stops before the body.
    /// </summary>
    protected void ParseWhile()
    {
      keyword = Parser.CurrentKind();
      Add( new KeywordNode( Parser, Parser.Context ) );
      Parser.Advance( this );
      expression = ParseNode.ParseExpression( Parser );
      Add( expression );
      if( Parser.CurrentKind() == Tokens.TokenKind.Do )
        Consume( new KeywordNode( Parser, Parser.Context ) );
      else
      {
        ReportExpected( Tokens.TokenKind.Do );
        return;
      }
      if( !IsAtStatementEnd() )
      {
        Statement body = new Statement( Parser );
        Add( body );
        AddStatement( body );
      }
    }

    /// <summary>
    /// The operand is optional: "raise;" or a raise at a statement end leaves expression null.
    /// </summary>
    protected void ParseRaise()
    {
      keyword = Parser.CurrentKind();
      Add( new KeywordNode( Parser, Parser.Context ) );
      Parser.Advance( this );
      if( !IsAtStatementEnd() && Parser.CurrentKind() != Tokens.TokenKind.Semicolon )
      {
        expression = ParseNode.ParseExpression( Parser );
        Add( expression );
      }
    }

    /// <summary>
    /// Reads statements until "until", then the condition, linking the repeat and until keywords
    /// both ways. An end, else, except or finally met first reports a missing until and is left for
    /// the enclosing construct. Running out of tokens attaches the end-of-file notification.
    /// </summary>
    protected void ParseRepeat()
    {
      keyword = Parser.CurrentKind();
      KeywordNode repeatKeyword = new KeywordNode( Parser, Parser.Context );
      Add( repeatKeyword );
      Parser.Advance( this );
      while( true )
      {
        if( Parser.AtEnd )
        {
          AttachNotification( MessageKind.UnexpectedEndOfFile, BranoMex.Prirara.Compiler.Properties.Resources.ᪧ, MessageSeverity.Value1 );
          return;
        }
        if( hasError )
          return;

        // Each pass looks at one token kind and reads at most one statement or var section.
        Tokens.TokenKind token = Parser.CurrentKind();
        switch( token )
        {
          case Tokens.TokenKind.Until:

            // The until keyword is linked to the repeat keyword, and the condition after it ends
            // the statement.
            KeywordNode untilKeyword = new KeywordNode( Parser, Parser.Context );
            Add( untilKeyword );
            untilKeyword.MatchingKeywords.Add( repeatKeyword );
            repeatKeyword.MatchingKeywords.Add( untilKeyword );
            Parser.Advance( this );
            expression = ParseNode.ParseExpression( Parser );
            Add( expression );
            return;
          // Var sections inside the loop are read by LocalVarStatement, without a separator skip
          // after them.
          case Tokens.TokenKind.Var:
            Add( new LocalVarStatement( Parser ) );
            break;
          case Tokens.TokenKind.End:
          case Tokens.TokenKind.Else:
          case Tokens.TokenKind.Except:
          case Tokens.TokenKind.Finally:
            ReportExpected( Tokens.TokenKind.Until );
            return;
          default:
            int start = Parser.Position;
            Add( new Statement( Parser ) );
            // A statement that starts with a token it does not know (the end-of-file token among
            // them) reads nothing; the token is passed over here, as in a begin block.
            if( Parser.Position == start )
              SkipToken( true );
            SkipSeparator();
            break;
        }
      }
    }

    /// <summary>
    /// Reads "using" in one of two forms, chosen by the token after the current one. A colon or
    /// assignment there selects "name [: type] [:= value]"; anything else makes the whole head one
    /// expression. Either way exactly one VariableDeclaration is added. For "using f := Open(x) do
    /// s", TypeRef is f, Initializer is Open(x) and hasVariables is true; for "using Open(x) do s",
    /// Initializer is Open(x) and hasVariables stays false.
    /// </summary>
    protected void ParseUsing()
    {
      keyword = Parser.CurrentKind();
      Add( new KeywordNode( Parser, Parser.Context ) );
      Parser.Advance( this );
      VariableDeclaration variable;
      // When PeekNext returns null, None is used, which selects the expression form.
      Tokens.TokenKind next = Parser.PeekNext() != null ? Parser.PeekNext().Kind : Tokens.TokenKind.None;
      if( next == Tokens.TokenKind.Colon || next == Tokens.TokenKind.Assign )
      {
        variable = new VariableDeclaration();
        if( variables == null )
          variables = new System.Collections.Generic.List<VariableDeclaration>();

        variables.Add( variable );
        variable.TypeRef = new QualifiedName( Parser, QualifiedNameMode.Default );
        Add( variable.TypeRef );
        if( Parser.CurrentKind() == Tokens.TokenKind.Colon )
        {
          Consume( new ColonNode( Parser, Parser.Context ) );
          hasVariables = true;
          variable.VariableType = new IReturnReference( Parser );
          Add( variable.VariableType );
        }
        if( Parser.CurrentKind() == Tokens.TokenKind.Assign )
        {
          Consume( new OperatorNode( Parser, Parser.Context ) );
          hasVariables = true;
          variable.Initializer = ParseNode.ParseExpression( Parser );
          Add( variable.Initializer );
        }
      }
      else
      {
        variable = new VariableDeclaration();
        if( variables == null )
          variables = new System.Collections.Generic.List<VariableDeclaration>();

        variables.Add( variable );
        // In the expression form, the expression is the variable's initializer, a child node as in
        // the declaration form.
        variable.Initializer = ParseNode.ParseExpression( Parser );
        Add( variable.Initializer );
      }
      // do is required after either form; without it no body is read.
      if( Parser.CurrentKind() == Tokens.TokenKind.Do )
        Consume( new KeywordNode( Parser, Parser.Context ) );
      else
      {
        ReportExpected( Tokens.TokenKind.Do );
        return;
      }
      if( !IsAtStatementEnd() )
      {
        Statement body = new Statement( Parser );
        Add( body );
        AddStatement( body );
      }
    }

    /// <summary>
    /// Reads "locking expression do [statement]", with the expression kept in expression.
    /// </summary>
    protected void ParseLocking()
    {
      keyword = Parser.CurrentKind();
      Add( new KeywordNode( Parser, Parser.Context ) );
      Parser.Advance( this );
      expression = ParseNode.ParseExpression( Parser );
      Add( expression );
      if( Parser.CurrentKind() == Tokens.TokenKind.Do )
        Consume( new KeywordNode( Parser, Parser.Context ) );
      else
      {
        ReportExpected( Tokens.TokenKind.Do );
        return;
      }
      if( !IsAtStatementEnd() )
      {
        Statement body = new Statement( Parser );
        Add( body );
        AddStatement( body );
      }
    }

    /// <summary>
    /// Reads an expression into leftExpression. If the next token is one of the listed terminators
    /// or statement starters, the expression stands alone, as a call does. Otherwise :=, += or -=
    /// must follow, and the right side is read into expression.
    /// </summary>
    protected void ParseExpressionStatement()
    {
      leftExpression = ParseNode.ParseExpression( Parser );
      Add( leftExpression );
      Tokens.TokenKind terminator = Parser.CurrentKind();
      // Stopping at these tokens lets an expression statement end without a semicolon where
      // another construct takes over. In "if a then f(x) else g", the else stays for ParseIf.
      switch( terminator )
      {
        case Tokens.TokenKind.Else:
        case Tokens.TokenKind.End:
        case Tokens.TokenKind.For:
        case Tokens.TokenKind.If:
        case Tokens.TokenKind.Try:
        case Tokens.TokenKind.Semicolon:
        case Tokens.TokenKind.Begin:
        case Tokens.TokenKind.Until:
        case Tokens.TokenKind.Finally:
        case Tokens.TokenKind.Repeat:
        case Tokens.TokenKind.Case:
        case Tokens.TokenKind.Except:
        case Tokens.TokenKind.With:
        case Tokens.TokenKind.Using:
        case Tokens.TokenKind.Locking:
        case Tokens.TokenKind.Async:
        case Tokens.TokenKind.While:
          return;
      }
      Tokens.TokenKind operatorToken = Parser.CurrentKind();
      if( operatorToken == Tokens.TokenKind.Assign || operatorToken == Tokens.TokenKind.AddAssign || operatorToken == Tokens.TokenKind.SubtractAssign )
        Consume( new OperatorNode( Parser, Parser.Context ) );
      else
      {
        // Any other token marks the statement failed and reports a missing operator; expression
        // stays null.
        hasError = true;
        ReportExpected( Tokens.TokenKind.SubtractAssign );
        return;
      }
      expression = ParseNode.ParseExpression( Parser );
      Add( expression );
    }

    #endregion

    #region Internal Methods

    /// <summary>
    /// Lets callers report a missing token at severity Value0 and mark this statement failed, which
    /// stops the loops here that test hasError.
    /// </summary>
    internal void ReportError( Tokens.TokenKind expected )
    {
      ReportExpected( expected, MessageSeverity.Value0 );
      hasError = true;
    }

    #endregion

    #region Parsing

    /// <summary>
    /// Dispatches on the current token to the reader for that statement kind. Forms with no own
    /// method (exit, yield, break, continue, try, var, begin) are read inline. At the end of the
    /// tokens it only attaches the end-of-file notification.
    /// </summary>
    protected override void DoParse()
    {
      if( Parser.AtEnd )
      {
        AttachNotification( MessageKind.UnexpectedEndOfFile, BranoMex.Prirara.Compiler.Properties.Resources.ᪧ, MessageSeverity.Value1 );
        return;
      }
      isEmpty = false;
      // In expression-only mode every statement is an expression statement, whatever its first
      // token.
      if( Parser.IsExpressionOnly )
        ParseExpressionStatement();
      else
      {
        bool finished;
        SyntaxNode keywordNode;
        Tokens.TokenKind token = Parser.CurrentKind();
        switch( token )
        {
          // Tokens that can start an expression lead to an expression statement.
          case Tokens.TokenKind.Identifier:
          case Tokens.TokenKind.OpenParenthesis:
          case Tokens.TokenKind.Self:
          case Tokens.TokenKind.Result:
          case Tokens.TokenKind.New:
          case Tokens.TokenKind.Inherited:
          case Tokens.TokenKind.SizeOf:
          case Tokens.TokenKind.TypeOf:
          case Tokens.TokenKind.From:

            ParseExpressionStatement();
            return;
          case Tokens.TokenKind.Semicolon:

            // A lone semicolon marks the statement empty; the semicolon itself is not read here.
            isEmpty = true;
            return;
          // exit and yield take an optional value, skipped when the statement ends or a semicolon
          // follows.
          case Tokens.TokenKind.Exit:

            keyword = Tokens.TokenKind.Exit;
            keywordNode = new KeywordNode( Parser, Parser.Context );
            Add( keywordNode );
            Parser.Advance( this );
            if( !IsAtStatementEnd() && Parser.CurrentKind() != Tokens.TokenKind.Semicolon )
              Add( ParseNode.ParseExpression( Parser ) );
            return;
          case Tokens.TokenKind.Yield:

            keyword = Tokens.TokenKind.Yield;
            keywordNode = new KeywordNode( Parser, Parser.Context );
            Add( keywordNode );
            Parser.Advance( this );
            if( !IsAtStatementEnd() && Parser.CurrentKind() != Tokens.TokenKind.Semicolon )
              Add( ParseNode.ParseExpression( Parser ) );
            return;
          // break and continue consist of their keyword alone.
          case Tokens.TokenKind.Break:
          case Tokens.TokenKind.Continue:

            keyword = Parser.CurrentKind();
            Add( new KeywordNode( Parser, Parser.Context ) );
            Parser.Advance( this );
            return;
          case Tokens.TokenKind.Case:

            ParseCase();
            return;
          case Tokens.TokenKind.For:

            ParseFor();
            return;
          case Tokens.TokenKind.With:

            ParseFieldList();
            return;
          case Tokens.TokenKind.If:

            ParseIf();
            return;
          case Tokens.TokenKind.Try:

            // A try statement is handed to a KeywordTry child built on the parser.
            keyword = Parser.CurrentKind();
            Add( new KeywordTry( Parser ) );
            return;
          case Tokens.TokenKind.Async:

            ParseAsync();
            return;
          case Tokens.TokenKind.While:

            ParseWhile();
            return;
          case Tokens.TokenKind.Raise:

            ParseRaise();
            return;
          case Tokens.TokenKind.Repeat:

            ParseRepeat();
            return;
          case Tokens.TokenKind.Using:

            ParseUsing();
            return;
          case Tokens.TokenKind.Locking:

            ParseLocking();
            return;
          case Tokens.TokenKind.Var:

            keyword = Parser.CurrentKind();
            Add( new LocalVarStatement( Parser ) );
            return;
          // end and until are not read, so the enclosing block still finds its closing token;
          // keyword is left unset.
          case Tokens.TokenKind.End:
          case Tokens.TokenKind.Until:

            return;
          // "begin end" is matched at once. Otherwise statements and var sections are read until
          // end, the end of the tokens, or an until.
          case Tokens.TokenKind.Begin:

            keyword = Parser.CurrentKind();
            KeywordNode beginKeyword = new KeywordNode( Parser, Parser.Context );
            Consume( beginKeyword );
            KeywordNode endKeyword;
            if( Parser.CurrentKind() == Tokens.TokenKind.End )
            {
              endKeyword = new KeywordNode( Parser, Parser.Context );
              Consume( endKeyword );
              endKeyword.MatchingKeywords.Add( beginKeyword );
              beginKeyword.MatchingKeywords.Add( endKeyword );
            }
            else
            {
              finished = false;
              while( true )
              {
                if( finished || hasError )
                  break;

                if( Parser.AtEnd )
                {
                  AttachNotification( MessageKind.UnexpectedEndOfFile, BranoMex.Prirara.Compiler.Properties.Resources.ᪧ, MessageSeverity.Value1 );
                  return;
                }
                switch( Parser.CurrentKind() )
                {
                  case Tokens.TokenKind.End:

                    endKeyword = new KeywordNode( Parser, Parser.Context );
                    Consume( endKeyword );
                    endKeyword.MatchingKeywords.Add( beginKeyword );
                    beginKeyword.MatchingKeywords.Add( endKeyword );
                    finished = true;
                    break;
                  case Tokens.TokenKind.Var:

                      Add( new LocalVarStatement( Parser ) );
                    break;
                  // An until inside a begin block reports a missing end and returns, leaving until
                  // unread and the begin unmatched.
                  case Tokens.TokenKind.Until:

                      ReportExpected( Tokens.TokenKind.End, MessageSeverity.Value1 );
                    return;

                  default:

                    int start = Parser.Position;
                    Add( new Statement( Parser ) );
                    // A statement that starts with a token it does not know reads nothing; the
                    // token is passed over here (as the comment below asks of the caller).
                    if( Parser.Position == start )
                      SkipToken( true );
                    SkipSeparator();
                    break;
                }
              }
            }
            return;

          // Any other token starts no statement and is not read. hasError is set, and the
          // unchanged position lets a calling block skip the token.
          default:

            // A soft keyword the cases above do not take is a name starting an expression.
            if( Parser.Token.IsSoftKeyword )
            {
              ParseExpressionStatement();
              return;
            }
            hasError = true;
            return;
        }
      }
    }

    #endregion

    #region Public Properties

    /// <summary>
    /// Set for typed loop variables, in/from loops, with bindings and using declarations, as
    /// described at the field.
    /// </summary>
    public bool HasVariables
    {
      get
      {
        return hasVariables;
      }
    }

    /// <summary>Whether the statement declares variables (HasVariables): a for loop's.</summary>
    public bool HasLoopVariables
    {
      get { return hasVariables; }
    }

    /// <summary>A for loop's variables (Variables): the loop variable, then the index one.</summary>
    public System.Collections.Generic.List<VariableDeclaration> LoopVariables
    {
      // Unlike Variables, this returns null when nothing was declared.
      get { return variables; }
    }

    /// <summary>A var/using/with statement's declared items (Variables).</summary>
    public System.Collections.Generic.List<VariableDeclaration> Items
    {
      // Unlike Variables, this returns null when nothing was declared.
      get { return variables; }
    }

    /// <summary>An assignment's target (LeftExpression).</summary>
    public ParseNode Left
    {
      get { return leftExpression; }
    }

    /// <summary>An assignment's value (Expression).</summary>
    public ParseNode Right
    {
      get { return expression; }
    }

    public bool IsExpressionList
    {
      get
      {
        return isExpressionList;
      }
    }

    public Tokens.TokenKind Keyword
    {
      get
      {
        return keyword;
      }
    }

    /// <summary>
    /// Null when no body statement was read, and always null for case, repeat, begin and expression
    /// statements.
    /// </summary>
    public System.Collections.Generic.List<SyntaxNode> Statements
    {
      get
      {
        return statements;
      }
    }

    /// <summary>
    /// Statements without variables all share this one static list, so an item added to it through
    /// Variables would show up on each of them.
    /// </summary>
    private static System.Collections.Generic.List<VariableDeclaration> emptyVariables = new System.Collections.Generic.List<VariableDeclaration>();
    public System.Collections.Generic.List<VariableDeclaration> Variables
    {
      get
      {
        // Never null: statements that declared nothing get the shared empty list.
        return variables == null ? emptyVariables : variables;
      }
    }

    public ParseNode Collection
    {
      get
      {
        return collection;
      }
    }

    /// <summary>
    /// Public setter: code outside the parser can mark a statement empty after the fact.
    /// </summary>
    public bool IsEmpty
    {
      get
      {
        return isEmpty;
      }
      set
      {
        isEmpty = value;
      }
    }

    #endregion

    #region Overrides

    /// <summary>
    /// Statements hold keyword nodes whose MatchingKeywords link begin/end, case/end, if/else and
    /// repeat/until.
    /// </summary>
    public override bool IsKeywordContainer
    {
      get
      {
        return true;
      }
    }

    public ParseNode LeftExpression
    {
      get
      {
        return leftExpression;
      }
    }

    public ParseNode Expression
    {
      get
      {
        return expression;
      }
    }

    public override MessageCode NodeType
    {
      get
      {
        return MessageCode.Value169;
      }
    }

    #endregion

  }

  /// <summary>
  /// Holder filled by Statement's parse methods. Any of its three parts may stay null: a with
  /// expression item has only an Initializer, and a counted loop without a type has no
  /// VariableType.
  /// </summary>
  [StructLayout( LayoutKind.Auto, CharSet = CharSet.Auto )]
  public class VariableDeclaration
  {
    private ParseNode initializer;
    private IReturnReference variableType;
    /// <summary>
    /// Holds the declared name, read as a QualifiedName, and not a type.
    /// </summary>
    private QualifiedName typeRef;

    #region Public Properties

    public QualifiedName TypeRef
    {
      get
      {
        return typeRef;
      }
      set
      {
        typeRef = value;
      }
    }

    public IReturnReference VariableType
    {
      get
      {
        return variableType;
      }
      set
      {
        variableType = value;
      }
    }

    public ParseNode Initializer
    {
      get
      {
        return initializer;
      }
      set
      {
        initializer = value;
      }
    }

    /// <summary>The declared type (as VariableType); null when none is written.</summary>
    public IReturnReference Type
    {
      get { return variableType; }
    }

    /// <summary>The initial value (as Initializer); null when none is written.</summary>
    public ParseNode Expression
    {
      get { return initializer; }
    }

    /// <summary>The initial value (Initializer), as a var/using/with statement's item is read.</summary>
    public ParseNode Value
    {
      get { return initializer; }
    }

    /// <summary>A loop variable's name (TypeRef, where the for statement keeps it).</summary>
    public QualifiedName IndexName
    {
      get { return typeRef; }
    }

    /// <summary>A loop or exception variable's declared type (VariableType); null when none is written.</summary>
    public IReturnReference DeclaredType
    {
      get { return variableType; }
      set { variableType = value; }
    }

    #endregion

  }

  /// <summary>
  /// Token node used for operator tokens read while parsing statements: assignment operators, to
  /// and downto, in, index, and the case label range.
  /// </summary>
  [StructLayout( LayoutKind.Auto, CharSet = CharSet.Auto )]
  public sealed class OperatorNode : TokenNode
  {
    #region Constructors

    public OperatorNode()
    {
    }

    public OperatorNode( TokenList parser, BranoMex.Prirara.TokenWrapper.TokenItem context )
      : base( parser, context )
    {
    }

    public OperatorNode( TokenList parser )
      : base( parser )
    {
    }

    #endregion

    #region Overrides

    public override MessageCode NodeType
    {
      get
      {
        return MessageCode.Operator;
      }
    }

    #endregion

  }

  /// <summary>
  /// Reads a designator by switching between Atom and Suffix until a suffix position holds none of
  /// its tokens. It then returns and leaves that token unread.
  /// </summary>
  [StructLayout( LayoutKind.Auto, CharSet = CharSet.Auto )]
  public sealed class Designator : ParseNode
  {
    private enum DesignatorState
    {
      Atom,
      Suffix,
    }

    protected override void DoParse()
    {
      DesignatorState state = DesignatorState.Atom;
      SyntaxNode node = null;
      // The atom's place in the chain: 0 for the first one, one more after each ".", ":" or "..".
      int level = 0;
      while( true )
      {
        int position;
        GenericArgumentsNode genericArguments;
        bool parsed;
        ParserState flags;
        Tokens.TokenKind token;
        bool isString;
        bool isConstant;
        bool isName;
        switch( state )
        {
          case DesignatorState.Suffix:
            // A '(' or '[' after a complete atom chains a call or index, as in f(x)(y), and stays
            // in Suffix.
            if( Parser.CurrentKind() == Tokens.TokenKind.OpenParenthesis )
            {
                // The flags are saved and DisableColon is cleared, so colons are read inside the
                // parentheses even in a case label. The old flags come back afterwards.
                flags = Parser.Flags;
                Parser.Flags = Parser.Flags & ~ParserState.DisableColon;
                Add( new ArgumentList( Parser ) );
                Parser.Flags = flags;

              continue;
            }
            if( Parser.CurrentKind() == Tokens.TokenKind.OpenBracket )
            {
              Add( new ArrayBounds( Parser ) );

              continue;
            }
            // A colon or range joins atoms only when the flags allow it, while a dot always does;
            // any other token ends the designator.
            if( Parser.CurrentKind() == Tokens.TokenKind.Colon && 0 == (Parser.Flags & ParserState.DisableColon) )
              Consume( new ColonNode( Parser, Parser.Context ) );
            else
              if( Parser.CurrentKind() == Tokens.TokenKind.DotDot && 0 == (Parser.Flags & ParserState.DisableRange) )
              
                  Consume( new MemberAccessNode( Parser, Parser.Context ) );              
              else 
                if( Parser.CurrentKind() == Tokens.TokenKind.Dot )                
                    Consume( new MemberAccessNode( Parser, Parser.Context ) );
                else return;
            // The next atom is no longer the first, so it cannot be a literal.
            level++;
            state = DesignatorState.Atom;

            break;
          case DesignatorState.Atom:
            parsed = false;
            // Literals are recognised only as the first atom (level 0), as in "'abc'.Length". After
            // a dot only name tokens can start an atom, and anything else is reported as a missing
            // expression.
            if( level == 0 )
            {
              token = Parser.CurrentKind();
              isString = token == Tokens.TokenKind.StringLiteral || token == Tokens.TokenKind.CharLiteral;
            }
            else
              isString = false;
            if( isString )
            {
              node = new StringNode( Parser, Parser.Context );
              Add( node );
              Parser.Advance( this );
              parsed = true;
            }
            else
            {
              if( level == 0 )
              {
                token = Parser.CurrentKind();
                isConstant = token == Tokens.TokenKind.IntegerLiteral || token == Tokens.TokenKind.HexLiteral
                  || token == Tokens.TokenKind.FloatLiteral || token == Tokens.TokenKind.CharCode
                  || token == Tokens.TokenKind.Nil || token == Tokens.TokenKind.True
                  || token == Tokens.TokenKind.False;
              }
              else
                isConstant = false;
              if( isConstant )
              {
                node = new LiteralNode( Parser, Parser.Context );
                Add( node );
                Parser.Advance( this );
                parsed = true;
              }
              else
              {
                if( Parser.IsExpressionOnly )
                  isName = true;
                else
                {
                  token = Parser.CurrentKind();
                  // "result" is a name as "self" is, and so are the type words ParseFactor routes here
                  // when no type construct follows them (string, object, sequence, ...).
                  isName = token == Tokens.TokenKind.Identifier || token == Tokens.TokenKind.Self
                    || token == Tokens.TokenKind.Result
                    || token == Tokens.TokenKind.String || token == Tokens.TokenKind.Object
                    || token == Tokens.TokenKind.Sequence || token == Tokens.TokenKind.Parallel
                    || token == Tokens.TokenKind.Future || token == Tokens.TokenKind.Array
                    || token == Tokens.TokenKind.Queryable
                    || token == Tokens.TokenKind.Inherited || token == Tokens.TokenKind.EscapedIdentifier
                    || Parser.Token.IsSoftKeyword || token == Tokens.TokenKind.Constructor && node is InheritedNode;
                }
                if( isName )
                {
                  if( Parser.CurrentKind() == Tokens.TokenKind.Inherited )
                  {
                    // For "inherited constructor(x)": this atom is an InheritedNode. The check
                    // after the atom sees constructor and loops back to Atom with level still 0.
                    // There constructor counts as a name because node is the InheritedNode, so it
                    // becomes a NameNode and "(x)" its argument list.
                    node = new InheritedNode( Parser, Parser.Context );
                    Add( node );
                  }
                  else
                  {
                    node = new NameNode( Parser, Parser.Context );
                    Add( node );
                  }
                  Parser.Advance( this );
                  parsed = true;
                }
              }
            }
            if( parsed )
            {
              // A '<' after an atom is tried as generic arguments. When they are not valid the
              // position is restored, so in "a < b" the '<' is left as an operator. Valid
              // arguments are added only in the branches below, after the name.
              if( Parser.CurrentKind() == Tokens.TokenKind.LessThan )
              {
                position = Parser.Position;
                genericArguments = new GenericArgumentsNode( Parser );
                if( !genericArguments.IsValid )
                  Parser.Position = position;
              }
              else
                genericArguments = null;
              // A name followed by '(' becomes a call: generic arguments, the argument list, then
              // any number of bracketed bounds.
              if( ( node is NameNode || node is GenericNameNode ) &&
                 Parser.CurrentKind() == Tokens.TokenKind.OpenParenthesis )
              {
                if( genericArguments != null && genericArguments.IsValid )
                  Add( genericArguments );
                flags = Parser.Flags;
                Parser.Flags = Parser.Flags & ~ParserState.DisableColon;
                Add( new ArgumentList( Parser ) );
                Parser.Flags = flags;
                while( true )
                {
                  if( Parser.CurrentKind() != Tokens.TokenKind.OpenBracket )
                  { break; }
                  Add( new ArrayBounds( Parser ) );
                }
              }
              else
                if( ( node is NameNode || node is InheritedNode || node is GenericNameNode ) &&
                    Parser.CurrentKind() == Tokens.TokenKind.OpenBracket )
                {
                  if( genericArguments != null && genericArguments.IsValid )
                    Add( genericArguments );
                  Add( new ArrayBounds( Parser ) );
                  
                  while( true )
                  {
                    if( Parser.CurrentKind() != Tokens.TokenKind.OpenBracket )
                    { break; }
                    Add( new ArrayBounds( Parser ) );
                  }
                }
                else
                  if( genericArguments != null && genericArguments.IsValid )
                    Add( genericArguments );
            }
            else
            {
              // Nothing recognisable stands here: an expression-expected notification is attached
              // and the token is left unread.
              AttachNotification( MessageKind.ExpressionExpected, BranoMex.Prirara.Compiler.Properties.Resources.ᨸ, MessageSeverity.Value2 );
              return;
            }
            // "inherited" is followed by the member it calls (a name, or "constructor"): the next atom.
            if( node is InheritedNode && ( Parser.Token.IsIdentifier || Parser.Token.IsSoftKeyword || Parser.CurrentKind() == Tokens.TokenKind.Constructor ) )
              continue;
            // After an atom and its arguments, only joins, calls and indexes can follow.
            state = DesignatorState.Suffix;
            break;
        }
      }
    }

    #region Public Methods

    /// <summary>
    /// Joins the text of the children that are code nodes, in child order.
    /// </summary>
    public override string ToString()
    {
      System.Text.StringBuilder builder = new System.Text.StringBuilder();
      if( this != null )
      {
        SyntaxNode node;
        System.Collections.IEnumerator enumerator = GetEnumerator();
        while (true)
        {
          if( !enumerator.MoveNext() ) break;
          node = ( SyntaxNode ) enumerator.Current;
          if( node.IsCodeNode )
            builder.Append( node.ToString() );
        }
      }
      return builder.ToString();
    }

    /// <summary>
    /// Builds a dotted path from the colon, member-access, name and inherited children. An
    /// invocation adds its Selector's text, or ends the walk when it has none. Other children count
    /// only when includeOther is true. For children a, ".", b, an argument list without selector,
    /// ".", c, the result holds only the pieces for a, the dot and b.
    /// </summary>
    public override string GetString( bool includeOther )
    {
      System.Text.StringBuilder builder = new System.Text.StringBuilder();
      if( this != null )
      {
        SyntaxNode node;
        System.Collections.IEnumerator enumerator = GetEnumerator();
        while (true)
        {
          if( !enumerator.MoveNext() ) break;
          node = ( SyntaxNode ) enumerator.Current;
          MessageCode nodeType = node.NodeType;
          if( nodeType == MessageCode.Colon || nodeType == MessageCode.MemberAccess || nodeType == MessageCode.Name || nodeType == MessageCode.Inherited )
            builder.Append( node.GetString( false ) );
          else
          {
            if(MessageCode.Invocation != nodeType)
            {
              if(includeOther)
                builder.Append( node.ToString() );
            }
            else
              if( ( (ArgumentList) node ).Selector != null )
                builder.Append( ( (ArgumentList) node ).Selector.GetString( false ) );
              else
              break;
          }
        }
      }
      return builder.ToString();
    }

    public Designator( TokenList parser )
      : base( parser )
    {
    }

    #endregion

    #region Overrides

    /// <summary>
    /// Kind code reported for designator nodes.
    /// </summary>
    public override MessageCode NodeType
    {
      get
      {
        return MessageCode.Value180;
      }
    }

    #endregion

  }

}
