namespace CoreModel
{
  using System;
  using System.ComponentModel;

  // The code model's symbol contracts that only the code model (009) names. Each holds the members
  // its implementing elements share; the compiler's own symbol model in this namespace lives in 010.

  /// <summary>
  /// What the code model's parameter elements tell beyond the compiler's parameter
  /// (ParameterSymbol, which the first commit's code names IParameter: every element is one).
  /// </summary>
  public interface IParameterElement
  {
    object Tag { get; }
    ParameterModifier Modifier { get; }
    string UpperName { get; }
    int NameHash { get; }
  }

  /// <summary>
  /// Where a member's value sits in its owner's storage. The code model's elements hand out an
  /// empty one (GetMemberSlot); the compiler fills its own.
  /// </summary>
  public struct SlotInfo
  {
  }

  /// <summary>
  /// What an element tells about one of its signatures (GetSignatureInfo); the code model's
  /// source methods hand out an empty one.
  /// </summary>
  public struct SignatureInfo
  {
  }

  /// <summary>An event of a type (EventSymbol): its owner and the delegate type it carries.</summary>
  public interface IEventSymbol
  {
    TypeReference DeclaringType { get; }
    TypeReference MemberType { get; }
  }
}
