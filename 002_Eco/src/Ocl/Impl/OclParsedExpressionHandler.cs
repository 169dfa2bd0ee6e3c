/*
 * Turns OCL expression text into semantically checked OclEntry trees and caches them by normalized
 * text. GetEntry normalizes the text with FixExpression and reuses a cached entry when CanUseEntry
 * allows. Otherwise it parses the text with the lexer and parser tables and runs the semantics
 * visitor with 'self' bound in the environment. Cached entries are marked in use while handed out,
 * and DoneWithEntry makes them reusable again. The scanner and parser tables are static, shared by
 * all instances, created lazily and dropped after a parse failure.
 */
namespace Eco.Ocl.Impl
{
using System;
using System.Linq;
using System.Collections.Generic;
using Eco.FrameworkImpl.Ocl;
using Eco.UmlRt;
using Eco.Ocl.ParserCore;

public class OclParsedExpressionHandler
{
	private readonly OclSymbolDictionary m_SymbolTable;
	private readonly OclSupport m_Help;
	private readonly Dictionary<string,OclEntry> m_OclDictionary = new Dictionary<string,OclEntry>();

	public OclParsedExpressionHandler(OclSymbolDictionary symbolTable, OclSupport operationSupport)
	{
		m_SymbolTable = symbolTable;
		m_Help = operationSupport;
	}

	/// <summary>
	/// Rescans the original text to build a parse error message. The first character outside quotes
	/// that is not in the allowed set is reported first, then unbalanced parentheses, then an
	/// unterminated quote, and otherwise the parser's own position. For example "a(b" ends at depth
	/// 1, so the last '(' at index 1 is reported as position 0.
	/// </summary>
	private string getError(string expression, int errorPosition)
	{
		bool quote = false;
		int quotePos = 0;
		int parendeps = 0, parenDepsPos = 0;
		for (int i = 0; i < expression.Length; i++)
		{
			char ch = expression[i];
			switch (ch)
			{
				case '(':
					if (!quote)
					{
						parendeps++;
						parenDepsPos = i;
					}
					break;
				case ')':
					if (!quote)
						parendeps--;
					break;
				case '\'':
					quotePos = i;
					quote = !quote;
					break;
				default:
					break;
			}
			if (!quote && (" \t\n\r0123456789abcdefghijklmnopqrstuvwxyzABCDEFGHIJKLMNOPQRSTUVWXYZ_[]{}()+-*/=><,.@|';:#«»".IndexOf(ch) == -1))
			{
				return String.Format("{0}:Expression contains an invalid character", (i - 1));
			}
		}
		if (parendeps != 0)
			return String.Format("{0}:Parenthesis are not in balance", (parenDepsPos - 1));
		if (quote)
			return String.Format("{0}:Unterminated string in expression", (quotePos - 1));
		else
			return String.Format("{0} Syntax error", String.Format("{0}:", errorPosition));
	}


	/// <summary>
	/// Decides if the entry can be used.
	/// </summary>
	private bool CanUseEntry(OclEntry entry, IClassifier context)
	{
		if (entry.OclNode != null && entry.OclNode.IsConstant)
		{
			// Returnera det tolkade uttrycket för en konstant oavsett vilken context.
			return true;
		}
		else if (entry.IsInUse)
		{
			// Redan i bruk, retunera ny instans.
			return false;
		}
		else if (entry.Context == null)
		{
			// Inget specifik context, returnera ny instans om vi har context.
			return (context == null);
		}
		else
		{
			// Returnera bara om contexten är samma eller subtype till aktuell entry.
			return (context != null && context.ConformsTo(entry.Context));
		}
	}

	/// <summary>
	/// A cached entry that exists but cannot be reused turns storing off, because Dictionary.Add
	/// would throw on the duplicate key. The fresh entry is then not owned by the dictionary, so
	/// DoneWithEntry leaves it alone. Returns null for text that parses to nothing.
	/// </summary>
	public OclEntry GetEntry(string expression, IClassifier context, bool storeInDictionary, OclEnvironment oclEnvironment, bool isPsEvaluation)
	{
		string expr = FixExpression(expression);
		OclEntry result;

		if (m_OclDictionary.TryGetValue(expr, out result))
		{
			if (CanUseEntry(result, context))
			{
				result.IsInUse = true;
				return result;
			}
			storeInDictionary = false;
		}

		result = SemanticCheck(expr, expression, context, oclEnvironment, isPsEvaluation);
		if ((result != null) && storeInDictionary)
		{
			result.IsInUse = true;
			m_OclDictionary.Add(expr, result);
			result.OwnedByDictionary = true;
		}
		return result;
	}

	public void DoneWithEntry(OclEntry entry)
	{
		// Only dictionary-owned entries are cleared and released for reuse by GetEntry.
		if ((entry != null) && entry.OwnedByDictionary)
		{
			entry.ClearReferencedValues();
			entry.IsInUse = false;
		}
	}

	/// <summary>
	/// Replaces entry.OclNode with the traversed tree. OCL errors pass through unchanged, and any
	/// other exception is wrapped as an abort at position -1.
	/// </summary>
	public void SemanticCheck(OclEntry entry, OclEnvironment oclEnvironment, bool isPsEvaluation)
	{
		TBoldOclSemanticsVisitor sc = new TBoldOclSemanticsVisitor(m_Help, m_SymbolTable, oclEnvironment, isPsEvaluation);

		try
		{
			entry.OclNode = sc.Traverse(entry.OclNode);
			if (entry.OclNode.IsTypeNode)
				throw new EBoldOCLError("0: The expression returns a type and not a value, this is not allowed");
		}
		catch (EBoldOCLAbort)
		{
			throw;
		}
		catch (EBoldOCLError)
		{
			throw;
		}
		catch (Exception e)
		{
			throw new EBoldOCLAbort(String.Format("{0}: {1}", -1, e), e);
		}
	}

	// returns null when expression is exclusively comprised of whitespace
	public OclEntry SemanticCheck(string fixedExpression, string originalExpression, IClassifier context, OclEnvironment oclEnvironment, bool isPsEvaluation)
	{
		OclEntry result = null;

		try
		{
			result = SyntacticParse(fixedExpression, originalExpression, context);

			if (result == null)
				return null;

			// The environment size before self is pushed, compared in finally to check that the
			// push and pop stayed balanced.
			int scope = oclEnvironment.Count;
			result.Setup(context);
			oclEnvironment.PushBinding(result.SelfVar);
			try
			{
				SemanticCheck(result, oclEnvironment, isPsEvaluation);
			}
			catch
			{
				result = null;
				throw;
			}
			finally
			{
				// pop the binding for 'self'
				oclEnvironment.popBinding();
				// check so that pop naturally worked
				if (scope != oclEnvironment.Count)
					throw new EBoldOCLInternalError(String.Format("{0}:Started with {1} vars, ended up with {2}...", 0, scope, oclEnvironment.Count));
			}
		}
		catch (EBoldOCLAbort e)
		{
			// Attaches the caller's original, unnormalized text to the error.
			e.OCL = originalExpression;
			e.FixError();
			throw;
		}
		catch (EBoldOCLError e)
		{
			e.OCL = originalExpression;
			e.FixError();
			throw;
		}

		return result;
	}


	private OclEntry SyntacticParse(string fixedExpression, string originalExpression, IClassifier context)
	{
		SSLexConsumer cnsmr = new SSLexStringConsumer(fixedExpression);
		SSLex lx = new BoldOclLexClass(OclScannerTable(), cnsmr);
		BoldOclYaccClass yc = new BoldOclYaccClass(OclParserTable(), lx, new OclParserCoreBackend(m_Help.Model));
		try
		{
			// A true return from parse means failure, reported with getError's message for the
			// original text.
			if (yc.parse())
			{
				//clear the tables (may have internal dup fields)
				m_OclParserTable = null;
				m_OclScannerTable = null;
				throw new EBoldOCLAbort(getError(originalExpression, yc.Errorposition));
			}
			if (yc.finalValue != null)
				return new OclEntry(originalExpression, ((OclStackElement)yc.finalValue).Node);
			else
				return null; // all whitespace or comment
		}
		catch (EBoldOCLAbort e)
		{
			e.OCL = originalExpression;
			e.FixError();
			throw;
		}
		catch (EBoldOCLError e)
		{
			e.OCL = originalExpression;
			e.FixError();
			throw;
		}
		catch (Exception e)
		{
			//clear the tables (may have internal dup fields)
			m_OclParserTable = null;
			m_OclScannerTable = null;
			throw new EBoldOCLAbort(String.Format("{0}:" + e.ToString(), yc.Errorposition), e);
		}
	}

	/// <summary>
	/// Set back to null after parse failures, so the next call to the accessors below builds fresh
	/// tables.
	/// </summary>
	private static SSLexTable m_OclScannerTable = null;
	private static SSYaccTable m_OclParserTable = null;
	public static SSLexTable OclScannerTable()
	{
		if (m_OclScannerTable == null)
			m_OclScannerTable = new BoldOclLexTable();
		return m_OclScannerTable;
	}
	public static SSYaccTable OclParserTable()
	{
		if (m_OclParserTable == null)
			m_OclParserTable = new BoldOclYaccTable();
		return m_OclParserTable;
	}


	private string FixExpression(string expression)
	{
		System.Text.StringBuilder Result = new System.Text.StringBuilder();
		bool quote = false;
		int eLen = expression.Length;
		for (int i = 0; i < eLen; i++)
		{
			char ch = expression[i];

			switch (ch)
			{
				// Quote handling
				case '\'':
					quote = !quote;
					Result.Append(ch);
					break;

				// conditional expression delimiter (»- and -«) handling
				case '«':
				case '»':
				if (!quote)
					throw EBoldOCLAbort.CreateFmt("{0} Expression not complete", String.Format("{0}:", i - 1));
				Result.Append(ch);
				break;

				case '\n':
				case '\u000E':
				case '\f':
				case '\t':
				Result.Append(' ');
				break;

				default:
				Result.Append(ch);
				break;
			}
		}
		return Result.ToString();
	}
}
}
