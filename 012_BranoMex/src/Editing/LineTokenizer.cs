/*
 * Keeps a per-line token cache for the text an IDesignModel supplies, re-tokenizing lazily. The
 * indexer and PositionToToken go through UpdateTokens, which does nothing unless NeedsRefresh is
 * set. With StartFromScratch off and Cursor on a cached line, only the span covered by that line's
 * tokens is re-tokenized and spliced in. It stops there unless the multiline state of the changed
 * line, or of the line before the span's end, changed; otherwise every line is rebuilt from a full
 * tokenization. ReTokenizeItem records each token on every line it spans, and instances stay
 * registered under the writer's Title until Release.
 */
namespace Editing;

using System.Collections.Generic;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using BranoMex.Prirara.TokenWrapper;
using Design;
using SyntaxTree;
using Tokens;

[StructLayout(LayoutKind.Auto, CharSet = CharSet.Auto)]
public partial class LineTokenizer
{
    private IDesignModel m_Writer;
    /// <summary>
    /// The first full parse uses this instance's Tokenizer; later full parses go through the parser
    /// manager's Tokenize.
    /// </summary>
    private bool m_FirstParse;
    private Tokenizer m_Tokenizer;
    private bool m_HasChanges;
    /// <summary>
    /// A value of -1 means no changed line is known, which forces the full rebuild.
    /// </summary>
    private int m_LastChange;
    private bool m_ReparseWholeFile;
    private LineState GetItemData(int aLine)
    {
        UpdateTokens();
        return m_Lines[aLine];
    }
    public LineTokenizer(IDesignModel aWriter)
    {
        m_FirstParse = true;
        m_Tokenizer = new Tokenizer();
        m_HasChanges = true;
        m_LastChange = -1;
        m_ReparseWholeFile = true;
        m_Writer = aWriter;
        // A later tokenizer with the same title replaces this entry in the shared map.
        s_FileToItemWrapper[m_Writer.Title] = this;
    }
    public void ReTokenizeItem(TokenItem aToken)
    {
        if (aToken.StartLine == aToken.EndLine)
            m_Lines[aToken.StartLine].Add(new ParseContext(aToken.Text, aToken.Type, aToken.StartColumn, aToken.EndColumn, aToken));
        else
        {
            int x = aToken.StartLine;
            int y = aToken.EndLine;
            TokenType type = aToken.Type;
            string text = aToken.Text;
            int length = m_Writer.GetIndex(x);
            m_Lines[x].Add(new ParseContext(text, type, aToken.StartColumn, length, aToken));
            m_Lines[x].Multiline = true;
            bool isComment = aToken.Kind == TokenKind.Comment;
            m_Lines[x].IsComment = isComment;
            for (int i = x + 1; i <= y - 1; i++)
            {
                length = m_Writer.GetIndex(i);
                m_Lines[i].Add(new ParseContext(text, type, 0, length, aToken));
                m_Lines[i].Multiline = true;
                m_Lines[i].IsComment = isComment;
            }
            m_Lines[y].Insert(0, new ParseContext(text, type, 0, aToken.EndColumn, aToken));
        }
    }
    public void UpdateTokens()
    {
        // The parser manager is picked up even when no refresh is due.
        if (s_ParserManager == null)
            s_ParserManager = m_Writer.ParserManager;
        if (!m_HasChanges)
            return;
        // Cleared before any work, so a failure below still leaves the cache marked as current.
        m_HasChanges = false;
        if (m_Lines == null)
            m_Lines = new LineList();
        int lineCount = m_Writer.LineCount;
        int length;
        string code;
        List<TokenItem> tokens;
        int i;
        if (!m_ReparseWholeFile && m_LastChange >= 0 && m_LastChange < m_Lines.Count)
        {
            LineState changed = m_Lines[m_LastChange];
            int startLine = changed.First.Token.StartLine;
            int firstLine;
            if (startLine == changed.First.Token.EndLine)
                firstLine = startLine;
            else
                firstLine = startLine + 1;
            int lastLine = changed.Last.Token.EndLine - 1;
            // Saved so that the multiline state after re-tokenizing can be compared below.
            bool wasMultiline = m_Lines[m_LastChange].Multiline && !m_Lines[m_LastChange].IsComment;
            bool wasPrevMultiline = false;
            if (lastLine > 0)
                wasPrevMultiline = m_Lines[lastLine - 1].Multiline && !m_Lines[lastLine - 1].IsComment;
            int lastFilled = lastLine;
            // Steps back past empty lines to the last line in the span that still holds tokens.
            while (m_Lines[lastFilled].Count == 0 && lastFilled >= firstLine)
                lastFilled--;
            int prevLine = -1;
            int prevColumn = -1;
            int nextLine = -1;
            int nextColumn = -1;
            if (firstLine > 0)
            {
                // The nearest earlier line with tokens supplies an anchor: the start of its last
                // token.
                i = firstLine - 1;
                // The i >= 0 test runs before the Count test, so the Count test is never evaluated
                // at a negative index; the order of the two tests matters here.
                while (i >= 0 && m_Lines[i].Count == 0)
                    i--;
                if (i >= 0)
                {
                    prevLine = m_Lines[i].Last.Token.StartLine;
                    prevColumn = m_Lines[i].Last.Token.StartColumn;
                }
            }
            if (lastFilled < m_Lines.Count - 1)
            {
                // Likewise, the nearest later line with tokens supplies the end of its first
                // token.
                i = lastFilled + 1;
                while (m_Lines[i].Count == 0 && i < m_Lines.Count - 1)
                    i++;
                if (m_Lines[i].Count > 0)
                {
                    nextLine = m_Lines[i].First.Token.EndLine;
                    nextColumn = m_Lines[i].First.Token.EndColumn;
                }
            }
            // The neighbouring boundary tokens are removed because the re-tokenized first and last
            // tokens are stretched over them and recorded again.
            if (firstLine > 0 && m_Lines[firstLine - 1].Count > 0)
                m_Lines[firstLine - 1].RemoveAt(m_Lines[firstLine - 1].Count - 1);
            if (lastLine < m_Lines.Count - 1 && m_Lines[lastLine + 1].Count > 0)
                m_Lines[lastLine + 1].RemoveAt(0);
            for (i = firstLine; i <= lastLine; i++)
                m_Lines[i].Clear();
            length = m_Writer.GetIndex(lastLine);
            // The span is wrapped in line breaks, and the shift by firstLine - 1 below maps the
            // tokenizer's lines back onto buffer lines.
            code = string.Concat("\r\n", m_Writer.GetNameOf(new TextRange(firstLine, 0, lastLine, length)), "\r\n");
            if (s_ParserManager != null && s_ParserManager.LowLevelParser != null)
                tokens = m_Tokenizer.ProcessText("", code, s_ParserManager.LowLevelParser.DefineCollection, true, s_ParserManager.LowLevelParser.Style);
            else
                tokens = m_Tokenizer.ProcessText("", code, false, true, false);
            // The trailing EndOfFile token the tokenizer ends the padded text with is dropped. This
            // loop expects at least one other token to remain in the list.
            while (tokens[tokens.Count - 1].Kind == TokenKind.EndOfFile)
                tokens.RemoveAt(tokens.Count - 1);
            for (i = 0; i < tokens.Count; i++)
            {
                tokens[i].StartLine = tokens[i].StartLine + firstLine - 1;
                tokens[i].EndLine = tokens[i].EndLine + firstLine - 1;
                // The first token is stretched back to the saved anchor, or to the buffer start
                // when there is none.
                if (i == 0)
                {
                    if (prevColumn < 0)
                    {
                        tokens[i].StartLine = 0;
                        tokens[i].StartColumn = 0;
                    }
                    else
                    {
                        tokens[i].StartLine = prevLine;
                        tokens[i].StartColumn = prevColumn;
                    }
                }
                // The last token is stretched forward to the next anchor; without one it ends at
                // line lastLine - 1, column length - 1.
                if (i == tokens.Count - 1)
                {
                    if (nextLine < 0)
                    {
                        tokens[i].EndLine = lastLine - 1;
                        tokens[i].EndColumn = length - 1;
                    }
                    else
                    {
                        tokens[i].EndLine = nextLine;
                        tokens[i].EndColumn = nextColumn;
                    }
                }
                ReTokenizeItem(tokens[i]);
            }
            bool isPrevMultiline = false;
            if (lastLine > 0)
                isPrevMultiline = m_Lines[lastLine - 1].Multiline && !m_Lines[lastLine - 1].IsComment;
            // If both multiline states are unchanged, the splice is complete; otherwise the full
            // rebuild below replaces it.
            if (wasMultiline == (m_Lines[m_LastChange].Multiline && !m_Lines[m_LastChange].IsComment) && wasPrevMultiline == isPrevMultiline)
            {
                if (s_ParserManager != null)
                    s_ParserManager.NotifyLinesChanged(null, m_Lines);
                return;
            }
        }
        // Keeps lineCount + 1 entries, one more than the line count, e.g. 11 for a 10-line buffer.
        while (m_Lines.Count > lineCount + 1 && m_Lines.Count > 0)
            m_Lines.RemoveAt(m_Lines.Count - 1);
        while (m_Lines.Count <= lineCount)
            m_Lines.Add(new LineState());
        for (i = 0; i < m_Lines.Count; i++)
            m_Lines[i].Clear();
        // The GetIndex value of the last line bounds the range read from the writer.
        length = m_Writer.GetIndex(lineCount - 1);
        code = m_Writer.GetNameOf(new TextRange(0, 0, lineCount - 1, length));
        if (s_ParserManager != null && s_ParserManager.LowLevelParser != null)
        {
            if (m_FirstParse)
            {
                tokens = m_Tokenizer.ProcessText("", string.Concat(code, "\r\n"), s_ParserManager.LowLevelParser.DefineCollection, true, s_ParserManager.LowLevelParser.Style);
                m_FirstParse = false;
            }
            else
                tokens = s_ParserManager.Tokenize(string.Concat(code, "\r\n"));
        }
        else
            tokens = m_Tokenizer.ProcessText("", string.Concat(code, "\r\n"), false, true, false);
        // An exception while recording one token is swallowed so that the remaining tokens are
        // still recorded.
        for (i = 0; i < tokens.Count; i++)
        {
            try
            {
                ReTokenizeItem(tokens[i]);
            }
            catch
            { }
        }
    }
    /// <summary>
    /// Scans only the tokens recorded on aLine, with both ends inclusive. At a column where one
    /// token ends and the next begins, the token earlier in the line's list is returned.
    /// </summary>
    public TokenItem PositionToToken(int aLine, int aCharacter)
    {
        LineState item = GetItemData(aLine);
        for (int i = 0; i < item.Count; i++)
        {
            TokenItem token = item[i].Token;
            if ((token.StartLine < aLine || (token.StartLine == aLine && token.StartColumn <= aCharacter))
                && (token.EndLine > aLine || (token.EndLine == aLine && token.EndColumn >= aCharacter)))
                return token;
        }
        return null;
    }
    public void Release()
    {
        // Unregisters this instance and drops its references; it must not be used afterwards,
        // because m_Writer is null.
        s_FileToItemWrapper.Remove(m_Writer.Title);
        m_Writer = null;
        m_Lines = null;
        m_Tokenizer = null;
        s_ParserManager = null;
    }
    public static Dictionary<string, LineTokenizer> Instances
    {
        get
        {
            return s_FileToItemWrapper;
        }
        set
        {
            // Replaces the whole registry that constructors and Release use.
            s_FileToItemWrapper = value;
        }
    }
    public int ItemCount
    {
        get
        {
            // Zero until the first update creates the list.
            return m_Lines != null ? m_Lines.Count : 0;
        }
    }
    public bool NeedsRefresh
    {
        get
        {
            return m_HasChanges;
        }
        set
        {
            m_HasChanges = value;
        }
    }
    public int Cursor
    {
        get
        {
            return m_LastChange;
        }
        set
        {
            m_LastChange = value;
        }
    }
    public bool StartFromScratch
    {
        get
        {
            return m_ReparseWholeFile;
        }
        set
        {
            m_ReparseWholeFile = value;
        }
    }
    [IndexerName("Item")]
    public LineState this[int aLine]
    {
        get
        {
            return GetItemData(aLine);
        }
    }
    public LineList Lines
    {
        get
        {
            // Returns the list as is, without refreshing; it is null before the first update.
            return m_Lines;
        }
    }
    private static Dictionary<string, LineTokenizer> s_FileToItemWrapper = new Dictionary<string, LineTokenizer>();
}
