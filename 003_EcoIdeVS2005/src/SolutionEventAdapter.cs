/*
 * Lets a standard EventHandler receive DTE's parameterless solution event, calling it with a null
 * sender and new EventArgs. Equality and hash code follow the wrapped handler, so IdeServiceImpl
 * can find the adapter from the handler alone.
 */
using System;
using Microsoft.VisualStudio.Shell;

namespace Eco.Ide.VS2005
{
	public class SolutionEventAdapter
	{
		EventHandler m_FinalDestination;

		public EventHandler FinalDestination
		{
			get { return m_FinalDestination;}
		}


		public SolutionEventAdapter(EventHandler finalDestination)
		{
			m_FinalDestination = finalDestination;
		}


		/// <summary>
		/// One-sided: adapter.Equals(handler) is true, but handler.Equals(adapter) is not, so
		/// lookups must call Equals on the adapter.
		/// </summary>
		public override bool Equals(object obj)
		{
			return m_FinalDestination.Equals(obj);
		}

		public override int GetHashCode()
		{
			return m_FinalDestination.GetHashCode();
		}

		public void SolutionEvent()
		{
			FinalDestination(null, new EventArgs());
		}

	}
}
