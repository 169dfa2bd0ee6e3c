/*
 * Maps boxed .NET primitives and strings to the ValueMessages.PrimitiveValue message and back,
 * using a numeric Kind code to say which value field is set. Both directions must use the same
 * Kind numbers, which run from 1 for Boolean to 13 for String.
 */
using System;

namespace BranoMex.Prirara.VisualStudio.ExpressionEvaluator
{
    internal static class PrimitiveValueConverter
    {
        /// <summary>
        /// Returns null for null and for any type code not listed, such as Decimal, DateTime or
        /// Object, so callers must treat null as not convertible.
        /// </summary>
        public static ValueMessages.PrimitiveValue ToPrimitiveValue(object value)
        {
            if (value == null)
            {
                return null;
            }
            ValueMessages.PrimitiveValue result = new ValueMessages.PrimitiveValue();
            // Type.GetTypeCode on an enum type gives its underlying type's code, and unboxing an
            // enum to that type is allowed, so an enum is sent as its plain integer and loses its
            // enum type.
            switch (Type.GetTypeCode(value.GetType()))
            {
                case TypeCode.Boolean:
                    result.Kind = 1;
                    result.BoolValue = (bool)value;
                    break;
                case TypeCode.Byte:
                    result.Kind = 4;
                    result.ByteValue = (byte)value;
                    break;
                case TypeCode.Char:
                    result.Kind = 2;
                    result.CharValue = (char)value;
                    break;
                case TypeCode.Double:
                    result.Kind = 12;
                    result.DoubleValue = (double)value;
                    break;
                case TypeCode.Int16:
                    result.Kind = 5;
                    result.Int16Value = (short)value;
                    break;
                case TypeCode.Int32:
                    result.Kind = 7;
                    result.Int32Value = (int)value;
                    break;
                case TypeCode.Int64:
                    result.Kind = 9;
                    result.Int64Value = (long)value;
                    break;
                case TypeCode.SByte:
                    result.Kind = 3;
                    result.SByteValue = (sbyte)value;
                    break;
                case TypeCode.String:
                    result.Kind = 13;
                    // String is the only reference type handled here, since a null value has
                    // already returned.
                    result.StringValue = (string)value;
                    break;
                case TypeCode.Single:
                    result.Kind = 11;
                    result.SingleValue = (float)value;
                    break;
                case TypeCode.UInt16:
                    result.Kind = 6;
                    result.UInt16Value = (ushort)value;
                    break;
                case TypeCode.UInt32:
                    result.Kind = 8;
                    result.UInt32Value = (uint)value;
                    break;
                case TypeCode.UInt64:
                    result.Kind = 10;
                    result.UInt64Value = (ulong)value;
                    break;
                default:
                    return null;
            }
            return result;
        }

        /// <summary>
        /// Reverses ToPrimitiveValue by Kind and returns the matching field boxed as its own type,
        /// so a PrimitiveValue with Kind 5 and Int16Value 7 comes back as a boxed short 7, not an
        /// int.
        /// </summary>
        public static object FromPrimitiveValue(ValueMessages.PrimitiveValue value)
        {
            if (value == null)
            {
                return null;
            }
            switch (value.Kind)
            {
                case 1:
                    return value.BoolValue;
                case 4:
                    return value.ByteValue;
                case 2:
                    return value.CharValue;
                case 12:
                    return value.DoubleValue;
                case 5:
                    return value.Int16Value;
                case 7:
                    return value.Int32Value;
                case 9:
                    return value.Int64Value;
                case 3:
                    return value.SByteValue;
                case 11:
                    return value.SingleValue;
                case 13:
                    return value.StringValue;
                case 6:
                    return value.UInt16Value;
                case 8:
                    return value.UInt32Value;
                case 10:
                    return value.UInt64Value;
                // An unrecognised Kind gives null, the same result as a null message.
                default:
                    return null;
            }
        }
    }
}
