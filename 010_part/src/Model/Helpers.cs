/*
 * Static helpers for a compiler's code model that turn methods and types into text, parse literals
 * and version strings, compare parameter lists, and compute access relations between types. Method
 * text comes in a Pascal-like display form ("array of", "class of", "^", "var"), in signature
 * strings, and in documentation ids with T:, M:, F:, P: and E: prefixes. Every FormatMethod
 * overload ends in the seven-argument one, which renders each type through GetDisplayTypeName.
 * GetTypeRelation builds a TypeFindMethodsMask that IsAccessible then tests. The static
 * constructor fills UpperCaseTable before any member is first used.
 */
#pragma warning disable 162
#pragma warning disable 219
using CoreModel;
using System;
using System.IO;
using System.Collections.Generic;
using System.Text;
using System.Globalization;


namespace CoreModel
{
	/// <summary>Helper class for user by the core compiler only</summary>
	public sealed partial class Helpers
	{
		/// <summary>
		/// Equals 1024 * 1024 = 1,048,576, a single set bit (bit 20).
		/// </summary>
		public const int ExtendedFlagMask = (1024) * 1024;


		private Helpers() { }	// don't create instances, all stuff is static.

		#region Type <-> White Island Metatadata Encoder/Decoders

		public const string NewKeyword = "new";
		public const string NewKeywordUpper = "NEW";

		/// <summary>
		/// Holds the same text as the ".__Global" literal that GetDisplayTypeName tests and
		/// replaces with "&lt;Global&gt;".
		/// </summary>
		public const string GlobalSuffix = ".__Global";

		public static readonly string ChromeSystemUpper = "BRANOMEX.CHROME.SYSTEM";
		public static readonly string ChromeSystemNamespace = "BranoMex.Chrome.System";

		public static readonly string PriraraSystemUpper = "BRANOMEX.PRIRARA.SYSTEM";
		public static readonly string PriraraSystemNamespace = "BranoMex.Prirara.System";


		/// <summary>
		/// Passes a null context, so no generics are instantiated; the owner, accessor tags and
		/// parameter names are all included.
		/// </summary>
		public static string FormatMethod(MethodSymbol method)
		{
			return FormatMethod(null, method, null, true);
		}

		/// <summary>
		/// Same as the one-argument form, except that withName false leaves out the owner and
		/// method name and keeps only generic parameters, parameters and result.
		/// </summary>
		public static string FormatMethod(MethodSymbol method, bool withName)
		{
			return FormatMethod(null, method, null, withName);
		}

		/// <summary>
		/// Builds the parameter part of a documentation id. Types A and B, where B has any non-zero
		/// Modifier, give "(A,B@)". A null member or one with no parameters gives "" rather than
		/// "()", so ids of parameterless members end at the name.
		/// </summary>
		public static string FormatParameters(IParameterizedMember parameters)
		{
			if (parameters == null || parameters.ParameterCount == 0) return "";

			System.Text.StringBuilder sb = new System.Text.StringBuilder();
			sb.Append('(');
			for (int i = 0; i < parameters.ParameterCount; i++)
			{
				if (i != 0) sb.Append(',');
				sb.Append(FormatTypeName(parameters.GetParameter(i).Type));
				// Var and out are not told apart; any non-zero modifier becomes the same "@".
				if (parameters.GetParameter(i).Modifier != 0) sb.Append("@");
			}
			sb.Append(')');
			return sb.ToString();
		}

		/// <summary>
		/// Renders a type the way documentation ids write it: generic parameters by position,
		/// instances with braces, arrays with "[]", by-ref with "@", pointers with "*", and nested
		/// types joined by '.'. A null type gives "".
		/// </summary>
		public static string FormatTypeName(TypeReference type)
		{
			if (type == null) return "";
			switch (type.Kind)
			{
				case TypeKind.GenericParameter:
					// A parameter with an owning type is written as "`n" and one without an owning
					// type as "``n", where n is its ParameterNo.
					if (((GenericParameterSymbol)type).OwnerType != null)
						return "`" + ((GenericParameterSymbol)type).ParameterNo.ToString(NumberFormatInfo.InvariantInfo);
					else
						return "``" + ((GenericParameterSymbol)type).ParameterNo.ToString(NumberFormatInfo.InvariantInfo);

				case TypeKind.GenericInstance:
					// The definition's name carries a "`count" after each generic segment. Each
					// count is swapped for that many arguments in braces, with argBase carrying on
					// across segments. Example: "Outer`1.Inner`1" with arguments X and Y gives
					// "Outer{" + X + "}", then ".Inner{" + Y + "}", for "Outer{X}.Inner{Y}".
					string remaining = FormatTypeName(((GenericInstance)type).GenInstType);

					StringBuilder result = new StringBuilder();
					int argBase = 0;
					// The test is > 0, so a tick at position 0 ends the loop and the rest is
					// appended unchanged.
					while (remaining.IndexOf('`') > 0)
					{
						int tick = remaining.IndexOf('`');
						result.Append(remaining.Substring(0, tick));
						result.Append('{');
						int digits = 0;
						// Counts the digits right after the tick and stops at the end of the
						// string or at the first non-digit. A tick with no digits after it leaves
						// an empty string for int.Parse, which then throws.
						while ((tick + 1 + digits < remaining.Length) && (remaining[tick + 1 + digits] >= '0' && remaining[tick + 1 + digits] <= '9'))
							digits++;

						int count = int.Parse(remaining.Substring(tick + 1, digits), NumberFormatInfo.InvariantInfo);
						remaining = remaining.Substring(tick + 1 + digits);
						tick = 0;
						while (tick < count)
						{
							if (tick != 0) result.Append(',');
							result.Append(FormatTypeName(type.GetGenInstParam(argBase + tick)));
							tick++;
						}
						argBase += count;
						result.Append("}");
					}
					result.Append(remaining);
					return result.ToString();

				case TypeKind.MultiDimArray:
					StringBuilder bounds = new StringBuilder();
					bounds.Append(FormatTypeName(((ArrayType)type).SubType));
					bounds.Append('[');
					// Bounds are written as low:high per dimension, and a high bound is left out
					// when HighBounds is shorter. Lows {0,0} and highs {3} give "T[0:3,0:]".
					int[] lows = ((ArrayType)type).LowBounds;
					int[] highs = ((ArrayType)type).HighBounds;
					int dim;
					for (dim = 0; dim < lows.Length; dim++)
					{
						if (dim != 0) bounds.Append(',');
						bounds.Append(lows[dim]);
						bounds.Append(':');
						if (dim < highs.Length) bounds.Append(highs[dim]);
					}
					bounds.Append(']');
					return bounds.ToString();

				case TypeKind.Array:
					return FormatTypeName(((ArrayTypeBase)type).SubType) + "[]";

				case TypeKind.ByRef:
					return FormatTypeName(((ManagedPointer)type).SubType) + "@";

				case TypeKind.Pointer:
					return FormatTypeName(((UnmanagedPointer)type).SubType) + "*";

				default:
					// Outer types are formatted recursively, so a type two levels deep gives
					// "A.B.C".
					if (type.NestedIn != null) return FormatTypeName(type.NestedIn) + "." + type.NameWithCase;
					return type.NameWithCase;
			}
		}

		/// <summary>
		/// Takes tagAccessors and withParamNames as true and instantiates generics against context
		/// when it has a Resolver.
		/// </summary>
		public static string FormatMethod(TypeReference context, MethodSymbol method, System.Collections.Generic.IList<TypeReference> genericArgs, bool withName)
		{
			return FormatMethod(context, method, genericArgs, withName, true, true);
		}

		public static string FormatMethod(TypeReference context, MethodSymbol method, System.Collections.Generic.IList<TypeReference> genericArgs, bool withName, bool withOwner)
		{
			return FormatMethod(context, method, genericArgs, withName, withOwner, true);
		}

		public static string FormatMethod(TypeReference context, MethodSymbol method, System.Collections.Generic.IList<TypeReference> genericArgs, bool withName, bool withOwner, bool tagAccessors)
		{
			return FormatMethod(context, method, genericArgs, withName, withOwner, tagAccessors, true);
		}

		/// <summary>
		/// Joins the chain of outer types with '.' using NameWithCase, and gives "" for null.
		/// Unlike FormatTypeName, generic markers are left as they are.
		/// </summary>
		public static string GetFullTypeName(TypeReference type)
		{
			if (type == null) return "";
			if (type.NestedIn != null) return GetFullTypeName(type.NestedIn) + "." + type.NameWithCase;
			return type.NameWithCase;
		}

		/// <summary>
		/// Builds a documentation id from the member's kind, which is read from its Accessibility
		/// property as a MemberKind. Returns null for a null member, for property and event
		/// accessor methods, and for any kind outside the listed cases.
		/// </summary>
		public static string GetDocumentationId(SymbolOwner member)
		{
			if (member == null) return null;

			switch (member.Accessibility)
			{
				case MemberKind.Type:
					// A TypeLinkDefinition is written by its own NameWithCase, and any other type
					// by its full nested name.
					if (member is TypeLinkDefinition) return string.Format(CultureInfo.InvariantCulture, "T:{0}", ((TypeLinkDefinition)member).NameWithCase);
					else return string.Format(CultureInfo.InvariantCulture, "T:{0}", GetFullTypeName((TypeReference)member));
				case MemberKind.Field:
				case MemberKind.Constant:
					return string.Format(CultureInfo.InvariantCulture, "F:{0}.{1}", GetFullTypeName(((FieldSymbol)member).DeclaringType), ((FieldSymbol)member).Name);
				case MemberKind.Property:
					// FormatParameters gives "" for a property with no parameters, so only indexed
					// properties get a parameter list, e.g. "P:T.Item(A)".
					return string.Format(CultureInfo.InvariantCulture, "P:{0}.{1}{2}", GetFullTypeName(((IMemberRef)member).DeclaringType), ((IMemberRef)member).Name, FormatParameters((Prirara.Compiler.PropertyDefinition)member));
				case MemberKind.Event:
					return string.Format(CultureInfo.InvariantCulture, "E:{0}.{1}", GetFullTypeName(((IMemberRef)member).DeclaringType), ((IMemberRef)member).Name);
				case MemberKind.Method:
					{
						MethodSymbol method = (MethodSymbol)member;
						switch (method.MethodKind)
						{
							// Constructors are named "#cctor" when static and "#ctor" otherwise,
							// in place of their own name, followed by the parameter list.
							case MethodKind2.Constructor:
								if (method.IsStatic)
									return string.Format(CultureInfo.InvariantCulture, "M:{0}.#cctor{2}", GetFullTypeName(method.DeclaringType), method.Name, FormatParameters(method));

								return string.Format(CultureInfo.InvariantCulture, "M:{0}.#ctor{2}", GetFullTypeName(method.DeclaringType), method.Name, FormatParameters(method));
							case MethodKind2.Finalizer:
								return string.Format(CultureInfo.InvariantCulture, "M:{0}.Finalize{2}", GetFullTypeName(method.DeclaringType), method.Name, FormatParameters(method));
							default:
								if (method.IsSpecialName)
								{
									// Prefixes are tested on UpperName, so the test ignores case.
									// Accessors get no id of their own.
									string name = method.UpperName;
									if (name.StartsWith("GET_", StringComparison.Ordinal) || name.StartsWith("SET_", StringComparison.Ordinal) || name.StartsWith("ADD_", StringComparison.Ordinal) ||
									    name.StartsWith("REMOVE_", StringComparison.Ordinal) || name.StartsWith("RAISE_", StringComparison.Ordinal)) return null;
									// Conversion operators add "~" and the result type, so two
									// conversions from the same source type get different ids,
									// e.g. "M:T.op_Implicit(A)~B".
									if (name == "OP_IMPLICIT" || name == "OP_EXPLICIT")
										return string.Format(CultureInfo.InvariantCulture, "M:{0}.{1}{2}~{3}", GetFullTypeName(method.DeclaringType), method.Name, FormatParameters(method), FormatTypeName(method.Result.Type));

									// The generic count goes between name and parameters: a method
									// with two generic parameters and one parameter of type A
									// gives "M:T.Foo``2(A)".
									if (method.GenericParameterCount > 0)
										return string.Format(CultureInfo.InvariantCulture, "M:{0}.{1}``{3}{2}", GetFullTypeName(method.DeclaringType), method.Name, FormatParameters(method), method.GenericParameterCount);
									return string.Format(CultureInfo.InvariantCulture, "M:{0}.{1}{2}", GetFullTypeName(method.DeclaringType), method.Name, FormatParameters(method));
								}
								if (method.GenericParameterCount > 0)
									return string.Format(CultureInfo.InvariantCulture, "M:{0}.{1}``{3}{2}", GetFullTypeName(method.DeclaringType), method.Name, FormatParameters(method), method.GenericParameterCount);
								return string.Format(CultureInfo.InvariantCulture, "M:{0}.{1}{2}", GetFullTypeName(method.DeclaringType), method.Name, FormatParameters(method));
						}
					}
				// Each branch of the method switch returns, so this case is reached only for other
				// member kinds.
				default:
					return null;
			}
		}

		/// <summary>
		/// Builds display text such as "T.Foo(a: X; var b: Y): Z". Parameters are joined by "; "
		/// when names are shown and by "," when they are not. With withName false, the owner and
		/// name are left out entirely. When context has a Resolver, the owner, parameter types and
		/// result are instantiated against it first.
		/// </summary>
		public static string FormatMethod(TypeReference context, MethodSymbol method, System.Collections.Generic.IList<TypeReference> genericArgs, bool withName, bool withOwner, bool tagAccessors, bool withParamNames)
		{
			System.Text.StringBuilder sb = new System.Text.StringBuilder();
			TypeReference type;
			if (withName)
			{
				if (withOwner)
				{
					type = method.DeclaringType;
					// Instantiation runs through the owner type's own Resolver, and context only
					// has to have one for this to happen.
					if (context != null && context.Resolver != null) type = type.Resolver.InstantiateGenerics(context, genericArgs, type);

					// Only owners of kind 0 that are nested in another type get this special
					// handling.
					if (type.Kind == 0 && type.NestedIn != null)
					{
						// Types whose name starts with "@ITERATOR_" are shown as their outer type
						// plus the remaining name, and the method part is dropped. 10 is the
						// length of "@ITERATOR_". The prefix is tested on UniqueName but cut from NameWithCase, so
						// both must start with it.
						if (type.UniqueName.StartsWith("@ITERATOR_"))
						{
							sb.Append(GetDisplayTypeName(type.NestedIn));
							sb.Append(".");
							sb.Append(type.NameWithCase.Substring(10));
							return sb.ToString();
						}

						// For a meta class owner, the outer type is shown in its place.
						if (type.IsMetaClassFor != null) type = type.NestedIn;
					}
					sb.Append(GetDisplayTypeName(type));
					sb.Append('.');
				}

				// Constructors and finalizers get a tag in place of their name, so overloads
				// differ only by their parameter lists.
				switch (method.MethodKind)
				{
					case MethodKind2.Constructor:
						sb.Append("<Constructor>");
						break;

					case MethodKind2.Finalizer:
						sb.Append("<Finalizer>");
						break;

					default:
						if (method.IsSpecialName)
						{
							string name = method.Name;
							// Accessor prefixes are stripped, and with tagAccessors on, the kind
							// is put in front: get_Count becomes "<Read>Count" or just "Count".
							if (name.StartsWith("get_", StringComparison.Ordinal))
							{
								name = name.Substring(4);
								if (tagAccessors) name = "<Read>" + name;
							}
							else if (name.StartsWith("set_", StringComparison.Ordinal))
							{
								name = name.Substring(4);
								if (tagAccessors) name = "<Write>" + name;
							}
							else if (name.StartsWith("add_", StringComparison.Ordinal))
							{
								name = name.Substring(4);
								if (tagAccessors) name = "<Add>" + name;
							}
							else if (name.StartsWith("raise_", StringComparison.Ordinal))
							{
								name = name.Substring(6);
								if (tagAccessors) name = "<Raise>" + name;
							}
							else if (name.StartsWith("remove_", StringComparison.Ordinal))
							{
								name = name.Substring(7);
								if (tagAccessors) name = "<Remove>" + name;
							}
							else if (name.StartsWith("op_", StringComparison.Ordinal))
							{
								// Listed operator names become "<operator>" plus a word; any op_
								// name not listed here is kept as it is.
								switch (name)
								{
									case "op_BitwiseAnd":
										name = "<operator>BitwiseAnd";
										break;
									case "op_BitwiseOr":
										name = "<operator>BitwiseOr";
										break;
									case "op_Decrement":
										name = "<operator>Decrement";
										break;
									case "op_Increment":
										name = "<operator>Increment";
										break;
									case "op_Modulus":
										name = "<operator>Modulus";
										break;
									case "op_Multiply":
										name = "<operator>Multiply";
										break;
									case "op_In":
										name = "<operator>In";
										break;
									case "op_GreaterThan":
										name = "<operator>Greater";
										break;
									case "op_GreaterThanOrEqual":
										name = "<operator>GreaterOrEqual";
										break;
									case "op_LessThan":
										name = "<operator>Less";
										break;
									case "op_LessThanOrEqual":
										name = "<operator>LessOrEqual";
										break;
									case "op_Addition":
										name = "<operator>Add";
										break;
									case "op_Division":
										name = "<operator>Divide";
										break;
									case "op_Equality":
										name = "<operator>Equal";
										break;
									case "op_UnaryPlus":
										name = "<operator>Plus";
										break;
									case "op_LeftShift":
										name = "<operator>ShiftLeft";
										break;
									case "op_RightShift":
										name = "<operator>ShiftRight";
										break;
									case "op_Subtraction":
										name = "<operator>Subtraction";
										break;
									case "op_OnesComplement":
										name = "<operator>BitwiseNot";
										break;
									case "op_ExclusiveOr":
										name = "<operator>BitwiseOr";
										break;
									case "op_UnaryNegation":
										name = "<operator>Minus";
										break;
									case "op_Inequality":
										name = "<operator>NotEqual";
										break;
								}
							}
							sb.Append(name);
						}
						else if (method is MethodDefinition definition && definition.Parent != null)
						{
							sb.Append(FormatDefinitionName(definition));
						}
						else
							sb.Append(method.Name);
						break;
				}
			}

			// Generic parameters are listed by their own names and are not replaced by
			// genericArgs.
			if (method.GenericParameterCount != 0)
			{
				sb.Append('<');
				for (int i = 0; i < method.GenericParameterCount; i++)
				{
					if (i != 0) sb.Append(',');
					sb.Append(method.GetGenericParameter(i).NameWithCase);
				}
				sb.Append('>');
			}

			if (method.ParameterCount > 0)
			{
				sb.Append('(');
				for (int i = 0; i < method.ParameterCount; i++)
				{
					if (i != 0)
					{
						if (withParamNames) sb.Append("; ");
						else sb.Append(',');
					}

					switch (method.GetParameter(i).Modifier)
					{
						case ParameterMode.Var:
							sb.Append("var ");
							break;
						case ParameterMode.Out:
							sb.Append("out ");
							break;
					}

					if (method.GetParameter(i).IsParams) sb.Append("params ");

					type = method.GetParameter(i).Type;

					if (withParamNames)
					{
						string paramName = method.GetParameter(i).Name;
						// An unnamed parameter gets a name from its index, so the third one
						// becomes "param2".
						if (paramName == null || paramName.Length == 0)
							paramName = "param" + i.ToString(NumberFormatInfo.InvariantInfo);

						sb.Append(paramName);

						// With names shown, a null type leaves the name without ": type". Without
						// names, a null type reaches GetDisplayTypeName, which writes "<unknown
						// type>".
						if (type != null)
						{
							sb.Append(": ");
							if (context != null && context.Resolver != null && type != null) type = type.Resolver.InstantiateGenerics(context, genericArgs, type);
							sb.Append(GetDisplayTypeName(type));
						}
					}
					else
					{
						if (context != null && context.Resolver != null && type != null) type = type.Resolver.InstantiateGenerics(context, genericArgs, type);
						sb.Append(GetDisplayTypeName(type));
					}
				}
				sb.Append(')');
			}

			if (method.Result != null && method.Result.Type != null)
			{
				sb.Append(": ");
				type = method.Result.Type;
				// The result type is instantiated against the context alone, without genericArgs.
				if (context != null && context.Resolver != null) type = type.Resolver.InstantiateGenerics(context, type);
				sb.Append(GetDisplayTypeName(type));
			}

			return sb.ToString();
		}

		/// <summary>
		/// Names a method definition for display, with constructors and finalizers as tags and
		/// accessors always tagged. Special names return without a parent path. Other names are
		/// prefixed recursively by their parents, e.g. "Outer.Inner".
		/// </summary>
		private static string FormatDefinitionName(MethodDefinition definition)
		{
			switch (definition.MethodKind)
			{
				case MethodKind2.Constructor:
					return "<Constructor>";

				case MethodKind2.Finalizer:
					return "<Finalizer>";

				default:
					if (definition.IsSpecialName)
					{
						string name = definition.Name;
						if (name.StartsWith("get_", StringComparison.Ordinal))
						{
							name = "<Read>" + name.Substring(4);
						}
						else if (name.StartsWith("set_", StringComparison.Ordinal))
						{
							name = "<Write>" + name.Substring(4);
						}
						else if (name.StartsWith("add_", StringComparison.Ordinal))
						{
							name = "<Add>" + name.Substring(4);
						}
						else if (name.StartsWith("raise_", StringComparison.Ordinal))
						{
							name = "<Raise>" + name.Substring(6);
						}
						else if (name.StartsWith("remove_", StringComparison.Ordinal))
						{
							name = "<Remove>" + name.Substring(7);
						}
						return name;
					}
					if (definition.Parent != null)
						return FormatDefinitionName(definition.Parent) + "." + definition.Name;
					return definition.Name;
			}
		}

		#endregion

		#region Strings


		/// <summary>
		/// Parses up to four dot-separated ushort parts into a four-element array. A missing or "*"
		/// second part becomes 0. A missing or "*" third part becomes the days since a fixed base
		/// date. A missing or "*" fourth part becomes half the seconds since local midnight, at
		/// most 43,200, which fits a ushort. "1.2" gives {1, 2, days, seconds/2}.
		/// </summary>
		public static ushort[] ParseVersion(string value)
		{
			string[] parts = value.Split('.');
			// More than four parts throws a plain Exception before parsing starts.
			if (parts.Length > 4 || parts.Length == 0) throw new Exception();

			ushort[] version = new ushort[4];
			try
			{
				version[0] = ushort.Parse(parts[0], NumberFormatInfo.InvariantInfo);
				if (parts.Length < 2 || parts[1] == "*") version[1] = 0; else version[1] = ushort.Parse(parts[1], NumberFormatInfo.InvariantInfo);
				if (parts.Length < 3 || parts[2] == "*") version[2] = (ushort)(DateTime.Now - new DateTime(2000, 1, 1)).Days; else version[2] = ushort.Parse(parts[2], NumberFormatInfo.InvariantInfo);
				if (parts.Length < 4 || parts[3] == "*") version[3] = (ushort)((DateTime.Now - DateTime.Today).TotalSeconds / 2); else version[3] = ushort.Parse(parts[3], NumberFormatInfo.InvariantInfo);
				return version;
			}
			catch
			{
				// Any part that fails to parse, including one above 65,535, is reported as
				// "Invalid Version".
				throw new Exception("Invalid Version");
			}
		}

		/// <summary>
		/// Reads '%' as binary, '$' as hex and anything else as decimal, and returns 0 with
		/// exceedsInt32 false for null, empty or unparsable text. With a prefix, exceedsInt32 comes
		/// from the digit count, not the value, so "$000000001" is flagged even though its value is
		/// 1.
		/// </summary>
		public static long ParseIntegerLiteral(string value, out bool exceedsInt32)
		{
			try
			{
				if (value == null || value.Length == 0)
				{
					exceedsInt32 = false;
					return 0;
				}

				if (value[0] == '%')
				{
					exceedsInt32 = value.Length > 1 + 32;
					return Convert.ToInt64(value.Substring(1), 2);
				}
				else if (value[0] == '$')
				{
					exceedsInt32 = value.Length > 1 + 8;
					return Convert.ToInt64(value.Substring(1), 16);
				}
				else
				{
					// One above long.MaxValue is read as a UInt64, which comes back negative.
					long result = value[0] == '-' ? Convert.ToInt64(value, 10) : (long)Convert.ToUInt64(value, 10);
					// Negative literals are never flagged. "4294967295" is above int.MaxValue and
					// is flagged. The UInt64 maximum casts to -1, which is below zero and is
					// flagged too.
					exceedsInt32 = ((result > int.MaxValue) || (result < 0)) && (!value.StartsWith("-", StringComparison.Ordinal));
					return result;
				}
			}
			catch
			{
				exceedsInt32 = false;
				return 0;
			}
		}

		/// <summary>
		/// Drops the first character and reads the rest as "$hex" or as decimal: "#10" and "#$A"
		/// both give character 10. A number too large for int makes int.Parse throw
		/// OverflowException, which UnquoteRun catches.
		/// </summary>
		public static char ParseCharLiteral(string value)
		{
			value = value.Substring(1);
			if (value.IndexOf('$') == 0)
				return (char)int.Parse(value.Substring(1), System.Globalization.NumberStyles.HexNumber);
			return (char)int.Parse(value, NumberFormatInfo.InvariantInfo);
		}

		/// <summary>
		/// An explicit Type wins; otherwise the constructor's declaring type is used, and null when
		/// there is neither.
		/// </summary>
		public static TypeReference ResolveOwnerType(AspectDeclaration aspect)
		{
			if (aspect.Type != null) return aspect.Type;
			if (aspect.Constructor == null) return null;
			return aspect.Constructor.DeclaringType;
		}

		public static bool IsPrimitiveType(TypeReference type)
		{
			// The array type code and enums count as primitive alongside the numeric, char,
			// boolean, pointer and by-ref codes.
			if ((type.TypeCode == ArrayKind) || (type.IsEnum)) return true;
			switch (type.TypeCode)
			{
				case BooleanKind:
				case CharKind:
				case Int8Kind:
				case UInt8Kind:
				case Int16Kind:
				case UInt16Kind:
				case Int32Kind:
				case UInt32Kind:
				case Int64Kind:
				case UInt64Kind:
				case Float32Kind:
				case Float64Kind:
				case PointerKind:
				case ByRefKind:
					return true;
			}
			return false;
		}

		/// <summary>
		/// Accepts only \" and \\ as escapes; any other escape, or a backslash at the end, gives
		/// null.
		/// </summary>
		private static string Unescape(string value)
		{
			char[] chars = value.ToCharArray();
			System.Text.StringBuilder sb = new StringBuilder(chars.Length + 4);
			for (int i = 0; i < chars.Length; i++)
			{
				if (chars[i] == '\\')
				{
					i++;
					if (i >= chars.Length) return null;
					switch (chars[i])
					{
						case '"':
							sb.Append('"');
							continue;

						case '\\':
							sb.Append('\\');
							break;

						default:
							return null;
					}
				}
				else
					sb.Append(chars[i]);
			}
			return sb.ToString();
		}

		/// <summary>
		/// Strips the first and last characters and undoubles whichever quote the text opens with:
		/// "'it''s'" gives "it's". Text of length 0 or 1 is returned unchanged, and the closing
		/// character is not checked.
		/// </summary>
		public static string Unquote(string value)
		{
			if (value.Length > 1)
			{
				if (value[0] == '\"') value = value.Substring(1, value.Length - 2).Replace("\"\"", "\"");
				else value = value.Substring(1, value.Length - 2).Replace("''", "'");
			}
			return value;
		}

		/// <summary>
		/// The text of a string run as the scanner gives it in one token ('a'#13'b', #65#66, 'it''s'):
		/// each quoted part unquoted (Unquote), each #n or #$n code its character. Null for a run
		/// that is not made of these alone, or a code out of range.
		/// </summary>
		public static string UnquoteRun(string value)
		{
			StringBuilder text = new StringBuilder();
			int length = 0;
			// The pattern alternatives are single-quoted text with '' doubled, double-quoted text
			// with "" doubled, #$hex and #decimal.
			foreach (System.Text.RegularExpressions.Match part in System.Text.RegularExpressions.Regex.Matches(value, "'(?:[^']|'')*'|\"(?:[^\"]|\"\")*\"|#\\$[0-9A-Fa-f]+|#[0-9]+"))
			{
				// A match must start where the previous one ended, so any stray character between
				// parts gives null. For example, "'a'#13'b'" matches at 0, 3 and 6, each 3 long.
				if (part.Index != length)
					return null;
				length += part.Length;
				try { text.Append(part.Value[0] == '#' ? ParseCharLiteral(part.Value).ToString() : Unquote(part.Value)); }
				catch (OverflowException) { return null; }
			}
			// Text left over after the last match gives null, and an empty value gives "".
			return length == value.Length ? text.ToString() : null;
		}

		static Helpers()
		{
			InitUpperCaseTable();
		}

		/// <summary>
		/// Builds a 128-entry table that maps each ASCII code to itself, except 97–122 ('a'–'z') to
		/// 65–90 ('A'–'Z').
		/// </summary>
		private static void InitUpperCaseTable()
		{
			UpperCaseTable = new char[128];
			// only upchars (a-z); 128-, 65- are fixed and hence an optimization
			for (int i = 0; i < 128; i++)
				UpperCaseTable[i] = (char)i;

			for (int c = 97; c <= 122; c++)
				UpperCaseTable[c] = (char)(65 + (c - 97));
		}

		/// <summary>
		/// A shared public array that any caller can change; it is filled once by the static
		/// constructor.
		/// </summary>
		public static char[] UpperCaseTable;

		#endregion

		#region Naming and rendering internal (-> external) names

		public static string GetDisplayTypeName(TypeReference type)
		{
			return GetDisplayTypeName(type, true, false);
		}

		public static string GetDisplayTypeName(TypeReference type, bool withGenericParams)
		{
			return GetDisplayTypeName(type, withGenericParams, false);
		}

		/// <summary>
		/// Builds user-facing type names. Modifiers are unwrapped first, and an integer range shows
		/// as "Low .. High". Null gives "&lt;unknown type&gt;" and a meta class gives "class of X".
		/// nestedSlash applies only to the last join, because outer types are rendered with the
		/// defaults: C in B in A gives "A.B/C".
		/// </summary>
		public static string GetDisplayTypeName(TypeReference type, bool withGenericParams, bool nestedSlash)
		{
			while ((type != null) && (type.Kind == TypeKind.Modified))
			{
				if (type.IsIntegerRange)
					return type.Low + " .. " + type.High;

				// assume modified types are not important
				type = ((ModifiedType)type).ModActualType;
			}

			if (type == null) return "<unknown type>";

			if (type.IsMetaClassFor != null) return "class of " + GetDisplayTypeName(type.IsMetaClassFor, withGenericParams, nestedSlash);

			switch (type.Kind)
			{
				case TypeKind.Composite:
					return type.FullName;

				case TypeKind.Dynamic:
					return "dynamic";

				case TypeKind.GenericInstance:
					if (type.IsQueryableSequence)
					{
						return "queryable sequence of " + GetDisplayTypeName(type.GetGenInstParam(0));
					}
					else if (type.IsParallelSequence)
					{
						return "parallel sequence of " + GetDisplayTypeName(type.GetGenInstParam(0));
					}
					else if (type.IsSequence)
					{
						return "sequence of " + GetDisplayTypeName(type.GetGenInstParam(0));
					}
					else if (type.IsFuture)
					{
						if (type.GenInstParamCount == 0) return "future";
						else return "future " + GetDisplayTypeName(type.GetGenInstParam(0));
					}
					else if (type.IsNullable)
					{
						return "nullable " + GetDisplayTypeName(((NullableType)type).UnderlyingType);
					}
					else
					{
						// The definition is rendered without its generic parameters, then the
						// instance's arguments follow: "List<Int32>", not "List<T><Int32>".
						string name = GetDisplayTypeName(type.GenInstType, false) + "<";
						for (int i = 0; i < type.GenInstParamCount; i++)
						{
							if (i != 0) name += ",";
							name += GetDisplayTypeName(type.GetGenInstParam(i));
						}
						name += ">";
						return name;
					}

				case TypeKind.GenericParameter:
					return ((GenericParameterSymbol)type).NameWithCase;

				case TypeKind.Pointer:
					return "^" + GetDisplayTypeName(type.SubType);

				case TypeKind.MultiDimArray:
					int[] lows = type.LowBounds;
					int[] highs = type.HighBounds;
					// Bounds are written as low..high and high is left out when missing: lows
					// {0,0} and highs {3} give "array[0..3, 0..] of T".
					string text = "array[";
					int dim;
					for (dim = 0; dim < lows.Length; dim++)
					{
						if (dim != 0) text += ", ";
						text += lows[dim] + "..";
						if (dim < highs.Length) text += highs[dim];
					}
					text += "] of " + GetDisplayTypeName(type.SubType);
					return text;

				case TypeKind.Array:
					return "array of " + GetDisplayTypeName(type.SubType);

				case TypeKind.ByRef:
					return "^" + GetDisplayTypeName(type.SubType); // unlike in C#, using C++"ish" style ^

				default:
					if (type.Kind == 0 && type is AnonymousType) return "<anonymous type>";
					if (type.NestedIn != null)
					{
						if (nestedSlash)
							return GetDisplayTypeName(type.NestedIn) + "/" + type.NameWithCase;
						else
							return GetDisplayTypeName(type.NestedIn) + "." + type.NameWithCase;
					}

					string typeName = type.NameWithCase;
					if (typeName == null) return "";
					// The "`n" suffix is cut off, and when asked for, the definition's own
					// parameter names are added: "List`1" with parameter T gives "List<T>".
					if ((type.GenericParameterCount != 0) && (typeName.IndexOf('`') != -1))
					{
						typeName = typeName.Substring(0, typeName.IndexOf('`'));
						if (withGenericParams)
						{
							typeName += "<";
							for (int k = 0; k < type.GenericParameterCount; k++)
							{
								if (k != 0) typeName += ",";
								typeName += type.GetGenericParameter(k).NameWithCase;
							}
							typeName += ">";
						}
					}

					// The kept length is one more than the part before the suffix, so the dot
					// stays: "Foo.__Global" becomes "Foo.<Global>".
					if (typeName.EndsWith(".__Global", StringComparison.Ordinal)) return typeName.Substring(0, typeName.Length - ".__Global".Length + 1) + "<Global>";
					return typeName;
			}
		}

		#endregion

		#region Constants


		#endregion

		#region Refactoring, C# style

		/// <summary>
		/// Matches two signatures using the resolver from first's scope. The result type is
		/// compared only when asked, and static-ness is compared unless ignoreStatic is set. Var
		/// and out count as the same for each parameter: either one matches the other, but neither
		/// matches a plain parameter.
		/// </summary>
		public static bool ParametersMatch(TypeReference context, MethodDefinition first, MethodSymbol second, bool checkReturnType, bool ignoreStatic)
		{
			var resolver = first.Scope.Resolver;
			if (checkReturnType)
			{
				TypeReference firstType = resolver.InstantiateGenerics(context, first.Result.Type);
				TypeReference secondType = resolver.InstantiateGenerics(context, second.Result.Type);
				if (!OverloadResolver.Compare(firstType, secondType, true))
					return false;
			}
			if (first.ParameterCount != second.ParameterCount) return false;

			if (first.IsStatic != second.IsStatic && !ignoreStatic) return false;

			for (int i = 0; i < first.ParameterCount; i++)
			{
				var firstParam = first.GetParameter(i);
				var secondParam = second.GetParameter(i);

				TypeReference firstType = resolver.InstantiateGenerics(context, firstParam.Type);
				TypeReference secondType = resolver.InstantiateGenerics(context, secondParam.Type);
				if (OverloadResolver.Compare(firstType, secondType, true)
				    && ((firstParam.Modifier == ParameterMode.Out || firstParam.Modifier == ParameterMode.Var) == (secondParam.Modifier == ParameterMode.Out || secondParam.Modifier == ParameterMode.Var)))
					continue;
				return false;
			}

			return true;
		}

		/// <summary>
		/// Uses a resolver the caller supplies, passes false as Compare's third argument, and
		/// requires each parameter's Modifier to be exactly equal.
		/// </summary>
		public static bool ParametersMatch(OverloadResolver resolver, TypeReference context, MethodSymbol first, MethodSymbol second, bool checkReturnType, bool ignoreStatic)
		{
			if (checkReturnType)
			{
				TypeReference firstType = resolver.InstantiateGenerics(context, first.Result.Type);
				TypeReference secondType = resolver.InstantiateGenerics(context, second.Result.Type);
				if (!OverloadResolver.Compare(firstType, secondType, false))
					return false;
			}
			if (first.ParameterCount != second.ParameterCount) return false;

			if (first.IsStatic != second.IsStatic && !ignoreStatic) return false;

			for (int idx = 0; idx < first.ParameterCount; idx++)
			{
				var firstPr = first.GetParameter(idx);
				var sndPr = second.GetParameter(idx);

				TypeReference firstType = resolver.InstantiateGenerics(context, firstPr.Type);
				TypeReference secondType = resolver.InstantiateGenerics(context, sndPr.Type);
				if (OverloadResolver.Compare(firstType, secondType, false)
				    && (firstPr.Modifier == sndPr.Modifier))
					continue;

				return false;
			}
			return true;
		}

		#endregion

		#region Scoping

		public static TypeFindMethodsMask GetTypeRelation(DisplayContext context, TypeReference target, bool allowInherited)
		{
			// A null display context gives a null scope, which only matches the target through the
			// rules for a null scope.
			return GetTypeRelation((TypeReference)(context == null ? null : context.SelfType), target, allowInherited);
		}

		public static TypeFindMethodsMask GetTypeRelation(ResolutionContext scope, TypeReference target, bool allowInherited)
		{
			// ContextReference is used when set; otherwise CurrentType is used.
			if (scope.ContextReference == null)
				return GetTypeRelation(scope.CurrentType, target, allowInherited);
			else
				return GetTypeRelation(scope.ContextReference, target, allowInherited);
		}

		/// <summary>
		/// Computes the access relation of scope to target. Both types are first normalized through
		/// SelfType. A generic-parameter target is replaced by ClassConstraint, and if that is null the result is
		/// None.
		/// </summary>
		public static TypeFindMethodsMask GetTypeRelation(TypeReference scope, TypeReference target, bool allowInherited)
		{
			// Kind-0 types are replaced by their SelfType so they compare with ==.
			if (scope != null && scope.Kind == 0) scope = scope.SelfType;
			if (target != null && target.Kind == 0) target = target.SelfType;
			else if (target.Kind == TypeKind.GenericParameter)
			{
				target = ((GenericParameterSymbol)target).Wrapped;
				if (target == null)
					return TypeFindMethodsMask.None;
			}

			TypeFindMethodsMask relation;
			// The same type gets every flag.
			if (scope == target)
				relation = TypeFindMethodsMask.All;
			else if (scope != null && allowInherited && target.IsCompatibleWith(scope, null))
			{
				// An inheritance match also gets SameAssembly when the target, or the definition
				// behind a generic-instance target, is of kind 0.
				relation = TypeFindMethodsMask.Inherited;
				if (target != null && (target.Kind == 0 || (target.Kind == TypeKind.GenericInstance && target.GenInstType.Kind == 0)))
					relation |= TypeFindMethodsMask.SameAssembly;
			}
			else
			{
				relation = TypeFindMethodsMask.None;
				TypeReference baseTarget = target;
				// A generic instance is reduced to its definition before the kind-0 test. This
				// lets instances of the same definition get the SameAssembly flag.
				if (baseTarget != null && baseTarget.Kind == TypeKind.GenericInstance)
					baseTarget = ((GenericInstance)baseTarget).GenInstType;
				if (baseTarget != null && baseTarget.Kind == 0)
				{
					relation |= TypeFindMethodsMask.SameAssembly;
					// SameType and MetaClass are added only when the target's MetaClass is the scope itself or
					// the scope's generic definition.
					if ((baseTarget.MetaClass == scope) || ((scope != null) && scope.Kind == TypeKind.GenericInstance && baseTarget.MetaClass == ((GenericInstance)scope).GenInstType))
						relation |= TypeFindMethodsMask.SameType | TypeFindMethodsMask.MetaClass;
				}
			}

			// A nested scope also gets whatever its outer types can reach, and always with
			// inheritance allowed.
			if (scope != null && scope.NestedIn != null)
			{
				TypeReference outer = scope.NestedIn;
				// For a generic nested scope, the outer instance is rebuilt from the scope's first
				// outer.GenericParameterCount arguments. The outer scope's relation is then merged with inheritance
				// allowed.
				if (outer.GenericParameterCount > 0 && scope.Kind == TypeKind.GenericInstance)
				{
					TypeReference[] outerArgs = new TypeReference[outer.GenericParameterCount];
					for (int i = 0; i < outerArgs.Length; i++) outerArgs[i] = scope.GetGenInstParam(i);

					relation |= GetTypeRelation(outer.Resolver.InstantiateInterface(outer, outerArgs), target, true);
				}
				else
					relation |= GetTypeRelation(scope.NestedIn, target, true);
			}

			if (target != null && target.NestedIn != null)
			{
				// The relation to the target's outer type is merged only if the target's nested
				// access allows it from here, and SameType is never carried over.
				TypeFindMethodsMask outerRelation = GetTypeRelation(scope, target.NestedIn, allowInherited);
				if (IsAccessible(target.NestedAccess, outerRelation))
					relation |= outerRelation & ~TypeFindMethodsMask.SameType;
			}

			return relation;
		}

		/// <summary>
		/// Sets one flag per argument: (true, true) gives SameAssembly | Inherited, and (false,
		/// false) gives None.
		/// </summary>
		public static TypeFindMethodsMask BuildRelationFlags(bool inherited, bool sameAssembly)
		{
			TypeFindMethodsMask flags = TypeFindMethodsMask.None;
			if (sameAssembly) flags = flags | TypeFindMethodsMask.SameAssembly;
			if (inherited) flags = flags | TypeFindMethodsMask.Inherited;
			return flags;
		}
		#endregion

		#region Codegen

		public static bool IsFloatKind(int kind) { if ((kind == Float64Kind) || (kind == Float32Kind)) return true; return false; }

		/// <summary>
		/// True only for the four unsigned integer codes and ByRef; the signed codes return false.
		/// </summary>
		public static bool IsIntegerKindCode(int kind)
		{
			switch (kind)
			{
				case UInt8Kind:
				case UInt16Kind:
				case UInt32Kind:
				case UInt64Kind:
				case ByRefKind:
					return true;
			}
			return false;
		}

		/// <summary>
		/// True for all eight integer codes plus ByRef and Pointer.
		/// </summary>
		public static bool IsIntegerKind(int kind)
		{
			if ((kind == UInt8Kind) || (kind == Int8Kind) || (kind == UInt16Kind) || (kind == Int16Kind) || (kind == UInt32Kind) || (kind == Int32Kind) || (kind == UInt64Kind) || (kind == Int64Kind) || (kind == ByRefKind) || (kind == PointerKind))
				return true;
			return false;
		}

		public static bool IsNumericKind(int kind) { return IsIntegerKind(kind) || IsFloatKind(kind); }

		/// <summary>
		/// Ranks kinds by width: 8-bit codes give 0, 16-bit give 1, 32-bit give 2 and 64-bit give
		/// 3. Pointer and by-ref give 4, and every other kind, including floats, gives 5.
		/// </summary>
		public static int GetSizeClass(int kind)
		{
			switch (kind)
			{
				case Int8Kind:
				case UInt8Kind:
					return 0;

				case Int16Kind:
				case UInt16Kind:
					return 1;

				case Int32Kind:
				case UInt32Kind:
					return 2;

				case Int64Kind:
				case UInt64Kind:
					return 3;

				case PointerKind:
				case ByRefKind:
					return 4;

				default:
					return 5;
			}
		}

		/// <summary>
		/// Char constants are read as their character code and all other kinds through AsUInt32.
		/// </summary>
		public static uint GetUnsignedValue(ConstantValue value, ref bool overflow)
		{
			int kind = value.Kind;
			if (kind == CharKind)
				return value.AsChar;
			else
				return value.AsUInt32;
		}

		/// <summary>
		/// Char constants give their character code; any other kind is the AsUInt32 value cast to
		/// int.
		/// </summary>
		public static int GetSignedValue(ConstantValue value, ref bool overflow)
		{
			int kind = value.Kind;
			if (kind == CharKind)
				return value.AsChar;
			else
				return (int)value.AsUInt32;
		}

		#endregion

		#region White Island metadata



		#endregion

		#region Specialized casts

		/// <summary>
		/// Copies each element into a new object array of the same length; the strings themselves
		/// are shared.
		/// </summary>
		public static object[] ToObjectArray(string[] values)
		{
			object[] result = new Object[values.Length];
			for (int i = 0; i < values.Length; i++) result[i] = values[i];
			return result;
		}


		#endregion
		#region Asserts

		/// <summary>
		/// visibility 0 needs SameType. AssemblyAndProtected needs both SameAssembly and Inherited, AssemblyOrProtected needs either, Protected needs Inherited and Assembly needs SameAssembly.
		/// </summary>
		public static bool IsAccessible(AccessLevel visibility, TypeFindMethodsMask relation)
		{
			switch (visibility)
			{
				case AccessLevel.Public:
				case AccessLevel.Any:
					return true; // these two by design don't have any requirements

				case AccessLevel.Protected:
					return (relation & TypeFindMethodsMask.Inherited) != 0;
				case AccessLevel.AssemblyOrProtected:
					return (relation & TypeFindMethodsMask.Inherited) != 0 || (relation & TypeFindMethodsMask.SameAssembly) != 0;
				case AccessLevel.Assembly:
					return (relation & TypeFindMethodsMask.SameAssembly) != 0;
				case AccessLevel.AssemblyAndProtected:
					return ((relation & TypeFindMethodsMask.SameAssembly) != 0) && ((relation & TypeFindMethodsMask.Inherited) != 0);
			}
			// Only Private is left here, and it needs SameType; any other level not listed above
			// gives false.
			return visibility == AccessLevel.Private && (relation & TypeFindMethodsMask.SameType) != 0;
		}

		#endregion
		#region Weirdos

		/// <summary>
		/// A generic instance is reduced to its definition before the external check. SameType is always
		/// cleared, while SameModule is cleared only for external types.
		/// </summary>
		public static TypeFindMethodsMask ClearExternalFlags(TypeReference type, TypeFindMethodsMask relation)
		{
			if (type != null && type.Kind == TypeKind.GenericInstance) type = ((GenericInstance)type).GenInstType;
			if (type != null && type.IsExternal)
				relation = relation & ~(TypeFindMethodsMask.SameModule);

			relation = relation & ~(TypeFindMethodsMask.SameType);

			return relation;
		}

		/// <summary>
		/// Lowers A–Z in place while scanning from the end. At the first character above 127 other
		/// than 160, it drops that work and lowers the whole original string with ToLowerInvariant.
		/// Character 160 is passed through unchanged.
		/// </summary>
		public static string ToLowerFast(string value)
		{
			if (value == null) return null;
			char[] chars = value.ToCharArray(0, value.Length);
			bool nonAscii = false;
			for (int i = chars.Length - 1; i >= 0; i--)
			{
				if (chars[i] >= 'A' && chars[i] <= 'Z')
				{
					chars[i] = (char)(chars[i] + 32);
				}
				else if (chars[i] > 127 && chars[i] != 160)
				{
					nonAscii = true;
					break;
				}
			}
			if (nonAscii)
			{
				return value.ToLowerInvariant();
			}
			else
				return new string(chars);
		}

		/// <summary>
		/// Raises only ASCII a–z; every other character is kept as it is.
		/// </summary>
		public static string ToUpperSimple(string value)
		{
			if (value == null) return null;
			char[] chars = value.ToCharArray(0, value.Length);
			for (int i = chars.Length - 1; i >= 0; i--)
			{
				if (chars[i] >= 'a' && chars[i] <= 'z')
				{
					chars[i] = (char)(chars[i] - 32);
				}
			}
			return new string(chars);
		}

		public static string MakeUniqueName(ClassSymbol owner, string baseName)
		{
			if (baseName == null || baseName == "") baseName = "@Temp_";
			if (owner.FindMember(ToUpperFast(baseName), null, CodeModel.LookupFlags.None, false) == null) return baseName;
			for (int i = 1; i < 10000; i++)
				if (owner.FindMember(ToUpperFast(baseName) + i.ToString(NumberFormatInfo.InvariantInfo), null, CodeModel.LookupFlags.None, false) == null) return baseName + i.ToString(NumberFormatInfo.InvariantInfo);

			return baseName + new Random().Next().ToString(NumberFormatInfo.InvariantInfo);
		}

		/// <summary>
		/// Lowers only ASCII A–Z, with no null check.
		/// </summary>
		public static string ToLowerSimple(string value)
		{
			char[] chars = value.ToCharArray(0, value.Length);
			for (int i = chars.Length - 1; i >= 0; i--)
			{
				if (chars[i] >= 'A' && chars[i] <= 'Z')
				{
					chars[i] = (char)(chars[i] + 32);
				}
			}
			return new string(chars);
		}

		/// <summary>
		/// Lists the type's abstract methods in full display form, separated by ", ", and gives ""
		/// when there are none.
		/// </summary>
		public static string GetAbstractMethodList(TypeReference type)
		{
			MethodList methods = new MethodList();
			type.GetAbstractMethods(methods);
			if (methods.Count == 0)
				return "";

			System.Text.StringBuilder sb = new System.Text.StringBuilder();
			sb.Append(FormatMethod(methods.GetItem(0)));
			for (int i = 1; i < methods.Count; i++)
			{
				sb.Append(", ");
				sb.Append(FormatMethod(methods.GetItem(i)));
			}
			return sb.ToString();
		}

		/// <summary>
		/// Doubles single quotes and wraps the text in them: "it's" gives "'it''s'", which Unquote
		/// turns back into "it's".
		/// </summary>
		internal static string QuoteString(string value)
		{
			return "'" + value.Replace("'", "''") + "'";
		}

		#endregion
	}
}
