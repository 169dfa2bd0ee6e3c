/*
 * Renders an OCL syntax tree node as text, recursing into binary operations and printing integer
 * literals by value.
 */
using System;
using System.Linq;
using Eco.Ocl.Impl;

namespace BoldOclParserCoreBackend.Units
{
    // Das sind nur ein paar Beispielfunktionen, um abzuleiten, wie man mit Knoten im 
    // Syntaxbaum umgehen kann. 
    public class BoldOclParserCoreBackend
    {
        public static string PrintExpr(OclNode node)
        {
            string res = "";
            if (node is OclOperation)
            {
                OclOperation oper = (OclOperation)node;
                // Only two-argument operations print infix in parentheses, e.g. operation + over
                // literals 1 and 2 gives (1+2); other arities give [op: name] without their
                // arguments.
                if (oper.Args.Count() == 2)
                {
                    res = res + '(';
                    res = res + PrintExpr(oper.Args[0]);
                    res = res + oper.OperationName; // nur oberflächlich
                    res = res + PrintExpr(oper.Args[1]);
                    res = res + ')';
                }
                else
                {
                    res = "[op: " + oper.OperationName + ']';
                }
            }
            else if (node is TBoldOclIntLiteral)
            {
                res = ((TBoldOclIntLiteral)node).IntValue.ToString();
            }
            else
            {
                // Every other node type prints as X.
                res = "X";
            }
            return res;
        }
    }
}
