using System;

namespace AspectBinding {
  /// <summary>
  /// Editable view of a parameter for plug-ins. Every setter casts Symbol to SymbolDefinition and
  /// changes that symbol in place.
  /// </summary>
  internal class ParameterDefinition : ParameterReference, BranoMex.Prirara.Cirrus.IParameter, BranoMex.Prirara.Cirrus.IParameterDefinition, BranoMex.Prirara.Cirrus.IElementDefinition, BranoMex.Prirara.Cirrus.IPosition {
    public ParameterDefinition(CompilerHost host, Semantics.SymbolDefinition symbol) : base(host, symbol) {
    }
    
    public void RemoveDefault() {
      ((Semantics.SymbolDefinition)(Symbol)).Initializer = null;
    }
    
    public new object Default {
      get {
        return base.Default;
      }
      set {
        // A new constant initializer is built on every set, so assigning null stores a null
        // default rather than removing it. Use RemoveDefault to clear.
        var initializer = new Semantics.ValueInitializer();
        initializer.Value = new Semantics.ConstantExpression();
        initializer.Value.ReplaceOnAssign = true;
        initializer.Value.Value = value;
        ((Semantics.SymbolDefinition)(Symbol)).Initializer = initializer;
      }
    }
    
    public new BranoMex.Prirara.Cirrus.ParameterModifier Mode {
      get {
        return base.Mode;
      }
      set {
        // Every branch sets IsLocked, so leaving Const for another mode never keeps the lock.
        switch (value) {
          case BranoMex.Prirara.Cirrus.ParameterModifier.Const : {
            ((Semantics.SymbolDefinition)(Symbol)).Passing = Semantics.ParameterPassing.Positional;
            ((Semantics.SymbolDefinition)(Symbol)).IsLocked = true;
            break;
          }
          case BranoMex.Prirara.Cirrus.ParameterModifier.None : {
            ((Semantics.SymbolDefinition)(Symbol)).IsLocked = false;
            ((Semantics.SymbolDefinition)(Symbol)).Passing = Semantics.ParameterPassing.Positional;
            break;
          }
          case BranoMex.Prirara.Cirrus.ParameterModifier.Out : {
            ((Semantics.SymbolDefinition)(Symbol)).IsLocked = false;
            ((Semantics.SymbolDefinition)(Symbol)).Passing = Semantics.ParameterPassing.Out;
            break;
          }
          // Any modifier not listed above, including reference ones, becomes by-reference passing.
          default : {
            ((Semantics.SymbolDefinition)(Symbol)).IsLocked = false;
            ((Semantics.SymbolDefinition)(Symbol)).Passing = Semantics.ParameterPassing.ByReference;
            break;
          }
        }
      }
    }

    public new string Name {
      get {
        return base.Name;
      }
      set {
        // Null is rejected before ToKey runs, and the name and its key are always set from the
        // same value.
        if (value == null) {
          throw new System.ArgumentNullException("value");
        }
        ((Semantics.SymbolDefinition)(Symbol)).Initialize(value, Semantics.Identifiers.ToKey(value));
      }
    }
    
    public new BranoMex.Prirara.Cirrus.IType Type {
      get {
        return base.Type;
      }
      set {
        // A non-null type is unwrapped to the compiler's own type before it is stored.
        if (value == null) {
          throw new System.ArgumentNullException("type");
        }
        ((Semantics.SymbolDefinition)(Symbol)).ParameterType = CompilerHost.UnwrapType(value);
      }
    }
    
    #region BranoMex.Prirara.Cirrus.IParameter Members
    
    public new BranoMex.Prirara.Cirrus.ElementKind ElementKind {
      get {
        return BranoMex.Prirara.Cirrus.ElementKind.Parameter;
      }
    }
    
    /// <summary>
    /// Position values are read from the symbol on every call, never cached.
    /// </summary>
    public new int EndCol {
      get {
        return ((Semantics.SymbolDefinition)(Symbol)).Position.EndCol;
      }
    }
    
    public new int EndRow {
      get {
        return ((Semantics.SymbolDefinition)(Symbol)).Position.EndRow;
      }
    }
    
    public new string File {
      get {
        return ((Semantics.SymbolDefinition)(Symbol)).Position.File;
      }
    }
    
    public new int StartCol {
      get {
        return ((Semantics.SymbolDefinition)(Symbol)).Position.StartCol;
      }
    }
    
    public new int StartRow {
      get {
        return ((Semantics.SymbolDefinition)(Symbol)).Position.StartRow;
      }
    }
    #endregion
  }
}
