using System.Collections.Generic;

/// <summary>
/// The element cache of the model under the names the element classes use: Elements, Members,
/// CachedElements and ElementMap are ElementCache; Find, FindElement, GetCached, GetElement and
/// LookupElement return the element cached for a key when it is of the asked type, else null.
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

    internal Dictionary<object, CodeObject> CachedElements {
        get {
            return elementCache;
        }
    }

    internal Dictionary<object, CodeObject> ElementMap {
        get {
            return elementCache;
        }
    }

    internal T GetCached<T>(object key) where T : class {
        return Find<T>(key);
    }

    internal T GetElement<T>(object key) where T : class {
        return Find<T>(key);
    }

    internal T LookupElement<T>(object key) where T : class {
        return Find<T>(key);
    }

    /// <summary>
    /// The code models of other files of the project, by normalized path (the constructor makes
    /// the map; the file and project code models fill it as FindElement builds them and name it
    /// mExtraCodeModels).
    /// </summary>
    protected Dictionary<string, FileCodeModelImpl> FileModels;

    protected Dictionary<string, FileCodeModelImpl> mExtraCodeModels {
        get {
            return FileModels;
        }
    }

    /// <summary>The file and project code models' name for NotImplemented.</summary>
    internal void NotSupportedError(string feature) {
        NotImplemented(feature);
    }
}

/// <summary>
/// The element classes' names for NotImplemented (a write or lookup the code model does not
/// support): external and NotSupported.
/// </summary>
public partial class CodeObject {
    internal void external(string feature) {
        NotImplemented(feature);
    }

    internal void NotSupported(string feature) {
        NotImplemented(feature);
    }
}

/// <summary>
/// An element that holds others (the model, a namespace, a class or an interface): an element's
/// Collection is its parent's ElementCollection.
/// </summary>
public interface ICodeContainer {
    CodeElementCollection ElementCollection { get; }
}
