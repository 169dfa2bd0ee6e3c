using System.CodeDom;

namespace BranoMex.Prirara.CMCD
{
  /// <summary>
  /// A statement the designer's code reader cannot turn into CodeDom (CodeDomHelpers throws it
  /// for a type reference it cannot read), with no source position to point at.
  /// </summary>
  public class BadStatementException2 : DesignTime.NodeSerializerException
  {
    public BadStatementException2(string aMessage)
      : base(aMessage, (CodeLinePragma)null)
    {
    }
  }
}
