/*
 * Defines, under framework namespaces, minimal types with framework names. The attributes discard
 * their constructor arguments, the SOAP and binary formatters write nothing and read back null,
 * and StringDictionary is always empty. It also adds extension methods for string and
 * StringBuilder. Code compiled against these types gets exactly those results, so a serialization
 * round trip through them yields null.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.IO;
using System.Text;
using System.Collections.Specialized;
using System.ComponentModel.Design.Serialization;
using System.Drawing.Design;
using System.Runtime.Serialization.Formatters.Soap;
using System.Runtime.Serialization.Formatters;
using System.Runtime.Serialization.Formatters.Binary;

namespace System
{
	public class SerializableAttribute : Attribute {}
}

namespace System.Runtime.Serialization.Formatters.Soap
{
	public sealed class SoapFormatter
	{
		private FormatterAssemblyStyle m_AssemblyFormat;
		private FormatterTypeStyle m_TypeFormat;

		public SoapFormatter() { }

		public Object Deserialize(Stream serializationStream)
		{
			// Returns null without reading the stream, so callers deserializing through it receive
			// null.
			return null;
		}

		/// <summary>
		/// Writes nothing to the stream.
		/// </summary>
		public void Serialize(Stream serializationStream, Object graph) {}

		public FormatterAssemblyStyle AssemblyFormat
		{
			get
			{
				return m_AssemblyFormat;
			}
			set
			{
				m_AssemblyFormat = value;
			}
		}


		/// <summary>
		/// AssemblyFormat, FilterLevel and TypeFormat are only stored; nothing here reads them.
		/// </summary>
		private TypeFilterLevel m_FilterLevel;
		public TypeFilterLevel FilterLevel
		{
			get
			{
				return m_FilterLevel;
			}
			set
			{
				m_FilterLevel = value;
			}
		}

		public FormatterTypeStyle TypeFormat
		{
			get
			{
				return m_TypeFormat;
			}
			set
			{
				m_TypeFormat = value;
			}
		}
	}
}

namespace System.Runtime.Serialization.Formatters.Binary
{
	public class BinaryFormatter
	{
		/// <summary>
		/// Serialize writes nothing, and Deserialize returns null without reading.
		/// </summary>
		public void Serialize (Stream serializationStream, Object graph) {}
		public Object Deserialize(Stream serializationStream)
		{
			return null;
		}
	}
}

namespace System.Drawing
{
  public class ToolboxBitmapAttribute : Attribute
  {
    public ToolboxBitmapAttribute(Type t)
    { 
    } 
  }
}

namespace System.Drawing.Design
{
	public class UITypeEditor
	{

	}
}

namespace System.ComponentModel
{
    public sealed class BrowsableAttribute : Attribute
    {
        public BrowsableAttribute(bool browsable) {}
    }

	public class ToolboxItemAttribute : Attribute
	{
		public ToolboxItemAttribute(bool defaultType) { }
	}

  	public sealed class DesignerAttribute : Attribute
	{
		public DesignerAttribute(string designerTypeName, Type designerBaseType) {}
	}

    public sealed class EditorAttribute : Attribute
    {
        public EditorAttribute(string typeName, Type baseType) {}
    }

    public sealed class DesignerSerializationVisibilityAttribute : Attribute
    {
        public DesignerSerializationVisibilityAttribute(DesignerSerializationVisibility visibility) 
        {
        }
    }

    public sealed class ListBindableAttribute : Attribute
    {
        public ListBindableAttribute(bool listBindable) {}
    }
}

namespace System.ComponentModel.Design.Serialization
{
	public class dummy
	{
	}
}

namespace System.Collections.Specialized
{
	public class StringDictionary : IEnumerable
	{
		public bool ContainsKey(string key)
		{
			// Always false; the indexer returns an empty string and discards sets, so the
			// dictionary never holds entries.
			return false;
		}

		public virtual string this[string key]
		{
			get
			{
				return "";
			}
			set
			{
			}
		}

		public IEnumerator GetEnumerator()
		{
			// Enumerates an empty array, so iteration yields nothing.
			return new string[0].GetEnumerator();
		}

	}
}

namespace System
{
	public static class EcoStringExtender
	{
		/// <summary>
		/// Ignores its arguments and returns an empty array. C# prefers an instance method of
		/// string with a matching signature over this extension, so it applies only where no such
		/// method exists.
		/// </summary>
		public static string[] Split(this string root, char[] separator, int count)
		{
			return new string[0];
		}

		public static string ToUpperInvariant(this string root)
		{
			// ToUpper uses the current culture, so results can differ from invariant casing under
			// cultures with special casing rules.
			return root.ToUpper();
		}
	}
}

namespace Infralution.Licensing
{
	public class LicenseProviderAttribute : Attribute
	{
		public LicenseProviderAttribute(Type t)
		{
		}
	}
}

namespace System.Text
{
	public static class StringBuilderExtender
	{
		/// <summary>
		/// Does nothing. As with Split, an instance Insert(int, char) on StringBuilder takes
		/// precedence where one exists.
		/// </summary>
		public static void Insert(this StringBuilder sb, int index, char ch)
		{
		}
	}
}
