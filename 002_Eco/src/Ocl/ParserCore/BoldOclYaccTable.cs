namespace Eco.Ocl.ParserCore {
	/// <summary>
	/// The binary operators of the expression language, loosest first: statement sequence (;),
	/// assignment (:=), implies, or/xor, and, equality, comparison, addition, multiplication.
	/// </summary>
	public class BoldOclYaccTable : SSYaccTable {
		public BoldOclYaccTable() {
			addBinaryOperator(BoldOclLexClass.BoldOclLexTokenSTMTSEPARATOR, 1, ";");
			addBinaryOperator(BoldOclLexClass.BoldOclLexTokenASSIGN, 2, ":=");
			addBinaryOperator(BoldOclLexClass.BoldOclLexTokenIMPLIES, 3, "implies");
			addBinaryOperator(BoldOclLexClass.BoldOclLexTokenOR, 4, "or");
			addBinaryOperator(BoldOclLexClass.BoldOclLexTokenXOR, 4, "xor");
			addBinaryOperator(BoldOclLexClass.BoldOclLexTokenAND, 5, "and");
			addBinaryOperator(BoldOclLexClass.BoldOclLexTokenEqual, 6, "=");
			addBinaryOperator(BoldOclLexClass.BoldOclLexTokenNEqual, 6, "<>");
			addBinaryOperator(BoldOclLexClass.BoldOclLexTokenLess, 7, "<");
			addBinaryOperator(BoldOclLexClass.BoldOclLexTokenGreater, 7, ">");
			addBinaryOperator(BoldOclLexClass.BoldOclLexTokenLTEqual, 7, "<=");
			addBinaryOperator(BoldOclLexClass.BoldOclLexTokenGTEqual, 7, ">=");
			addBinaryOperator(BoldOclLexClass.BoldOclLexTokenPlus, 8, "+");
			addBinaryOperator(BoldOclLexClass.BoldOclLexTokenMinus, 8, "-");
			addBinaryOperator(BoldOclLexClass.BoldOclLexTokenMult, 9, "*");
			addBinaryOperator(BoldOclLexClass.BoldOclLexTokenDiv, 9, "/");
			addBinaryOperator(BoldOclLexClass.BoldOclLexTokenIntDIV, 9, "div");
			addBinaryOperator(BoldOclLexClass.BoldOclLexTokenMOD, 9, "mod");
		}
	}
}
