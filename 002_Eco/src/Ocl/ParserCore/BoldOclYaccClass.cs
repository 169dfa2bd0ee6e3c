using System;
using System.Collections.Generic;
using Eco.Ocl.Impl;

namespace Eco.Ocl.ParserCore {
	/// <summary>
	/// Parser of the expression language. It reads the scanner's tokens and has the backend build
	/// the syntax tree:
	/// <code>
	/// expression := unary (binop unary)*           binary operators by BoldOclYaccTable precedence
	/// unary      := ("not" | "-") unary | postfix
	/// postfix    := primary ("." name [qualifier] [arguments] | "->" name [iteration])*
	/// iteration  := "(" [name [":" type] "|"] [expression ("," expression)*] ")"
	/// primary    := literal | "(" expression ")" | name ("::" name)* [qualifier] [arguments]
	///             | "if" expression "then" expression "else" expression "endif"
	///             | "let" name [":" type] "=" expression "in" expression
	///             | ("Set" | "Bag" | "Sequence" | "Collection") "{" [expression ".." expression | list] "}"
	/// </code>
	/// </summary>
	public class BoldOclYaccClass : SSYacc {
		private sealed class SyntaxError : Exception {
			public readonly int Position;
			public SyntaxError(int position) { Position = position; }
		}

		private readonly OclParserCoreBackend m_backend;

		public BoldOclYaccClass(SSYaccTable q_table, SSLex q_lex, OclParserCoreBackend q_backend)
			: base(q_table, q_lex) {
			m_backend = q_backend;
		}

		public override bool parse() {
			try {
				if (peek() == null) {
					finalValue = null;
					return false;
				}
				OclStackElement result = Expression();
				if (peek() != null)
					throw new SyntaxError(position());
				finalValue = result;
				return false;
			} catch (SyntaxError e) {
				Errorposition = e.Position;
				finalValue = null;
				return true;
			}
		}

		private SSLexLexeme Expect(int token) {
			if (peekToken() != token)
				throw new SyntaxError(position());
			return read();
		}

		private bool Accept(int token) {
			if (peekToken() != token)
				return false;
			read();
			return true;
		}

		private OclStackElement Expression() {
			return Binary(1);
		}

		private OclStackElement Binary(int minPrecedence) {
			OclStackElement left = Unary();
			while (true) {
				int precedence = table().precedence(peekToken());
				if (precedence < minPrecedence || precedence < 0)
					return left;
				SSLexLexeme op = read();
				OclStackElement right = Binary(precedence + 1);
				left = m_backend.Make2Operation(table().operationName(op.token()), left, right, op.index());
			}
		}

		private OclStackElement Unary() {
			int offset = position();
			if (Accept(BoldOclLexClass.BoldOclLexTokenNOT))
				return m_backend.Make1Operation("not", Unary(), offset);
			if (Accept(BoldOclLexClass.BoldOclLexTokenMinus))
				return m_backend.MakeUnaryMinus("-", Unary(), offset);
			return Postfix(Primary());
		}

		private static OclStackElement Empty(int offset) {
			return new OclStackElement(offset);
		}

		private OclStackElement SingleName(SSLexLexeme name) {
			return m_backend.MakeList(m_backend.MakeName(new OclStackElement(name), name.index()), name.index());
		}

		private OclStackElement Postfix(OclStackElement context) {
			while (true) {
				int offset = position();
				if (Accept(BoldOclLexClass.BoldOclLexTokenDot)) {
					SSLexLexeme name = Expect(BoldOclLexClass.BoldOclLexTokenNAME);
					OclStackElement names = SingleName(name);
					OclStackElement qualifier = Qualifier();
					if (peekToken() == BoldOclLexClass.BoldOclLexTokenLParen) {
						OclStackElement args = m_backend.MakeFeatureCall(null, null, Arguments(), offset);
						context = m_backend.MakeOperation(context, names, Empty(offset), qualifier, args, name.index());
					} else {
						context = m_backend.MakeMember(context, names, Empty(offset), qualifier, name.index());
					}
				} else if (Accept(BoldOclLexClass.BoldOclLexTokenArrow)) {
					SSLexLexeme name = Expect(BoldOclLexClass.BoldOclLexTokenNAME);
					OclStackElement names = SingleName(name);
					OclStackElement args = null;
					if (peekToken() == BoldOclLexClass.BoldOclLexTokenLParen)
						args = Iteration();
					context = m_backend.MakeOperation(context, names, Empty(offset), Empty(offset), args, name.index());
				} else {
					return context;
				}
			}
		}

		/// <summary>"(" [loop variable "|"] arguments ")" after "->" name.</summary>
		private OclStackElement Iteration() {
			int offset = position();
			Expect(BoldOclLexClass.BoldOclLexTokenLParen);
			OclStackElement declaratorName = null;
			OclStackElement declaratorType = null;
			if (peekToken() == BoldOclLexClass.BoldOclLexTokenNAME
				&& (peekToken(1) == BoldOclLexClass.BoldOclLexTokenBAR || peekToken(1) == BoldOclLexClass.BoldOclLexTokenCOLON)) {
				declaratorName = new OclStackElement(read());
				if (Accept(BoldOclLexClass.BoldOclLexTokenCOLON))
					declaratorType = TypeSpecifier();
				Expect(BoldOclLexClass.BoldOclLexTokenBAR);
			}
			OclStackElement list = ExpressionList(BoldOclLexClass.BoldOclLexTokenRParen);
			Expect(BoldOclLexClass.BoldOclLexTokenRParen);
			return m_backend.MakeFeatureCall(declaratorName, declaratorType, list, offset);
		}

		/// <summary>A type name (with "::" parts) in a declaration.</summary>
		private OclStackElement TypeSpecifier() {
			int offset = position();
			return m_backend.MakeSimplePath(PathName(Expect(BoldOclLexClass.BoldOclLexTokenNAME)), offset);
		}

		/// <summary>"(" arguments ")"; the result's List holds the arguments.</summary>
		private OclStackElement Arguments() {
			Expect(BoldOclLexClass.BoldOclLexTokenLParen);
			OclStackElement list = ExpressionList(BoldOclLexClass.BoldOclLexTokenRParen);
			Expect(BoldOclLexClass.BoldOclLexTokenRParen);
			return list;
		}

		/// <summary>Optional "[" expressions "]" after a member name.</summary>
		private OclStackElement Qualifier() {
			int offset = position();
			if (!Accept(BoldOclLexClass.BoldOclLexTokenLBrack))
				return Empty(offset);
			OclStackElement list = ExpressionList(BoldOclLexClass.BoldOclLexTokenRBrack);
			Expect(BoldOclLexClass.BoldOclLexTokenRBrack);
			return list;
		}

		/// <summary>Comma-separated expressions up to (not including) the closing token.</summary>
		private OclStackElement ExpressionList(int closingToken) {
			if (peekToken() == closingToken)
				return m_backend.MakeEmptyList();
			int offset = position();
			OclStackElement list = m_backend.MakeList(Expression(), offset);
			while (Accept(BoldOclLexClass.BoldOclLexTokenComma))
				list.List.Add(Expression().Clone());
			return list;
		}

		/// <summary>name ("::" name)*; the result's List holds one element per part.</summary>
		private OclStackElement PathName(SSLexLexeme first) {
			OclStackElement names = SingleName(first);
			while (Accept(BoldOclLexClass.BoldOclLexTokenDOUBLECOLON)) {
				SSLexLexeme part = Expect(BoldOclLexClass.BoldOclLexTokenNAME);
				names.List.Add(m_backend.MakeName(new OclStackElement(part), part.index()));
			}
			return names;
		}

		private OclStackElement Primary() {
			int offset = position();
			int token = peekToken();
			switch (token) {
				case BoldOclLexClass.BoldOclLexTokenINTEGER:
					return m_backend.MakeLiteralInt(new OclStackElement(read()), offset);
				case BoldOclLexClass.BoldOclLexTokenFLOAT:
					return m_backend.MakeLiteralFloat(new OclStackElement(read()), offset);
				case BoldOclLexClass.BoldOclLexTokenDATE:
					return m_backend.MakeLiteralDate(new OclStackElement(read()), offset);
				case BoldOclLexClass.BoldOclLexTokenTIME:
					return m_backend.MakeLiteralTime(new OclStackElement(read()), offset);
				case BoldOclLexClass.BoldOclLexTokenDATETIME:
					return m_backend.MakeLiteralDateTime(new OclStackElement(read()), offset);
				case BoldOclLexClass.BoldOclLexTokenENUMLITERAL:
					return m_backend.MakeLiteralName(new OclStackElement(read()), offset);
				case BoldOclLexClass.BoldOclLexTokenStringSt: {
					read();
					OclStackElement body = null;
					if (peekToken() == BoldOclLexClass.BoldOclLexTokenString)
						body = new OclStackElement(read());
					Expect(BoldOclLexClass.BoldOclLexTokenStringEnd);
					return m_backend.MakeLiteralString(body, offset);
				}
				case BoldOclLexClass.BoldOclLexTokenLParen: {
					read();
					OclStackElement inner = Expression();
					Expect(BoldOclLexClass.BoldOclLexTokenRParen);
					return m_backend.ForceParenthesis(inner);
				}
				case BoldOclLexClass.BoldOclLexTokenIF: {
					read();
					OclStackElement condition = Expression();
					Expect(BoldOclLexClass.BoldOclLexTokenTHEN);
					OclStackElement whenTrue = Expression();
					Expect(BoldOclLexClass.BoldOclLexTokenELSE);
					OclStackElement whenFalse = Expression();
					Expect(BoldOclLexClass.BoldOclLexTokenENDIF);
					return m_backend.Make3Operation("if", condition, whenTrue, whenFalse, offset);
				}
				case BoldOclLexClass.BoldOclLexTokenLET: {
					read();
					SSLexLexeme name = Expect(BoldOclLexClass.BoldOclLexTokenNAME);
					OclStackElement variable = m_backend.MakeName(new OclStackElement(name), name.index());
					if (Accept(BoldOclLexClass.BoldOclLexTokenCOLON))
						TypeSpecifier();
					Expect(BoldOclLexClass.BoldOclLexTokenEqual);
					OclStackElement value = Expression();
					Expect(BoldOclLexClass.BoldOclLexTokenIN);
					OclStackElement body = Expression();
					return m_backend.MakeLet(variable, value, body, offset);
				}
				case BoldOclLexClass.BoldOclLexTokenSET:
				case BoldOclLexClass.BoldOclLexTokenBAG:
				case BoldOclLexClass.BoldOclLexTokenSEQUENCE:
				case BoldOclLexClass.BoldOclLexTokenCOLLECTION:
					return CollectionLiteral();
				case BoldOclLexClass.BoldOclLexTokenNAME: {
					SSLexLexeme first = read();
					OclStackElement names = PathName(first);
					OclStackElement qualifier = Qualifier();
					if (peekToken() == BoldOclLexClass.BoldOclLexTokenLParen) {
						OclStackElement args = m_backend.MakeFeatureCall(null, null, Arguments(), offset);
						return m_backend.MakeOperation(null, names, Empty(offset), qualifier, args, offset);
					}
					return m_backend.MakeMember(null, names, Empty(offset), qualifier, offset);
				}
				default:
					throw new SyntaxError(offset);
			}
		}

		private OclStackElement CollectionLiteral() {
			int offset = position();
			SSLexLexeme kindToken = read();
			CollectionKind kind = kindToken.token() == BoldOclLexClass.BoldOclLexTokenSET ? CollectionKind.Set
				: kindToken.token() == BoldOclLexClass.BoldOclLexTokenBAG ? CollectionKind.Bag
				: CollectionKind.Sequence;
			OclStackElement collection = m_backend.MakeCollectionKind(kind, offset);
			Expect(BoldOclLexClass.BoldOclLexTokenLBrace);
			OclStackElement contents;
			if (peekToken() == BoldOclLexClass.BoldOclLexTokenRBrace) {
				contents = m_backend.MakeEmptyList();
			} else {
				int first = position();
				OclStackElement start = Expression();
				if (Accept(BoldOclLexClass.BoldOclLexTokenDOUBLEDOT)) {
					contents = m_backend.MakeRange(start, Expression(), first);
				} else {
					contents = m_backend.MakeList(start, first);
					while (Accept(BoldOclLexClass.BoldOclLexTokenComma))
						contents.List.Add(Expression().Clone());
				}
			}
			Expect(BoldOclLexClass.BoldOclLexTokenRBrace);
			return m_backend.MakeLiteralCollection(collection, contents, offset);
		}
	}
}
