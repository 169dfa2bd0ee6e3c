using System.Collections.Generic;

namespace Eco.Ocl.Impl {

  public class TBoldOclNodeList {
    private List<OclNode> FList = null;

    public TBoldOclNodeList() {
      FList = new List<OclNode>();
    }

    public void Add(OclNode Item) {
      FList.Add(Item);
    }

    public void Delete(int index) {
      FList.RemoveAt(index);
    }

    public OclNode this[int index] {
      get { OclNode result = FList[index]; return result; }
      set { FList[index] = value; }
    }

    public void Clear() {
      FList.Clear();
    }


    public int Count() {
      int result = FList.Count;
      return result;
    }

    /// <summary>
    /// A request to all operations that do not own their values but references them to release these references.
    /// </summary>
    public void ClearReferencedValues() {
      for (int i = 0; i < Count(); i++) {
        this[i].ClearReferencedValues();
      }
    }

  }
}
