/*
 * Defines plain data holders for annotation-related values in the code-completion model, with no
 * logic beyond field storage. Three classes derive from CoreModel.ExpressionNode and differ to
 * consumers only by the ValueKind each override returns: AnnotationName, AnnotationValue or
 * ExpressionValue. The fourth wraps a parsed attribute node as a CodeItem. Every property is a
 * read-write pass-through to its field, so any value can be replaced after construction.
 */
using System;
using System.Runtime.InteropServices;

using BranoMex.Prirara.CodeModel;

namespace CodeCompletion {

  /// <summary>
  /// Value reference that names an annotation.
  /// </summary>
  [type: StructLayout(LayoutKind.Auto, CharSet = CharSet.Auto)]
  public class CodeAnnotationReference : CoreModel.ExpressionNode {
    private String fAnnotationName;

    public CodeAnnotationReference(String aAnnotationName)  {
      fAnnotationName = aAnnotationName;
    }

    public String AnnotationName {
      get {return fAnnotationName;}
      set {fAnnotationName = value;}
    }

    /// <summary>
    /// Consumers tell this node apart from the other expression nodes by this kind, not by its
    /// type.
    /// </summary>
    public override CoreModel.ValueKind ValueKind { get { return CoreModel.ValueKind.AnnotationName; }}
  }

  /// <summary>
  /// Holds a parsed attribute node as a CodeItem. The constructor takes nothing, so Data stays null
  /// until a caller assigns it.
  /// </summary>
  [type: StructLayout(LayoutKind.Auto, CharSet = CharSet.Auto)]
  public class CodeReferenceForAnnotationsArguments : CodeItem {
    private ParseTree.AttributeNode fData;

    public CodeReferenceForAnnotationsArguments() {
      ;
    }

    public ParseTree.AttributeNode Data {
      get {return fData;}
      set {fData = value;}
    }
  }

  /// <summary>
  /// Value of an annotation argument, together with the parse scope used to resolve it. Target,
  /// node name and type name stay unset until assigned.
  /// </summary>
  [type: StructLayout(LayoutKind.Auto, CharSet = CharSet.Auto)]
  public class CodeReferenceForAnnotationOfNodeValue : CoreModel.ExpressionNode {
    /// <summary>
    /// The argument object is held by reference, so later changes to its Name, Text or Value show
    /// through this node.
    /// </summary>
    private AnnotationArgument fAnnotationReference;
    private ParseTree.ParseNode fReferencesParseScope;
    private AnnotationTarget fTarget;
    private String fNodeNameOfAnnotatedNode;
    private String fTypeName;
    
    public CodeReferenceForAnnotationOfNodeValue(AnnotationArgument aAnnotationReference, ParseTree.ParseNode aReferencesParseScope)  {
      fAnnotationReference = aAnnotationReference;
      fReferencesParseScope = aReferencesParseScope;
    }

    /// <summary>
    /// AnnotationValue marks this node as carrying an argument's value, where
    /// CodeAnnotationReference reports only a name.
    /// </summary>
    public override CoreModel.ValueKind ValueKind { get { return CoreModel.ValueKind.AnnotationValue; }}

    public AnnotationArgument AnnotationReference {
      get {return fAnnotationReference;}
      set {fAnnotationReference = value;}
    }

    public ParseTree.ParseNode ReferencesParseScope {
      get {return fReferencesParseScope;}
      set {fReferencesParseScope = value;}
    }

    public AnnotationTarget Target {
      get {return fTarget;}
      set {fTarget = value;}
    }

    public String NodeNameOfAnnotatedNode {
      get {return fNodeNameOfAnnotatedNode;}
      set {fNodeNameOfAnnotatedNode = value;}
    }
    
    public String TypeName {
      get {return fTypeName;}
      set {fTypeName = value;}
    }
  }

  /// <summary>
  /// Value held as an expression. ResolvedType stays null until a caller assigns it and is never
  /// computed here.
  /// </summary>
  [type: StructLayout(LayoutKind.Auto, CharSet = CharSet.Auto)]
  public class ExpressionValueReference : CoreModel.ExpressionNode {
    private TypeReference fResolvedType;
    private CoreModel.ExpressionNode fExpression;

    public ExpressionValueReference(CoreModel.ExpressionNode aExpression) {
      fExpression = aExpression;
    }

    /// <summary>
    /// The wrapped Expression can be any ExpressionNode, including another node from this file.
    /// </summary>
    public override CoreModel.ValueKind ValueKind { get { return CoreModel.ValueKind.ExpressionValue; }}

    public TypeReference ResolvedType {
      get {return fResolvedType;}
      set {fResolvedType = value;}
    }

    public CoreModel.ExpressionNode Expression {
      get {return fExpression;}
      set {fExpression = value;}
    }
  }
}
