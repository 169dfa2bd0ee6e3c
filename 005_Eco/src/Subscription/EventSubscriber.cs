/*
 * Publish/subscribe plumbing. A Publisher holds an array of ISubscriber plus a plain EventHandler;
 * Send calls the handler, then every subscriber from a snapshot copy, and collects dead
 * subscribers when any Receive returns false. EventSubscriber offers an ordinary event and hands
 * publishers a SubscriberAdapter that holds it only through a WeakReference, so subscribing
 * doesn't keep it alive. Once it is collected or cancelled, the adapter reports itself dead and
 * the publisher drops it. PublisherList keeps Publishers by integer index, in a single-entry or a
 * dense-range form.
 */
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;

namespace Eco.Subscription
{
	public sealed class EventSubscriber
	{
		private EventHandler m_GenericEvent;

		public event EventHandler Receive
		{
			// Synchronized locks on this instance, so concurrent add and remove calls don't lose
			// handlers.
			[MethodImpl(MethodImplOptions.Synchronized)]
			add
			{
				m_GenericEvent += value;
			}
			[MethodImpl(MethodImplOptions.Synchronized)]
			remove
			{
				m_GenericEvent -= value;
			}
		}

		private void DoReceive(object sender, EventArgs e)
		{
			if (m_GenericEvent != null)
			{
				m_GenericEvent(sender, e);
			}
		}

		public void CancelAllSubscriptions()
		{
			// Deactivating clears the adapter's weak reference, so every publisher holding it sees
			// a dead subscriber at its next Send or collection. A later AsISubscriber creates a
			// new adapter that has to be subscribed again.
			if (m_SubscriberAdapter != null)
			{
				m_SubscriberAdapter.Deactivate();
				m_SubscriberAdapter = null;
			}
		}

		/// <summary>
		/// Get an interface (ISubscriber) to be used when subscribing to a Publisher (or a derived class)
		/// </summary>
		/// <value>An interface used for subscribing</value>
		public ISubscriber AsISubscriber
		{
			get
			{
				// The same adapter is returned until cancelled, so adding it to one publisher
				// twice is caught by ContainsSubscriber.
				if (m_SubscriberAdapter == null)
				{
					m_SubscriberAdapter = new SubscriberAdapter(this);
				}
				return m_SubscriberAdapter;
			}
		}

		private SubscriberAdapter m_SubscriberAdapter = null;

		private class SubscriberAdapter : SubscriberAdapterBase
		{
			public SubscriberAdapter(Object subscriber) : base(subscriber) { }

			/// <summary>
			/// The cast holds because this adapter is only created by EventSubscriber with itself
			/// as the target.
			/// </summary>
			protected override void DoReceive(object sender, EventArgs e, object actualSubscriber)
			{
				((EventSubscriber)actualSubscriber).DoReceive(sender, e);
			}
		}
	}

	/// <summary>
	/// This is the interface used by publisher to post change notification.
	/// Normally the EventSubscriber class is used by the data processing classes.
	/// Utilisation of a different class to implement ISubscriber is foreseen for certain GUI controls using
	/// winforms data binding.
	/// </summary>
	/// <seealso cref="Publisher.AddSubscription(ISubscriber)"/>
	public interface ISubscriber
	{
		/// <summary>
		/// Receive the published event.
		/// This method is called by the publisher as part of its Send function.
		/// </summary>
		/// <param name="sender">Publisher sending the publish event</param>
		/// <param name="e">Arguments describing the published event</param>
		/// <returns>True if receiver still alive, i.e. still needs published messages.</returns>
		/// <seealso cref="Publisher.Send(Object, EventArgs)"/>
		bool Receive(Object sender, EventArgs e);

		/// <summary>
		/// Called by a publisher when sorting out dead subscribes periodically.
		/// If a subscriber is aware of being dead or aware of no longer wants published messages
		/// it should return false when this method is called.
		/// </summary>
		/// <returns>False if subscriber is dead, true if subscriber still needs publications</returns>
		/// <seealso cref="Publisher.CollectSubscribers"/>
		bool IsAlive();
	}

	public abstract class SubscriberAdapterBase : ISubscriber
	{
		protected SubscriberAdapterBase(Object subscriber)
		{
			// Holds the subscriber weakly, so a publisher's list alone doesn't keep it from
			// garbage collection.
			actualSubscriberWeakReference = new WeakReference(subscriber);
		}

		protected abstract void DoReceive(Object sender, EventArgs e, Object actualSubscriber);

		bool ISubscriber.Receive(Object sender, EventArgs e)
		{
			Object actualSubscriber = null;
			if (actualSubscriberWeakReference != null)
				actualSubscriber = actualSubscriberWeakReference.Target;
			if (actualSubscriber != null)
				DoReceive(sender, e, actualSubscriber);
			// Returns false once deactivated or once the target has been collected; Publisher.Send
			// then runs CollectSubscribers.
			return actualSubscriberWeakReference != null && actualSubscriber != null;
		}

		public Object ActualSubscriber
		{
			get
			{
				if (actualSubscriberWeakReference != null)
				{
					return actualSubscriberWeakReference.Target;
				}
				else
				{
					return null;
				}
			}
		}

		public void Deactivate()
		{
			actualSubscriberWeakReference = null;
		}

		public bool IsAlive()
		{
			// Reports only whether the weak target is still reachable; after Deactivate it is
			// always false.
			if (actualSubscriberWeakReference != null)
				return actualSubscriberWeakReference.IsAlive;
			else return false;
		}

		private WeakReference actualSubscriberWeakReference;
	}

	public sealed class SubscriberPair
	{
		public static SubscriberPair Empty
		{
			get
			{
				return empty;
			}
		}

		public ISubscriber ValueChangeSubscriber
		{
			get
			{
				return valueChangeSubscriber;
			}
		}

		public ISubscriber ResubscribeSubscriber
		{
			get
			{
				return resubscribeSubscriber;
			}
		}

		public SubscriberPair(ISubscriber valueChangeSubscriber, ISubscriber resubscribeSubscriber)
		{
			this.valueChangeSubscriber = valueChangeSubscriber;
			this.resubscribeSubscriber = resubscribeSubscriber;
		}

		private readonly ISubscriber valueChangeSubscriber;
		private readonly ISubscriber resubscribeSubscriber;
		/// <summary>
		/// Shared instance with both subscribers null.
		/// </summary>
		private static readonly SubscriberPair empty = new SubscriberPair(null, null);
	}

	public sealed class TestSubscriber : ISubscriber
	{
		/// <summary>
		/// The argument is ignored; this subscriber records events itself.
		/// </summary>
		public TestSubscriber(Object subscriber)
		{
		}

		bool ISubscriber.Receive(Object sender, EventArgs e)
		{
			// After Deactivate, Receive records nothing and returns false, so a publisher drops
			// it.
			if (m_Active)
			{
				m_Events.Add(e);
			}
			return m_Active;
		}

		public EventArgs[] Events
		{
			get
			{
				return m_Events.ToArray();
			}
		}

		public void Clear()
		{
			m_Events = new System.Collections.Generic.List<EventArgs>();
		}

		public void Deactivate()
		{
			m_Events = null;
			m_Active = false;
		}

		bool ISubscriber.IsAlive()
		{
			return m_Active;
		}

		private System.Collections.Generic.List<EventArgs> m_Events = new System.Collections.Generic.List<EventArgs>();
		private bool m_Active = true;
	}

	public sealed class Publisher
	{
		#region class methods
		/// <summary>
		/// Above this many subscribers, ContainsSubscriber switches from a linear scan to a
		/// dictionary.
		/// </summary>
		private const int useDictionaryCount = 10;

		public Publisher()
		{ }

		/// <summary>
		/// Publish an event, i.e. call all subscribers.
		/// </summary>
		/// <param name="sender">The publisher is most often the sender argument, but not fixed</param>
		/// <param name="e">Event arguments are object specific</param>
		/// <returns>True if at least one subscriber has reported itself to need subscriptions.
		///			 False if only dead subscribers were included in publishing</returns>
		/// <seealso cref="ISubscriber.Receive"/>
		/// <seealso cref="ISubscriber.IsAlive"/>
		public bool Send(Object sender, EventArgs e)
		{
			if (m_GenericEvent != null)
			{
				m_GenericEvent(sender, e);
			}

			if (count > 0)
			{
				bool somethingSucceded = false;
				// The snapshot keeps subscribers added or removed during a Receive from disturbing
				// this loop; ones added now are first called on the next Send.
				ISubscriber[] sendList = new ISubscriber[count];
				Array.Copy(m_List, m_List.GetLowerBound(0), sendList, sendList.GetLowerBound(0), count);
				bool acceptEvent;
				int index;
				int end = count;
				for (index = 0; index < end; index++)
				{
					acceptEvent = sendList[index].Receive(sender, e);
					// The flag is set when any subscriber returns false, which triggers
					// collection.
					if (!acceptEvent)
					{
						somethingSucceded = true;
					}
				}

				if (somethingSucceded)
				{
					CollectSubscribers();
				}

				// Resizes to the current count: it frees the array at zero, or shrinks it when
				// count has fallen below m_ShrinkLimit.
				AdjustSize(count);
			}

			return HasSubscribers;
		}

		/// <summary>
		/// Tests if any subscribers is available.
		/// </summary>
		/// <remarks>
		/// Number may be larger than actual if dead subscribers are added and not collected.
		/// </remarks>
		/// <value>True if at least one subscriber exists.</value>
		public bool HasSubscribers
		{
			get
			{
				return count > 0 || m_GenericEvent != null;
			}
		}

		private void AdjustSize(int newCount)
		{
			// Zero subscribers free the array; the next AdjustSize from AddSubscription sees
			// m_List null and allocates.
			if (newCount == 0)
			{
				m_List = null;
				m_ShrinkLimit = -1;
			}
			else if (newCount < m_ShrinkLimit || m_List == null || m_List.Length < newCount)
			{
				// Collecting first may lower count; only the first count entries, already
				// compacted, are copied.
				CollectSubscribers();
				int newSize = newCount * 2;
				ISubscriber[] newList = new ISubscriber[newSize];
				if (m_List != null)
					Array.Copy(m_List, m_List.GetLowerBound(0), newList, newList.GetLowerBound(0), count);
				m_List = newList;
				m_ShrinkLimit = newSize / 2 - 2;
			}
		}

		/// <summary>
		/// Add another subscriber.
		/// </summary>
		/// <remarks>
		/// Doesn't include any filtering, i.e. all subscribers will be treated alike at publish events.
		/// The same subscriber may safely be added more than once.
		/// </remarks>
		/// <param name="subscriber">Object to be added as a subscriber</param>
		/// <seealso cref="ISubscriber"/>
		public void AddSubscription(ISubscriber subscriber)
		{
			if (subscriber == null)
				throw new ArgumentNullException("subscriber");

			// Duplicates are ignored, compared by reference in the scan or by the dictionary's key
			// comparison.
			if (ContainsSubscriber(subscriber))
				return;

			// Capacity is ensured before the store, and AdjustSize may collect dead subscribers
			// first, lowering count.
			AdjustSize(count + 1);
			m_List[count++] = subscriber;
			if (m_SubscriberDictionary != null)
				m_SubscriberDictionary.Add(subscriber, null);
		}

		public bool ContainsSubscriber(ISubscriber subscriber)
		{
			int index;

			// Built lazily once count exceeds 10, e.g. on the check for a twelfth subscriber, and
			// then kept in step by AddSubscription and CollectSubscribers.
			if (m_SubscriberDictionary == null && count > useDictionaryCount)
			{
				m_SubscriberDictionary = new Dictionary<ISubscriber, object>();
				index = count;
				while (index-- > 0)
					m_SubscriberDictionary.Add(m_List[index], null);
			}

			if (m_SubscriberDictionary == null)
			{
				index = count;
				while (index-- > 0)
					if (subscriber == m_List[index])
						return true;
				return false;
			}
			else
				return m_SubscriberDictionary.ContainsKey(subscriber);
		}

		/// <summary>
		/// Cleans up the subscribers removing any that have reported themselves dead.
		/// Should also be called to ensure free of dead subscribers if bad life 
		/// expectancy reports are received.
		/// </summary>
		/// <seealso cref="ISubscriber.IsAlive"/>
		public void CollectSubscribers()
		{
			int collected = 0;
			ISubscriber subscriber;
			// Compacts in place: each live entry moves left by the number of dead ones before it.
			// For example, [A dead, B, C dead, D] leaves B and D in slots 0 and 1 with count 2.
			for (int i = 0; i < count; i++)
			{
				subscriber = m_List[i];

				// Every slot below count must hold a subscriber; a null there throws.
				if (subscriber == null)
					throw new InvalidOperationException(Eco.Interfaces.InterfacesStringRes.sListIsNull);

				if (!subscriber.IsAlive())
				{
					collected++;
					if (m_SubscriberDictionary != null)
						m_SubscriberDictionary.Remove(subscriber);
				}
				else if (collected > 0)
				{
					m_List[i - collected] = subscriber;
					m_List[i] = null;
				}
			}
			count -= collected;
			// Below 10 the dictionary is dropped and lookups go back to a linear scan. At exactly
			// 10 the existing state is kept.
			if (count < useDictionaryCount)
				m_SubscriberDictionary = null;
		}
		#endregion

		/// <summary>
		/// Number of used slots at the front of m_List; slots at and beyond it are ignored.
		/// </summary>
		private int count;

		private Dictionary<ISubscriber, Object> m_SubscriberDictionary;

		private ISubscriber[] m_List = new ISubscriber[4];

		/// <summary>
		/// -1 means no shrink happens until the array has been regrown once.
		/// </summary>
		private int m_ShrinkLimit = -1;

		private EventHandler m_GenericEvent;

		public event EventHandler Event
		{
			[MethodImpl(MethodImplOptions.Synchronized)]
			add
			{
				m_GenericEvent += value;
			}
			[MethodImpl(MethodImplOptions.Synchronized)]
			remove
			{
				m_GenericEvent -= value;
			}
		}

	}

	public abstract class PublisherList
	{
		public abstract Publisher this[Int32 index] { get; }

		protected abstract bool TryAdd(int index, Publisher publisher);

		public abstract PublisherList Remove(Int32 index);

		/// <summary>
		/// May return a new list, so callers must store the result; a null list means no publishers
		/// yet. If the index is already set, the old list is returned. If the index fits the
		/// existing range, the publisher is placed in it. Otherwise a wider PublisherListMulti is
		/// built.
		/// </summary>
		public static PublisherList EnsurePublisher(PublisherList oldList, int newIndex)
		{
			if (oldList == null)
				return new PublisherListSingle(newIndex, new Publisher());

			else if (oldList[newIndex] != null)
				return oldList;

			Publisher publisher = new Publisher();

			if (oldList.TryAdd(newIndex, publisher))
				return oldList;

			// Worked case: for an old range with min 5 and length 1, index 2 gives min 2 and
			// length 4 (2..5), and index 8 gives min 5 and length 4 (5..8).
			Int32 newMinIndex = oldList.MinIndex;
			Int32 newLength = oldList.Length;
			if (newIndex < oldList.MinIndex)
			{
				newLength += oldList.MinIndex - newIndex;
				newMinIndex = newIndex;
			}
			else if (!(newIndex < newMinIndex + newLength - 1))
			{
				newLength = newIndex - newMinIndex + 1;
			}
			PublisherListMulti result = new PublisherListMulti(newMinIndex, newLength);

			// The new publisher goes in first; then every old slot, nulls included, is copied into
			// the wider range.
			if (!result.TryAdd(newIndex, publisher))
				throw new InvalidOperationException("Internal Error: Failed to add new publisher to publisher list");

			for (Int32 index = oldList.MinIndex+oldList.Length-1; index >= oldList.MinIndex; index--)
				if (!result.TryAdd(index, oldList[index]))
					throw new InvalidOperationException("Internal Error: Failed to add old publisher to publisher list");

			return result;
		}

		public abstract int MinIndex { get; }

		public abstract int Length { get; }
	}

	public sealed class PublisherListSingle : PublisherList
	{
		private Int32 m_Index;

		private Publisher m_Publisher;

		public PublisherListSingle(Int32 index, Publisher publisher)
		{
			m_Publisher = publisher;
			m_Index = index;
		}

		public override Publisher this[Int32 index]
		{
			get
			{
				if (index != m_Index)
					return null;
				else
					return m_Publisher;
			}
		}

		public override PublisherList Remove(int index)
		{
			// Removing the only entry returns null, the empty form that EnsurePublisher accepts.
			if (index == m_Index)
				return null;
			else
				throw new ArgumentException("index not in list", "index");
		}

		public override Int32 MinIndex
		{
			get
			{
				return m_Index;
			}
		}


		public override Int32 Length
		{
			get
			{
				return 1;
			}
		}

		protected override bool TryAdd(int index, Publisher publisher)
		{
			// Never accepts, so EnsurePublisher always widens a single entry into a
			// PublisherListMulti.
			return false;
		}
	}

	public sealed class PublisherListMulti : PublisherList
	{
		public PublisherListMulti(Int32 minIndex, Int32 size)
		{
			m_MinIndex = minIndex;
			m_Publishers = new Publisher[size];
		}

		protected override bool TryAdd(int index, Publisher publisher)
		{
			// The index is absolute; it is shifted to an array position, and positions outside the
			// array are refused.
			index -= m_MinIndex;
			if (index < 0 || index >= m_Publishers.Length)
				return false;
			else
			{
				m_Publishers[index] = publisher;
				return true;
			}
		}

		public override Publisher this[Int32 index]
		{
			get
			{
				var i = index - m_MinIndex;
				if (i < 0 || i >= m_Publishers.Length)
					return null;
				else
					return m_Publishers[i];
			}
		}

		public override PublisherList Remove(int index)
		{
			var i = index - m_MinIndex;
			if (i < 0 || i >= m_Publishers.Length)
				throw new ArgumentException("Index not in range", "index");
			m_Publishers[i] = null;
			// Trims empty slots at both ends. For example, min 2 with [P, null, Q], removing index
			// 4, leaves only P, returned as a PublisherListSingle at 2.
			int first = 0;
			int last = Length - 1;
			while (m_Publishers[first] == null)
				first++;
			while (m_Publishers[last] == null)
				last--;
			var newMinIndex = m_MinIndex + first;
			if (first == last)
				return new PublisherListSingle(newMinIndex, m_Publishers[first]);
			else
			{
				var plist = new PublisherListMulti(newMinIndex, last - first  + 1 );
				for (var j = first; j <= last; j++)
					plist.TryAdd(m_MinIndex + j, m_Publishers[j]);
				return plist;
			}
		}

		private readonly Int32 m_MinIndex;

		public override Int32 MinIndex
		{
			get
			{
				return m_MinIndex;
			}
		}

		private readonly Publisher[] m_Publishers;

		public override Int32 Length
		{
			get
			{
				return m_Publishers.Length;
			}
		}
	}
}
