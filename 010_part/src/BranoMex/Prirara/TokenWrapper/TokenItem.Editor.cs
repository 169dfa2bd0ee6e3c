namespace BranoMex.Prirara.TokenWrapper
{
  // The editor's (012's) names for a token's place: Line and Column are where it starts, Length
  // the length of its text.
  public partial class TokenItem
  {
    public int Line
    {
      get { return StartLine; }
    }

    public int Column
    {
      get { return StartColumn; }
    }

    public int Length
    {
      get { return Text == null ? 0 : Text.Length; }
    }
  }
}
