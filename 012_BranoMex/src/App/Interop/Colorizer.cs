/*
 * Supplies syntax coloring for an editor text buffer by reading each line's cached attributes and
 * end state from a LineTokenizer built over that buffer. A static map keeps one instance per
 * buffer: GetBufferDataOrCreate creates it on first request, and CloseColorizer removes it. On
 * each ColorizeLine call the tokenizer is updated first. Then any ColorizeRequested subscribers
 * may write into the attribute array, and the line's cached attributes are copied over its start.
 * Invalid arguments and any exception give state 0.
 */
namespace App.Interop {
	using System;
	using System.Collections.Generic;
	using System.Runtime.InteropServices;
	using Microsoft.VisualStudio;
	using Microsoft.VisualStudio.TextManager.Interop;
	using BuildNotifier;
	using Editing;
	using SyntaxTree;

	[ComVisible(false)]
	public class Colorizer : IVsColorizer {
		/// <summary>
		/// Maps each buffer to its colorizer. The constructor adds to it, and CloseColorizer
		/// removes from it.
		/// </summary>
		static private Dictionary<IVsTextLines, Colorizer> fBuffers = new Dictionary<IVsTextLines, Colorizer>();

		private LineTokenizer fTokens;
		private IVsTextLines fLines;
		private NodeCallback fColorizeRequested;

		private Colorizer(IVsTextLines aLines) : base() {
			fTokens = new LineTokenizer(new DocumentHolder(aLines));
			fLines = aLines;
			// Dictionary.Add throws on a duplicate key, so a second colorizer for the same buffer
			// cannot be constructed; GetBufferDataOrCreate checks the map first for this reason.
			fBuffers.Add(aLines, this);
		}

		public static Colorizer GetBufferData(IVsTextLines aKey) {
			if (fBuffers.ContainsKey(aKey)) return fBuffers[aKey];
			else return null;
		}

		public static Colorizer GetBufferDataOrCreate(IVsTextLines aKey) {
			Colorizer vResult = GetBufferData(aKey);
			if (vResult == null) vResult = new Colorizer(aKey);
			return vResult;
		}
		
		#region IVsColorizer Members

		public int GetStateMaintenanceFlag(out int pdwFlag) {
			pdwFlag = 1; // We handle all our own line state transitions.
			return VSConstants.S_OK;
		}

		/// <summary>
		/// Reports the state after a line as the state of its last token. It returns 0 for a null
		/// text pointer, a negative length, an out-of-range line, a line with no tokens, or any
		/// exception.
		/// </summary>
		public int GetStateAtEndOfLine(int iLine, int iLength, IntPtr pText, int iState) {
			try {
				if (IntPtr.Zero == pText) return 0;
				if (iLength < 0) return 0;

				if (iLine < 0) return 0;
				if (iLine >= fTokens.Count) return 0;

				LineState vCur = fTokens[iLine];
				if (vCur.HasTokens)
					return (int)vCur.GetToken(vCur.Count - 1).State;
				else return 0;
			} catch (Exception) {
				return 0;
			}
		}

		public int GetStartState(out int iStartState) {
			iStartState = 0;
			return VSConstants.S_OK;
		}

		public int ColorizeLine(int iLine, int iLength, IntPtr pText, int iState, uint[] pAttributes) {
			try {
				// Clears the whole output array first, so every early return leaves the line
				// uncolored rather than with stale values.
				for (int i = 0; i < pAttributes.Length; i++)
					pAttributes[i] = 0;
				if (IntPtr.Zero == pText) return 0;
				if (iLength < 0) return 0;
				fTokens.UpdateTokens();

				if (iLine < 0) return 0;
				if (iLine >= fTokens.Count) return 0;

				LineState vCur = fTokens[iLine];
				// An empty line gets no attributes, but its last token's state is still returned
				// so that the state carries on to the next line.
				if (iLength == 0) {
					int vLast = vCur.Count - 1;
					if (vCur.HasTokens && vLast >= 0)
						return (int)vCur.GetToken(vLast).State;
					else return 0;
				}

				uint vState = 0;

				if (fColorizeRequested != null) {
					var eve = new ColorizeLineRequest(iLine, iLength, pText, iState, pAttributes);
					fColorizeRequested(eve);
					// The request's array is copied element by element, so a handler that replaces
					// eve.Attributes with a shorter array makes this loop throw, and the method
					// returns 0.
					for (int ii = 0; ii < pAttributes.Length; ii++)
						pAttributes[ii] = eve.Attributes[ii];
				}

				// The tokenizer's cached attributes overwrite whatever handlers wrote, up to the
				// shorter of the two lengths. For example, 10 cached values and an 8-slot output
				// array copy 8 values.
				uint[] vAttributes = vCur.Attributes;
				int iR = vAttributes.Length;
				if (iR > pAttributes.Length) iR = pAttributes.Length;
				for (int ii2 = 0; ii2 < iR; ii2++)
					pAttributes[ii2] = vAttributes[ii2];
				// The last cached attribute doubles as the line's end state. An empty cached array
				// makes this index throw, and the catch returns 0.
				vState = vAttributes[vAttributes.Length - 1];
				if (vCur.HasTokens)
					return (int)vState;
				return 0;
			} catch (Exception) {
				return 0;
			}
		}

		/// <summary>
		/// After this call Tokens returns null, so later calls on this instance fall into the catch
		/// blocks and return 0.
		/// </summary>
		public void CloseColorizer() {
			fBuffers.Remove(fLines);
			fTokens.Release();
			fTokens = null;
		}

		#endregion

		public LineTokenizer Tokens {
			get { return fTokens; }
		}

		public event NodeCallback ColorizeRequested {
			add {
				fColorizeRequested = (NodeCallback)Delegate.Combine(fColorizeRequested, value);
			}
			remove {
				fColorizeRequested = (NodeCallback)Delegate.Remove(fColorizeRequested, value);
			}
		}
	}
}
