using System;
using CoreModel;
using Compiler;
using Metadata;

namespace FrontEnd
{
  /// <summary>
  /// Defines a specialized <see cref="CompilerMessage"/> for hints.
  /// </summary>
  public class HintMessage : CompilerMessage
  {
    private SignatureFlags fKind;

    /// <summary>
    /// Returns type of message.
    /// </summary>
    /// <value>Always <see cref="MessageKind.Hint"/>.</value>
    public override MessageKind MessageType
    {
      get
      {
        return MessageKind.Hint;
      }
    }

    /// <summary>
    /// Checks if this message is an error.
    /// </summary>
    /// <returns>
    /// Returns <see langword="false"/> since it is not an error.
    /// </returns>
    public override Boolean IsError()
    {
      return false;
    }

    /// <summary>
    /// Constructs a new instance of the <see cref="HintMessage"/> class.
    /// </summary>
    public HintMessage()
    {
    }

    /// <summary>
    /// Returns a unique message code.
    /// </summary>
    /// <returns>
    /// "ASPH" for aspect hints, otherwise "PH" followed by the hint number.
    /// </returns>
    public override String Code()
    {
      // Aspect hints share one fixed code; every other hint uses its numeric kind, for example
      // "PH" followed by "81".
      if (fKind == SignatureFlags.AspectHint)
        return "ASPH";

      return "PH" + ((Int32)fKind).ToString();
    }

    /// <summary>
    /// Returns the name of the message category.
    /// </summary>
    public override String ErrorType()
    {
      return BranoMex.Prirara.Compiler.Properties.Resources.StringHint;
    }

    /// <summary>
    /// Returns a human-comprehensible message on what went wrong.
    /// </summary>
    public override String ShortMessageToString()
    {
      String[] lPars;

      // lPars stays null when there is no text, so the formatted cases below need text with at
      // least as many '|'-separated parts as they index.
      if (this.Text != null)
        lPars = this.text.Split('|');
      else
        lPars = null;

      switch (fKind)
      {
        case SignatureFlags.DidYouMeanAssignmentInsteadOfEqual:
          return BranoMex.Prirara.Compiler.Properties.Resources.EhDidYouMeanAssignmentInsteadOfEqual;

        case SignatureFlags.PropertyIsAnIndexer:
          return BranoMex.Prirara.Compiler.Properties.Resources.EhPropertyIsAnIndexer;

        case SignatureFlags.Hint083:
          return BranoMex.Prirara.Compiler.Properties.Resources.FormatFourArgMessage083(lPars[0], lPars[1], lPars[2], lPars[3]);

        case SignatureFlags.Hint081:
          return BranoMex.Prirara.Compiler.Properties.Resources.FormatTwoArgMessage081(lPars[0], lPars[1]);

        case SignatureFlags.Hint082:
          return BranoMex.Prirara.Compiler.Properties.Resources.FormatTwoArgMessage082(lPars[0], lPars[1]);

        case SignatureFlags.ValueWillNeverBeEvaluated:
          return BranoMex.Prirara.Compiler.Properties.Resources.EhValueWillNeverBeEvaluated;

        case SignatureFlags.AspectHint:
          // Aspect hints show their raw text without formatting.
          return this.text;

        case SignatureFlags.ValueAssignedToItself:
          return BranoMex.Prirara.Compiler.Properties.Resources.EhValueAssignedToItself;

        default:
          return BranoMex.Prirara.Compiler.Properties.Resources.EchUnknownHint;
      }
    }

    /// <summary>
    /// Specifies the hint id.
    /// </summary>
    public SignatureFlags Kind
    {
      get
      {
        return fKind;
      }

      set
      {
        fKind = value;
      }
    }

    /// <summary>
    /// Assigns a <see cref="CompilerMessage"/> and copies its hint id.
    /// </summary>
    /// <param name="newMessage"><see cref="CompilerMessage"/> to assign</param>
    public override void Assign(CompilerMessage newMessage)
    {
      // The cast throws if the source is not a HintMessage.
      base.Assign(newMessage);
      this.fKind = ((HintMessage)newMessage).Kind;
    }

    /// <summary>
    /// Creates a copy of this message.
    /// </summary>
    public override CompilerMessage Clone()
    {
      CompilerMessage r = new HintMessage();
      r.Assign(this);
      return r;
    }
  }
}
