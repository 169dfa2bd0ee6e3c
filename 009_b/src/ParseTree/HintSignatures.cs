namespace ParseTree
{
  using System.Collections.Generic;

  // The signatures a parameter hint shows (SymbolContext.Signatures): the provider builds one for
  // each overload of a call and for each form of a built-in routine.

  /// <summary>
  /// One signature of a hint: the caption (the routine's name, qualified by its type), the result
  /// text (" : Type", empty for a procedure), the hint text and the parameters; GenericParameters
  /// lists a generic method's type parameters with their hints.
  /// </summary>
  public class MethodSignature
  {
    public MethodSignature(string caption, string resultText, string hint, ParameterSignature[] parameters)
    {
      Caption = caption;
      ResultText = resultText;
      Hint = hint;
      Parameters = parameters ?? new ParameterSignature[0];
    }

    public string Caption { get; private set; }
    public string ResultText { get; private set; }
    public string Hint { get; private set; }
    public ParameterSignature[] Parameters { get; private set; }
    public List<GenericParameterSignature> GenericParameters { get; set; }
  }

  /// <summary>One parameter of a hint's signature: its name, its declaration text ("name: Type := default") and its hint.</summary>
  public class ParameterSignature
  {
    public ParameterSignature(string name, string text, string hint)
    {
      Name = name;
      Text = text;
      Hint = hint;
    }

    public string Name { get; private set; }
    public string Text { get; private set; }
    public string Hint { get; private set; }
  }

  /// <summary>A generic method's type parameter as a hint lists it: its name and hint.</summary>
  public class GenericParameterSignature
  {
    public GenericParameterSignature(string name, string hint)
    {
      Name = name;
      Hint = hint;
    }

    public string Name { get; private set; }
    public string Hint { get; private set; }
  }
}
