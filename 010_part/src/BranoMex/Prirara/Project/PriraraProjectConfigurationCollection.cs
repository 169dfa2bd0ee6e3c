/*
 * Holds an ordered, typed list of project configurations and moves them to and from XML. Load
 * turns each child of a node into a configuration, appended in document order. SaveClassicNodes
 * writes each one back as a Configuration element, while SaveConfigurations has each configuration
 * append its own property group under one node.
 */
namespace BranoMex.Prirara.Project
{
	using System;
	using System.Collections;
	using System.Runtime.InteropServices;
	using System.Windows.Forms;
	using System.Xml;

	[ComVisible(false)]
	internal class PriraraProjectConfigurationCollection : CollectionBase
	{
		public const string ConfigurationElementName = "Configuration";
		public int Add(PriraraProjectConfiguration configuration)
		{
			return List.Add(configuration);
		}
		/// <summary>
		/// Scans from the start using the same == test as Find, so the first match wins and -1
		/// means no match.
		/// </summary>
		public int IndexOf(PriraraProjectConfiguration configuration)
		{
			for (int i=0; i < List.Count; i++)
			{
				if (this[i] == configuration)
				{
					return i;
				}
			}
			return -1;
		}
		public void Insert(int index, PriraraProjectConfiguration configuration)
		{
			List.Insert(index, configuration);
		}
		public void Remove(PriraraProjectConfiguration configuration)
		{
			List.Remove(configuration);
		}
		public PriraraProjectConfiguration Find(PriraraProjectConfiguration configuration)
		{
			foreach (PriraraProjectConfiguration item in this)
			{
				if (item == configuration)
				{
					return item;
				}
			}
			return null;
		}
		/// <summary>
		/// Compares lowered names, so "Debug" finds "DEBUG"; name must not be null, and the first
		/// match is returned.
		/// </summary>
		public PriraraProjectConfiguration Find(string name) 
		{
			string lowerName = name.ToLower();
			foreach (PriraraProjectConfiguration item in this)
			{
				if (item.Name.ToLower() == lowerName)
				{
					return item;
				}
			}
			return null;
		}
		public bool Contains(PriraraProjectConfiguration configuration)
		{
			return !(Find(configuration) == null);
		}
		/// <summary>
		/// Appends to any existing items rather than replacing them, and every child node of any
		/// node type yields one configuration.
		/// </summary>
		public void Load(XmlNode node, bool classic)
		{
			XmlNode child = node.FirstChild;
			while (child != null)
			{
				PriraraProjectConfiguration configuration = new PriraraProjectConfiguration();
				configuration.Load(child, classic);
				Add(configuration);
				child = child.NextSibling;
			}
		}
		public void SaveClassicNodes(XmlNode node)
		{
			for (int i=0; i < Count; i++)
			{
				XmlNode child = node.OwnerDocument.CreateElement("Configuration");
				this[i].SaveClassic(child);
				node.AppendChild(child);
			}
		}
		/// <summary>
		/// The flag is passed unchanged to each configuration.
		/// </summary>
		public void SaveConfigurations(XmlNode node, bool flag)
		{
			for (int i=0; i < Count; i++)
			{ 
				this[i].AppendPropertyGroup(node, flag);
			}
		}
		public PriraraProjectConfiguration this [int index]
		{
			get { return (PriraraProjectConfiguration) List[index]; }
			set { List[index] = value; }
		}

	}
}
