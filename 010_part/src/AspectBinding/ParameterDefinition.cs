/*
 * Exposes a parameter symbol as an editable Cirrus parameter definition. Each getter defers to the
 * base ParameterReference, and each setter writes straight into the CodeModel.SymbolDefinition
 * held in Symbol, so the base getters and the position members see the same symbol. No call order
 * is required.
 */
using System;

namespace AspectBinding {
  internal class ParameterDefinition : ParameterReference, BranoMex.Prirara.Cirrus.IParameter, BranoMex.Prirara.Cirrus.IParameterDefinition, BranoMex.Prirara.Cirrus.IElementDefinition, BranoMex.Prirara.Cirrus.IPosition {
    public ParameterDefinition(CompilerHost host, CodeModel.SymbolDefinition symbol) : base(host, symbol) {
    }
    
    public void RemoveDefault() {
      ((CodeModel.SymbolDefinition)(Symbol)).Initializer = null;
    }
    
    /// <summary>
    /// RemoveDefault sets the symbol's Initializer to null, while assigning this property always
    /// installs an initializer, even when the value is null.
    /// </summary>
    public new object Default {
      get {
        return base.Default;
      }
      set {
        // Each assignment builds a fresh constant initializer marked ReplaceOnAssign and replaces
        // any previous one rather than editing it.
        var initializer = new CodeModel.ConstantInitializer();
        initializer.Value = new CoreModel.ConstantValue();
        initializer.Value.ReplaceOnAssign = true;
        initializer.Value.Value = value;
        ((CodeModel.SymbolDefinition)(Symbol)).Initializer = initializer;
      }
    }
    
    public new BranoMex.Prirara.Cirrus.ParameterModifier Mode {
      get {
        return base.Mode;
      }
      set {
        // Every branch sets IsLocked, so leaving Const clears the lock. Const and In both map to
        // Positional, with only Const locked. Out maps to Out, and every other modifier falls
        // through to Var.
        switch (value) {
          case BranoMex.Prirara.Cirrus.ParameterModifier.Const : {
            ((CodeModel.SymbolDefinition)(Symbol)).Modifier = CoreModel.ParameterMode.Positional;
            ((CodeModel.SymbolDefinition)(Symbol)).IsLocked = true;
            break;
          }
          case BranoMex.Prirara.Cirrus.ParameterModifier.In : {
            ((CodeModel.SymbolDefinition)(Symbol)).IsLocked = false;
            ((CodeModel.SymbolDefinition)(Symbol)).Modifier = CoreModel.ParameterMode.Positional;
            break;
          }
          case BranoMex.Prirara.Cirrus.ParameterModifier.Out : {
            ((CodeModel.SymbolDefinition)(Symbol)).IsLocked = false;
            ((CodeModel.SymbolDefinition)(Symbol)).Modifier = CoreModel.ParameterMode.Out;
            break;
          }
          default : {
            ((CodeModel.SymbolDefinition)(Symbol)).IsLocked = false;
            ((CodeModel.SymbolDefinition)(Symbol)).Modifier = CoreModel.ParameterMode.Var;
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
        if (value == null) {
          throw new System.ArgumentNullException("value");
        }
        ((CodeModel.SymbolDefinition)(Symbol)).Initialize(value, CoreModel.Helpers.ToUpperFast(value));
      }
    }
    
    public new BranoMex.Prirara.Cirrus.IType Type {
      get {
        return base.Type;
      }
      set {
        if (value == null) {
          throw new System.ArgumentNullException("type");
        }
        ((CodeModel.SymbolDefinition)(Symbol)).Type = CompilerHost.UnwrapType(value);
      }
    }
    
    #region BranoMex.Prirara.Cirrus.IParameter Members
    
    /// <summary>
    /// Fixed as Parameter and not read from the symbol.
    /// </summary>
    public new BranoMex.Prirara.Cirrus.ElementKind ElementKind {
      get {
        return BranoMex.Prirara.Cirrus.ElementKind.Parameter;
      }
    }
    
    public new int EndCol {
      get {
        return ((CodeModel.SymbolDefinition)(Symbol)).Position.EndColumn;
      }
    }
    
    /// <summary>
    /// Reads EndLine from the symbol's current Position, so edits to the symbol show up here
    /// immediately.
    /// </summary>
    public new int EndRow {
      get {
        return ((CodeModel.SymbolDefinition)(Symbol)).Position.EndLine;
      }
    }
    
    public new string File {
      get {
        return ((CodeModel.SymbolDefinition)(Symbol)).Position.File;
      }
    }
    
    public new int StartCol {
      get {
        return ((CodeModel.SymbolDefinition)(Symbol)).Position.StartColumn;
      }
    }
    
    public new int StartRow {
      get {
        return ((CodeModel.SymbolDefinition)(Symbol)).Position.StartRow;
      }
    }
    #endregion
  }
}
