
/*
 * Declares the integer ids of the OCL lexer's expression modes and tokens, together with a lexer
 * class that adds nothing to its SSLex base beyond these constants. The constructor hands the
 * table and consumer it is given straight to the base, which does the scanning. Code that reads
 * tokens can then test their ids against these names instead of bare numbers.
 */
namespace Eco.Ocl.ParserCore
{
  /// <summary>
  /// Sealed, so these ids cannot be extended by deriving another class from this one.
  /// </summary>
  public sealed class BoldOclLexClass : SSLex
  {
    // ======== Generated code ! ========

    public const int BoldOclLexExprMain = 0;
    /// <summary>
    /// The two expression constants, 0 and 1, do not overlap any token id, since token ids start at
    /// 53.
    /// </summary>
    public const int BoldOclLexExprStringLiteral = 1;
    // ======== TOKENS ========
    public const int BoldOclLexTokenINTEGER = 53;
    /// <summary>
    /// Token ids run without gaps or repeats from 53 through 106, so each name maps to exactly one
    /// id.
    /// </summary>
    public const int BoldOclLexTokenFLOAT = 54;
    public const int BoldOclLexTokenNAME = 55;
    public const int BoldOclLexTokenENUMLITERAL = 56;

    public const int BoldOclLexTokenDATE = 57;
    public const int BoldOclLexTokenTIME = 58;
    public const int BoldOclLexTokenDATETIME = 59;

    public const int BoldOclLexTokenStringSt = 60;


    public const int BoldOclLexTokenLBrack = 61;
    public const int BoldOclLexTokenRBrack = 62;
    public const int BoldOclLexTokenLParen = 63;
    public const int BoldOclLexTokenRParen = 64;
    public const int BoldOclLexTokenLBrace = 65;
    public const int BoldOclLexTokenRBrace = 66;
    public const int BoldOclLexTokenGreater = 67;
    public const int BoldOclLexTokenLess = 68;
    public const int BoldOclLexTokenEqual = 69;
    public const int BoldOclLexTokenGTEqual = 70;
    public const int BoldOclLexTokenLTEqual = 71;
    public const int BoldOclLexTokenNEqual = 72;
    public const int BoldOclLexTokenPlus = 73;
    public const int BoldOclLexTokenMinus = 74;
    public const int BoldOclLexTokenMult = 75;
    public const int BoldOclLexTokenDiv = 76;
    public const int BoldOclLexTokenDot = 77;
    public const int BoldOclLexTokenArrow = 78;
    public const int BoldOclLexTokenComma = 79;
    public const int BoldOclLexTokenCommercialAt = 80;
    public const int BoldOclLexTokenIF = 81;
    public const int BoldOclLexTokenLET = 82;
    public const int BoldOclLexTokenIN = 83;
    public const int BoldOclLexTokenTHEN = 84;
    public const int BoldOclLexTokenELSE = 85;
    public const int BoldOclLexTokenENDIF = 86;
    public const int BoldOclLexTokenENUM = 87;
    public const int BoldOclLexTokenBAR = 88;
    public const int BoldOclLexTokenDOUBLECOLON = 89;
    public const int BoldOclLexTokenDOUBLEDOT = 90;
    public const int BoldOclLexTokenCOLON = 91;
    public const int BoldOclLexTokenASSIGN = 92;
    public const int BoldOclLexTokenSTMTSEPARATOR = 93;
    public const int BoldOclLexTokenBAG = 94;
    public const int BoldOclLexTokenSET = 95;
    public const int BoldOclLexTokenSEQUENCE = 96;
    public const int BoldOclLexTokenCOLLECTION = 97;
    public const int BoldOclLexTokenIntDIV = 98;
    public const int BoldOclLexTokenMOD = 99;
    public const int BoldOclLexTokenAND = 100;
    public const int BoldOclLexTokenOR = 101;
    public const int BoldOclLexTokenNOT = 102;
    public const int BoldOclLexTokenXOR = 103;
    public const int BoldOclLexTokenIMPLIES = 104;
    /// <summary>
    /// As public const fields, these values are copied into any assembly that uses them when that
    /// assembly is compiled, so changing a number means rebuilding those users as well.
    /// </summary>
    public const int BoldOclLexTokenString = 105;
    public const int BoldOclLexTokenStringEnd = 106;

    /// <summary>
    /// Adds no state; both arguments go unchanged to the SSLex base constructor.
    /// </summary>
    public BoldOclLexClass(SSLexTable q_table, SSLexConsumer q_consumer)
      : base(q_table, q_consumer)
    {
    }

  }
}
