using System;
using System.Collections.Generic;

namespace Eco.Ocl.ParserCore {
	/// <summary>
	/// Scanner tables of the expression language. Subtable 0 (BoldOclLexExprMain) scans
	/// expressions; a quote switches to subtable 1 (BoldOclLexExprStringLiteral) for the string
	/// body and the closing quote switches back. Token numbers are those of BoldOclLexClass.
	/// <para>Tokens: names (keywords are names found in the keyword list), integers, decimals
	/// (1.5), #literal enum names, #yyyy-mm-dd dates, #hh:mm[:ss] times, #yyyy-mm-ddThh:mm[:ss]
	/// date-times, strings, the operators and separators, white space and "--" comments (ignored).
	/// Any other character is a token of its own (number 0) that no rule accepts.</para>
	/// </summary>
	public class BoldOclLexTable : SSLexTable {
		public const int BoldOclLexTokenInvalid = 0;

		private const string Letters = "abcdefghijklmnopqrstuvwxyzABCDEFGHIJKLMNOPQRSTUVWXYZ_";
		private const string Digits = "0123456789";
		private const char DigitClass = '0';

		private sealed class Builder {
			public readonly List<Dictionary<char, int>> Transitions = new List<Dictionary<char, int>>();
			public readonly List<SSLexFinalState> Finals = new List<SSLexFinalState>();

			public int State(SSLexFinalState q_final) {
				Transitions.Add(new Dictionary<char, int>());
				Finals.Add(q_final);
				return Transitions.Count - 1;
			}

			public int State() { return State(null); }

			public int Token(int q_token) { return State(new SSLexFinalState(q_token, SSLexFinalState.Final, 0)); }

			public void On(int q_from, string q_chars, int q_to) {
				foreach (char c in q_chars)
					Transitions[q_from][c] = q_to;
			}

			public void OnDigit(int q_from, int q_to) { Transitions[q_from][DigitClass] = q_to; }

			/// <summary>A chain of states for a fixed text, ending in q_to.</summary>
			public int Sequence(int q_from, string q_text, int q_to) {
				int state = q_from;
				for (int i = 0; i < q_text.Length - 1; i++) {
					int next = State();
					On(state, q_text.Substring(i, 1), next);
					state = next;
				}
				On(state, q_text.Substring(q_text.Length - 1), q_to);
				return q_to;
			}
		}

		public BoldOclLexTable() {
			addCharacterClass(new SSLexCharacterClass(1, '0', '9', new int[] { '0', '9' }));
			BuildMain();
			BuildStringLiteral();
			AddKeywords();
		}

		private void BuildMain() {
			Builder b = new Builder();
			int start = b.State();

			// White space and comments are ignored.
			int ws = b.State(new SSLexFinalState(-1, SSLexFinalState.Final | SSLexFinalState.Ignore, 0));
			b.On(start, " \t\r\n\f", ws);
			b.On(ws, " \t\r\n\f", ws);

			// Names (and keywords).
			int name = b.State(new SSLexFinalState(BoldOclLexClass.BoldOclLexTokenNAME, SSLexFinalState.Final | SSLexFinalState.Keyword, 0));
			b.On(start, Letters, name);
			b.On(name, Letters, name);
			b.OnDigit(name, name);

			// Integers and decimals; "1..2" scans as 1, .., 2.
			int integer = b.Token(BoldOclLexClass.BoldOclLexTokenINTEGER);
			int intDot = b.State();
			int fraction = b.Token(BoldOclLexClass.BoldOclLexTokenFLOAT);
			b.OnDigit(start, integer);
			b.OnDigit(integer, integer);
			b.On(integer, ".", intDot);
			b.OnDigit(intDot, fraction);
			b.OnDigit(fraction, fraction);

			// Strings: the quote starts subtable 1.
			int stringStart = b.State(new SSLexFinalState(BoldOclLexClass.BoldOclLexTokenStringSt, SSLexFinalState.Final | SSLexFinalState.Push, BoldOclLexClass.BoldOclLexExprStringLiteral));
			b.On(start, "'", stringStart);

			// # literals: #name, #yyyy-mm-dd, #hh:mm[:ss], #yyyy-mm-ddThh:mm[:ss].
			int hash = b.State();
			b.On(start, "#", hash);
			int enumLiteral = b.Token(BoldOclLexClass.BoldOclLexTokenENUMLITERAL);
			b.On(hash, Letters, enumLiteral);
			b.On(enumLiteral, Letters, enumLiteral);
			b.OnDigit(enumLiteral, enumLiteral);
			int d1 = b.State(), d2 = b.State();
			b.OnDigit(hash, d1);
			b.OnDigit(d1, d2);
			// time: hh:mm[:ss]
			int tColon = b.State(), tm1 = b.State(), time = b.Token(BoldOclLexClass.BoldOclLexTokenTIME);
			int tColon2 = b.State(), ts1 = b.State(), timeSec = b.Token(BoldOclLexClass.BoldOclLexTokenTIME);
			b.On(d2, ":", tColon);
			b.OnDigit(tColon, tm1);
			b.OnDigit(tm1, time);
			b.On(time, ":", tColon2);
			b.OnDigit(tColon2, ts1);
			b.OnDigit(ts1, timeSec);
			// date: yyyy-mm-dd
			int d3 = b.State(), d4 = b.State(), dDash = b.State(), dm1 = b.State(), dm2 = b.State(), dDash2 = b.State(), dd1 = b.State();
			int date = b.Token(BoldOclLexClass.BoldOclLexTokenDATE);
			b.OnDigit(d2, d3);
			b.OnDigit(d3, d4);
			b.On(d4, "-", dDash);
			b.OnDigit(dDash, dm1);
			b.OnDigit(dm1, dm2);
			b.On(dm2, "-", dDash2);
			b.OnDigit(dDash2, dd1);
			b.OnDigit(dd1, date);
			// date-time: date, 'T' or ' ', hh:mm[:ss]
			int dtSep = b.State(), dth1 = b.State(), dth2 = b.State(), dtColon = b.State(), dtm1 = b.State();
			int dateTime = b.Token(BoldOclLexClass.BoldOclLexTokenDATETIME);
			int dtColon2 = b.State(), dts1 = b.State(), dateTimeSec = b.Token(BoldOclLexClass.BoldOclLexTokenDATETIME);
			b.On(date, "T ", dtSep);
			b.OnDigit(dtSep, dth1);
			b.OnDigit(dth1, dth2);
			b.On(dth2, ":", dtColon);
			b.OnDigit(dtColon, dtm1);
			b.OnDigit(dtm1, dateTime);
			b.On(dateTime, ":", dtColon2);
			b.OnDigit(dtColon2, dts1);
			b.OnDigit(dts1, dateTimeSec);

			// Operators and separators.
			b.On(start, "[", b.Token(BoldOclLexClass.BoldOclLexTokenLBrack));
			b.On(start, "]", b.Token(BoldOclLexClass.BoldOclLexTokenRBrack));
			b.On(start, "(", b.Token(BoldOclLexClass.BoldOclLexTokenLParen));
			b.On(start, ")", b.Token(BoldOclLexClass.BoldOclLexTokenRParen));
			b.On(start, "{", b.Token(BoldOclLexClass.BoldOclLexTokenLBrace));
			b.On(start, "}", b.Token(BoldOclLexClass.BoldOclLexTokenRBrace));
			b.On(start, "=", b.Token(BoldOclLexClass.BoldOclLexTokenEqual));
			b.On(start, "+", b.Token(BoldOclLexClass.BoldOclLexTokenPlus));
			b.On(start, "*", b.Token(BoldOclLexClass.BoldOclLexTokenMult));
			b.On(start, "/", b.Token(BoldOclLexClass.BoldOclLexTokenDiv));
			b.On(start, ",", b.Token(BoldOclLexClass.BoldOclLexTokenComma));
			b.On(start, "@", b.Token(BoldOclLexClass.BoldOclLexTokenCommercialAt));
			b.On(start, "|", b.Token(BoldOclLexClass.BoldOclLexTokenBAR));
			b.On(start, ";", b.Token(BoldOclLexClass.BoldOclLexTokenSTMTSEPARATOR));
			int greater = b.Token(BoldOclLexClass.BoldOclLexTokenGreater);
			b.On(start, ">", greater);
			b.On(greater, "=", b.Token(BoldOclLexClass.BoldOclLexTokenGTEqual));
			int less = b.Token(BoldOclLexClass.BoldOclLexTokenLess);
			b.On(start, "<", less);
			b.On(less, "=", b.Token(BoldOclLexClass.BoldOclLexTokenLTEqual));
			b.On(less, ">", b.Token(BoldOclLexClass.BoldOclLexTokenNEqual));
			int minus = b.Token(BoldOclLexClass.BoldOclLexTokenMinus);
			b.On(start, "-", minus);
			b.On(minus, ">", b.Token(BoldOclLexClass.BoldOclLexTokenArrow));
			int comment = b.State(new SSLexFinalState(-1, SSLexFinalState.Final | SSLexFinalState.Ignore, 0));
			b.On(minus, "-", comment);
			for (char c = (char)1; c < (char)0x3000; c++)
				if (c != '\n' && c != '\r')
					b.Transitions[comment][c] = comment;
			int dot = b.Token(BoldOclLexClass.BoldOclLexTokenDot);
			b.On(start, ".", dot);
			b.On(dot, ".", b.Token(BoldOclLexClass.BoldOclLexTokenDOUBLEDOT));
			int colon = b.Token(BoldOclLexClass.BoldOclLexTokenCOLON);
			b.On(start, ":", colon);
			b.On(colon, ":", b.Token(BoldOclLexClass.BoldOclLexTokenDOUBLECOLON));
			b.On(colon, "=", b.Token(BoldOclLexClass.BoldOclLexTokenASSIGN));

			// Anything else is a one-character token that the parser rejects.
			int invalid = b.Token(BoldOclLexTokenInvalid);
			for (char c = (char)1; c < (char)0x3000; c++)
				if (!b.Transitions[start].ContainsKey(c) && (c < '0' || c > '9'))
					b.Transitions[start][c] = invalid;

			addSubtable(b.Transitions.ToArray(), b.Finals.ToArray());
		}

		private void BuildStringLiteral() {
			Builder b = new Builder();
			int start = b.State();
			int body = b.Token(BoldOclLexClass.BoldOclLexTokenString);
			int escape = b.State();
			for (char c = (char)1; c < (char)0x3000; c++) {
				if (c == '\'' || c == '\\')
					continue;
				b.Transitions[start][c] = body;
				b.Transitions[body][c] = body;
				b.Transitions[escape][c] = body;
			}
			b.On(start, "\\", escape);
			b.On(body, "\\", escape);
			b.On(escape, "\\'", body);
			b.On(start, "'", b.State(new SSLexFinalState(BoldOclLexClass.BoldOclLexTokenStringEnd, SSLexFinalState.Final | SSLexFinalState.Pop, 0)));
			addSubtable(b.Transitions.ToArray(), b.Finals.ToArray());
		}

		private void AddKeywords() {
			addKeyword("if", BoldOclLexClass.BoldOclLexTokenIF);
			addKeyword("then", BoldOclLexClass.BoldOclLexTokenTHEN);
			addKeyword("else", BoldOclLexClass.BoldOclLexTokenELSE);
			addKeyword("endif", BoldOclLexClass.BoldOclLexTokenENDIF);
			addKeyword("let", BoldOclLexClass.BoldOclLexTokenLET);
			addKeyword("in", BoldOclLexClass.BoldOclLexTokenIN);
			addKeyword("enum", BoldOclLexClass.BoldOclLexTokenENUM);
			addKeyword("Bag", BoldOclLexClass.BoldOclLexTokenBAG);
			addKeyword("Set", BoldOclLexClass.BoldOclLexTokenSET);
			addKeyword("Sequence", BoldOclLexClass.BoldOclLexTokenSEQUENCE);
			addKeyword("Collection", BoldOclLexClass.BoldOclLexTokenCOLLECTION);
			addKeyword("div", BoldOclLexClass.BoldOclLexTokenIntDIV);
			addKeyword("mod", BoldOclLexClass.BoldOclLexTokenMOD);
			addKeyword("and", BoldOclLexClass.BoldOclLexTokenAND);
			addKeyword("or", BoldOclLexClass.BoldOclLexTokenOR);
			addKeyword("not", BoldOclLexClass.BoldOclLexTokenNOT);
			addKeyword("xor", BoldOclLexClass.BoldOclLexTokenXOR);
			addKeyword("implies", BoldOclLexClass.BoldOclLexTokenIMPLIES);
		}
	}
}
