// Stand-in for the Pascal-style runtime's core (namespace Elrevia.Delphi): attributes, AnsiChar,
// LongBool, the class-reference base and the TObject/Exception helpers, as far as 006 calls them.
using System;
using System.Reflection;

namespace Elrevia.Delphi
{
    [AttributeUsage(AttributeTargets.All, AllowMultiple = true)]
    public sealed class TUnitNameAttribute : Attribute
    {
        public readonly string UnitName;
        public TUnitNameAttribute(string unitName) { UnitName = unitName; }
    }

    [AttributeUsage(AttributeTargets.All, AllowMultiple = true)]
    public sealed class TMethodAttribute : Attribute
    {
        public readonly uint Kind;
        public TMethodAttribute(uint kind) { Kind = kind; }
    }

    [AttributeUsage(AttributeTargets.All, AllowMultiple = true)]
    public sealed class TAliasTypeAttribute : Attribute
    {
        public readonly Type AliasType;
        public TAliasTypeAttribute(Type aliasType) { AliasType = aliasType; }
    }

    [AttributeUsage(AttributeTargets.All)]
    public sealed class IInterfaceAttribute : Attribute { }

    /// <summary>A one-byte character.</summary>
    [Serializable]
    public struct AnsiChar : IEquatable<AnsiChar>
    {
        public byte Value;
        public AnsiChar(byte value) { Value = value; }
        public static explicit operator AnsiChar(int v) { return new AnsiChar((byte)v); }
        public static explicit operator AnsiChar(byte v) { return new AnsiChar(v); }
        public static explicit operator AnsiChar(char v) { return new AnsiChar((byte)v); }
        public static implicit operator byte(AnsiChar c) { return c.Value; }
        public static implicit operator char(AnsiChar c) { return (char)c.Value; }
        public static implicit operator int(AnsiChar c) { return c.Value; }
        public static bool operator ==(AnsiChar a, AnsiChar b) { return a.Value == b.Value; }
        public static bool operator !=(AnsiChar a, AnsiChar b) { return a.Value != b.Value; }
        public bool Equals(AnsiChar other) { return Value == other.Value; }
        public override bool Equals(object obj) { return obj is AnsiChar && ((AnsiChar)obj).Value == Value; }
        public override int GetHashCode() { return Value; }
        public override string ToString() { return ((char)Value).ToString(); }
    }

    /// <summary>A four-byte Win32 BOOL.</summary>
    public struct LongBool
    {
        public int Value;
        public static implicit operator bool(LongBool b) { return b.Value != 0; }
        public static implicit operator LongBool(bool b) { return new LongBool { Value = b ? 1 : 0 }; }
    }

    /// <summary>Class reference (metaclass): names the type whose instances it stands for.</summary>
    public class TClass
    {
        protected internal RuntimeTypeHandle FInstanceTypeHandle;
        public TClass() { FInstanceTypeHandle = GetType().TypeHandle; }
        public TClass(Type t) { FInstanceTypeHandle = t.TypeHandle; }
        public Type InstanceType { get { return Type.GetTypeFromHandle(FInstanceTypeHandle); } }
    }

    /// <summary>The class-reference base every metaclass of the runtime derives from.</summary>
    public class MetaTObject : TClass
    {
        public MetaTObject() { }
        public MetaTObject(Type t) : base(t) { }
    }

    public static class TObjectHelper
    {
        public static void Free(object obj)
        {
            var d = obj as IDisposable;
            if (d != null)
                d.Dispose();
        }

        public static MetaTObject ClassType(object obj)
        {
            return new MetaTObject(obj.GetType());
        }

        public static string ClassName(TClass self) { return self.InstanceType.Name; }

        public static bool ClassNameIs(TClass self, string name)
        {
            return string.Equals(ClassName(self), name, StringComparison.OrdinalIgnoreCase);
        }

        public static MetaTObject ClassParent(TClass self)
        {
            Type b = self.InstanceType.BaseType;
            return b == null ? null : new MetaTObject(b);
        }

        public static Type ClassInfo(TClass self) { return self.InstanceType; }

        public static bool InheritsFrom(TClass self, TClass aClass)
        {
            return aClass != null && aClass.InstanceType.IsAssignableFrom(self.InstanceType);
        }

        public static MemberInfo MethodAddress(TClass self, string name)
        {
            return self.InstanceType.GetMethod(name, BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.Static | BindingFlags.IgnoreCase);
        }

        public static string MethodName(TClass self, MemberInfo code) { return code == null ? "" : code.Name; }

        public static object FieldAddress(object obj, string name)
        {
            FieldInfo f = obj.GetType().GetField(name, BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.IgnoreCase);
            return f == null ? null : f.GetValue(obj);
        }

        /// <summary>Hands Message to the instance method marked for it by name ("Dispatch" handlers are
        /// not used by 006), else leaves it unhandled.</summary>
        public static void Dispatch(object obj, ref object message)
        {
            if (message == null)
                return;
            MethodInfo m = obj.GetType().GetMethod("DefaultHandler", BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance, null, new[] { typeof(object).MakeByRefType() }, null);
            if (m != null)
            {
                var args = new object[] { message };
                m.Invoke(obj, args);
                message = args[0];
            }
        }
    }

    public static class ExceptionHelper
    {
        public static Exception CreateFmt(TClass self, string msg, object[] args)
        {
            return Create(self, Units.System.Format(msg, args), 0);
        }

        public static Exception CreateHelp(TClass self, string msg, int helpContext)
        {
            return Create(self, msg, helpContext);
        }

        public static Exception CreateFmtHelp(TClass self, string msg, object[] args, int helpContext)
        {
            return Create(self, Units.System.Format(msg, args), helpContext);
        }

        private static Exception Create(TClass self, string msg, int helpContext)
        {
            var e = (Exception)Activator.CreateInstance(self.InstanceType, msg);
            if (helpContext != 0)
                e.Data["HelpContext"] = helpContext;
            return e;
        }
    }
}

namespace Elrevia.Delphi.System
{
    /// <summary>The namespace of the runtime's System unit types; 006 names it in a using directive
    /// only, so it holds just this marker.</summary>
    public sealed class SystemUnit
    {
        private SystemUnit() { }
    }
}
