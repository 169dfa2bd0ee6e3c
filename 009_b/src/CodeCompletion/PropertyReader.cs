/*
 * Builds a code-completion description of a property from its accessor members. A reader is seeded
 * with a getter or a setter, and TryAddDom pairs in the other half. Describe renders a
 * Pascal-style line such as "Items[Index: Integer]: string read write". Static and interface
 * checks use the getter when present and otherwise the setter, so at least one accessor must be
 * set first.
 */
namespace CodeCompletion;

using System;
using System.Text;
using CoreModel;

public class PropertyReader
{
	private string mPropertyName;
	private Member mGetter;
	private Member mSetter;

	public PropertyReader()
	{
	}

	/// <summary>
	/// Getter parameters are all index parameters. A setter's last parameter is the assigned value,
	/// so only the ones before it go in brackets, and its type becomes the property type.
	/// </summary>
	public string Describe(CodeCompletionProvider theTypeDom, SymbolContext theReferenceObject)
	{
		StringBuilder ResultString = new StringBuilder();
		string ValueString;
		int Index;
		if (mGetter != null)
		{
			ValueString = mGetter.Name;
			// Drops the first four characters of the accessor name, so "get_Items" gives "Items".
			ValueString = ValueString.Substring(4);
			// A name whose upper-cased form is in the keyword registry gets a leading '&' so it
			// reads as an identifier.
			if (ParseTree.KeywordRegistry.Keywords.ContainsKey(CoreModel.Helpers.ToUpperFast(ValueString))) ResultString.Append('&');
			ResultString.Append(ValueString);
			if (mGetter.ParameterCount != 0)
			{
				ResultString.Append('[');
				for (Index = 0; Index < mGetter.ParameterCount; Index++)
				{
					ValueString = mGetter.GetParameter(Index).Name;
					if (Index != 0) ResultString.Append(", ");
					switch (mGetter.GetParameter(Index).Direction)
					{
						case CGParameterKind.Var:
							ResultString.Append("var ");
							break;

						case CGParameterKind.Out:
							ResultString.Append("out ");
							break;
					}
					if (mGetter.GetParameter(Index).IsParams) ResultString.Append("params ");
					if (ParseTree.KeywordRegistry.Keywords.ContainsKey(CoreModel.Helpers.ToUpperFast(ValueString))) ResultString.Append('&');

					ResultString.Append(ValueString);
					ResultString.Append(": ");
					ResultString.Append(theTypeDom.FormatContextTypeName(theReferenceObject, mGetter.GetParameter(Index).ValueType));
				}
				ResultString.Append(']');
			}

			ResultString.Append(": ");
			ResultString.Append(theTypeDom.FormatContextTypeName(theReferenceObject, mGetter.Result.ValueType));
			ResultString.Append(" read");
			// A getter-based description adds " write" only when a setter was paired; the
			// setter-only branch ends in " write" alone.
			if (mSetter != null) ResultString.Append(" write");
		}
		else
		{
			// This branch runs only when there is no getter, so mSetter must be set here.
			ValueString = mSetter.Name;
			ValueString = ValueString.Substring(4);
			if (ParseTree.KeywordRegistry.Keywords.ContainsKey(CoreModel.Helpers.ToUpperFast(ValueString))) ResultString.Append('&');

			ResultString.Append(ValueString);
			// More than one parameter means index parameters come before the value, so (Index:
			// Integer; Value: string) renders "[Index: Integer]: string write".
			if (mSetter.ParameterCount > 1)
			{
				ResultString.Append('[');
				for (Index = 0; Index < mSetter.ParameterCount - 1; Index++)
				{
					ValueString = mSetter.GetParameter(Index).Name;
					if (Index != 0) ResultString.Append(", ");
					switch (mSetter.GetParameter(Index).Direction)
					{
						case CGParameterKind.Var:
							ResultString.Append("var ");
							break;

						case CGParameterKind.Out:
							ResultString.Append("out ");
							break;
					}
					if (mSetter.GetParameter(Index).IsParams) ResultString.Append("params ");
					if (ParseTree.KeywordRegistry.Keywords.ContainsKey(CoreModel.Helpers.ToUpperFast(ValueString))) ResultString.Append('&');

					ResultString.Append(ValueString);
					ResultString.Append(": ");
					ResultString.Append(theTypeDom.FormatContextTypeName(theReferenceObject, mSetter.GetParameter(Index).ValueType));
				}
				ResultString.Append(']');
			}

			ResultString.Append(": ");
			ResultString.Append(theTypeDom.FormatContextTypeName(theReferenceObject, mSetter.GetParameter(mSetter.ParameterCount - 1).ValueType));
			ResultString.Append(" write");
		}

		return ResultString.ToString();
	}

	/// <summary>
	/// Fills the missing half of a seeded pair and returns true. With a getter it accepts an
	/// internal name starting "SET_"; with only a setter it accepts one starting "GET_", compared
	/// case-sensitively. A reader with neither accessor, or a name that does not match, returns
	/// false. Once a getter is set, a later "SET_" member replaces any earlier setter.
	/// </summary>
	public bool TryAddDom(Member theMemberMethodDom)
	{
		if (mGetter != null)
		{
			if (theMemberMethodDom.InternalName.StartsWith("SET_", StringComparison.Ordinal))
			{
				mSetter = theMemberMethodDom;
				return true;
			}
		}
		else
		if (mSetter != null)
		{
			if (theMemberMethodDom.InternalName.StartsWith("GET_", StringComparison.Ordinal))
			{
				mGetter = theMemberMethodDom;
				return true;
			}
		}

		return false;
	}

	public bool IsStatic()
	{
		if (mGetter != null) return mGetter.IsStatic; else return mSetter.IsStatic;
	}

	public bool IsInterface()
	{
		if (mGetter != null) return mGetter.DeclaringType.IsInterface; else return mSetter.DeclaringType.IsInterface;
	}

	public string Name
	{
		get
		{
			return mPropertyName;
		}
		set
		{
			mPropertyName = value;
		}
	}

	public Member Getter
	{
		get
		{
			return mGetter;
		}
		set
		{
			mGetter = value;
		}
	}

	public Member Setter
	{
		get
		{
			return mSetter;
		}
		set
		{
			mSetter = value;
		}
	}
}
