/*
 * Supplies Visual Studio's method tip window with overload and parameter data through
 * IVsMethodData. ShowMethodTip must run first. It asks the resolver's provider for the signature
 * at the caret, keeps it in result, records the view line of the method name and works out which
 * parameter the caret is in. The Get* callbacks then read from that stored result, and NextMethod
 * and PrevMethod move the selected overload within it. When the caret lies in no parameter node, a
 * single retry with the stack search picks an overload that has enough parameters.
 */
using System;
using SyntaxTree;
using Parsing;

using Microsoft.VisualStudio.TextManager.Interop;
namespace App.Interop
{
  #region Public class MethodTipSession
  public class MethodTipSession : IVsMethodData
  {
    #region Private int miMethodCount
    /// <summary>
    /// Index of the selected overload in result. ShowMethodTip sets it to -1 when a stack search
    /// finds no overloads, and NextMethod and PrevMethod wrap it around the overload count.
    /// </summary>
    int miMethodCount = 0;
    #endregion

    #region Private int iMethodLine
    /// <summary>
    /// View line of the method name, set by ShowMethodTip through GetNearestPosition and reported
    /// by GetContextStream as the start line.
    /// </summary>
    int iMethodLine = 0;
    #endregion

    #region Private IVsTextView currView
    IVsTextView currView = null;
    #endregion

    #region Private IVsMethodTipWindow WinPopMethod
    IVsMethodTipWindow WinPopMethod = null;
    #endregion

    #region Resolver
    ItemKind resolver;
    #endregion

    #region Constructor
		/// <summary>
		/// Starts with no current parameter (-1). The tip window and the resolver are kept for the
		/// life of the session.
		/// </summary>
		public MethodTipSession(IVsMethodTipWindow paramWinPopMethod,ItemKind aResolver) {
      miCurrentParam = -1;
			WinPopMethod = paramWinPopMethod;
			resolver = aResolver;
		}
#endregion
#region ShowMethodTip
    /// <summary>
    /// Returns true only when a signature with at least one overload is held afterwards; any
    /// exception yields false. reset drops the previous result and the overload selection, and
    /// searchStack turns on the overload choice below. If aNode and the resolver's Result are both
    /// null, no lookup runs and the earlier result stays unless reset cleared it.
    /// </summary>
    public bool ShowMethodTip(Node aNode, IVsTextView currentView, bool searchStack, bool reset, bool fromNext) {
      currView = currentView;
      TextPosition position = default(TextPosition);
      try {
        if (reset) {
          result = null;
        }

        if (aNode == null && resolver != null) {
          aNode = resolver.Result;
        }
				
        int iMethodCol;
				if (aNode != null) {
					currentView.GetCaretPos(out position.x,out position.y);
          result = resolver.Provider.FindSignature(resolver,position);
          currentView.GetNearestPosition(result.NameRange.x,result.NameRange.y,out iMethodLine,out iMethodCol);
          if (reset) miMethodCount = 0;
					// A type node (an inherited node for square-bracket signatures) resets the
					// index to 0, and each SeparatorNode adds one, until the node under the caret
					// is reached. For example, that node followed by two separators before the
					// caret's node leaves the index at 2.
					SyntaxNode node = result == null || result.Parameters == null ? null : result.Parameters.FirstChild();
	        miCurrentParam = -1;
          while (node != null) {
	          if (result.IsSquared ? node.NodeType == NodeKind.ntInherited && node.Range.leType == ParserEntryType.ntiInherited
	                   : node.NodeType == NodeKind.ntType && node.Range.leType == ParserEntryType.ntiType) miCurrentParam = 0;
            else if (node is SeparatorNode) miCurrentParam ++;
            // Compares against the column before the caret so the parameter just typed (or the
            // "(" or "," just typed) still counts as current.
            if (node.Range.IsInside(position.x,position.y - 1)) break;
		        node = node.NextSibling(false);
          }
          // If no node held the caret, the call is repeated once with searchStack and reset set.
          // Because reset is then true, it cannot recurse a second time.
          if (node == null && !searchStack && !reset) return ShowMethodTip(aNode,currentView,true,true,false); // Try stack...
				} 
  			if (searchStack) {
  			  if (result != null && result.Count > 0) {
  			    if (miMethodCount == -1) miMethodCount = 0;
	          // When the current parameter lies beyond the selected overload, the first overload
	          // with enough parameters is chosen. Index 2 needs 3 parameters, so with overloads of
	          // 2, 1 and 4 parameters, index 2 is picked. If no overload fits, the selection is
	          // left as it was.
	          if (miCurrentParam > 0 && miCurrentParam + 1 > GetParameterCount(miMethodCount)) {
	            for (int i = 0; i < result.Count;i++) {
							  if (miCurrentParam + 1 <= GetParameterCount(i)) {
	                miMethodCount = i;
	                break;
							  }
	            }
	          }

  			  } else miMethodCount = -1;
  			}
				
        return result != null && result.Count != 0;
      } catch (Exception) {
        return false;
      }
    }
    #endregion

    #region UpdateView
    public void UpdateView() {
      // Uses the view saved by the last ShowMethodTip, so that method must have run first.
      currView.UpdateTipWindow((IVsTipWindow)WinPopMethod, 2);

    }
    #endregion

    #region PrevMethod
    public int PrevMethod() {
      // Wraps to the last overload: with 3 overloads, stepping back from 0 gives 2. result must be
      // non-null.
      if (miMethodCount > 0) miMethodCount--;
      else miMethodCount = result.Count - 1;
      return miMethodCount;
    }
    #endregion

    #region OnDismiss
    public void OnDismiss() {

    }
    #endregion

    #region NextMethod
    public int NextMethod() {
      // Wraps to the first overload: with 3 overloads, stepping forward from 2 gives 0.
      if (miMethodCount < result.Count - 1)
        miMethodCount++;
      else
        miMethodCount = 0;
      return miMethodCount;
    }
    #endregion

    #region GetParameterText
    public IntPtr GetParameterText(int iMethod, int iParam, ParameterTextType ptt) {
      string s = "";
      try {
        if (result != null) {
          // An iParam outside the overload's parameter list, or no result, gives an empty string.
          // iMethod is used as given.
          if (iParam >= 0 && iParam < result[iMethod].Parameters.Count) {
            switch (ptt) {
              case ParameterTextType.PTT_DESCRIPTION:
                s = result[iMethod].Parameters[iParam].DisplayString;
              break;
              case ParameterTextType.PTT_NAME:
                s = result[iMethod].Parameters[iParam].Name;
              break;
              case ParameterTextType.PTT_DECLARATION:
                s = result[iMethod].Parameters[iParam].TypeName;
              break;
            }
          }
        }
        if (s == null) s = "";
        // The text is copied into COM task memory, and the caller receives a pointer to that
        // memory.
        return System.Runtime.InteropServices.Marshal.StringToCoTaskMemAuto(s);
      } finally {

      }
    }
    #endregion

    #region GetParameterCount
    public int GetParameterCount(int iMethod) {
      int i;
      try {
        i = 0;
        if (result != null) i = result[iMethod].Parameters.Count;
      } finally {
      }

      return i;
    }
    #endregion

    #region GetOverloadCount
    public int GetOverloadCount() {
      if (result == null) return 0;
      return result.Count;


    }
    #endregion

    #region GetMethodText
    public IntPtr GetMethodText(int iMethod, MethodTextType mtt) {
      string s = "";
      try {
        if (result != null) {
          switch (mtt) {
            // No prefix text is supplied. Brackets follow IsSquared, so square-bracket signatures
            // show [a, b] instead of (a, b).
            case MethodTextType.MTT_TYPEPREFIX:
              break;
            case MethodTextType.MTT_NAME:
         			s=result[iMethod].DisplayString;
              break;
            case MethodTextType.MTT_OPENBRACKET:
							s = result.IsSquared ? "[" : "(";
              break;
            case MethodTextType.MTT_DELIMITER:
              s = ", ";
              break;
            case MethodTextType.MTT_CLOSEBRACKET:
							s = result.IsSquared ? "]" : ")";
              break;
            case MethodTextType.MTT_TYPEPOSTFIX:
              s = result[iMethod].ReturnType;
              break;
            case MethodTextType.MTT_DESCRIPTION:
              s = result[iMethod].Description;
              break;
          }
        }
        if (s == null) s = "";
        return System.Runtime.InteropServices.Marshal.StringToCoTaskMemAuto(s);
      } finally {

      }
    }
    #endregion

    #region GetCurrentParameter
    public int GetCurrentParameter(int iMethod) {
      // Overloads without parameters report -1. Otherwise the one index found by ShowMethodTip is
      // returned for every overload.
      if (result[iMethod].Parameters.Count == 0) return -1;
			return miCurrentParam;
    }
    #endregion

    #region GetCurMethod
    public int GetCurMethod() {
      return miMethodCount;
    }
    #endregion

    #region GetContextStream
    public int GetContextStream(out int piStartLine, out int piStartIndex) {
      // The context starts on the method-name line at a fixed index of 1, and 0 is returned as the
      // success code.
      piStartLine = iMethodLine;
      piStartIndex = 1;
			
      return 0;
    }
    #endregion
#region CurrentParameter
		int miCurrentParam;
		public int CurrentParameter {
			get { return miCurrentParam; }
			set { miCurrentParam = value; }
		}
		#endregion
		
#region MethodOverloads
    ScanPosition result;
    public ScanPosition MethodOverloads {
      get { return result; }
    }
		#endregion
		 
  }
  #endregion
}
