using System;
using System.Collections.Generic;

namespace Eco.Ocl.ParserCore {
	/// <summary>
	/// What a scanner state means when a token ends there: the token it accepts, and whether the
	/// token is ignored (white space, comments), may be a keyword, or switches the subtable.
	/// </summary>
	public class SSLexFinalState {
		public const int Final = 0x01;
		public const int Ignore = 0x02;
		public const int Keyword = 0x04;
		public const int Push = 0x08;
		public const int Pop = 0x10;
		public const int ContextStart = 0x20;
		public const int ContextEnd = 0x40;
		public const int StartOfLine = 0x80;

		public static readonly SSLexFinalState NotFinal = new SSLexFinalState(-1, 0, 0);

		private readonly int m_token;
		private readonly int m_flags;
		private readonly int m_pushIndex;

		public SSLexFinalState(int q_token, int q_flags, int q_pushIndex) {
			m_token = q_token;
			m_flags = q_flags;
			m_pushIndex = q_pushIndex;
		}

		public int token() { return m_token; }
		public int pushIndex() { return m_pushIndex; }
		public bool isFinal() { return (m_flags & Final) != 0; }
		public bool isIgnore() { return (m_flags & Ignore) != 0; }
		public bool isKeyword() { return (m_flags & Keyword) != 0; }
		public bool isPush() { return (m_flags & Push) != 0; }
		public bool isPop() { return (m_flags & Pop) != 0; }
		public bool isContextStart() { return (m_flags & ContextStart) != 0; }
		public bool isContextEnd() { return (m_flags & ContextEnd) != 0; }
		public bool isStartOfLine() { return (m_flags & StartOfLine) != 0; }
	}

	/// <summary>A saved position of the consumer (index, line and offset in the line).</summary>
	public class SSLexMark {
		internal readonly int m_index;
		internal readonly int m_line;
		internal readonly int m_offset;

		internal SSLexMark(int q_index, int q_line, int q_offset) {
			m_index = q_index;
			m_line = q_line;
			m_offset = q_offset;
		}
	}

	/// <summary>
	/// Hands the scanner its input one character at a time and keeps the text of the lexeme being
	/// scanned (from its start to the current position).
	/// </summary>
	public abstract class SSLexConsumer {
		private int m_start;
		private int m_index = -1;
		private int m_line;
		private int m_offset;
		private int m_startLine;
		private int m_startOffset;

		protected abstract int length();
		protected abstract char charAt(int q_index);

		/// <summary>Moves to the next character; false at the end of the input.</summary>
		public bool next() {
			if (m_index + 1 >= length())
				return false;
			m_index++;
			if (m_index > 0 && charAt(m_index - 1) == '\n') {
				m_line++;
				m_offset = 0;
			} else if (m_index > 0) {
				m_offset++;
			}
			return true;
		}

		public char getCurrent() { return charAt(m_index); }

		/// <summary>Marks the position after the current character.</summary>
		public SSLexMark mark() { return new SSLexMark(m_index + 1, m_line, m_offset); }

		/// <summary>Where the current lexeme starts in the input.</summary>
		public int lexemeStart() { return m_start; }
		public int line() { return m_startLine; }
		public int offset() { return m_startOffset; }

		/// <summary>The text from the start of the lexeme up to the mark.</summary>
		public char[] lexemeText(SSLexMark q_mark) {
			int end = q_mark == null ? m_index + 1 : q_mark.m_index;
			int count = Math.Max(0, end - m_start);
			char[] result = new char[count];
			for (int i = 0; i < count; i++)
				result[i] = charAt(m_start + i);
			return result;
		}

		/// <summary>Ends the lexeme at the mark: scanning goes on from there.</summary>
		public void flushLexeme(SSLexMark q_mark) {
			m_index = q_mark.m_index - 1;
			m_line = q_mark.m_line;
			m_offset = q_mark.m_offset;
			m_start = q_mark.m_index;
			m_startLine = m_line;
			m_startOffset = m_offset + 1;
		}

		/// <summary>Drops the text read so far (used after a scan error).</summary>
		public void flushLexeme() {
			m_start = m_index + 1;
			m_startLine = m_line;
			m_startOffset = m_offset + 1;
		}

		public void flushEndOfLine(SSLexMark q_mark) { }
		public void flushStartOfLine(SSLexMark q_mark) { }
	}

	/// <summary>Consumer over a string.</summary>
	public class SSLexStringConsumer : SSLexConsumer {
		private readonly string m_text;

		public SSLexStringConsumer(string q_text) {
			m_text = q_text ?? string.Empty;
		}

		protected override int length() { return m_text.Length; }
		protected override char charAt(int q_index) { return m_text[q_index]; }
	}

	/// <summary>A token found by the scanner: its token number, text and place in the input.</summary>
	public class SSLexLexeme {
		private int m_token;
		private readonly char[] m_lexeme;
		private readonly int m_index;
		private readonly int m_line;
		private readonly int m_offset;

		/// <summary>An unrecognised piece of input (token -1).</summary>
		public SSLexLexeme(SSLexConsumer q_consumer) : this(q_consumer, SSLexFinalState.NotFinal, null) { }

		public SSLexLexeme(SSLexConsumer q_consumer, SSLexFinalState q_final, SSLexMark q_mark) {
			m_token = q_final.token();
			m_lexeme = q_consumer.lexemeText(q_mark);
			m_index = q_consumer.lexemeStart();
			m_line = q_consumer.line();
			m_offset = q_consumer.offset();
		}

		public int token() { return m_token; }
		public void setToken(int q_token) { m_token = q_token; }
		public char[] lexeme() { return m_lexeme; }
		public int index() { return m_index; }
		public int line() { return m_line; }
		public int offset() { return m_offset; }
		public override string ToString() { return new string(m_lexeme); }
	}

	/// <summary>
	/// The scanner's tables: for each subtable a state machine (state 0 starts a token), a final
	/// state entry per state, character classes that fold characters onto one representative, and
	/// a keyword list. A subtable stack switches between scanning modes (e.g. inside a string).
	/// </summary>
	public class SSLexTable {
		private readonly List<Dictionary<char, int>[]> m_transitions = new List<Dictionary<char, int>[]>();
		private readonly List<SSLexFinalState[]> m_finals = new List<SSLexFinalState[]>();
		private readonly List<SSLexCharacterClass> m_classes = new List<SSLexCharacterClass>();
		private readonly Dictionary<string, int> m_keywords = new Dictionary<string, int>();
		private readonly Stack<int> m_stack = new Stack<int>();
		private int m_current;

		protected void addSubtable(Dictionary<char, int>[] q_transitions, SSLexFinalState[] q_finals) {
			m_transitions.Add(q_transitions);
			m_finals.Add(q_finals);
		}

		protected void addCharacterClass(SSLexCharacterClass q_class) { m_classes.Add(q_class); }

		protected void addKeyword(string q_text, int q_token) { m_keywords[q_text] = q_token; }

		/// <summary>The next state from q_state on q_char, or -1 when there is none.</summary>
		public int lookup(int q_state, char q_char) {
			int next;
			if (m_transitions[m_current][q_state].TryGetValue(q_char, out next))
				return next;
			return -1;
		}

		public SSLexFinalState lookupFinal(int q_state) {
			return m_finals[m_current][q_state] ?? SSLexFinalState.NotFinal;
		}

		/// <summary>Replaces the character by its class representative, if it has a class.</summary>
		public void translateClass(char[] q_char) {
			foreach (SSLexCharacterClass c in m_classes)
				if (c.translate(q_char))
					return;
		}

		/// <summary>Turns a name token into a keyword token when its text is a keyword.</summary>
		public void findKeyword(SSLexLexeme q_lexeme) {
			int token;
			if (m_keywords.TryGetValue(q_lexeme.ToString(), out token))
				q_lexeme.setToken(token);
		}

		public void pushSubtable(int q_index) {
			m_stack.Push(m_current);
			m_current = q_index;
		}

		public void popSubtable() {
			m_current = m_stack.Count > 0 ? m_stack.Pop() : 0;
		}

		public void gotoSubtable(int q_index) {
			m_current = q_index;
		}

		/// <summary>Back to the main subtable with an empty stack, before a new input.</summary>
		public void reset() {
			m_stack.Clear();
			m_current = 0;
		}
	}
}
