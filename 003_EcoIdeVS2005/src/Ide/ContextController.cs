using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Windows.Forms;

namespace Eco.Handles.Design
{
	/// <summary>
	/// Content of the ContextAgent tool window: lists the components of the active designer whose
	/// types were registered with RegisterAgentType, and follows the designer that is active.
	/// </summary>
	public sealed class ContextController
	{
		static readonly ContextController m_Instance = new ContextController();
		readonly List<Type> m_AgentTypes = new List<Type>();
		IDesignerEventService m_DesignerEventService;
		Panel m_RootControl;
		ListBox m_List;

		public static ContextController Instance
		{
			get { return m_Instance; }
		}

		ContextController()
		{
		}

		/// <summary>The panel is made on first use and is the same on every call.</summary>
		public Control GetRootControl()
		{
			if (m_RootControl == null)
			{
				m_RootControl = new Panel();
				m_List = new ListBox();
				m_List.Dock = DockStyle.Fill;
				m_List.IntegralHeight = false;
				m_RootControl.Controls.Add(m_List);
				Refresh();
			}
			return m_RootControl;
		}

		/// <summary>Registers a component type the context agent shows.</summary>
		public void RegisterAgentType(Type componentType)
		{
			if (!m_AgentTypes.Contains(componentType))
				m_AgentTypes.Add(componentType);
		}

		/// <summary>Follows the active designer of the given service from now on.</summary>
		public void Initialize(IDesignerEventService designerEventService)
		{
			if (m_DesignerEventService != null)
				m_DesignerEventService.ActiveDesignerChanged -= ActiveDesignerChanged;
			m_DesignerEventService = designerEventService;
			if (m_DesignerEventService != null)
				m_DesignerEventService.ActiveDesignerChanged += ActiveDesignerChanged;
		}

		void ActiveDesignerChanged(object sender, ActiveDesignerEventArgs e)
		{
			Refresh();
		}

		/// <summary>The components of the active designer that the agent knows, as "name (type)".</summary>
		public IList<string> GetContextItems()
		{
			List<string> result = new List<string>();
			IDesignerHost host = m_DesignerEventService == null ? null : m_DesignerEventService.ActiveDesigner;
			if (host == null || host.Container == null)
				return result;
			foreach (IComponent component in host.Container.Components)
				foreach (Type t in m_AgentTypes)
					if (t.IsInstanceOfType(component))
					{
						string name = component.Site != null ? component.Site.Name : "";
						result.Add(name + " (" + component.GetType().Name + ")");
						break;
					}
			return result;
		}

		/// <summary>Fills the list again; nothing happens before the panel exists.</summary>
		public void Refresh()
		{
			if (m_List == null)
				return;
			m_List.BeginUpdate();
			m_List.Items.Clear();
			foreach (string item in GetContextItems())
				m_List.Items.Add(item);
			m_List.EndUpdate();
		}
	}
}
