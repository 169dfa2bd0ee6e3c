using System.Collections.Generic;
using System.Globalization;

namespace Eco.Ocl.Impl {
  /// <summary>
  /// A stack of object definitions (list-like mechanism). Every new information is appended
  /// last, and popped when not needed. Proper scoping and operator precedence can be realized in this way.
  /// </summary>
  public class OclEnvironment {

    private int GenSymCounter = 0;
    private OclEnvironment fOuterScope = null;

    // Could be huge in expressions with many variables, but probably no problems 
    // if intoduces as "objects" since it is a reference list
    private List<OclVariableBinding> fBindingList = null;

    public OclEnvironment(OclEnvironment OuterScope) {
      GenSymCounter = 0;
      fOuterScope = OuterScope;
      fBindingList = new List<OclVariableBinding>();
    }

    public void PushBinding(OclVariableBinding B) {
      fBindingList.Add(B);      
    }

    public void AddBinding(OclVariableBinding B) {
      // The binding is inserted at the bottom of this scope, so any pushed binding with the same
      // name shadows it.
      fBindingList.Insert(0, B);
    }

    public OclVariableBinding popBinding() {
      // Throws ArgumentOutOfRangeException when the scope is empty.
      OclVariableBinding Result = fBindingList[Count - 1];
      fBindingList.RemoveAt(Count-1);
      return Result;
    }

    public OclVariableBinding Lookup(string S) {
      OclVariableBinding Result;
      for (int i = fBindingList.Count - 1; i >= 0; i--) {
        if (fBindingList[i].VariableName == S) {
          Result = fBindingList[i];
          return Result;
        }
      }
      if (fOuterScope != null) {
        Result = fOuterScope.Lookup(S);
      } else {
        Result = null;
      }
      return Result;
    }

    public OclVariableBinding lookupSelf() {
      OclVariableBinding Result = Lookup("self");
      return Result;
    }

    public OclVariableBinding CurrentImplicitVariable() {
      // The implicit variable is the most recently pushed binding in this scope only. Outer scopes
      // are never consulted.
      OclVariableBinding Result = fBindingList[Count-1];
      return Result;
    }

    public string MakeGenSymName() {
      // The '#' cannot appear in a user identifier, so generated names like "0#GenSym" and
      // "1#GenSym" stay unique within one scope.
      string Result = GenSymCounter.ToString(CultureInfo.InvariantCulture) + "#GenSym";
      GenSymCounter++;
      return Result;
    }

    public int Count => fBindingList.Count;     
  }
}
