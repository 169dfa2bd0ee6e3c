/*
 * Maps a character that falls in any listed range to one representative character.
 */
namespace Eco.Ocl.ParserCore {
	public class SSLexCharacterClass {
		private int			m_size;
		private int			m_min;
		private int			m_max;
		private int[]		m_array;
		
		public SSLexCharacterClass(int q_size, int q_min, int q_max, int[] q_array) {
			m_size = q_size;
			m_min = q_min;
			m_max = q_max;
			m_array = q_array;
		}
		
		/**
		 * Translate the first character to the representative of the character class.
		**/
		internal bool		translate(char[] q_char) {
			char			_currentChar;

			_currentChar = q_char[0];
			// A character outside the overall bounds skips the range scan.
			if (_currentChar < m_min || _currentChar > m_max) return false;
			for (int index=0; index<m_size; index++) {
				// m_array holds m_size inclusive pairs. With the pair 48..57 and m_min 48, '7'
				// (55) is rewritten to 48.
				if (_currentChar >= m_array[index*2] && _currentChar <= m_array[index*2+1]) {
					q_char[0] = (char) m_min;
					return true;
				}
			}
			return false;
		}
	}
}
