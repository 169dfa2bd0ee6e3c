/*
 * Looks up operation symbols by name with invariant-culture, case-insensitive matching, so "Size"
 * and "size" share one entry. Each added operation is initialized with the shared support before
 * storage, and overloads under one name keep their insertion order.
 */
using System;
using System.Collections.Generic;
using Eco.Ocl.Support;
using Eco.Subscription;

namespace Eco.Ocl.Impl {
  public class OclSymbolDictionary  {
    private Dictionary<string, List<IOclOperation>> fHashTable = null;
    private OclSupport fHelp = null;
    private OclSupport Help { get { return fHelp; } }

    public OclSymbolDictionary(OclSupport Help) {
      fHashTable = new Dictionary<string, List<IOclOperation>>(StringComparer.InvariantCultureIgnoreCase);
      fHelp = Help;
    }

    /// <summary>
    /// Initialize runs before the name is read, so it happens even when an entry for the name
    /// already exists.
    /// </summary>
    public void Add(IOclOperation operation) {
      operation.Initialize(Help);
      List<IOclOperation> operations;
      if (!fHashTable.TryGetValue(operation.Name, out operations)) {
        operations = new List<IOclOperation>();
        fHashTable.Add(operation.Name, operations);
      }
      operations.Add(operation);
    }

    /// <summary>
    /// Return all operations with specified name.
    /// </summary>
    public IOclOperation[] GetSymbols(string name) {
      IOclOperation[] result;
      List<IOclOperation> operations;
      if (fHashTable.TryGetValue(name, out operations)) {
        result = operations.ToArray();
      } else {
        // An unknown name gives an empty array, never null.
        result = new IOclOperation[0];
      }
      return result;
    }

    /// <summary>
    /// Flattens all entries into a new array. The order between names follows dictionary
    /// enumeration, while overloads under one name stay together.
    /// </summary>
    public IOclOperation[] GetOperations() {
      IOclOperation[] result;
      List<IOclOperation> allFunctions = new List<IOclOperation>();
      foreach (List<IOclOperation> funcs in fHashTable.Values) {
        allFunctions.AddRange(funcs);
      }
      result = allFunctions.ToArray();
      return result;
    }
  }


}
