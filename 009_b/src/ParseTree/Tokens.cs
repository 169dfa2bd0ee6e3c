/*
 * Models the non-code parts of a parsed source unit and the line-and-column layout used to map
 * positions back to tokens. DirectiveToken parses a brace directive from a wrapped token into a
 * name, an argument and an ElementKind, and keeps indices into its TokenList that point at partner
 * directives. A DirectiveBlock built over such a token registers itself as that token's Block,
 * which lets those indices be resolved to blocks. TokenGroupNode and its subclasses group wrapped
 * tokens into a syntax node that runs from its own token to the last token added. LineCollection,
 * Line and Token hold per-line tokens with inclusive column ranges, and Line caches a per-column
 * kind array that any change to its tokens discards.
 */
namespace ParseTree {

  /// <summary>
  /// Wraps a directive token and classifies it. StartIndex, ElseIndex and EndIndex are looked up in
  /// the tree passed to the constructor, so they must be indices into that same TokenList.
  /// </summary>
  [System.Runtime.InteropServices.StructLayout(System.Runtime.InteropServices.LayoutKind.Auto, CharSet=System.Runtime.InteropServices.CharSet.Auto)] 
  public class DirectiveToken: BranoMex.Prirara.TokenWrapper.TokenItem {

      private string name;
      private string argument;
      /// <summary>
      /// These are indices into tree of partner directive tokens, and each is -1 until it is set
      /// from outside. The Get...Node helpers below return null while an index is -1.
      /// </summary>
      private int startIndex;
      private int endIndex;
      private int elseIndex;
      private ElementKind kind;
      /// <summary>
      /// Set by the DirectiveBlock constructor, so it stays null until a block has been built for
      /// this token.
      /// </summary>
      private DirectiveBlock block;
      private TokenList tree;

      /// <summary>
      /// Resolves StartIndex to the block of the directive at that index. The cast requires that
      /// entry of tree to be a DirectiveToken, and the result is null when the index is -1 or no
      /// block has been built for that token yet.
      /// </summary>
      private DirectiveBlock GetStartNode() {
          if (startIndex > -1)
              return ((DirectiveToken)(tree[startIndex])).Block;
          return null;
      }

      /// <summary>
      /// Same lookup as GetStartNode, through ElseIndex.
      /// </summary>
      private DirectiveBlock GetElseNode() {
          if (elseIndex > -1)
              return ((DirectiveToken)(tree[elseIndex])).Block;
          return null;
      }

      /// <summary>
      /// Same lookup through EndIndex; DirectiveBlock.Encloses and GetLastHiddenNode depend on the
      /// result.
      /// </summary>
      private DirectiveBlock GetEndNode() {
          if (endIndex > -1)
              return ((DirectiveToken)(tree[endIndex])).Block;
          return null;
      }


      /// <summary>
      /// Copies the wrapped token's data in through AssignTo, then resets all three partner indices
      /// to -1 before parsing, so a newly built token points at no other directive.
      /// </summary>
      public DirectiveToken(TokenList tree, BranoMex.Prirara.TokenWrapper.TokenItem source): base() {
          this.tree = tree;
          source.AssignTo(this);
          endIndex = -1;
          elseIndex = -1;
          startIndex = -1;
          // The pattern is not anchored and takes the first brace group opened by $ or #. For
          // "{$IFDEF DEBUG}" the name is "IFDEF" and the value "DEBUG". For "{$ENDIF}" the greedy
          // name first swallows the closing brace, then backtracks so the brace can match, giving
          // name "ENDIF" and an empty value.
          System.Text.RegularExpressions.Match match = System.Text.RegularExpressions.Regex.Match(source.Text, "\\{[\\$#](?<name>\\S*)\\s*(?<value>.*)?\\}");
          // Text with no such group leaves kind at None, with name and argument unset.
          if (!match.Success) {
              kind = ElementKind.None;
              return;
          }
          name = match.Groups["name"].Value;
          argument = match.Groups["value"].Value;
          // The result of TextUtil.Strings.Lower is compared against lowercase literals. Two
          // spellings map to Delphi, and any name not listed falls through to None.
          string lowered = TextUtil.Strings.Lower(name);
          if (((lowered == "delphicompatibility") || (lowered == "delphi"))) {
              kind = ElementKind.Delphi;
          } else {
              if ((lowered == "define")) {
                  kind = ElementKind.Define;
              } else {
                  if ((lowered == "ifdef")) {
                      kind = ElementKind.IfDef;
                  } else {
                      if ((lowered == "ifndef")) {
                          kind = ElementKind.IfNDef;
                      } else {
                          if ((lowered == "else")) {
                              kind = ElementKind.Else;
                          } else {
                              if ((lowered == "endif")) {
                                  kind = ElementKind.EndIf;
                              } else {
                                  if ((lowered == "region")) {
                                      kind = ElementKind.Region;
                                  } else {
                                      if ((lowered == "endregion")) {
                                          kind = ElementKind.EndRegion;
                                      } else {
                                          if ((lowered == "warning")) {
                                              // warning and error map to Value9 and Value10 as
                                              // they stand.
                                              kind = ElementKind.Value9;
                                          } else {
                                              if ((lowered == "error")) {
                                                  kind = ElementKind.Value10;
                                              } else {
                                                  if ((lowered == "hint")) {
                                                      kind = ElementKind.Hint;
                                                  } else {
                                                      if ((lowered == "message")) {
                                                          kind = ElementKind.Message;
                                                      } else {
                                                          if ((lowered == "hppemit")) {
                                                              kind = ElementKind.HppEmit;
                                                          } else {
                                                              if ((lowered == "externalsym")) {
                                                                  kind = ElementKind.ExternalSym;
                                                              } else {
                                                                  if ((lowered == "include")) {
                                                                      kind = ElementKind.Include;
                                                                  } else {
                                                                      if ((lowered == "ifopt")) {
                                                                          kind = ElementKind.IfOpt;
                                                                      } else {
                                                                          if ((lowered == "externalsource")) {
                                                                              kind = ElementKind.ExternalSource;
                                                                          } else {
                                                                              if ((lowered == "endexternalsource")) {
                                                                                  kind = ElementKind.EndExternalSource;
                                                                              } else {
                                                                                  kind = ElementKind.None;
                                                                              }
                                                                          }
                                                                      }
                                                                  }
                                                              }
                                                          }
                                                      }
                                                  }
                                              }
                                          }
                                      }
                                  }
                              }
                          }
                      }
                  }
              }
          }
      }

      /// <summary>
      /// Builds a copy over the same tree by parsing this token's own text again. The constructor
      /// resets the three partner indices to -1, so the copy carries no links to other directives.
      /// </summary>
      public override BranoMex.Prirara.TokenWrapper.TokenItem Clone() {
          return new DirectiveToken(tree, this);
      }

      public TokenList Tree {
          get {
              return tree;
          }
      }

      public string Name {
          get {
              return name;
          }
      }

      public string Value {
          get {
              return argument;
          }
      }

      public ElementKind Kind {
          get {
              return kind;
          }
      }

      /// <summary>
      /// The setters store the index as given. The StartNode, ElseNode and EndNode getters then
      /// expect it to be -1 or the index of a DirectiveToken in Tree.
      /// </summary>
      public int StartIndex {
          get {
              return startIndex;
          }
          set {
              startIndex = value;
          }
      }

      public int ElseIndex {
          get {
              return elseIndex;
          }
          set {
              elseIndex = value;
          }
      }

      public int EndIndex {
          get {
              return endIndex;
          }
          set {
              endIndex = value;
          }
      }

      public DirectiveBlock Block {
          get {
              return block;
          }
          set {
              block = value;
          }
      }

      /// <summary>
      /// Computed on each read, so the result reflects the current indices and the current Block of
      /// the partner tokens.
      /// </summary>
      public DirectiveBlock StartNode {
          get {
              return GetStartNode();
          }
      }

      public DirectiveBlock ElseNode {
          get {
              return GetElseNode();
          }
      }

      public DirectiveBlock EndNode {
          get {
              return GetEndNode();
          }
      }
  }

  /// <summary>
  /// Syntax node for one directive, built over a DirectiveToken. Its constructor links the token
  /// back to this block, which is what lets other directives resolve their indices to it.
  /// </summary>
  [System.Runtime.InteropServices.StructLayout(System.Runtime.InteropServices.LayoutKind.Auto, CharSet=System.Runtime.InteropServices.CharSet.Auto)] 
  public sealed class DirectiveBlock: TokenGroupNode {

      private ElementKind GetKind() {
          return ((DirectiveToken)base.Token).Kind;
      }

      /// <summary>
      /// Picks the last node this directive hides. IfDef and IfNDef reach to their else block when
      /// one is linked and otherwise to their end block, Else and Region reach to their end block,
      /// and every other kind returns null. Any of these results is also null when the partner
      /// index is unset.
      /// </summary>
      protected SyntaxNode GetLastHiddenNode() {
          DirectiveToken token = (DirectiveToken)(base.Token);
          switch (GetKind()) {
          case ElementKind.IfDef:
          case ElementKind.IfNDef:
              if ((token.ElseNode != null))
                  return token.ElseNode;
              return token.EndNode;
          case ElementKind.Else:
              return token.EndNode;
          case ElementKind.Region:
              return token.EndNode;
          default:
              return null;
          }
      }

      /// <summary>
      /// The banner is the directive's argument, e.g. "Setup" for "{$REGION Setup}".
      /// </summary>
      protected override string GetBanner() {
          DirectiveToken token = (DirectiveToken)(base.Token);
          return token.Value;
      }

      /// <summary>
      /// The base receives token.Tree, so the node sits in the same tree that the partner indices
      /// refer to.
      /// </summary>
      public DirectiveBlock(DirectiveToken token): base(token.Tree, token) {
          token.Block = this;
      }

      /// <summary>
      /// Gives the name alone, or name=argument when the argument is non-empty. "{$DEFINE DEBUG}"
      /// yields "DEFINE=DEBUG" and "{$ENDIF}" yields "ENDIF".
      /// </summary>
      public override string ToString() {
          DirectiveToken token = (DirectiveToken)(base.Token);
          string result = token.Name;
          if ((token.Value.Length != 0))
              result = (result + ("=" + token.Value));
          return result;
      }

      /// <summary>
      /// True when the node starts at or after this block's start and strictly before the start of
      /// the linked end block, so the end directive itself lies outside. With this block at 10,1
      /// and its end at 20,1, a node at 15,3 is enclosed and one at 20,1 is not. Without a linked
      /// end block the answer is false.
      /// </summary>
      public bool Encloses(SyntaxNode node) {
          DirectiveToken token = (DirectiveToken)(base.Token);
          SourcePosition start = node.GetStartPoint();
          if ((token.EndNode == null))
              return false;
          return (GetStartPoint() <= start && token.EndNode.GetStartPoint() > start);
      }

      public ElementKind Kind {
          get {
              return GetKind();
          }
      }

      /// <summary>
      /// Value122 as it stands; the subclasses below each report a different MessageCode.
      /// </summary>
      public override MessageCode NodeType {
          get {
              return MessageCode.Value122;
          }
      }

      /// <summary>
      /// Directive blocks are reported as non-code, as are the skipped, list, comment and
      /// whitespace nodes below.
      /// </summary>
      public override bool IsCodeNode {
          get {
              return false;
          }
      }

      public override SyntaxNode LastHiddenNode {
          get {
              return GetLastHiddenNode();
          }
      }
  }

  /// <summary>
  /// Syntax node made of a sequence of wrapped tokens. The first constructor seeds the list with
  /// the node's own token; the second leaves it empty, to be filled through AddToken.
  /// </summary>
  [System.Runtime.InteropServices.StructLayout(System.Runtime.InteropServices.LayoutKind.Auto, CharSet=System.Runtime.InteropServices.CharSet.Auto)] 
  public abstract class TokenGroupNode: SyntaxNode {

      private TokenCollection tokens;

      public TokenGroupNode(TokenList tree, BranoMex.Prirara.TokenWrapper.TokenItem token): base(tree, token) {
          tokens = new TokenCollection();
          tokens.Add(token);
      }

      public TokenGroupNode(TokenList tree): base(tree) {
          tokens = new TokenCollection();
      }

      /// <summary>
      /// Tokens are appended in the order given, and GetEndPoint takes the last one added as the
      /// node's end.
      /// </summary>
      public void AddToken(BranoMex.Prirara.TokenWrapper.TokenItem token) {
          tokens.Add(token);
      }

      /// <summary>
      /// Checks each grouped token in turn, so a position that falls in a gap between two tokens of
      /// the group is not contained.
      /// </summary>
      public override bool Contains(SourcePosition position) {
          for (int index = 0; index < tokens.Count; index++) {
              if (tokens[index].Contains(position.Line, position.Column))
                  return true;
          }
          return false;
      }

      /// <summary>
      /// Joins the text of every token that holds no newline or carriage-return character. A token
      /// containing one, such as a comment spanning lines, is left out whole, so the result stays
      /// on one line.
      /// </summary>
      public override string ToString() {
          System.Text.StringBuilder builder = new System.Text.StringBuilder();
          for (int index = 0; index < tokens.Count; index++) {
              BranoMex.Prirara.TokenWrapper.TokenItem token = tokens[index];
              if ((token != null)
                      && (token.Text.IndexOf('\n') == -1)
                      && (token.Text.IndexOf('\r') == -1))
                  builder.Append(token.Text.ToString());
          }
          return builder.ToString();
      }

      /// <summary>
      /// Writes every non-null token as it stands, line breaks included. For a token with empty
      /// text it writes the token's Category name instead. The indent argument is not used here.
      /// </summary>
      public override void CodeGen(int indent, System.Text.StringBuilder builder) {
          for (int index = 0; index < tokens.Count; index++) {
              BranoMex.Prirara.TokenWrapper.TokenItem token = tokens[index];
              if ((token == null))
                  continue;
              if ((token.Text.Length == 0))
                  builder.Append(token.Category.ToString());
              else
                  builder.Append(token.Text.ToString());
          }
      }

      /// <summary>
      /// The start comes from the node's own Token, not from the first entry of the collection;
      /// with the seeding constructor these are the same token.
      /// </summary>
      public override SourcePosition GetStartPoint() {
          SourcePosition position = new SourcePosition();
          position.Line = Token.StartLine;
          position.Column = Token.StartColumn;
          return position;
      }

      /// <summary>
      /// Both overloads return the end of the last token in the collection, whatever inclusive is.
      /// They need at least one token in the collection.
      /// </summary>
      public override SourcePosition GetEndPoint(bool inclusive) {
          SourcePosition position = new SourcePosition();
          position.Line = tokens[(tokens.Count - 1)].EndLine;
          position.Column = tokens[(tokens.Count - 1)].EndColumn;
          return position;
      }

      /// <summary>
      /// Same result as the overload above.
      /// </summary>
      public override SourcePosition GetEndPoint() {
          SourcePosition position = new SourcePosition();
          position.Line = tokens[(tokens.Count - 1)].EndLine;
          position.Column = tokens[(tokens.Count - 1)].EndColumn;
          return position;
      }
  }

  /// <summary>
  /// Typed list of wrapped tokens over CollectionBase. IndexOfNode and FindNode compare by
  /// reference, while Remove goes through the list's own equality check.
  /// </summary>
  [System.Runtime.InteropServices.StructLayout(System.Runtime.InteropServices.LayoutKind.Auto, CharSet=System.Runtime.InteropServices.CharSet.Auto)] 
  public sealed class TokenCollection: System.Collections.CollectionBase {

      public BranoMex.Prirara.TokenWrapper.TokenItem this[int index] {
          get {
              return (BranoMex.Prirara.TokenWrapper.TokenItem)(List[index]);
          }
          set {
              List[index] = value;
          }
      }

      public int Add(BranoMex.Prirara.TokenWrapper.TokenItem node) {
          return List.Add(node);
      }

      /// <summary>
      /// Returns the position of that exact instance, or -1; an equal but distinct token is not
      /// found.
      /// </summary>
      public int IndexOfNode(BranoMex.Prirara.TokenWrapper.TokenItem node) {
          for (int index = 0; index < List.Count; index++) {
              if (((object)this[index] == (object)node))
                  return index;
          }
          return -1;
      }

      public void InsertNode(int position, BranoMex.Prirara.TokenWrapper.TokenItem node) {
          List.Insert(position, node);
      }

      public void Remove(BranoMex.Prirara.TokenWrapper.TokenItem node) {
          List.Remove(node);
      }

      /// <summary>
      /// Returns the argument itself when that instance is in the collection, and null otherwise,
      /// so ContainsNode is a reference check.
      /// </summary>
      public BranoMex.Prirara.TokenWrapper.TokenItem FindNode(BranoMex.Prirara.TokenWrapper.TokenItem node) {
          foreach (object item in this) {
              BranoMex.Prirara.TokenWrapper.TokenItem current = (BranoMex.Prirara.TokenWrapper.TokenItem)(item);
              if (((object)current == (object)node))
                  return current;
          }
          return null;
      }

      public bool ContainsNode(BranoMex.Prirara.TokenWrapper.TokenItem node) {
          return (FindNode(node) != null);
      }
  }

  /// <summary>
  /// A line and column pair. EndLine is carried along but takes no part in equality or ordering.
  /// </summary>
  public struct SourcePosition {

      public int Line;
      public int Column;
      /// <summary>The last line of the node at this place, where a builder reports a node it added (IUnitBuilder.AddDeclarationInt).</summary>
      public int EndLine;

      /// <summary>The column within the line (Column), as the editor's caret calls it.</summary>
      public int LinePos {
        get { return Column; }
      }

      public SourcePosition(int line, int column) : this() {
          Line = line;
          Column = column;
      }

      public static bool operator ==(SourcePosition left, SourcePosition right) {
          return ((left.Line == right.Line) 
                      && (left.Column == right.Column));
      }

      public static bool operator !=(SourcePosition left, SourcePosition right) {
          return !(left == right);
      }

      /// <summary>
      /// Orders by line first and column second. 3,10 &lt; 4,1 because the line is smaller, 4,2
      /// &lt; 4,5 on column, and 4,5 &lt; 4,5 is false.
      /// </summary>
      public static bool operator <(SourcePosition left, SourcePosition right) {
          if ((left.Line >= right.Line))
              return ((left.Line == right.Line) 
                          && (left.Column < right.Column));
          return true;
      }

      /// <summary>
      /// As &lt;, but equal positions also pass, so 4,5 &lt;= 4,5 is true.
      /// </summary>
      public static bool operator <=(SourcePosition left, SourcePosition right) {
          if ((left.Line >= right.Line))
              return ((left.Line == right.Line) 
                          && !((left.Column > right.Column)));
          return true;
      }

      /// <summary>
      /// Mirror of &lt;: a greater line wins outright, and equal lines compare columns.
      /// </summary>
      public static bool operator >(SourcePosition left, SourcePosition right) {
          if ((left.Line <= right.Line))
              return ((left.Line == right.Line) 
                          && (left.Column > right.Column));
          return true;
      }

      /// <summary>
      /// As &gt;, with equal positions also passing.
      /// </summary>
      public static bool operator >=(SourcePosition left, SourcePosition right) {
          if ((left.Line <= right.Line))
              return ((left.Line == right.Line) 
                          && !((left.Column < right.Column)));
          return true;
      }

      /// <summary>
      /// Formats as line,column with the invariant culture, e.g. "12,4".
      /// </summary>
      public override string ToString() {
          return string.Format(System.Globalization.CultureInfo.InvariantCulture, "{0},{1}", Line, Column);
      }
  }

  /// <summary>
  /// Ordered lines of a unit. Adding or inserting a line makes this collection its Parent, which
  /// Line.Previous and Token.Previous walk through.
  /// </summary>
  [System.Runtime.InteropServices.StructLayout(System.Runtime.InteropServices.LayoutKind.Auto, CharSet=System.Runtime.InteropServices.CharSet.Auto)] 
  public class LineCollection {

      private System.Collections.Generic.List<Line> lines = new System.Collections.Generic.List<Line>();

      public LineCollection() : base() {
      }

      /// <summary>
      /// Returns the index the line now occupies, which is the last one.
      /// </summary>
      public int Add(Line line) {
          lines.Add(line);
          int result = (lines.Count - 1);
          line.Parent = this;
          return result;
      }

      public void Clear() {
          lines.Clear();
      }

      public int IndexOfLine(Line line) {
          return lines.IndexOf(line);
      }

      /// <summary>
      /// Sets Parent as Add does; the indices of later lines shift up by one.
      /// </summary>
      public void InsertLine(int position, Line line) {
          lines.Insert(position, line);
          line.Parent = this;
      }

      /// <summary>
      /// Clears the line's Parent before dropping it, so a removed line no longer reaches its
      /// former neighbours.
      /// </summary>
      public void RemoveLine(int index) {
          this[index].Parent = null;
          lines.RemoveAt(index);
      }

      /// <summary>
      /// Scans the given line in order and returns the first token whose inclusive range
      /// StartColumn..EndColumn covers column, or null. With tokens at 0..3 and 4..6, column 4
      /// gives the second token and column 7 gives null. lineIndex must be a valid index.
      /// </summary>
      public Token FindToken(int lineIndex, int column) {
          Line line = this[lineIndex];
          for (int index = 0; index < line.Count; index++) {
              Token token = line[index];
              if (((token.StartColumn <= column) 
                          && (column <= token.EndColumn)))
                  return token;
          }
          return null;
      }

      public int Count {
          get {
              return lines.Count;
          }
      }

      /// <summary>
      /// The setter replaces the entry without setting the new line's Parent, unlike Add and
      /// InsertLine.
      /// </summary>
      public Line this[int position] {
          get {
              return lines[position];
          }
          set {
              lines[position] = value;
          }
      }
  }

  /// <summary>
  /// Ordered tokens of one source line, with a cached array of token kinds per column that every
  /// change to the tokens resets to null.
  /// </summary>
  [System.Runtime.InteropServices.StructLayout(System.Runtime.InteropServices.LayoutKind.Auto, CharSet=System.Runtime.InteropServices.CharSet.Auto)] 
  public class Line {

      private LineCollection parent;

      /// <summary>
      /// Backs the indexer's setter. It adopts the token as its parent line and drops the column
      /// cache.
      /// </summary>
      private void SetToken(int position, Token token) {
          token.Parent = this;
          tokens[position] = token;
          columnKinds = null;
      }

      /// <summary>
      /// Builds the cache only when it is null. It first looks for the last token whose Category is
      /// not None, walking back through Token.Previous, which moves into the previous line once it
      /// passes this line's first token; if none is found the array is empty. Otherwise there is
      /// one slot per column up to that token's EndColumn, and each non-None token writes its Kind
      /// over its own columns. Tokens of kind 5 at 0..2 and kind 7 at 4..6 give 5,5,5,0,7,7,7, with
      /// the gap keeping the default 0.
      /// </summary>
      private uint[] BuildColumnKinds() {
          if ((columnKinds == null)) {
              Token last = Last;
              while (((last != null) 
                          && (last.Context.Category == Tokens.TokenCategory.None)))
                  last = last.Previous();
              if ((last == null))
                  columnKinds = new uint[0];
              else {
                  columnKinds = new uint[(last.EndColumn + 1)];
                  for (int index = 0; index < tokens.Count; index++) {
                      Token token = this[index];
                      if ((token.Context.Category != Tokens.TokenCategory.None)) {
                          // Columns from StartColumn up to and including EndColumn are filled,
                          // since EndColumn is inclusive.
                          for (int column = token.StartColumn; column <= token.EndColumn; column++)
                              columnKinds[column] = token.Kind;
                      }
                  }
              }
          }
          return columnKinds;
      }

      private System.Collections.Generic.List<Token> tokens = new System.Collections.Generic.List<Token>();

      /// <summary>
      /// StartFlag and EndFlag are only stored here; Clear resets both to false.
      /// </summary>
      private bool startFlag = false;

      private bool endFlag = false;

      private uint[] columnKinds = null;

      public Line() : base() {
      }

      /// <summary>
      /// Returns the new token's index and drops the column cache.
      /// </summary>
      public int Add(Token token) {
          token.Parent = this;
          tokens.Add(token);
          int result = (tokens.Count - 1);
          columnKinds = null;
          return result;
      }

      public void InsertToken(int position, Token token) {
          token.Parent = this;
          tokens.Insert(position, token);
          columnKinds = null;
      }

      public int IndexOfToken(Token token) {
          return tokens.IndexOf(token);
      }

      /// <summary>
      /// Clears the token's Parent before removing it, and drops the cache as on every change.
      /// </summary>
      public void RemoveToken(int index) {
          this[index].Parent = null;
          tokens.RemoveAt(index);
          columnKinds = null;
      }

      /// <summary>
      /// Resets both flags as well as the tokens and the cache, returning the line to its newly
      /// built state.
      /// </summary>
      public void Clear() {
          startFlag = false;
          endFlag = false;
          tokens.Clear();
          columnKinds = null;
      }

      /// <summary>
      /// Finds this line through its parent by IndexOfLine, so Parent must be set. The first line
      /// has no predecessor and gives null.
      /// </summary>
      public Line Previous() {
          int index = parent.IndexOfLine(this);
          if ((index == 0))
              return null;
          else {
              return parent[(index - 1)];
          }
      }

      public Token this[int position] {
          get {
              return tokens[position];
          }
          set {
              SetToken(position, value);
          }
      }

      public int Count {
          get {
              return tokens.Count;
          }
      }

      /// <summary>
      /// A read rebuilds the array only if a change since the last read has cleared it. Callers
      /// share the same cached array.
      /// </summary>
      public uint[] ColumnKinds {
          get {
              return BuildColumnKinds();
          }
      }

      public LineCollection Parent {
          get {
              return parent;
          }
          set {
              parent = value;
          }
      }

      /// <summary>
      /// First and Last are null for a line with no tokens.
      /// </summary>
      public Token First {
          get {
              if ((Count != 0))
                  return this[0];
              else {
                  return null;
              }
          }
      }

      public Token Last {
          get {
              if ((Count != 0))
                  return this[(Count - 1)];
              else {
                  return null;
              }
          }
      }

      public bool StartFlag {
          get {
              return startFlag;
          }
          set {
              startFlag = value;
          }
      }

      public bool EndFlag {
          get {
              return endFlag;
          }
          set {
              endFlag = value;
          }
      }
  }

  /// <summary>
  /// One token of a line, with an inclusive column range, the wrapped token it came from as
  /// Context, and its TokenType stored as a uint Kind.
  /// </summary>
  [System.Runtime.InteropServices.StructLayout(System.Runtime.InteropServices.LayoutKind.Auto, CharSet=System.Runtime.InteropServices.CharSet.Auto)] 
  public class Token {

      private string text;
      private uint kind;
      private int startColumn;
      private int endColumn;
      private BranoMex.Prirara.TokenWrapper.TokenItem context;
      private Line parent;

      /// <summary>
      /// A trailing carriage return is cut from the text and EndColumn moves back by one, so "end"
      /// plus a carriage return at 5..8 becomes "end" at 5..7. Only one character is cut, and the
      /// start column is kept.
      /// </summary>
      public Token(string text, BranoMex.Prirara.TokenWrapper.TokenType tokenType, int startColumn, int endColumn, BranoMex.Prirara.TokenWrapper.TokenItem context) : base() {
          this.text = text;
          this.startColumn = startColumn;
          this.endColumn = endColumn;
          if ((this.text.EndsWith("\r", System.StringComparison.Ordinal) == true)) {
              this.text = this.text.Substring(0, (this.text.Length - 1));
              this.endColumn -= 1;
          }
          this.context = context;
          kind = (uint)(tokenType);
      }

      /// <summary>
      /// Returns the token before this one, moving to the last token of the previous line when this
      /// is the first token of its line. It returns null at the first token of the first line or
      /// when the previous line is empty. It needs Parent set, and that line's Parent for the step
      /// between lines.
      /// </summary>
      public Token Previous() {
          int index = parent.IndexOfToken(this);
          if ((index == 0)) {
              Line previousLine = parent.Previous();
              if ((previousLine == null))
                  return null;
              else {
                  return previousLine.Last;
              }
          }
          else {
              return parent[(index - 1)];
          }
      }

      public Line Parent {
          get {
              return parent;
          }
          set {
              parent = value;
          }
      }

      public string Text {
          get {
              return text;
          }
      }

      public uint Kind {
          get {
              return kind;
          }
      }

      public int StartColumn {
          get {
              return startColumn;
          }
      }

      public int EndColumn {
          get {
              return endColumn;
          }
      }

      public BranoMex.Prirara.TokenWrapper.TokenItem Context {
          get {
              return context;
          }
      }
  }

  /// <summary>
  /// Groups a run of tokens the parser passes over into one non-code node, starting from the tree's
  /// current token.
  /// </summary>
  [System.Runtime.InteropServices.StructLayout(System.Runtime.InteropServices.LayoutKind.Auto, CharSet=System.Runtime.InteropServices.CharSet.Auto)] 
  public sealed class SkippedNode: TokenGroupNode {

      /// <summary>
      /// Adds the tree entries strictly between startIndex and endIndex, then moves the tree
      /// position to endIndex. With 3 and 7 it adds entries 4, 5 and 6 and sets Position to 7. When
      /// endIndex is not greater than startIndex nothing is added and the position stays put.
      /// </summary>
      public SkippedNode(TokenList tree, int startIndex, int endIndex): base(tree, tree.CurrentToken) {
          for (int index = (startIndex + 1); index < endIndex; index++)
              AddToken(tree[index]);
          if ((endIndex > startIndex))
              tree.Position = endIndex;
      }

      public override MessageCode NodeType {
          get {
              return MessageCode.Skipped;
          }
      }

      public override bool IsCodeNode {
          get {
              return false;
          }
      }
  }

  /// <summary>
  /// Group node over a single starting token, reported as Value117 and as non-code; further tokens
  /// come through AddToken.
  /// </summary>
  [System.Runtime.InteropServices.StructLayout(System.Runtime.InteropServices.LayoutKind.Auto, CharSet=System.Runtime.InteropServices.CharSet.Auto)] 
  public sealed class ListNode: TokenGroupNode {

      public ListNode(TokenList tree, BranoMex.Prirara.TokenWrapper.TokenItem token): base(tree, token) {
      }

      public override MessageCode NodeType {
          get {
              return MessageCode.Value117;
          }
      }

      public override bool IsCodeNode {
          get {
              return false;
          }
      }
  }

  /// <summary>
  /// Group node for a comment token. As a TokenGroupNode, its ToString leaves out comment text
  /// holding a line break, while CodeGen writes that text unchanged.
  /// </summary>
  [System.Runtime.InteropServices.StructLayout(System.Runtime.InteropServices.LayoutKind.Auto, CharSet=System.Runtime.InteropServices.CharSet.Auto)] 
  public sealed class CommentNode: TokenGroupNode {

      public CommentNode(TokenList tree, BranoMex.Prirara.TokenWrapper.TokenItem token): base(tree, token) {
      }

      public override MessageCode NodeType {
          get {
              return MessageCode.Comment;
          }
      }

      public override bool IsCodeNode {
          get {
              return false;
          }
      }
  }

  /// <summary>
  /// Derives straight from SyntaxNode, so it keeps no token collection of its own.
  /// </summary>
  [System.Runtime.InteropServices.StructLayout(System.Runtime.InteropServices.LayoutKind.Auto, CharSet=System.Runtime.InteropServices.CharSet.Auto)] 
  public sealed class WhitespaceNode: SyntaxNode {

      public WhitespaceNode(TokenList tree, BranoMex.Prirara.TokenWrapper.TokenItem token): base(tree, token) {
      }

      /// <summary>
      /// Any run of whitespace prints as a single space.
      /// </summary>
      public override string ToString() {
          return " ";
      }

      public override MessageCode NodeType {
          get {
              return MessageCode.Whitespace;
          }
      }

      public override bool IsCodeNode {
          get {
              return false;
          }
      }
  }
}
