/*
 * Runs characters from a consumer through table-driven states to produce lexemes, remembering the
 * last accepting state so the longest match wins. Matches flagged as ignored are thrown away, and
 * unmatched input is reported through the overridable error hook.
 */
namespace Eco.Ocl.ParserCore {
	public class SSLex {
		private int				m_state;
		private char[]			m_currentChar;
		private SSLexTable		m_table;
		private SSLexConsumer	m_consumer;
		
		internal SSLex(SSLexTable q_table, SSLexConsumer q_consumer) {
			m_table = q_table;
			m_consumer = q_consumer;
			m_currentChar = new char [1];
		}
		
		public SSLexTable		table() { return m_table; }
		public SSLexConsumer	consumer() { return m_consumer; }
		
		public virtual bool	error(SSLexLexeme q_lexeme) { return false; }
		public virtual bool	complete(SSLexLexeme q_lexeme) { return true; }
		
		internal SSLexLexeme next() {
			bool				gotInput = false;
			SSLexLexeme			_lexeme = null;
			SSLexFinalState		finalState = null;
			while (true) {
				// Each token starts again in state 0. Only m_state is reset; subtable changes made
				// by earlier tokens are not undone here.
				m_state = 0x000;
				gotInput = false;
				SSLexFinalState	newFinalState;
				SSLexMark		finalMark = null;
				finalState = m_table.lookupFinal(m_state);
				if (finalState.isFinal()) m_consumer.mark();
				while (m_consumer.next()) {
					gotInput = true;
					m_currentChar[0] = m_consumer.getCurrent();
					m_table.translateClass(m_currentChar);
					m_state = m_table.lookup(m_state, m_currentChar[0]);
					// A state of -1 means there is no transition, so the scan stops and the last
					// final mark decides the token.
					if (m_state == -1) {
						break;
					}
					newFinalState = m_table.lookupFinal(m_state);
					if (newFinalState.isFinal()) {
						finalMark = m_consumer.mark();
						finalState = newFinalState;
					}
					if (newFinalState.isContextStart()) m_consumer.mark();
				}
				// When no characters are left, the input has ended and null is returned.
				if (!gotInput) {
					break;
				}
				if (finalState.isContextEnd() && finalMark != null) m_consumer.flushEndOfLine(finalMark);
				if (finalState.isIgnore() && finalMark != null) {
					m_consumer.flushLexeme(finalMark);
					if (finalState.isPop() && finalState.isPush()) m_table.gotoSubtable(finalState.pushIndex());
					else if (finalState.isPop()) m_table.popSubtable();
					else if (finalState.isPush()) m_table.pushSubtable(finalState.pushIndex());
				} else if (!finalState.isFinal() || finalMark == null) {
					// No accepting state was reached after the start. The default error returns
					// false, so the text is flushed and scanning tries again; an override that
					// returns true gets this lexeme back.
					_lexeme = new SSLexLexeme(m_consumer);
					if (error(_lexeme)) {
						break;
					}
					m_consumer.flushLexeme();
					_lexeme = null;
				} else {
					if (finalState.isPop() && finalState.isPush()) m_table.gotoSubtable(finalState.pushIndex());
					else if (finalState.isPop()) m_table.popSubtable();
					else if (finalState.isPush()) m_table.pushSubtable(finalState.pushIndex());
					if (finalState.isStartOfLine() && m_consumer.line() != 0 && m_consumer.offset() != 0) m_consumer.flushStartOfLine(finalMark);
					_lexeme = new SSLexLexeme(m_consumer, finalState, finalMark);
					if (finalState.isKeyword()) m_table.findKeyword(_lexeme);
					m_consumer.flushLexeme(finalMark);
					// If complete returns false, the lexeme is dropped and scanning goes on.
					if (!complete(_lexeme)) {
						_lexeme = null;
					} else {
						break;
					}
				}
			}
			return _lexeme;
		}
	}
}
