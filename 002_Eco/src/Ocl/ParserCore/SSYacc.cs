using System.Collections.Generic;

namespace Eco.Ocl.ParserCore {
	/// <summary>
	/// Parser tables: the binary operators of the language, by token, with their precedence level
	/// (higher binds tighter) and the operation name the syntax tree uses for them.
	/// </summary>
	public class SSYaccTable {
		private readonly Dictionary<int, int> m_precedence = new Dictionary<int, int>();
		private readonly Dictionary<int, string> m_operationName = new Dictionary<int, string>();

		protected void addBinaryOperator(int q_token, int q_precedence, string q_operationName) {
			m_precedence[q_token] = q_precedence;
			m_operationName[q_token] = q_operationName;
		}

		/// <summary>The precedence level of a binary operator token, or -1 for any other token.</summary>
		public int precedence(int q_token) {
			int result;
			return m_precedence.TryGetValue(q_token, out result) ? result : -1;
		}

		public string operationName(int q_token) {
			string result;
			return m_operationName.TryGetValue(q_token, out result) ? result : null;
		}
	}

	/// <summary>
	/// Base of the parsers: reads the scanner's tokens and lets the parser look ahead over them.
	/// parse() returns true when the input has a syntax error; Errorposition is then where it was
	/// found, and finalValue holds the result of a successful parse (null for empty input).
	/// </summary>
	public abstract class SSYacc {
		private readonly SSYaccTable m_table;
		private readonly SSLex m_lex;
		private List<SSLexLexeme> m_tokens;
		private int m_next;
		private int m_inputEnd;

		public object finalValue;
		public int Errorposition;

		protected SSYacc(SSYaccTable q_table, SSLex q_lex) {
			m_table = q_table;
			m_lex = q_lex;
		}

		public SSYaccTable table() { return m_table; }

		/// <summary>Parses the whole input; true means a syntax error.</summary>
		public abstract bool parse();

		private void ensureTokens() {
			if (m_tokens != null)
				return;
			m_tokens = new List<SSLexLexeme>();
			SSLexLexeme l;
			while ((l = m_lex.next()) != null) {
				m_tokens.Add(l);
				m_inputEnd = l.index() + l.lexeme().Length;
			}
		}

		/// <summary>The token q_ahead places on without consuming it; null past the end of the input.</summary>
		protected SSLexLexeme peek(int q_ahead) {
			ensureTokens();
			int i = m_next + q_ahead;
			return i < m_tokens.Count ? m_tokens[i] : null;
		}

		protected SSLexLexeme peek() { return peek(0); }

		/// <summary>The token number q_ahead places on, or -1 past the end of the input.</summary>
		protected int peekToken(int q_ahead) {
			SSLexLexeme l = peek(q_ahead);
			return l == null ? -1 : l.token();
		}

		protected int peekToken() { return peekToken(0); }

		/// <summary>Consumes and returns the next token (null at the end of the input).</summary>
		protected SSLexLexeme read() {
			SSLexLexeme result = peek();
			if (result != null)
				m_next++;
			return result;
		}

		/// <summary>The position of the next token (the end of the input when there is none).</summary>
		protected int position() {
			SSLexLexeme l = peek();
			return l == null ? m_inputEnd : l.index();
		}
	}
}
