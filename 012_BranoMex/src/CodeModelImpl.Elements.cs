using System.Collections.Generic;

/// <summary>
/// The element cache of the model under the names the element classes use: Elements and Members
/// are ElementCache; Find and FindElement return the element cached for a key when it is of the
/// asked type, else null.
/// </summary>
public partial class CodeModelImpl {
    internal Dictionary<object, CodeObject> Elements {
        get {
            return elementCache;
        }
    }

    internal Dictionary<object, CodeObject> Members {
        get {
            return elementCache;
        }
    }

    internal T Find<T>(object key) where T : class {
        CodeObject element;
        if (elementCache.TryGetValue(key, out element))
            return element as T;
        return null;
    }

    internal T FindElement<T>(object key) where T : class {
        return Find<T>(key);
    }
}

/// <summary>
/// An element that holds others (the model, a namespace, a class or an interface): an element's
/// Collection is its parent's ElementCollection.
/// </summary>
public interface ICodeContainer {
    CodeElementCollection ElementCollection { get; }
}
