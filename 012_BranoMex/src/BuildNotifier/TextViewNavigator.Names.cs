using SyntaxTree;

namespace BuildNotifier {
  /// <summary>
  /// The editing code's names for the view's members (ITextNavigator): Caret is Position,
  /// Selection is Range, View is CodeView; ScrollToCaret and Refresh bring the caret into view
  /// (CenterOnCaret); PushNavigation records the place left (Navigate at the caret); a navigation
  /// target is shown by SelectRange.
  /// </summary>
  public partial class TextViewNavigator {
    public TextPosition Caret {
      get { return Position; }
      set { Position = value; }
    }

    public TextRange Selection {
      get { return Range; }
      set { Range = value; }
    }

    public object View {
      get { return CodeView; }
    }

    public void ScrollToCaret() {
      CenterOnCaret();
    }

    public void Refresh() {
      CenterOnCaret();
    }

    public void PushNavigation() {
      Navigate();
    }

    public void NavigateTo(TextSelection target) {
      SelectRange(target);
    }
  }
}
