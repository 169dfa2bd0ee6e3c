namespace BranoMex.Prirara.VisualStudio.Utilities;

// Written here: what "implement interface" reads of an interface's members (BufferUtil's
// ImplementInterface): one completion member item each (MemberListItem), carrying the member and
// its kind (MemberRef), gathered from the interface and the interfaces it extends by the
// provider's CollectInterfaceMembers.

/// <summary>A member of an interface and its kind: 1 method, 2 property, 3 event, 4 field.</summary>
public class MemberRef
{
	public readonly int Kind;
	public readonly object Member;

	public MemberRef(int kind, object member)
	{
		Kind = kind;
		Member = member;
	}

	/// <summary>The kind number of an entry of the code model (0 for constructors and empty entries).</summary>
	public static int KindOf(CoreModel.MemberEntryKind kind)
	{
		switch (kind)
		{
			case CoreModel.MemberEntryKind.Method: return 1;
			case CoreModel.MemberEntryKind.Property: return 2;
			case CoreModel.MemberEntryKind.Event: return 3;
			case CoreModel.MemberEntryKind.Field: return 4;
			default: return 0;
		}
	}
}

/// <summary>An interface's member as a completion member item (its code is the one the list inserts), with the member it stands for.</summary>
public class MemberListItem : ParseTree.MemberInfo
{
	public readonly MemberRef Member;

	public MemberListItem(MetaType contextType, CoreModel.MemberEntry entry, MetaType declaringType, CodeCompletion.CodeCompletionProvider resolver)
		: base(contextType, entry, declaringType, resolver)
	{
		Member = new MemberRef(MemberRef.KindOf(entry.Kind), entry.Entity);
	}
}

public static class BufferInterfaceMembers
{
	extension(ParseTree.MemberCodeProvider item)
	{
		/// <summary>The type whose member a member item lists (a ParseTree.MemberInfo's OwnerType); null for other items.</summary>
		public MetaType DeclaringType
		{
			get { return item is ParseTree.MemberInfo member ? member.OwnerType : null; }
		}
	}

	extension(CodeCompletion.CodeCompletionProvider provider)
	{
		/// <summary>
		/// Adds the members of an interface and of the interfaces it extends to items, one
		/// MemberListItem each, seen from the context's type: the instance ones, or the static ones
		/// when staticOnly; constructors are left out (an interface's methods all count as hidden).
		/// </summary>
		public void CollectInterfaceMembers(CodeCompletion.SymbolContext context, MetaType interfaceType, bool staticOnly, BranoMex.Prirara.CodeModel.IDEListItemCollection items, bool sorted)
		{
			CollectInterfaceMembers(provider, context, interfaceType, staticOnly, items, sorted, new System.Collections.Generic.HashSet<MetaType>());
		}
	}

	private static void CollectInterfaceMembers(CodeCompletion.CodeCompletionProvider provider, CodeCompletion.SymbolContext context, MetaType type, bool staticOnly, BranoMex.Prirara.CodeModel.IDEListItemCollection items, bool sorted, System.Collections.Generic.HashSet<MetaType> seen)
	{
		if (type == null || !seen.Add(type))
			return;
		CoreModel.MemberEntry[] members = null;
		type.GetMembers(ref members);
		if (members != null)
		{
			foreach (CoreModel.MemberEntry member in members)
			{
				if (MemberRef.KindOf(member.Kind) == 0 || member.IsStatic != staticOnly)
					continue;
				if (member.Entity is ElementKey method && method.IsConstructor)
					continue;
				items.Add(new MemberListItem(context.Scope, member, type, provider), sorted);
			}
		}
		MetaType[] interfaces = type.Interfaces;
		if (interfaces != null)
			foreach (MetaType extended in interfaces)
				CollectInterfaceMembers(provider, context, extended, staticOnly, items, sorted, seen);
	}
}
