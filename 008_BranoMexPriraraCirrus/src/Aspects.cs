/*
 * Static members for reading the current method name, class name, parameters, locals and result,
 * and for running the original body. As written, each one returns null or default(T), and
 * OriginalBody does nothing, so a caller gets no data from running them.
 */
namespace BranoMex.Prirara.Cirrus
{
    using System;

    public static class Aspects
    {
        public static String MethodName()
        {
            return null;
        }

        public static String ClassName()
        {
            return null;
        }
        public static Object[] GetParameters()
        {
            return null;
        }

        public static Object RequireParameter()
        {
            return null;
        }
        public static void OriginalBody()
        {
            ;
        }

        public static Object RequireLocal()
        {
            return null;
        }

        public static Object RequireResult()
        {
            return null;
        }

        /// <summary>
        /// For a value type T, the generic forms return its zero value (for example 0 for Int32),
        /// not null.
        /// </summary>
        public static T RequireParameter<T>() { return default(T); }

        public static T RequireResult<T>() { return default(T); }

        public static T RequireLocal<T>() { return default(T); }
    }
}
