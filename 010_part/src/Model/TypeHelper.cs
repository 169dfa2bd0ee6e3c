namespace ڄ
{
    using System;
    using System.Collections.Generic;
    using System.Text;

    /// <summary>
    /// Static helpers over types and the scalar type codes (callers also name it TypeNames).
    /// Codes (the kinds ConstantValue gives the runtime types): 1 Boolean, 2 Char, 3 SByte, 4 Byte,
    /// 5 Int16, 6 UInt16, 7 Int32, 8 UInt32, 9 Int64, 10 UInt64, 11 Single, 12 Double, 13 String,
    /// 14 Decimal, 15 IntPtr (boxed as a long), 16 UIntPtr (boxed as a ulong); 0 for any other
    /// type. The integer codes pair up by size, signed on the odd code.
    /// </summary>
    public static class TypeHelper
    {
        private static readonly Dictionary<string, int> codes = new Dictionary<string, int>(StringComparer.OrdinalIgnoreCase)
        {
            { "System.Boolean", 1 }, { "System.Char", 2 }, { "System.SByte", 3 }, { "System.Byte", 4 },
            { "System.Int16", 5 }, { "System.UInt16", 6 }, { "System.Int32", 7 }, { "System.UInt32", 8 },
            { "System.Int64", 9 }, { "System.UInt64", 10 }, { "System.Single", 11 }, { "System.Double", 12 },
            { "System.String", 13 }, { "System.Decimal", 14 }, { "System.IntPtr", 15 }, { "System.UIntPtr", 16 },
        };

        public static int GetTypeCode(string fullName)
        {
            int code;
            return fullName != null && codes.TryGetValue(fullName, out code) ? code : 0;
        }

        /// <summary>Integer codes (3 to 10, 15 and 16): the ordinal types of set elements and ranges.</summary>
        public static bool IsOrdinalCode(int code)
        {
            return code >= 3 && code <= 10 || code == 15 || code == 16;
        }

        /// <summary>Signed integer codes.</summary>
        public static bool IsIntegerKindCode(int code)
        {
            return code == 3 || code == 5 || code == 7 || code == 9 || code == 15;
        }

        public static bool IsFloatCode(int code)
        {
            return code == 11 || code == 12;
        }

        public static bool IsNumericCode(int code)
        {
            return IsOrdinalCode(code) || IsFloatCode(code) || code == 14;
        }

        /// <summary>Size class of an integer or float code: 1 byte, 2, 4 or 8 bytes give 1 to 4.</summary>
        public static int GetSizeClass(int code)
        {
            switch (code)
            {
                case 3: case 4: return 1;
                case 2: case 5: case 6: return 2;
                case 7: case 8: case 11: case 15: case 16: return 3;
                case 9: case 10: case 12: case 14: return 4;
                default: return 0;
            }
        }

        /// <summary>
        /// The relation a lookup is made under: inherited (through a descendant) and/or from the same
        /// assembly. The model's lookups take no relation yet, so the mask does not narrow by it;
        /// which of instance and static members are seen is chosen by the lookup called.
        /// </summary>
        public static TypeFindMethodsMask BuildRelationFlags(bool inherited, bool sameAssembly)
        {
            return TypeFindMethodsMask.All;
        }

        /// <summary>
        /// The methods of type that code in current sees through a value: instance methods, and
        /// static ones as well when the value is self or a type name.
        /// </summary>
        /// <summary>The relation of the member being resolved (its self type) to type.</summary>
        public static TypeFindMethodsMask GetTypeRelation(DisplayContext context, TypeReference type, bool throughSelfOrType)
        {
            return GetTypeRelation(context == null ? null : context.SelfType, type, throughSelfOrType);
        }

        public static TypeFindMethodsMask GetTypeRelation(TypeReference current, TypeReference type, bool throughSelfOrType)
        {
            return throughSelfOrType ? TypeFindMethodsMask.All : TypeFindMethodsMask.Instances;
        }

        public static string GetDisplayTypeName(TypeReference type)
        {
            if (type == null) return "<nil>";
            return type.FullName ?? type.Name ?? "";
        }

        /// <summary>Name and parameter list of a method for a message, with generic arguments put in.</summary>
        public static string FormatMethod(TypeReference owner, MethodSymbol method, IList<TypeReference> genericArgs, bool withParameters, bool withResult, bool withOwner)
        {
            StringBuilder sb = new StringBuilder();
            if (withOwner && owner != null) sb.Append(GetDisplayTypeName(owner)).Append('.');
            sb.Append(method.Name);
            if (genericArgs != null && genericArgs.Count > 0)
            {
                sb.Append('<');
                for (int i = 0; i < genericArgs.Count; i++)
                    sb.Append(i == 0 ? "" : ",").Append(GetDisplayTypeName(genericArgs[i]));
                sb.Append('>');
            }
            if (withParameters)
            {
                sb.Append('(');
                for (int i = 0; i < method.ParameterCount; i++)
                {
                    TypeReference type = method.GetParameter(i).Type;
                    if (owner != null && owner.Resolver != null && owner.Kind == TypeKind.GenericInstance)
                        type = owner.Resolver.InstantiateGenerics((GenericInstance)owner, genericArgs, type);
                    sb.Append(i == 0 ? "" : "; ").Append(GetDisplayTypeName(type));
                }
                sb.Append(')');
            }
            if (withResult && method.Result != null && method.Result.Type != null)
                sb.Append(": ").Append(GetDisplayTypeName(method.Result.Type));
            return sb.ToString();
        }

        /// <summary>Upper-case key of a type name as the resolver registers it ("System.Int32" gives "SYSTEM.INT32").</summary>
        public static string NormalizeTypeName(string name)
        {
            return name == null ? null : name.Trim().ToUpperInvariant();
        }
    }
}
