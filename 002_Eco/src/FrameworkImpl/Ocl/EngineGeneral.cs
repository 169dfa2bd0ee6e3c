using System;
using System.Collections.Generic;
using Eco.Ocl.Support;
using Eco.ObjectRepresentation;
using Eco.UmlRt;
using Eco.Services;
using Eco.Persistence;
using System.Text.RegularExpressions;

namespace Eco.FrameworkImpl.Ocl
{
	/// <summary>
	/// Returns strings with pathanmes for each superType in the oclType parameter
	/// 
	/// i.e.
	/// Animals::Mammal.<code>SuperTypes()</code> 	--> Set{'Animals::Animal'}
	/// </summary>
	[EcoOclOperationResourcedHelp("Eco.Internal.BoldOclConst:OclHelpSuperTypes")]
	public class Ocl_SuperTypes : OclOperationBase
	{
		protected override void Init()
		{
			InternalInit("superTypes", new IOclType[] { this.Support.TypeType }, Support.StringListType);
		}

		public override void Evaluate(IOclOperationParameters __Params)
		{
			// The result collection is created and attached to the result before it is filled, so
			// the caller's result already owns it while names are added.
			IElementCollection Result = Support.CreateNewVariable(Support.StringListType) as IElementCollection;
			__Params.Result.SetOwnedElement(Result);

			// A null classifier leaves the result as an empty list rather than raising an error.
			IClassifier Classifier = __Params.Values[0].ClassifierValue;
			if (Classifier != null)
			{
				// Only direct supertypes are listed, one name each. A class with two parents gives
				// two entries.
				for (int i = 0; i < Classifier.SuperTypes.Count; i++)
				{
					// Each entry is the supertype's Name as a new string constant, not a
					// path-qualified name.
					Result.Add(Support.CreateNewConstant(Support.StringType, Classifier.SuperTypes[i].Name));
				}
			}
		}
	}

	/// <summary>
	/// Returns names of all supertypes of a class.
	/// 
	/// <code>allSuperTypes : List(String);</code>
	/// 
	/// Example:
	/// 
	/// <code>Bird.allInstances.allSuperTypes;</code>
	/// </summary>
	[EcoOclOperationResourcedHelp("Eco.Internal.BoldOclConst:OclHelpAllSuperTypes")]
	public class Ocl_AllSuperTypes : OclOperationBase
	{
		protected override void Init()
		{
			InternalInit("allSuperTypes", new IOclType[] { this.Support.TypeType }, Support.StringListType);
		}

		/// <summary>
		/// Depth-first walk that adds each supertype's own ancestors before the supertype itself.
		/// For C : B, B : A the list comes out as A, B. Nothing removes duplicates, so a class
		/// reached along two inheritance paths is listed once per path.
		/// </summary>
		public void Evaluate_AddAllSuperTypes(IElementCollection List, IClassifier Classifier)
		{
			if (Classifier != null)
			{
				for (int i = 0; i < Classifier.SuperTypes.Count; i++)
				{
					// This recursion must come before the Add below to keep ancestors ahead of
					// their descendants in the list.
					Evaluate_AddAllSuperTypes(List, Classifier.SuperTypes[i]);
					List.Add(Support.CreateNewConstant(Support.StringType, Classifier.SuperTypes[i].Name));
				}
			}
		}

		public override void Evaluate(IOclOperationParameters __Params)
		{
			IElementCollection Result = Support.CreateNewVariable(Support.StringListType) as IElementCollection;
			__Params.Result.SetOwnedElement(Result);

			// A null classifier yields an empty list, because the helper ignores null.
			Evaluate_AddAllSuperTypes(Result, __Params.Values[0].ClassifierValue);
		}
	}

	/// <summary>
	/// Returns all subclasses, also indirect.
	/// 
	/// <code>allSubClasses : List(String);</code>
	/// 
	/// Example:
	/// 
	/// <code>Bird.allInstances.allSubClasses;</code>
	/// </summary>
	[EcoOclOperationResourcedHelp("Eco.Internal.BoldOclConst:OclHelpAllSubClasses")]
	public class Ocl_AllSubClasses : OclOperationBase
	{
		protected override void Init()
		{
			InternalInit("allSubClasses", new IOclType[] { this.Support.TypeType }, Support.StringListType);
		}

		/// <summary>
		/// Pre-order walk. The classifier's own name is added first and then each subtree. Unlike
		/// allSuperTypes, the starting class itself is included, so a class with no subtypes gives
		/// a one-element list.
		/// </summary>
		public void Evaluate_AddAllSubTypes(IElementCollection List, IClassifier Classifier)
		{
			if (Classifier != null)
			{
				// Adding the name before recursing puts each class ahead of all its subclasses. A
				// class reachable through several parents appears once per path.
				List.Add(Support.CreateNewConstant(Support.StringType, Classifier.Name));
				for (int i = 0; i < Classifier.SubTypes.Count; i++)
				{
					Evaluate_AddAllSubTypes(List, Classifier.SubTypes[i]);
				}
			}
		}

		public override void Evaluate(IOclOperationParameters __Params)
		{
			IElementCollection Result = Support.CreateNewVariable(Support.StringListType) as IElementCollection;
			Evaluate_AddAllSubTypes(Result, __Params.Values[0].ClassifierValue);
			// Here the result is attached only after filling, whereas the sibling operations
			// attach first.
			__Params.Result.SetOwnedElement(Result);
		}
	}

	/// <summary>
	/// Returns all instances of a classifier.
	/// 
	/// <code>allInstances : Set(Object);</code>
	/// 
	/// 1. If Type is a Class the operation returns all instances of that class. 
	/// 
	/// Example:
	/// 
	/// <code>Bird.allInstances;</code>
	///	
	/// 2. If Type is a enumeration-type, enum: EnumType, the operation returns all literal values in the type, enum.
	/// 
	/// Example:
	/// 
	/// <code>TypeEnum.allInstances;</code>
	/// </summary>
	[EcoOclOperationResourcedHelp("Eco.Internal.BoldOclConst:OclHelpAllInstances")]
	public class Ocl_AllInstances : OclOperationBase
	{
		protected override void Init()
		{
			InternalInit("allInstances", new IOclType[] { this.Support.TypeType }, OclResultTypeDeduceMethod.ObjectListFromSourceType);
		}

		/// <summary>
		/// Returning false tells the evaluator the result may be changed by later operations, since
		/// each call yields a list from the extent service or a freshly built enum collection.
		/// </summary>
		public override bool ResultIsReadOnly(bool[] Args)
		{
			return false; //We always creates a new result
		}

		public override void Evaluate(IOclOperationParameters __Params)
		{
			// ClassifierValue is dereferenced without a null check, so the argument must resolve
			// to a classifier. A classifier that is neither a class nor an enumeration leaves the
			// result unset.
			if (__Params.Values[0].ClassifierValue.ClassifierType == ClassifierType.Class)
			{
				IClass Class = __Params.Values[0].ClassifierValue as IClass;

				// Without an extent service the evaluator has no object space to list from, so
				// this is reported as a runtime error rather than returning an empty set.
				if (Support.ExtentService != null)
				{
					// The extent service's list is stored by reference, not owned by the result.
					__Params.Result.SetReferenceElement(Support.ExtentService.AllInstances(Class));
				}
				else
				{
					throw new EBoldOclRunTimeError(string.Format("{0}: Unable to get allInstances. This evaluator has no system", __Params.Pos));
				}
			}
			else if (__Params.Values[0].ClassifierValue.ClassifierType == ClassifierType.Enumeration)
			{
				IClassifier Classifier = __Params.Values[0].ClassifierValue;
				// Enumeration literals are copied in declaration order into a constant collection
				// of the enum's OCL collection type. The result owns this collection.
				IEnumerationLiteralCollection Literals = (Classifier as IEnumerationType).Literals;
				object[] Values = new object[Literals.Count];
				for (int i = 0; i < Literals.Count; i++)
				{
					Values[i] = Literals[i].EnumValue;
				}
				IOclType EnumCollectionType = Support.GetOclTypeFor(Classifier);
				IElementCollection Result = Support.CreateNewConstant(EnumCollectionType.CollectionType, Values) as IElementCollection;
				__Params.Result.SetOwnedElement(Result);
			}
		}
	}

	/// <summary>
	/// Returns all instances of the class that are currently loaded in the context.
	/// 
	/// <code>allLoadedObjects : Set(MyClass);</code>
	/// </summary>
	[EcoOclOperationResourcedHelp("Eco.Internal.BoldOclConst:OclHelpAllLoadedObjects")]
	public class Ocl_AllLoadedObjects : OclOperationBase
	{
		protected override void Init()
		{
			InternalInit("allLoadedObjects", new IOclType[] { this.Support.TypeType }, OclResultTypeDeduceMethod.ObjectListFromSourceType);
		}

		public override void Evaluate(IOclOperationParameters __Params)
		{
			// A non-class classifier gives a null Class here, and that null is passed on to the
			// extent service unchanged.
			IClass Class = __Params.Values[0].ClassifierValue as IClass;

			if (Support.ExtentService != null)
			{
				// Only objects already in memory are returned. Nothing is fetched from
				// persistence.
				IObjectList Result = Support.ExtentService.AllLoadedInstances(Class);
				__Params.Result.SetReferenceElement(Result);
			}
			else
			{
				throw new EBoldOclRunTimeError(string.Format("{0}: Unable to get allLoadedObjects. This evaluator has no system", __Params.Pos));
			}
		}
	}
	/// <summary>
	/// This operation creates and returns an empty list with objects of the specified type.
	/// 
	/// <code>emptyList : List(Object);</code>
	/// </summary>
	[EcoOclOperationResourcedHelp("Eco.Internal.BoldOclConst:OclHelpEmptyList")]
	public class Ocl_EmptyList : OclOperationBase
	{
		protected override void Init()
		{
			InternalInit("emptyList", new IOclType[] { Support.TypeType }, OclResultTypeDeduceMethod.ObjectListFromSourceType);
		}

		public override void Evaluate(IOclOperationParameters __Params)
		{
			// The result type was fixed by InternalInit from the type argument, so a new empty
			// variable of that type is the whole answer.
			__Params.Result.SetOwnedElement(Support.CreateNewVariable(__Params.Result.OclType));
		}
	}

	/// <summary>
	/// Returns the type of the specified instance.
	/// 
	/// <code>oclType : OclSType;</code>
	/// 
	/// Example:
	/// 
	/// <code>System::Bird._myBird.oclType;</code>
	/// </summary>
	[EcoOclOperationResourcedHelp("Eco.Internal.BoldOclConst:OclHelpOclType")]
	public class Ocl_OclType : OclOperationBase
	{
		protected override void Init()
		{
			InternalInit("OclType", new IOclType[] { this.Support.ObjectType }, this.Support.TypeType);
		}

		public override void Evaluate(IOclOperationParameters __Params)
		{
			// A null source gives the default value of the result type instead of a classifier.
			if (__Params.Values[0].Element != null)
			{
				__Params.Result.SetReferenceClassifier(__Params.Values[0].Element.UmlType);
			}
			else
			{
				__Params.Result.SetDefaultValue(Support);
			}
		}
	}

	/// <summary>
	/// Checks if the specified instance, which is the source of the operation is of the specified type or a subtype.
	/// 
	/// <code>oclIsKindOf( oclType : OclType ) : Boolean;</code>
	/// 
	/// Example:
	/// 
	/// Bank1::Person1 is subtype of Bank1::Customer
	/// 
	/// <code>Bank1::Person1._Test.oclIsKindOf( Bank1::Customer.OclType ); 
	/// // -> True</code>
	/// 
	/// <code>Bank1::Customer._Test.oclIsKindOf( Bank1::Person.OclType ); 
	/// // -> False, since the instance is a Customer, but not a of OclType Person.</code>
	/// </summary>
	[EcoOclOperationResourcedHelp("Eco.Internal.BoldOclConst:OclHelpoclIsKindOf")]
	public class Ocl_oclIsKindOf : OclOperationBase
	{
		protected override void Init()
		{
			InternalInit("oclIsKindOf", new IOclType[] { Support.ObjectType, Support.TypeType }, Support.BooleanType);
		}

		public override void Evaluate(IOclOperationParameters __Params)
		{
			// A non-type argument is a runtime error, checked before the source is examined.
			if (Support.GetAsType(__Params.Values[1]) == null)
			{
				throw new EBoldOclRunTimeError(string.Format("{0}:Argument of '{1}' is not a type", __Params.Pos, "->oclIsKindOf"));
			}
			// A null source or empty link gives false. IsA accepts the type itself or any subtype.
			Support.MakeNewBoolean(__Params.Result, ((__Params.Values[0].Element != null) && (__Params.Values[0].Element.AsObject != null) && (__Params.Values[0].Element.UmlType.IsA(Support.GetAsType(__Params.Values[1])))));
		}
	}

	/// <summary>
	/// 	Indicates whether the specified instance, which is the source of the operation is of the specified type.
	/// 
	/// <code>oclIsTypeOf( oclType : OclType ) : Boolean;</code>
	/// 
	/// The operation is done only if the instance is directly based on (or is directly a member of) the specified type.
	/// 
	/// <ul>
	/// <code>oclIsTypeOf</code> Should not be confused with the operation <ref>oclIsKindOf</ref> which returns true if the instance is of the specified type OR a subtype of the specified type
	/// </ul>
	/// 
	/// Example:
	/// 
	/// Bank1::Person1 is subtype of Bank1::Customer
	/// 
	/// <code>Bank1::Person._Test.oclIsTypeOf( Bank1::Bank.OclType ); 
	/// // -> False</code>
	/// 
	/// <code>Bank1::Person._Test.oclIsTypeOf( Bank1::Customer.OclType );                        	// -> False</code>
	///
	/// <code>
	///		Bank1::Customer._Test.oclIsTypeOf(Bank1::Person.OclType );   
	///		                                                  // -> False
	///	</code>
	/// </summary>
	[EcoOclOperationResourcedHelp("Eco.Internal.BoldOclConst:OclHelpOclIsTypeOf")]
	public class Ocl_OclIsTypeOf : OclOperationBase
	{
		protected override void Init()
		{
			InternalInit("oclIsTypeOf", new IOclType[] { Support.ObjectType, Support.TypeType }, Support.BooleanType);
		}

		public override void Evaluate(IOclOperationParameters __Params)
		{
			if (Support.GetAsType(__Params.Values[1]) == null)
			{
				throw new EBoldOclRunTimeError(string.Format("{0}:Argument of '{1}' is not a type", __Params.Pos, "->oclIsTypeOf"));
			}
			// Exact identity of the UML type. A subtype instance gives false, and a null source
			// gives false.
			Support.MakeNewBoolean(__Params.Result, ((__Params.Values[0].Element != null) && (__Params.Values[0].Element.UmlType == Support.GetAsType(__Params.Values[1]))));
		}
	}

	/// <summary>
	/// 	This operation is a checked cast.
	/// 
	/// <code>oclAsType( oclType : OclType ) : OclType;</code>
	/// 
	///	The cast is checked and if the instance subject to the operation is not of the specified type or of a subtype of the specified type, the result of the operation is an OCL invalid.
	///	For example:
	///	
	///	<code>
	///		Bank1::Person._Test.oclAsType( Bank1::Bank.OclType ); 
	///		// -> invalid
	///		
	///		Bank1::Customer._Test.oclAsType( Bank1::Customer.OclType ); 
	///		// -> A customer object
	///	</code>
	/// </summary>
	[EcoOclOperationResourcedHelp("Eco.Internal.BoldOclConst:OclHelpOclAsType")]
	public class Ocl_OclAsType : OclOperationBase
	{
		protected override void Init()
		{
			InternalInit("oclAsType", new IOclType[] { Support.ObjectType, Support.TypeType }, OclResultTypeDeduceMethod.TypeCast);
		}

		public override void Evaluate(IOclOperationParameters __Params)
		{
			// The type is resolved once and reused for both the check and the error message.
			IClassifier Classifier = Support.GetAsType(__Params.Values[1]);

			if (Classifier == null)
			{
				throw new EBoldOclRunTimeError(string.Format("{0}:Argument of '{1}' is not a type", __Params.Pos, "->oclAsType"));
			}
			// A null source passes through as null. Only a non-null object of the wrong type
			// raises the cast error.
			if ((__Params.Values[0].Element == null) || (__Params.Values[0].Element.UmlType.IsA(Classifier)))
				__Params.Result.SetReferenceElement(__Params.Values[0].Element);
			else
				throw new EBoldOclRunTimeError(String.Format("{0}:Invalid OCL-cast, tried to cast a {1} to a {2}", __Params.Pos, __Params.Values[0].Element.UmlType.Name, Classifier.Name));
		}
	}

	/// <summary>
	/// 	This operation is a checked cast.
	/// 
	/// <code>safeCast( oclType : OclType ) : OclType;</code>
	/// 
	///	Similar to <ref>oclAsType</ref>, but in this case the result of the operation is not an OCL invalid if the instance subject to the operation is not of the specified type or of a subtype of the specified type. In this case the result of the operation is the value null, which is a valid value.
	/// </summary>
	[EcoOclOperationResourcedHelp("Eco.Internal.BoldOclConst:OclHelpsafeCast")]
	public class Ocl_safeCast : OclOperationBase
	{
		protected override void Init()
		{
			InternalInit("safeCast", new IOclType[] { Support.ObjectType, Support.TypeType }, OclResultTypeDeduceMethod.TypeCast);
		}

		public override void Evaluate(IOclOperationParameters __Params)
		{
			if (Support.GetAsType(__Params.Values[1]) == null)
			{
				throw new EBoldOclRunTimeError(string.Format("{0}:Argument of '{1}' is not a type", __Params.Pos, ".safeCast"));
			}
			// ConformsTo is used here, whereas oclAsType uses IsA. Null passes through, and a
			// non-conforming object yields the default value instead of an error.
			if ((__Params.Values[0].Element == null) || (__Params.Values[0].Element.UmlType.ConformsTo(Support.GetAsType(__Params.Values[1]))))
				__Params.Result.SetReferenceElement(__Params.Values[0].Element);
			else
				__Params.Result.SetDefaultValue(Support);
		}
	}

	/// <summary>
	/// Shared matching for sqlLike and sqlLikeCaseInsensitive. Argument 1 is the pattern and
	/// argument 0 is the text.
	/// </summary>
	public abstract class Ocl_SqlLikeCommon : OclOperationBase
	{
		public bool Match(IOclOperationParameters __Params, RegexOptions options)
		{
			// The pattern is rewritten by FixSQLRegExp before compiling. Singleline is always
			// added, so '.' in the produced expression also matches newlines, and the caller's
			// options are kept. The regex is rebuilt on every evaluation.
			Regex sqlLike = new Regex(SymbolImplementationUtils.FixSQLRegExp(Support.GetAsString(__Params.Values[1])), options | RegexOptions.Singleline);
			string asString = Support.GetAsString(__Params.Values[0]);
			// IsMatch succeeds on a match anywhere in the string unless the produced expression
			// anchors itself.
			return sqlLike.IsMatch(asString);
		}
	}

	/// <summary>
	/// Check if a string matches an SQL "like" string. This is done by converting the target string to a regular expression, see operation <ref>regExpMatch</ref>.
	/// 
	/// <code>sqlLike(like : String ) : Boolean;</code>
	/// 
	/// Special characters used:
	/// <ul>
	/// <li>% - Any sequence can be represented by this wildcard. This wildcard can be used anywhere in the string.</li>
	/// <li>_ - Any single alphabetic character can be represented by this wildcard.</li>
	/// <li>^ - When the ^ character is used at the beginning of the string, it indicates that the input string should not match the characters that follow. It functions, essentially, as a NOT operator.</li>
	/// <li>[] - Ranges can be defined in a set of square brackets ( [ ] ). These ranges can be a range of numbers, a range of letters, or a list of numbers and letters. The text in the range must be exact case and must be in ascending order.<br />
	/// When used with the ^ it indicates any character not in the defined range.</li>
	/// </ul>
	/// </summary>
	[EcoOclOperationResourcedHelp("Eco.Internal.BoldOclConst:OclHelpSQLLike")]
	public class Ocl_SQLLike : Ocl_SqlLikeCommon
	{
		protected override void Init()
		{
			InternalInit("sqlLike", new IOclType[] { Support.StringType, Support.StringType }, Support.BooleanType);
		}

		public override void Evaluate(IOclOperationParameters __Params)
		{
			Support.MakeNewBoolean(__Params.Result, Match(__Params, RegexOptions.None));
		}
	}

	/// <summary>
	/// As <ref>sqlLike</ref>, but case insensitive.
	/// </summary>
	[EcoOclOperationResourcedHelp("Eco.Internal.BoldOclConst:OclHelpSQLLikeCaseInsensitive")]
	public class Ocl_SQLLikeCaseInsensitive : Ocl_SqlLikeCommon
	{
		protected override void Init()
		{
			InternalInit("sqlLikeCaseInsensitive", new IOclType[] { Support.StringType, Support.StringType }, Support.BooleanType);
		}

		public override void Evaluate(IOclOperationParameters __Params)
		{
			Support.MakeNewBoolean(__Params.Result, Match(__Params, RegexOptions.IgnoreCase));
		}
	}


	/// <summary>
	/// Check if a string matches a regular expression.
	/// 
	/// <code>regExpMatch(regexp : String)</code>
	/// 
	/// for specification of regular expressions, se topic "Regular expressions" in the online help.
	/// </summary>
	[EcoOclOperationResourcedHelp("Eco.Internal.BoldOclConst:OclHelpRegExpMatch")]
	public class Ocl_RegExpMatch : OclOperationBase
	{
		protected override void Init()
		{
			InternalInit("regExpMatch", new IOclType[] { Support.StringType, Support.StringType }, Support.BooleanType);
		}

		public override void Evaluate(IOclOperationParameters __Params)
		{
			// The argument is used as a raw .NET regular expression. An invalid pattern throws
			// ArgumentException from the Regex constructor. A match anywhere in the source counts.
			Regex Expression = new Regex(Support.GetAsString(__Params.Values[1]));
			Support.MakeNewBoolean(__Params.Result, Expression.IsMatch(Support.GetAsString(__Params.Values[0])));
		}
	}

	/// <summary>
	/// Returns the object at the backup at the specified time. The time is the version number in the backup file.
	/// 
	/// <code>atTime(timeStamp : Integer) : Object;</code>
	/// 
	/// This operation only works if a SingleFile is used in PMapper and that the object ocl get called on is loaded from db.
	/// 
	/// Example:
	/// 
	/// <code>_object1.atTime(0);</code>
	/// </summary>
	[EcoOclOperationResourcedHelp("Eco.Internal.BoldOclConst:OclHelpAtTime")]
	public class Ocl_AtTime : OclOperationBase
	{
		protected override void Init()
		{
			InternalInit("atTime", new IOclType[] { Support.ObjectType, Support.IntegerType }, OclResultTypeDeduceMethod.TypeOfSource);
		}

		public override void Evaluate(IOclOperationParameters __Params)
		{
			int VersionNumber = Support.GetAsInteger(__Params.Values[1]);
			// VersionService is used without a null check, so this needs a version service in the
			// evaluator.
			__Params.Result.SetReferenceElement(Support.VersionService.GetVersion(VersionNumber, __Params.Values[0].Element));
		}
	}

	/// <summary>
	/// Gets the time stamp of when the object was read from file. The time is the version number in the backup file.
	/// 
	/// <code>objectTimeStamp() : Integer;</code>
	/// 
	/// This operation only works if a SingleFile is used in PMapper and that the object ocl get called on is a BoldObject.
	/// </summary>
	[EcoOclOperationResourcedHelp("Eco.Internal.BoldOclConst:OclHelpObjectTimeStamp")]
	public class Ocl_ObjectTimeStamp : OclOperationBase
	{
		protected override void Init()
		{
			InternalInit("objectTimeStamp", new IOclType[] { Support.ObjectType }, Support.IntegerType);
		}

		public override void Evaluate(IOclOperationParameters __Params)
		{
			// The integer is whatever version the version service records for the element.
			Support.MakeNewInteger(__Params.Result, Support.VersionService.ElementVersion(__Params.Values[0].Element));
		}
	}

	/// <summary>
	/// Returns all object of the selected type at time specified by current version.
	/// The time is the version number in the backup file.
	/// 
	/// <code>allInstancesAtTime(timeStamp : Integer) : Set(Object);</code>
	/// 
	/// This operation only works if a SingleFile is used in PMapper and that the object ocl get called on is a BoldObject.
	/// </summary>
	[EcoOclOperationResourcedHelp("Eco.Internal.BoldOclConst:OclHelpAllInstancesAtTime")]
	public class Ocl_AllInstancesAtTime : OclOperationBase
	{
		protected override void Init()
		{
			InternalInit("allInstancesAtTime", new IOclType[] { Support.TypeType, Support.IntegerType }, OclResultTypeDeduceMethod.ObjectListFromSourceType);
		}

		public override void Evaluate(IOclOperationParameters __Params)
		{
			int VersionNumber = Support.GetAsInteger(__Params.Values[1]);
			if (__Params.Values[0].ClassifierValue.ClassifierType == ClassifierType.Class)
			{
				IClass Class = __Params.Values[0].ClassifierValue as IClass;
				// The criteria select the class's instances by internal index as they were at the
				// given version. The query runs through the persistence service rather than the
				// in-memory extent.
				AbstractCondition Criteria = new AllInstancesCondition(Class.InternalIndex, VersionNumber);
				if (Support.PersistenceService != null)
					__Params.Result.SetReferenceElement(Support.PersistenceService.GetAllWithCondition(Criteria));
				else
					throw new EBoldOclRunTimeError(string.Format("{0}: Unable to get allInstances. This evaluator has no system", __Params.Pos));
			}
			else
				throw new EBoldOclRunTimeError(string.Format("{0}: AllInstancesAtTime only allowed on classes", __Params.Pos));
		}
	}

	/// <summary>
	/// Returns true if the object still exists, i.e. has not been deleted.
	/// 
	/// <code>existing() : Boolean;</code>
	/// </summary>
	[EcoOclOperationResourcedHelp("Eco.Internal.BoldOclConst:OclHelpExisting")]
	public class Ocl_Existing : OclOperationBase
	{
		protected override void Init()
		{
			InternalInit("existing", new IOclType[] { Support.ObjectType }, Support.BooleanType);
		}

		public override void Evaluate(IOclOperationParameters __Params)
		{
			// The 'as' cast gives null for an element that is not an IObject, and reading Deleted
			// on it would then throw, so the source must be an object.
			Support.MakeNewBoolean(__Params.Result, !(__Params.Values[0].Element as IObject).Deleted);
		}
	}

	/// <summary>
	/// Returns true if the object is a new object, ie it has not yet been saved.
	/// 
	/// <code>isNew() : Boolean;</code>
	/// </summary>
	[EcoOclOperationResourcedHelp("Eco.Internal.BoldOclConst:OclHelpExisting")]
	public class Ocl_IsNew : OclOperationBase
	{

		protected override void Init()
		{
			InternalInit("IsNew", new IOclType[] { Support.ObjectType }, Support.BooleanType);
		}

		public override void Evaluate(IOclOperationParameters __Params)
		{
			// The state service is looked up on every evaluation.
			IStateService StateService = Support.ServiceProvider.GetEcoService<IStateService>();
			Support.MakeNewBoolean(__Params.Result, StateService.IsNew(__Params.Values[0].Element as IObject));
		}
	}

	/// <summary>
	/// Returns a collection containing only the elements of the collection that are of the same type as theType  or a subclass of theType. 
	/// <list type="">
	/// <item>
	/// <term>self</term>
	/// <description>object to be filtered</description>
	/// </item>
	/// <item>
	/// <term>theType</term>
	/// <description>type for the result</description>
	/// </item>
	/// <item>
	/// <term>output</term>
	/// <description>Result of filter</description>
	/// </item>
	/// </list>
	/// </summary>
	/// <remarks>
	/// <para>
	/// Example 1:
	/// ocl1("filterOnType( self, type )").Value = Broken -> filterOnType( Car.OclType ) -> Output = Manual
	/// ocl1("filterOnType( self, type )").Value = Broken -> filterOnType( TouristCar.OclType ) -> Output = Automatic
	/// ocl1("filterOnType( self, type )").Value = Broken -> filterOnType( Van.OclType ); -> Output = {}
	/// </para>
	/// <para>Example 2:</para>
	/// <code>Bil{Manual, Automatic}->filterOnType(Motor_Types::TouristCar.OclType)</code>
	/// </remarks>
	[EcoOclOperationResourcedHelp("Eco.Internal.BoldOclConst:OclHelpFilterOnType")]
	public class Ocl_FilterOnType : OclOperationBase
	{
		protected override void Init()
		{
			InternalInit("filterOnType", new IOclType[] { Support.ListType, Support.TypeType }, OclResultTypeDeduceMethod.ObjectListFromFirstParamType);
		}

		public override void Evaluate(IOclOperationParameters __Params)
		{
			IElementCollection List = Support.GetAsList(__Params.Values[0]);
			IElementCollection Result = Support.CreateNewVariable(__Params.Result.OclType) as IElementCollection;
			if (List != null)
			{
				for (int i = 0; i < List.Count; i++)
				{
					// Elements are kept when their type is the given classifier or a subtype, and
					// their order is preserved. A null source list gives an empty result.
					if (List[i].UmlType.IsA(__Params.Values[1].ClassifierValue))
					{
						Result.Add(List[i]);
					}
				}
			}
			// The result owns the new filtered collection. The source list is not changed.
			__Params.Result.SetOwnedElement(Result);
		}
	}

	/// <summary>
	/// Returns a DateTime object from a number representing a time stamp in the file.
	/// 
	/// <code>timeStampToTime(self : Integer) : DateTime;</code>
	/// 
	/// This operation only works if a SingleFile is used in PMapper.
	/// </summary>
	[EcoOclOperationResourcedHelp("Eco.Internal.BoldOclConst:OclHelpTimeStampToTime")]
	public class Ocl_TimeStampToTime : OclOperationBase
	{
		protected override void Init()
		{
			InternalInit("timeStampToTime", new IOclType[] { Support.IntegerType }, Support.DateTimeType);
		}

		public override void Evaluate(IOclOperationParameters __Params)
		{
			Support.MakeNewDateTime(__Params.Result, Support.VersionService.TimeForVersion(Support.GetAsInteger(__Params.Values[0])));
		}
	}

	/// <summary>
	/// Returns the time stamp of the time for the DateTime object if it's found in the backup. Meaning the version number to use in ->atTime()
	/// 
	/// <code>timeToTimeStamp(self : DateTime) : Integer;</code>
	/// 
	/// This operation only works if a SingleFile is used in PMapper.
	/// </summary>
	[EcoOclOperationResourcedHelp("Eco.Internal.BoldOclConst:OclHelpTimeToTimeStamp")]
	public class Ocl_TimeToTimeStamp : OclOperationBase
	{
		protected override void Init()
		{
			InternalInit("timeToTimeStamp", new IOclType[] { Support.DateTimeType }, Support.IntegerType);
		}

		public override void Evaluate(IOclOperationParameters __Params)
		{
			Support.MakeNewInteger(__Params.Result, Support.VersionService.VersionAtTime(Support.GetAsDateTime(__Params.Values[0])));
		}
	}

	/// <summary>
	/// Sets the value of variable when evaluating following expression.
	/// 
	/// <code>let(variable : Variable) : Object;</code>
	/// 
	/// Example:
	/// 
	/// <code>person._a let a : Person._b ;</code>
	/// <code>myBirds let myBirds : Types::Bird._a;</code>
	/// <code>6 let _myInt : Integer;</code>
	/// </summary>
	[EcoOclOperationResourcedHelp("Eco.Internal.BoldOclConst:OclHelpLet")]
	public class Ocl_Let : OclOperationBase
	{
		protected override void Init()
		{
			// The operation is infix, so 'expr let v : T' binds the variable. The result is the
			// bound variable's element passed through by reference.
			InternalInit("let", new IOclType[] { Support.VariableType }, OclResultTypeDeduceMethod.TypeOfSource);
			IsInfix = true;
		}

		public override void Evaluate(IOclOperationParameters __Params)
		{
			__Params.Result.SetReferenceElement(__Params.Values[0].Element);
		}
	}

	/// <summary>
	/// Creates a new instance of the classifier specified.
	/// 
	/// <code>create(thingToCreate : OclSTypeOrAttribute) : Object</code>
	/// 
	/// Syntax:
	/// <list type="bullet">
	/// <item>
	/// <term>create( type : OclType )</term>
	/// </item>
	/// <item>
	/// <term>create( attribute : OclSAttribute )</term>
	/// </item>
	/// </list>
	/// </summary>
	[EcoOclOperationResourcedHelp("Eco.Internal.BoldOclConst:OclHelpCreate")]
	public class Ocl_Create : OclOperationBase
	{
		protected override void Init()
		{
			InternalInit("create", new IOclType[] { Support.TypeType }, OclResultTypeDeduceMethod.ObjectFromSourceType);
		}

		public override void Evaluate(IOclOperationParameters __Params)
		{
			// Currently this operation can only handle Classes, no attributes or Associations
			IClassifier Type = __Params.Values[0].ClassifierValue;
			// Only classes are created. Any other classifier leaves the result unset.
			if (Type is IClass)
				__Params.Result.SetReferenceElement(Support.ObjectFactory.CreateNewObject(Type as IClass));
		}
	}

	/// <summary>
	/// This operation deletes the element specified and returns true if successful.
	/// 
	/// <code>delete() : Boolean;</code>
	/// 
	/// Example:
	/// 
	/// <code>Bank.AllInstances->first.delete;</code>
	/// </summary>
	[EcoOclOperationResourcedHelp("Eco.Internal.BoldOclConst:OclHelpDelete")]
	public class Ocl_Delete : OclOperationBase
	{
		protected override void Init()
		{
			InternalInit("delete", new IOclType[] { Support.ObjectType }, Support.BooleanType);
		}

		public override void Evaluate(IOclOperationParameters __Params)
		{
			IObject OwnerObject = __Params.Values[0].Element as IObject;
			if (OwnerObject != null)
				OwnerObject.Delete();
			// The result is always true, including when the source is null or not an IObject and
			// nothing is deleted.
			Support.MakeNewBoolean(__Params.Result, true);
		}
	}

	/// <summary>
	/// Infix ';' operator: both sides are evaluated, and the result is the right-hand value by
	/// reference, so 'a; b' yields b.
	/// </summary>
	public class Ocl_StatementSequence : OclOperationBase
	{
		protected override void Init()
		{
			// Both argument types are left null, so either side may be of any type.
			InternalInit(";", new IOclType[2], OclResultTypeDeduceMethod.TypeOfFirstParam);
			IsInfix = true;
		}

		public override void Evaluate(IOclOperationParameters __Params)
		{
			__Params.Result.SetReferenceElement(__Params.Values[1].Element);
		}
	}
}
