using System;
using System.Collections.Generic;
using System.Text;
using System.Globalization;
using Eco.UmlRt;
using Eco.FrameworkImpl.Ocl;
using Eco.Support;
using Eco.Ocl;
using Eco.Ocl.ParserCore;


namespace Eco.Ocl.Impl
{
	/// <summary>
	/// Consumer for reduced grammar components.
	/// Used in the Bison actions to create whatever objects the consumer wants
	/// during parsing.
	/// Builds an OCL node-tree from Bison-actions.
	/// </summary>
	public class OclParserCoreBackend
	{

		private int fRotations = 0;
		private IEcoTypeSystem fTypeSystem = null;

		public OclParserCoreBackend(IEcoTypeSystem TypeSystem)
		{
			this.fTypeSystem = TypeSystem;
		}

		public OclStackElement Make1Operation(string OpName, 
			OclStackElement arg1, int Offs)
		{
			OclStackElement result = new OclStackElement(arg1.Offset);
			OclOperation comp = new OclOperation();
			comp.Position = Offs;
			comp.Args.Add(arg1.Node);
			comp.OperationName = OpName;
			result.Node = comp;

			return result;
		}


		public OclStackElement ForceParenthesis(OclStackElement arg)
		{
			if (arg.Node is OclOperation)
			{
				(arg.Node as OclOperation).ForceParenthesis = true;
			}

			return arg;
		}

		public OclOperation Balance_GetChild(OclOperation Root, int i)
		{
			OclOperation result = null;
			if ((Root.Args[i] as OclNode) is OclOperation)
			{
				OclOperation args = (OclOperation)(Root.Args[i]);
				if ((args.OperationName == Root.OperationName)
					&& (args.Args.Count() == 2)
					&& (!args.ForceParenthesis))
				{
					result = args;
				}
			}
			return result;
		}
		
		private string Copy(char[] chars, int index, int length)
		{
#if COMPACTFRAMEWORK
			string temp = new String(chars);
			return temp.Substring(index, length);
#else
			return new string(chars, index, length);
#endif
		}

		/// <summary>
		/// Make the tree more balanced, by rotating the nodes, if the tree is unbalanced.
		/// </summary>
		/// <param name="Root">root of the operation a bin-tree (takes 2 args+initialized supported operation)</param>
		/// <returns>balanced node-tree</returns>
		private OclOperation Balance(OclOperation Root)
		{
			OclOperation result;
			if ((Root.OperationName == "+")
				|| (Root.OperationName == "*")
				|| (Root.OperationName == "or")
				|| ((Root.OperationName == "and") && (!Root.ForceParenthesis)))
			{
				OclOperation lop = Balance_GetChild(Root, 0);
				OclOperation rop = Balance_GetChild(Root, 1);
				if ((lop == null) && (rop == null))
				{
					Root.Weight = 0;
					Root.Depth = Root.Weight;
				}
				else if (lop == null)
				{
					Root.Weight = rop.Depth + 1;
					Root.Depth = Root.Weight;
				}
				else if (rop == null)
				{
					Root.Weight = -lop.Depth - 1;
					Root.Depth = System.Math.Abs(Root.Weight);
				}
				else
				{
					Root.Weight = rop.Depth - lop.Depth;
					Root.Depth = Math.Max(lop.Depth, rop.Depth) + 1;
				}
				if (Root.Weight >= 2)
				{
					OclNode temp = rop.Args[0];
					Root.Args[1] = temp;
					rop.Args[0] = Balance(Root);
					Root = Balance(rop);
					fRotations++;
					
				}
				else if (Root.Weight <= -2)
				{
					OclNode temp = lop.Args[1];
					Root.Args[0] = temp;
					lop.Args[1] = Balance(Root);
					Root = Balance(lop);
					fRotations++;
				}
			}
			result = Root;
			return result;
		}

		public OclStackElement Make2Operation(string OpName, 
			OclStackElement arg1, OclStackElement arg2, int Offs)
		{
			OclStackElement result = new OclStackElement(Offs);

			OclOperation comp = new OclOperation();
			comp.Position = Offs;
			comp.Args.Add(arg1.Node);
			comp.Args.Add(arg2.Node);
			comp.OperationName = OpName;
			comp = Balance(comp);
			result.Node = comp;

			return result;
		}

		
		public OclStackElement Make3Operation(string OpName,
				OclStackElement arg1, OclStackElement arg2, OclStackElement arg3, int Offs)
		{
			OclStackElement result = new OclStackElement(Offs);

			OclOperation comp = new OclOperation();
			comp.Position = Offs;
			comp.Args.Add(arg1.Node);
			comp.Args.Add(arg2.Node);
			comp.Args.Add(arg3.Node);
			comp.OperationName = OpName;
			result.Node = comp;

			return result;
		}

		/// <summary>
		/// The let expression
		/// </summary>
		public OclStackElement MakeLet(
				OclStackElement variable, OclStackElement value, OclStackElement expr, int Offs)
		{
			OclStackElement result  = new OclStackElement(Offs);
			
			TBoldOclLetOperation comp = new TBoldOclLetOperation();
			comp.Position = Offs;
			comp.variableBinding = new OclVariableBinding();
			comp.variableBinding.VariableName = variable.Name;
			comp.variableValue = value.Node;
			comp.Args.Add(expr.Node);
			comp.OperationName = "let";
			result.Node = comp;
			
			return result;
		}

		public OclStackElement MakeCollectionKind(CollectionKind Kind, int Offs)
		{
			OclStackElement result = new OclStackElement(Offs);

			TBoldOClCollectionLiteral Collection = new TBoldOClCollectionLiteral();
			Collection.Position = Offs;
			if (Kind == CollectionKind.Set)
			{
				Collection.CollectionKind = TBOCollectionKind.OclSet;
			}
			else if (Kind == CollectionKind.Bag)
			{
				Collection.CollectionKind = TBOCollectionKind.OclBag;
			}
			else
			{
				Collection.CollectionKind = TBOCollectionKind.OclSequence;
			}
			result.Node = Collection;

			return result;
		}

		public OclStackElement MakeDeclarator(
			OclStackElement VarName, 
			OclStackElement VarType,
			int Offs)
		{
			OclStackElement result = new OclStackElement(Offs);
			if (VarName != null)
			{
				result.Name = new String(VarName.lexeme().lexeme());
			}
			if (VarType != null)
			{
				result.DeclaratorTypeList = VarType.List;
				result.SimpleTypeSpecifierIsEnum = VarType.SimpleTypeSpecifierIsEnum;
			}
			return result;
		}

		public OclStackElement MakeEmptyList()
		{
			OclStackElement result = new OclStackElement(0);
			result.List = new List<OclStackElement>();
			return result;
		}

		public OclStackElement MakeFeatureCall(
			OclStackElement DeclaratorName, OclStackElement DeclaratorType,
				OclStackElement ParamList, int Offs)
		{
			OclStackElement Decl = null;
			if (DeclaratorName != null)
			{
				Decl = MakeDeclarator(DeclaratorName, DeclaratorType, DeclaratorName.Offset);
			}
			OclStackElement result = new OclStackElement(Offs);
			if (Decl != null)
			{
				result.Name = Decl.Name;
				result.DeclaratorTypeList = Decl.DeclaratorTypeList;
				result.SimpleTypeSpecifierIsEnum = Decl.SimpleTypeSpecifierIsEnum;
			}
			if (ParamList != null)
			{
				result.List = ParamList.List;
			}


			return result;
		}

		/// <summary>
		/// From a simple element, a collection is constructed containing that element.
		/// Used in relation to name reductions and expression lists.
		/// </summary>
		public OclStackElement MakeList(OclStackElement First, int Offs)
		{
			OclStackElement result = new OclStackElement(Offs);
			List<OclStackElement> stack = new List<OclStackElement> ();
			stack.Add(First.Clone());
			result.List = stack;
			return result;
		}

		public OclStackElement MakeLiteralCollection(OclStackElement CollectionType, OclStackElement ExprListOrRange, int Offs)
		{
			OclStackElement result = new OclStackElement(Offs);
			TBoldOClCollectionLiteral Collection = (TBoldOClCollectionLiteral)CollectionType.Node;
			Collection.Position = Offs;
			if (ExprListOrRange.Start != null)
			{
				Collection.IsRange = true;
				Collection.RangeStart = ExprListOrRange.Start;
				Collection.RangeStop = ExprListOrRange.Stop;
			}
			else
			{
				Collection.IsRange = false;
				Collection.Elements = new TBoldOclNodeList();
				RetrieveNodeList(ExprListOrRange, Collection.Elements);
			}
			result.Node = Collection;

			return result;
		}

		public OclStackElement MakeLiteralDate(OclStackElement Date, int Offs)
		{
			OclStackElement result = new OclStackElement(Offs);
			TBoldOclDateLiteral dt = new TBoldOclDateLiteral();

			int year = int.Parse(Copy(Date.lexeme().lexeme(), 1, 4), CultureInfo.InvariantCulture);
			int month = int.Parse(Copy(Date.lexeme().lexeme(), 6, 2), CultureInfo.InvariantCulture);
			int day = int.Parse(Copy(Date.lexeme().lexeme(), 9, 2), CultureInfo.InvariantCulture);
			try
			{
				dt.DateValue = new DateTime(year, month, day);
			}
			catch (ArgumentException)
			{
				throw EBoldOCLAbort.CreateFmt("{0}:Conversion failed in OCL parser (tried to convert \"{1}\" to {2})", Offs, new String(Date.lexeme().lexeme()), "System.DateTime");
			}
			dt.Position = Offs;
			result.Node = dt;

			return result;
		}

		public OclStackElement MakeLiteralDateTime(OclStackElement DateTime, int Offs)
		{
			OclStackElement result = new OclStackElement(Offs);
			TBoldOclDateLiteral dt = new TBoldOclDateLiteral();
			int timeEnd;
			timeEnd = 19;

			string dateTimeString = new string(DateTime.lexeme().lexeme());

			int year = int.Parse(
				dateTimeString.Substring(1, 4),
				CultureInfo.InvariantCulture);
			int month = int.Parse(dateTimeString.Substring(6, 2),
				CultureInfo.InvariantCulture);
			int day = int.Parse(dateTimeString.Substring(9, 2),
				CultureInfo.InvariantCulture);

			int hour = int.Parse(dateTimeString.Substring(12, 2),
				CultureInfo.InvariantCulture);
			int min = int.Parse(dateTimeString.Substring(15, 2),
				CultureInfo.InvariantCulture);
			int sec = 0;
			if (dateTimeString.Length == timeEnd + 1)
				sec = EcoSupport.StrToIntDef(dateTimeString.Substring(18, 2), 0);
			try
			{
				dt.DateValue = new System.DateTime(year, month, day, hour, min, sec);
			}
			catch (ArgumentException)
			{
				throw EBoldOCLAbort.CreateFmt("{0}:Conversion failed in OCL parser (tried to convert \"{1}\" to {2})", Offs, new String(DateTime.lexeme().lexeme()), "System.DateTime");
			}
			dt.Position = Offs;
			result.Node = dt;

			return result;
		}

		public OclStackElement MakeLiteralFloat(OclStackElement __Float, int Offs)
		{
			string DecSep;
			DecSep = EcoSupport.CurrentCultureInfo.NumberFormat.CurrencyDecimalSeparator;
			OclStackElement result = new OclStackElement(Offs);
			TBoldOclNumericLiteral NumLiteral = new TBoldOclNumericLiteral();
			try
			{
				String lexeme = new String(__Float.lexeme().lexeme());
				if (DecSep != ".")
					lexeme = lexeme.Replace(".", DecSep);
				NumLiteral.FloatValue = Double.Parse(
					lexeme,
					System.Globalization.NumberStyles.Any,
					EcoSupport.CurrentCultureInfo.NumberFormat);
			}
			catch (FormatException)
			{
				throw EBoldOCLAbort.CreateFmt("{0}:Conversion failed in OCL parser (tried to convert \"{1}\" to {2})", Offs, new String(__Float.lexeme().lexeme()), "System.Double");
			}
			catch (ArgumentNullException)
			{
				throw EBoldOCLAbort.CreateFmt("{0}:Conversion failed in OCL parser (tried to convert \"{1}\" to {2})", Offs, new String(__Float.lexeme().lexeme()), "System.Double");
			}
			catch (OverflowException)
			{
				throw EBoldOCLAbort.CreateFmt("{0}:Conversion failed in OCL parser (tried to convert \"{1}\" to {2})", Offs, new String(__Float.lexeme().lexeme()), "System.Double");
			}
			NumLiteral.Position = Offs;
			result.Node = NumLiteral;


			return result;
		}

		public OclStackElement MakeLiteralInt(OclStackElement __Int, int Offs)
		{
			OclStackElement result = new OclStackElement(Offs);
			TBoldOclIntLiteral IntLiteral = new TBoldOclIntLiteral();

			try
			{
				IntLiteral.IntValue = int.Parse(new String(__Int.lexeme().lexeme()), System.Globalization.CultureInfo.InvariantCulture);
			}
			catch (FormatException)
			{
				throw EBoldOCLAbort.CreateFmt("{0}:Conversion failed in OCL parser (tried to convert \"{1}\" to {2})", Offs, new String(__Int.lexeme().lexeme()), "System.Int32");
			}
			catch (ArgumentNullException)
			{
				throw EBoldOCLAbort.CreateFmt("{0}:Conversion failed in OCL parser (tried to convert \"{1}\" to {2})", Offs, new String(__Int.lexeme().lexeme()), "System.Int32");
			}
			catch (OverflowException)
			{
				throw EBoldOCLAbort.CreateFmt("{0}:Conversion failed in OCL parser (tried to convert \"{1}\" to {2})", Offs, new String(__Int.lexeme().lexeme()), "System.Int32");
			}
			IntLiteral.Position = Offs;
			result.Node = IntLiteral;

			return result;
		}

		public OclStackElement MakeLiteralName(OclStackElement Name, int Offs)
		{
			OclStackElement result = new OclStackElement(Offs);
			TBoldOclNamedEnumLiteral Ctx = new TBoldOclNamedEnumLiteral();
			Ctx.Position = Offs;
			string nameAsString = new string(Name.lexeme().lexeme());
			if (nameAsString.StartsWith("#"))
				nameAsString = nameAsString.Remove(0, 1);
			Ctx.Name = nameAsString;
			result.Node = Ctx;
			return result;
		}

		public OclStackElement MakeLiteralString(OclStackElement Str, int Offs)
		{
			OclStackElement result = new OclStackElement(Offs);
			TBoldOclStrLiteral StrLiteral = new TBoldOclStrLiteral();
			if (Str != null)
			{
				String Str2 = new String(Str.lexeme().lexeme());
				int I = 0;
				StringBuilder T = new StringBuilder();
				while (I < Str2.Length)
				{
					char C = Str2[I];
					if ((C == '\\') && (I + 1 < Str2.Length))
					{
						char NextChr = Str2[I + 1];
						switch (NextChr)
						{
							case 'a': T.Append("\a"); break;
							case 'b': T.Append("\b"); break;
							case 'f': T.Append("\f"); break;
							case 'n': T.Append("\n"); break;
							case 'r': T.Append("\r"); break;
							case 't': T.Append("\t"); break;
							case 'v': T.Append("\v"); break;
							case '\\': T.Append('\\'); break;
							case '0': T.Append('\0'); break;
							case '\'': T.Append('\''); break;
							default:
								// we ignore the backslash ( and just add the char (Below).
								T.Append(NextChr);
								break;
						}
						I++;
					}
					else
					{
						T.Append(C);
					}
					I++;
				}
				StrLiteral.StrValue = T.ToString();
			}
			else
			{
				StrLiteral.StrValue = "";
			}
			StrLiteral.Position = Offs;
			result.Node = StrLiteral;

			return result;
		}

		public OclStackElement MakeLiteralTime(OclStackElement Time, int Offs)
		{
			OclStackElement result = new OclStackElement(Offs);
			TBoldOclTimeLiteral tl = new TBoldOclTimeLiteral();

			String TimeStr = new String(Time.lexeme().lexeme());
			int Hour = int.Parse(
				TimeStr.Substring(1, 2), CultureInfo.InvariantCulture);
			int Min = int.Parse(
				TimeStr.Substring(4, 2), CultureInfo.InvariantCulture);
			int Sec = 0;
			if (TimeStr.Length == 9)
				Sec = EcoSupport.StrToIntDef(TimeStr.Substring(7, 2), 0);
			try
			{
				tl.TimeValue = new TimeSpan(Hour, Min, Sec);
			}
			catch (ArgumentOutOfRangeException)
			{
				throw EBoldOCLAbort.CreateFmt("{0}:Conversion failed in OCL parser (tried to convert \"{1}\" to {2})", Offs, new String(Time.lexeme().lexeme()), "System.TimeSpan");
			}
			tl.Position = Offs;
			result.Node = tl;

			return result;
		}

		private OclVariableBinding MakeLoopVar(OclStackElement __Params)
		{
			OclVariableBinding result = new OclVariableBinding();
			if (__Params != null)
			{
				result.Position = __Params.Offset;
				result.VariableName = __Params.Name;
				if (__Params.DeclaratorTypeList != null)
				{
					if (__Params.DeclaratorTypeList.Count > 0)
					{
						throw new EBoldOCLAbort("Explicit types not allowed (or necessary!)");
					}
				}
			}
			return result;
		}

		public OclStackElement MakeMember(OclStackElement Context, OclStackElement Name, OclStackElement Time, OclStackElement Qual, int Offs)
		{
			OclStackElement result = new OclStackElement(Offs);

			List<OclStackElement> List = Name.List;
			if (List.Count == 2)
			{
				string SystemName = List[0].Name.Replace("..", ".");
				string EnumName = List[1].Name;
				IClassifier classifier = this.fTypeSystem.GetClassifierByName(SystemName);
				if (classifier is IEnumerationType)
				{
					IEnumerationType tp = (IEnumerationType)classifier;
					// search in scope
					for (int i = 0; i < tp.Literals.Count; i++)
					{
						if (tp.Literals[i].Name == EnumName)
						{
							TBoldOclTypedEnumLiteral el = new TBoldOclTypedEnumLiteral();
							el.EnumType = tp;
							el.EnumValue = tp.Literals[i];
							el.Position = Offs;
							result.Node = el;
							return result;
						}
					}
					throw EBoldOCLAbort.CreateFmt("{0}:Enumeration {1} does not have a value called {2}", Offs, SystemName, EnumName);
				}
			}

			if ((Context == null) && (List[0].Name != "self"))
			{
				if (List.Count != 1)
				{
					throw EBoldOCLAbort.CreateFmt("{0}:This Multiple parts in type names are not implemented", Offs);
				}
				OclTypeNode Ctx = new OclTypeNode(List[0].Name.Replace("..", "."));
				Ctx.Position = Offs;
				Name.List = null;
				result.Node = Ctx;
			}
			else
			{
				TBoldOclMember Ctx = new TBoldOclMember();
				Ctx.Position = Offs;
				if ((Qual) != null && (Qual.List != null))
				{
					Ctx.Qualifier = new TBoldOclNodeList();
					RetrieveNodeList(Qual, Ctx.Qualifier);
				}
				List = Name.List;
				if (List.Count != 1)
				{
					Name.List = null;
					throw EBoldOCLAbort.CreateFmt("{0}:Member names may not be type path-names, only single names", Offs);
				}
				Ctx.MemberName = List[0].Name;
				Name.List = null;
				if (Context != null)
				{
					Ctx.MemberOf = Context.Node;
				}
				result.Node = Ctx;
			}
			return result;
		}

		public OclStackElement MakeName(OclStackElement Name, int Offs)
		{
			OclStackElement result = new OclStackElement(Offs);
			result.Name = new String(Name.lexeme().lexeme());

			return result;
		}

		public OclStackElement MakeOperation(OclStackElement Context, 
			OclStackElement Name, OclStackElement Time, OclStackElement Qual,
			OclStackElement __Params, int Offs)
		{
			OclStackElement result = new OclStackElement(Offs);

			//
			// Pick out the name from within the name-collection
			//
			String OpName;
			List<OclStackElement> B2Name = Name.List;
			OpName = B2Name[0].Name.ToUpper(CultureInfo.InvariantCulture);
			TBoldOCLIteratorSpecifier Iter = TBoldOCLIteratorSpecifier.OclNoIterator;
			if (OpName == "SELECT")
			{
				Iter = TBoldOCLIteratorSpecifier.OclSelect;
			}
			else if (OpName == "REJECT")
			{
				Iter = TBoldOCLIteratorSpecifier.OclReject;
			}
			else if (OpName == "COLLECT")
			{
				Iter = TBoldOCLIteratorSpecifier.OclCollect;
			}
			else if (OpName == "FORALL")
			{
				Iter = TBoldOCLIteratorSpecifier.OclForAll;
			}
			else if (OpName == "EXISTS")
			{
				Iter = TBoldOCLIteratorSpecifier.OclExists;
			}
			else if (OpName == "ITERATE")
			{
				Iter = TBoldOCLIteratorSpecifier.OclIterate;
			}
			else if (OpName == "ORDERBY")
			{
				Iter = TBoldOCLIteratorSpecifier.OclOrderBy;
			}
			else if (OpName == "ORDERGENERIC")
			{
				Iter = TBoldOCLIteratorSpecifier.OclOrderGeneric;
			}
			else if (OpName == "ORDERDESCENDING")
			{
				Iter = TBoldOCLIteratorSpecifier.OclOrderDescending;
			}
			else if (OpName == "UNIQUE")
			{
				Iter = TBoldOCLIteratorSpecifier.OclUnique;
			}
			else if (OpName == "GROUPBY")
			{
				Iter = TBoldOCLIteratorSpecifier.OclGroupBy;
			}

			OclOperation Ctx;
			if (Iter != TBoldOCLIteratorSpecifier.OclNoIterator)
			{
				TBoldOclIteration ctx = new TBoldOclIteration();
				ctx.LoopVar = this.MakeLoopVar(__Params);
				ctx.IteratorSpecifier = Iter;
				ctx.Position = Offs;
				result.Node = ctx;
				Ctx = ctx;
			}
			else
			{
				Ctx = new OclOperation();
				Ctx.IteratorSpecifier = Iter;
				if (__Params != null)
				{
					if (!string.IsNullOrEmpty(__Params.Name))
					{
						throw EBoldOCLAbort.CreateFmt("{0}:This function ({1}) may not define a loop variable", Offs, B2Name[0].Name);
					}
				}
				Ctx.Position = Offs;
				result.Node = Ctx;
			}
			if (Qual.List != null)
			{
				throw EBoldOCLAbort.CreateFmt("{0}:Qualifiers aren't legal here", Offs);
			}
			if (!string.IsNullOrEmpty(Time.Name))
			{
				throw EBoldOCLAbort.CreateFmt("{0}:Timespecifiers aren't legal here", Offs);
			}
			if (B2Name.Count != 1)
			{
				Name.List = null;
				throw EBoldOCLAbort.CreateFmt("{0}:Member names may not be type path-names, only single names", Offs);
			}  
			Ctx.OperationName = B2Name[0].Name;
			Name.List = null;
			if (Context != null)
			{
				Ctx.Args.Add(Context.Node);
			}
			else
			{
				Ctx.Args.Add(null);
			}
			RetrieveNodeList(__Params, Ctx.Args);
			return result;
		}

		public OclStackElement MakeRange(OclStackElement Start, OclStackElement Stop, int Offs)
		{
			OclStackElement result = new OclStackElement(Offs);
			result.Start = Start.Node;
			result.Stop = Stop.Node;

			return result;
		}

		public OclStackElement MakeSimpleEnumType(OclStackElement Enumeration, int Offs)
		{
			throw EBoldOCLAbort.CreateFmt("{0}:User specified enumerations aren't implemented", Offs);
		}

		public OclStackElement MakeSimplePath(OclStackElement Path, int Offs)
		{
			OclStackElement result;
			List<OclStackElement> B2Path = Path.List;
			if (B2Path.Count != 1)
			{
				throw EBoldOCLAbort.CreateFmt("{0}:Package specification in types aren't implemented", Offs);
			}
			result = new OclStackElement(Offs);
			result.List = B2Path;
			return result;
		}

		public OclStackElement MakeTimeExpression(OclStackElement Kind, int Offs)
		{
			throw EBoldOCLAbort.CreateFmt("{0}:Timeexpressions aren't implemented", Offs);
		}

		public OclStackElement MakeUnaryMinus(string OpName, 
			OclStackElement arg1, int Offs)
		{
			OclStackElement result = Make1Operation("unary-", arg1, Offs);
			return result;
		}

		public OclStackElement PushList(OclStackElement First, OclStackElement List, int Offs)
		{
			OclStackElement result = new OclStackElement(Offs);
			List<OclStackElement> B2List = List.List;
			B2List.Insert(0, First.Clone());
			result.List = B2List;
			return result;
		}

		private void RetrieveNodeList(OclStackElement ParseList, TBoldOclNodeList NodeList)
		{
			if (ParseList == null)
				return;
			if (ParseList.List != null)
			{
				List<OclStackElement> B2List = ParseList.List;
				for (int i = 0; i < B2List.Count; i++)
				{
					NodeList.Add(B2List[i].Node);
				}
				ParseList.List = null;
			}
		}
	}

}
