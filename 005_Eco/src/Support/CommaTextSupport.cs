/*
 * Converts between a list of strings and one comma-separated text, in both directions. Writing
 * joins items with commas, quoting any item that is empty or contains a comma, space or quote.
 * Reading walks the text one character at a time through the State machine, building the current
 * item in a StringBuilder and adding it to the result at each delimiter or closing quote. A null
 * argument gives an empty string or an empty list.
 */
using System;
using System.Collections.Generic;
using System.Text;

namespace Eco.Support {
	/// <summary>Class supporting conversion between comma-separated text (like in connectionstrings) and string collections.</summary>
	public abstract class CommaTextSupport {

        private const char QuoteChar = '"';
        private const char Delimiter = ',';
        private const char Space = ' ';
        /// <summary>
        /// Any of these characters forces quoting on output, because reading splits on commas and
        /// drops unquoted spaces.
        /// </summary>
        private static char[] ForceQuoteChars = new char[] { Delimiter, Space, QuoteChar };

		private enum State {
			Between,
			BetweenDelimiterFound,
			InUnQuoted,
			InQuoted,
			InQuotedQuteFound
		};

		public static string StringCollectionToCommaText(ICollection<string> strCollection) {
            if (strCollection == null) return "";
			StringBuilder result = new StringBuilder(strCollection.Count * 100);
			bool first = true;
			foreach (string s in strCollection) {
				if (first) first = false; else result.Append(Delimiter);
				// Empty strings are quoted as well, so they come back as an empty item instead of
				// vanishing.
				if (s.Length > 0 && s.IndexOfAny(CommaTextSupport.ForceQuoteChars) == -1)
					result.Append(s);
				else {
					result.Append(QuoteChar);
					// Embedded quotes are doubled, and InQuotedQuteFound turns each pair back into
					// one.
					result.Append(s.Replace("\"", "\"\""));
					result.Append(QuoteChar);
				}
			}
			return result.ToString();
		}

		public static IList<string> CommaTextToStringCollection(string s) {
			List<string> result = new List<string>();
			StringBuilder sb = new StringBuilder();
			State state = State.Between;

			if (s == null) return result;

			foreach (char c in s)
				switch (state) {
					case State.Between:
						if (c == QuoteChar) state = State.InQuoted;
						else if (c == Delimiter) state = State.BetweenDelimiterFound;
						else if (c == Space) { }
						else {
							sb.Append(c);
							state = State.InUnQuoted;
						}
						break;
					// A second delimiter right after one adds an empty item, so "a,,b" reads as a,
					// "", b; any other character is handled as in Between.
					case State.BetweenDelimiterFound:
						if (c == Delimiter) {
							result.Add(sb.ToString());
							sb = new StringBuilder();
							break;
						}
						goto case State.Between;
					case State.InUnQuoted:
						if (c == Delimiter) {
							result.Add(sb.ToString());
							sb = new StringBuilder();
							state = State.BetweenDelimiterFound;
						}
						else if (c != Space)
							sb.Append(c);
						break;
					case State.InQuoted:
						if (c == QuoteChar) state = State.InQuotedQuteFound;
						else sb.Append(c);
						break;
					case State.InQuotedQuteFound:
						if (c == QuoteChar) {
							sb.Append(QuoteChar);
							state = State.InQuoted;
						}
						else {
							result.Add(sb.ToString());
							sb = new StringBuilder();
							state = State.Between;
							// The character after a closing quote is handled again as in Between,
							// so a following comma still moves to BetweenDelimiterFound.
							goto case State.Between;
						}
						break;
				}

			// Adds the unfinished item, including the empty one after a trailing comma: "a," gives
			// a and "".
			if (state != State.Between)
				result.Add(sb.ToString());
			
			return result;
		}

	}

}
