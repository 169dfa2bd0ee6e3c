/*
 * Static helpers that turn parse-tree pieces into CodeDom objects for the design-time serializer.
 * Literal nodes become primitive expressions, using the narrowest integer type that fits, and
 * string nodes become string primitives. A chain of field, property and variable references is
 * folded back into a dotted type name. Input that doesn't fit raises a NodeSerializerException,
 * which quotes the node through Shorten.
 */
using System;
using System.CodeDom;
using System.Globalization;
using ParseTree;
using BranoMex.Prirara.CMCD;
using BranoMex.Prirara.Compiler.Properties;
using TokenKind = Tokens.TokenKind;

namespace DesignTime
{
  public sealed class CodeDomHelpers
  {
    /// <summary>
    /// The constructor is private, so the class can't be created from outside and only its static
    /// members are used.
    /// </summary>
    private CodeDomHelpers()
    {
    }

    /// <summary>
    /// A designer flag kept in a CodeDom object's UserData (such as "Prirara_FromSecondaryFile"):
    /// false when it is not there, else its value as a boolean (the designer stores 1).
    /// </summary>
    internal static bool ToBoolean(object aValue)
    {
      return aValue != null && Convert.ToBoolean(aValue, CultureInfo.InvariantCulture);
    }

    /// <summary>
    /// Text longer than 30 characters is cut to its first 27 plus "...", so the result never
    /// exceeds 30; for example, a 40-character node text becomes 27 characters and an ellipsis.
    /// </summary>
    internal static string Shorten(string aText)
    {
      if (aText.Length > 30)
        return String.Concat(aText.Substring(0, 27), "...");

      return aText;
    }

    /// <summary>
    /// Picks the value from the token kind. Only nil, true, false, integer, hex and float literals
    /// are accepted; any other kind throws with the node's text.
    /// </summary>
    internal static CodePrimitiveExpression CreatePrimitive(ParseTree.LiteralNode aNode)
    {
      CodePrimitiveExpression lResult;
      long lValue;

      switch (aNode.Token.Kind)
      {
        case TokenKind.KeywordNil:
          lResult = new CodePrimitiveExpression(null);
          break;

        case TokenKind.KeywordFalse:
          lResult = new CodePrimitiveExpression(false);
          break;

        case TokenKind.KeywordTrue:
          lResult = new CodePrimitiveExpression(true);
          break;

        case TokenKind.IntegerLiteral:
          // Parsed as 64-bit, then narrowed to int when it fits. For example, 100 becomes an
          // Int32, while 3000000000 is above Int32.MaxValue and stays an Int64.
          lValue = Int64.Parse(aNode.Value, NumberFormatInfo.InvariantInfo);

          if (lValue < Int32.MinValue || lValue > Int32.MaxValue)
            lResult = new CodePrimitiveExpression(lValue);
          else
            lResult = new CodePrimitiveExpression((int)lValue);
          break;

        case TokenKind.HexLiteral:
          // Substring(1) drops the first character before the hex digits. For example, the digits
          // "FF" give 255, an int, while "FFFFFFFF" give 4294967295, which stays a long.
          lValue = Int64.Parse(aNode.Value.Substring(1), NumberStyles.AllowHexSpecifier);

          if (lValue < Int32.MinValue || lValue > Int32.MaxValue)
            lResult = new CodePrimitiveExpression(lValue);
          else
            lResult = new CodePrimitiveExpression((int)lValue);
          break;

        case TokenKind.FloatLiteral:
          // The invariant culture makes '.' the decimal separator whatever the machine's culture
          // is.
          lResult = new CodePrimitiveExpression(Double.Parse(aNode.Value, CultureInfo.InvariantCulture));
          break;

        default:
          throw new NodeSerializerException(Resources.FormatInvalidConstant(aNode.Value), aNode);
      }

      return lResult;
    }

    internal static CodePrimitiveExpression CreateStringPrimitive(StringNode aNode)
    {
      // When the token is a StringLiteralToken built by TokenList, ToString returns its joined,
      // unquoted Value rather than the source text.
      if (aNode.Token.Kind == TokenKind.StringLiteral)
        return new CodePrimitiveExpression(aNode.Token.ToString());

      throw new NodeSerializerException(Resources.StringConstantExpected, aNode);
    }

    /// <summary>
    /// Walks from the rightmost member back toward its root, putting each name in front of those
    /// already gathered. A variable reference supplies the first segment and ends the walk, and a
    /// type reference expression returns its Type at once. For example, property B on field A on
    /// variable N gives "N.A.B". Any other expression kind throws.
    /// </summary>
    internal static CodeTypeReference GetTypeReference(CodeExpression aExpression)
    {
      string lName = null;

      while (aExpression != null)
      {
        if (aExpression is CodeTypeReferenceExpression)
          return ((CodeTypeReferenceExpression)aExpression).Type;

        if (aExpression is CodeFieldReferenceExpression)
        {
          var lField = (CodeFieldReferenceExpression)aExpression;

          lName = lName != null ? String.Concat(lField.FieldName, ".", lName) : lField.FieldName;
          aExpression = lField.TargetObject;
        }
        else if (aExpression is CodePropertyReferenceExpression)
        {
          var lProperty = (CodePropertyReferenceExpression)aExpression;

          lName = lName != null ? String.Concat(lProperty.PropertyName, ".", lName) : lProperty.PropertyName;
          aExpression = lProperty.TargetObject;
        }
        else if (aExpression is CodeVariableReferenceExpression)
        {
          var lVariable = (CodeVariableReferenceExpression)aExpression;

          lName = lName != null ? String.Concat(lVariable.VariableName, ".", lName) : lVariable.VariableName;
          aExpression = null;
        }
        else
          throw new BadStatementException2(Resources.InvalidTypeReference);
      }

      return new CodeTypeReference(lName);
    }
  }
}
