/*
 * Inserts a configured text snippet into an editor buffer at a line chosen by scanning the lines
 * below the caret, so that the snippet lands in the right place among the following statements and
 * block keywords. Subclasses set Text, BlockKeywords, AddNewLine, AppendSemicolon and the
 * protected caretOffset, keepLine and isInline fields, and Execute reads these along with
 * SettingsStore and EditorOptions. Execute may first take its indent from where the enclosing
 * expression starts. It then scans forward to classify the stop line, picks and tidies the
 * insertion line, and checks whether a semicolon already follows. Finally it inserts the expanded
 * text and reports where the caret should go.
 */
using System;

using BranoMex.Prirara.VisualStudio.Utilities;

[System.Runtime.InteropServices.StructLayout(System.Runtime.InteropServices.LayoutKind.Auto, CharSet = System.Runtime.InteropServices.CharSet.Auto)]
public abstract class BufferCommand {
    /// <summary>
    /// Stores the snippet and, when the editor uses spaces instead of tabs, replaces each tab with
    /// IndentSize spaces; with IndentSize 4, a tab followed by begin becomes four spaces followed
    /// by begin. The early return on an equal value skips the conversion, so stored text is only
    /// expanded again when it changes.
    /// </summary>
    private void SetText(string value) {
        if (text == value) return;
        text = value;
        if (!EditorOptions.InsertTabs) {
            string spaces = BufferUtil.Spaces(EditorOptions.IndentSize);
            text = text.Replace("\t", spaces);
        }
    }

    protected string text;
    /// <summary>
    /// Keyword prefixes compared against lower-cased line text; a matching stop line makes Execute
    /// return false without inserting. It must be non-null before Execute reaches the keyword
    /// loops.
    /// </summary>
    private string[] blockKeywords;
    private bool addNewLine;
    private bool appendSemicolon;
    private TokenCode tokenKind;
    /// <summary>
    /// Number of lines below the insertion line to report for the caret; only a positive value sets
    /// moveCaret.
    /// </summary>
    protected int caretOffset=0;
    /// <summary>
    /// When true, Execute may place the snippet at the scanned run of statements or blank lines
    /// instead of at the stop line.
    /// </summary>
    protected bool keepLine=true;
    /// <summary>
    /// When true, the snippet always goes on the line right after the current one, and the run and
    /// stop-line placement is skipped.
    /// </summary>
    protected bool isInline=false;
    protected BufferCommand() {
    }

    /// <summary>
    /// Deletes from the start of the line to the start of the next one, so the line break is
    /// removed along with the text.
    /// </summary>
    protected void DeleteLineAt(BufferUtil buffer, int line) {
        TextRange range=new TextRange(line, 0, line+1, 0);
        buffer.Host.DeleteText(range);
    }

    /// <summary>
    /// Inserts at column 0, so the line's existing text ends up after the inserted value.
    /// </summary>
    protected void InsertAt(BufferUtil buffer, string value, int line) {
        TextRange range=new TextRange(line, 0, line, 0);
        buffer.Host.InsertText(value, range);
    }

    /// <summary>
    /// Returns true only when the snippet was inserted. False means smart-begin is off, the current
    /// line has text that may not be wrapped, or a block keyword already sits where the snippet
    /// would go. line, indent, addSemicolon and moveCaret are updated in place for the caller.
    /// </summary>
    public virtual bool Execute(BufferUtil buffer, SyntaxTree.TextPosition position, ref int line, ref Severity severity, ref int indent, ref bool addSemicolon, ref bool moveCaret) {
        severity=Severity.Warning;
        // A semicolon is kept only if the caller asked for one and this command allows it.
        addSemicolon=addSemicolon && appendSemicolon;
        if (SettingsStore.UseSmartBegin) {
            int insertLine=-1;
            bool inCaseBranch=false;
            // When the node under the cursor is an identifier inside a local-name node, the indent
            // is measured from where the enclosing expression starts rather than from the current
            // line.
            global::ParseTree.SyntaxNode node=((global::ParseTree.SyntaxNode) buffer.Tree).Find(position, true);
            if (node.Token.Kind==TokenCode.Identifier && node.Parent.Parent.NodeType==global::ParseTree.MessageCode._LocalName) {
                SyntaxTree.TextPosition startPoint;
                // For a dotted name, a preceding colon or semicolon marks a case branch, and the
                // start is taken from that separator.
                if (((global::ParseTree.ParseNode) node.Parent.Parent).Operator==TokenCode.Dot) {
                    global::ParseTree.SyntaxNode previous=node.Parent.PrevSibling(true);
                    switch(previous.Token.Kind) {
                        case TokenCode.Colon:
                        case TokenCode.Semicolon:
                            inCaseBranch=true;
                            startPoint=previous.GetStartPoint();
                            break;
                        default:
                            startPoint=node.GetStartPoint();
                            break;
                    }
                }
                else {
                    startPoint=node.Parent.Parent.GetStartPoint();
                }
                global::ParseTree.SyntaxNode firstNode=((global::ParseTree.SyntaxNode) buffer.Tree).FindNodeAtLine(position.Line, false);
                // The indent is replaced only when the expression starts on a different line and
                // the node is not the first node on the cursor's line.
                if (startPoint.Line!=position.Line && !(node==firstNode) && !(node.Parent==firstNode)) {
                    indent=buffer.GetIndent(startPoint.Line);
                }
            }

            int lastLine=-1;
            int lineCount=buffer.Host.LineCount;
            string lineText="";
            int firstLine=line+1;
            string currentLine=buffer.Host.GetLineText(line);

            // A non-blank current line stops the command, unless the cursor position is on the
            // line just above it and WrapRemainingLine is set.
            if (currentLine.Trim()!="") {
                if (line-1==position.Line) {
                    if (!SettingsStore.WrapRemainingLine) {
                        return false;
                    }
                }
                else {
                    return false;
                }
            }

            int firstStatementLine=-1;
            ToggleMode mode=ToggleMode.Disabled;
            int stopLine=-1;
            global::ParseTree.SyntaxNode lineNode=null;
            // Scans from the line after the current one to the end of the buffer. Statements
            // indented no deeper than indent, blank lines and deeper statements all extend the run
            // the snippet may attach to. The first other line ends the scan as stopLine, with mode
            // Enabled when it is outdented and Default when it is at the same indent.
            for(int i=firstLine; i<lineCount-1+1; i++) {
                // This check uses the previous iteration's text: after a non-blank line,
                // firstStatementLine is cleared unless that line's node was a statement.
                if (lineText.Trim()!="") {
                    lastLine=-1;
                    if (lineNode==null || lineNode.NodeType!=global::ParseTree.MessageCode._Statement) {
                        firstStatementLine=-1;
                    }
                }
                // Text is compared after CodeHelper.StripComment, and a node is looked up only for
                // lines that are non-blank after it.
                lineText=CodeHelper.StripComment(buffer.Host.GetLineText(i));

                lineNode=null;
                if (lineText.Trim()!="") {
                    lineNode=((global::ParseTree.SyntaxNode) buffer.Tree).FindNodeAtLine(i, true);
                }
                int lineIndent=buffer.GetIndent(i);
                if (lineNode!=null && lineNode.NodeType==global::ParseTree.MessageCode._Statement && lineIndent<=indent) {
                    if (firstStatementLine==-1) {
                        firstStatementLine=i;
                    }
                    lastLine=i;
                }
                else if (lineText.Trim()=="" || (lineNode!=null && lineNode.NodeType==global::ParseTree.MessageCode._Statement)) {
                    lastLine=i;
                }
                else {
                    // With indent 4, a non-statement line at indent 2 sets Enabled and one at
                    // indent 4 sets Default. At indent 8 the scan continues, unless a case-branch
                    // keyword check returns first.
                    if (lineIndent<indent) {
                        mode=ToggleMode.Enabled;
                        stopLine=i;
                        break;
                    }
                    else if (lineIndent==indent) {
                        mode=ToggleMode.Default;
                        stopLine=i;
                        break;
                    }
                    else {
                        // Inside a case branch, a deeper line starting with a block keyword
                        // cancels insertion; with CaseBlockStyle on, the caller's indent still
                        // grows by one level.
                        if(inCaseBranch) {
                            for(int k=0; k<blockKeywords.Length-1+1; k++) {
                                if (lineText.Trim().ToLower().StartsWith(blockKeywords[k])) {
                                    if (SettingsStore.CaseBlockStyle==SwitchState.On) {
                                        indent=indent+EditorOptions.IndentSize;
                                    }
                                    return false;
                                }
                            }
                        }
                    }
                }
            }

            // At the same indent, a stop line starting with a block keyword also cancels
            // insertion. For a line starting with "end.", the check stops at the "end" entry, so
            // that entry and any later ones are not tried.
            if (mode==ToggleMode.Default) {
                for(int i=0; i<blockKeywords.Length-1+1; i++) {
                    if (blockKeywords[i]=="end" && lineText.Trim().StartsWith("end.")) {
                        break;
                    }
                    if (lineText.Trim().ToLower().StartsWith(blockKeywords[i])) {
                        if (inCaseBranch && SettingsStore.CaseBlockStyle == SwitchState.On) {
                            indent=indent+EditorOptions.IndentSize;
                        }
                        return false;
                    }
                }
            }
            if (isInline) {
                insertLine = line+1;
            }
            else {
                // With keepLine and a run found, the snippet goes at the run's first statement, or
                // one line earlier if a blank line sits between it and the current line. With no
                // first statement, it goes at the last scanned line.
                if ((lastLine!=-1 || firstStatementLine!=-1) && keepLine) {
                    if (firstStatementLine!=-1) {
                        insertLine=firstStatementLine;
                        if (insertLine-1>line && buffer.Host.GetLineText(insertLine-1).Trim()=="") {
                            insertLine=firstStatementLine-1;
                        }
                    }
                    else {
                        insertLine=lastLine;
                    }

                    // Unless the stop line was outdented, a blank line at the insertion point is
                    // deleted so the snippet takes its place; in Default mode the insertion point
                    // then moves up one line.
                    if (mode!=ToggleMode.Enabled || (mode==ToggleMode.Default && insertLine>line+1)) {
                        string nextText=buffer.Host.GetLineText(insertLine).Trim();
                        if (nextText=="") {
                            DeleteLineAt(buffer, insertLine);
                            if (mode==ToggleMode.Default) {
                                insertLine--;
                            }
                        }
                    }
                }
                else {
                    // With no usable run, the snippet goes at the stop line, or right below the
                    // current line if the scan reached the end. Default mode first opens an empty
                    // line there, while Enabled mode deletes a blank line there.
                    if (stopLine!=-1) {
                        insertLine=stopLine;
                    }
                    else {
                        insertLine=line+1;
                    }
                    if (mode==ToggleMode.Default) {
                        InsertAt(buffer, "\r\n", insertLine);
                    }
                    else if (mode==ToggleMode.Enabled) {
                        string nextText=buffer.Host.GetLineText(insertLine).Trim();
                        if (nextText=="") {
                            DeleteLineAt(buffer, insertLine);
                        }
                    }
                }
            }

            int tokenLine=insertLine;
            int tokenIndex=0;
            // Walks tokens forward from the insertion line, across lines, until the first symbol
            // token. If that symbol is a semicolon, none is appended; running past the last line
            // without finding a symbol keeps addSemicolon.
            if (addSemicolon) {
                Editing.LineTokenizer tokenizer=Editing.LineTokenizer.Instances[buffer.Host.TextBuffer];

                while (true) {
                    SyntaxTree.ParseContext context = tokenizer.Lines.GetToken(tokenLine, tokenIndex);

                    if (context==null) {
                        tokenLine++;
                        tokenIndex=0;
                        if (tokenLine>=tokenizer.Lines.Count) {
                            break;
                        }
                    }
                    else {
                        if (context.Token.Type==BranoMex.Prirara.TokenWrapper.TokenType.Symbol) {
                            if (context.Token.Kind==TokenCode.Semicolon) {
                                addSemicolon=false;
                            }
                            break;
                        }
                        else {
                            tokenIndex++;
                        }
                    }
                }
            }

            string insertText=text.Replace("\u0001", BufferUtil.Spaces(indent));
            // In a case branch with CaseBlockStyle on, both the inserted text and the reported
            // indent move one level deeper.
            if (inCaseBranch && SettingsStore.CaseBlockStyle == SwitchState.On) {
                indent=indent+EditorOptions.IndentSize;
                insertText=BufferUtil.Spaces(EditorOptions.IndentSize)+insertText;
            }

            if (addSemicolon && appendSemicolon) {
                insertText+=";";
            }
            if (addNewLine) {
                insertText+="\r\n";
            }
            InsertAt(buffer, insertText, insertLine);
            if (caretOffset>0) {
                line = insertLine+caretOffset;
                moveCaret = true;
            }

            return true;
        }
        return false;
    }

    /// <summary>
    /// Default for commands that handle no token: offset is 0 and the result is false.
    /// </summary>
    public virtual bool HandlesToken(BufferUtil buffer, SyntaxTree.TextPosition position, SyntaxTree.ParseContext context, out int offset) {
        offset=0;
        return false;
    }

    public string Text {
        get {
            return text;
        }
        set {
            SetText(value);
        }
    }

    public string[] BlockKeywords {
        get {
            return blockKeywords;
        }
        set {
            blockKeywords = value;
        }
    }

    public bool AddNewLine {
        get {
            return addNewLine;
        }
        set {
            addNewLine = value;
        }
    }

    public bool AppendSemicolon {
        get {
            return appendSemicolon;
        }
        set {
            appendSemicolon = value;
        }
    }

    public TokenCode TokenKind {
        get {
            return tokenKind;
        }
        set {
            tokenKind = value;
        }
    }
}
