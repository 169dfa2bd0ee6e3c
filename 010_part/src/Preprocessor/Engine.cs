using System.Collections.Generic;
using Scanning;
using Tokens;

namespace CoreModel
{
    /// <summary>
    /// The preprocessor engine: the unit's tokenizer (Session.Tokenizer). It reads tokens from
    /// Scanning.Scanner, handles the conditional directives ({$IFDEF}, {$IFNDEF}, {$ELSE},
    /// {$ENDIF}, {$DEFINE}, {$UNDEF}) itself and reports what goes wrong as EngineEventKind events.
    /// Other directives (compiler switches) are passed over.
    /// </summary>
    public partial class Engine
    {
        public delegate bool OpenHandler(object sender, string name, ref string fileName, ref string typeName);
        public delegate string BindHandler(object sender, string key);
        public delegate void EventHandler(object sender, EngineEventKind kind, string text);

        public event OpenHandler Opening;
        public event BindHandler Binding;
        public event EventHandler EventRaised;

        private readonly Scanner scanner = new Scanner();
        // One entry per open {$IF..}: whether its current branch is read; and whether the text
        // around it was read.
        private readonly Stack<bool[]> conditions = new Stack<bool[]>();
        private List<string> defines = new List<string>();
        private object saved;
        private bool endReported;

        public bool AllowUnsafe { get; set; }
        public bool DebugInfo { get; set; }

        /// <summary>The defined symbols, upper case.</summary>
        public List<string> Defines
        {
            get { return defines; }
            set { defines = value ?? new List<string>(); }
        }

        public string Source { get { return scanner.Source; } set { scanner.Source = value; } }
        public string FileName { get { return scanner.FileName; } set { scanner.FileName = value; } }
        public TokenKind Token { get { return scanner.Token; } }
        public string TokenText { get { return scanner.TokenText; } }

        public bool IsDefined(string name)
        {
            return name != null && defines.Contains(name.ToUpperInvariant());
        }

        /// <summary>Goes back to the beginning of Source and reads the first token.</summary>
        public void Start()
        {
            conditions.Clear();
            endReported = false;
            scanner.RaiseErrors = false;
            scanner.ReturnDirectives = true;
            definesAt.Clear();
            RecordDefines(0);
            scanner.Start();
            Skip();
        }

        public void Next()
        {
            previousEnd = new int[] { scanner.EndLine, scanner.EndColumn, scanner.EndOffset };
            scanner.Next();
            Skip();
        }

        public void SavePosition()
        {
            saved = CaptureState();
        }

        public void RestorePosition()
        {
            object[] state = (object[])saved;
            scanner.RestoreState(state[0]);
            conditions.Clear();
            bool[][] open = (bool[][])state[1];
            for (int i = open.Length - 1; i >= 0; i--)
                conditions.Push(open[i]);
            previousEnd = (int[])state[2];
            defines = new List<string>((string[])state[3]);
        }

        /// <summary>Fills the line map with the current token's place (its end when end is set).</summary>
        public void Populate(LineMap map, bool end)
        {
            map.File = scanner.FileName;
            map.Line = end ? scanner.EndLine : scanner.StartLine;
            map.Column = end ? scanner.EndColumn : scanner.StartColumn;
        }

        private bool Active
        {
            get { return conditions.Count == 0 || conditions.Peek()[0]; }
        }

        // Handles directives and passes over the text of branches that are not read, so that the
        // scanner stands on the next token the parser sees.
        private void Skip()
        {
            while (true)
            {
                if (scanner.Token == TokenKind.Directive)
                    Directive(scanner.TokenText);
                else if (scanner.Token == TokenKind.EndOfFile)
                {
                    if (conditions.Count > 0 && !endReported)
                    {
                        endReported = true;
                        Raise(EngineEventKind.MissingEndIf, "");
                    }
                    return;
                }
                else if (scanner.Token == TokenKind.Comment || scanner.Token == TokenKind.DocComment)
                {
                    // Only there while KeepComments is on: kept for the next statement (TakeComments).
                    if (Active)
                        comments.Add(scanner.TokenText);
                }
                else if (Active)
                    return;
                scanner.Next();
            }
        }

        private void Directive(string text)
        {
            string body = text.StartsWith("{") ? text.Substring(2, text.Length - 3) : text.Substring(3, text.Length - 5);
            body = body.Trim();
            int space = body.IndexOfAny(new char[] { ' ', '\t', '\r', '\n' });
            string name = (space < 0 ? body : body.Substring(0, space)).ToUpperInvariant();
            string argument = space < 0 ? "" : body.Substring(space + 1).Trim();
            string symbol = argument.Split(' ', '\t', '\r', '\n')[0].ToUpperInvariant();

            switch (name)
            {
                case "IFDEF":
                case "IFNDEF":
                    if (symbol.Length == 0)
                        Raise(EngineEventKind.InvalidSymbol, text);
                    bool outer = Active;
                    bool read = outer && (IsDefined(symbol) == (name == "IFDEF"));
                    conditions.Push(new bool[] { read, outer });
                    break;
                case "ELSE":
                    if (conditions.Count == 0)
                    {
                        Raise(EngineEventKind.UnmatchedEndIf, "");
                        break;
                    }
                    bool[] top = conditions.Peek();
                    top[0] = top[1] && !top[0];
                    break;
                case "ENDIF":
                    if (conditions.Count == 0)
                        Raise(EngineEventKind.UnmatchedEndIf, "");
                    else
                        conditions.Pop();
                    break;
                case "DEFINE":
                    if (Active && symbol.Length > 0 && !defines.Contains(symbol))
                    {
                        defines.Add(symbol);
                        RecordDefines(scanner.EndOffset);
                    }
                    break;
                case "UNDEF":
                    if (Active && defines.Remove(symbol))
                        RecordDefines(scanner.EndOffset);
                    break;
            }
        }

        private void Raise(EngineEventKind kind, string text)
        {
            if (EventRaised != null && !peeking)
                EventRaised(this, kind, text);
        }
    }

    /// <summary>
    /// A source file's place as the engine fills it (Session.Lines, Session.bucket): a kind of
    /// SourcePosition.
    /// </summary>
    public class LineMap : SourcePosition
    {
    }
}
