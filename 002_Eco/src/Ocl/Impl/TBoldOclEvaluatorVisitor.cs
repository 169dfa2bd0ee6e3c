/*
 * Evaluates a parsed OCL expression tree by visiting its nodes. Each visit evaluates a node's
 * children first and then gives the node its value. SetReferenceElement points the node at an
 * existing value, while SetOwnedElement gives it a value created by this visitor. Values read
 * along the way are subscribed through fSubscribers, a pair of resubscribe and value-change
 * subscribers. Each node's Resubscribe flag picks which of the two is used. Operations hand their
 * evaluated argument nodes to the node's Symbol, which writes the result back into the node.
 * Iterations rebind the loop variable once per source element and re-visit the body.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using Eco.FrameworkImpl.Ocl;
using Eco.ObjectRepresentation;
using Eco.ObjectRepresentation.Impl;
using Eco.Ocl.Support;
using Eco.Subscription;
using Eco.UmlRt;
using Units;

namespace Eco.Ocl.Impl
{
	public class TBoldOclEvaluatorVisitor : OclVisitor
	{
		/// <summary>
		/// The subscriber pair used for every subscription made while visiting; the if, or and and
		/// branches replace it with a pair whose two slots are both the resubscribe subscriber.
		/// </summary>
		private SubscriberPair fSubscribers = null;
		private OclSupport fHelp = null;
		/// <summary>
		/// When true, non-sorting iterations loop over a clone of the source list.
		/// </summary>
		private bool fsideeffectsAllowed;

		public TBoldOclEvaluatorVisitor(SubscriberPair SubscriberBlock, OclSupport Help, bool sideeffectsAllowed) : base()
		{
			fSubscribers = SubscriberBlock;
			fHelp = Help;
			fsideeffectsAllowed = sideeffectsAllowed;
		}

		/// <summary>
		/// Skips type nodes, nodes without a value and nodes that own their value; only borrowed
		/// values are subscribed here.
		/// </summary>
		public void SubScribeToElem(OclNode N)
		{
			if (!N.IsTypeNode && N.Element != null && !N.OwnsValue)
				SubscribeToIElement(N.Element, N.Resubscribe);
		}

		/// <summary>
		/// The child's value is exposed as a collection; a child with no value leaves this node
		/// with none.
		/// </summary>
		public override void VisitTBoldOclListCoercion(OclListCoercion N)
		{
			N.Child.AcceptVisitor(this);
			if (N.Child.Element != null)
				N.SetReferenceElement(N.Child.Element.GetAsCollection());
			else N.SetReferenceElement(null);
		}

		public override void VisitTBoldOclOperation(OclOperation N)
		{
			int i;
			OclNode javaTempNode;
			SubscriberPair oldSubs;
			TBoldOclSymbolParameters actual_params;
			string lowerOp;

			// The bound value is evaluated and put into the variable binding before the arguments
			// are visited, so variable references among them find it.
			if (N is TBoldOclLetOperation)
			{
				TBoldOclLetOperation let = (TBoldOclLetOperation)N;
				let.variableValue.AcceptVisitor(this);
				let.variableBinding.SetReferenceElement(let.variableValue.Element);
			}

			lowerOp = N.OperationName.ToLower(CultureInfo.InvariantCulture);
			if (lowerOp == "if")
			{
				oldSubs = fSubscribers;
				fSubscribers = new SubscriberPair(fSubscribers.ResubscribeSubscriber, fSubscribers.ResubscribeSubscriber);
				N.Args[0].AcceptVisitor(this);
				fSubscribers = oldSubs;
				// Only the chosen branch is visited; the other branch node is not evaluated on
				// this pass.
				if (fHelp.GetAsBoolean(N.Args[0]))
					N.Args[1].AcceptVisitor(this);
				else
					N.Args[2].AcceptVisitor(this);
			}
			else if (lowerOp == "or") // and the code for or (shortcut evaluation)
			{
				// The first argument is read with both slots set to the resubscribe subscriber;
				// the second is visited only when the first is false, so in "true or x" the node x
				// is never evaluated.
				fSubscribers = new SubscriberPair(fSubscribers.ResubscribeSubscriber, fSubscribers.ResubscribeSubscriber);
				N.Args[0].AcceptVisitor(this);
				if (!fHelp.GetAsBoolean(N.Args[0]))
					N.Args[1].AcceptVisitor(this);
			}
			else if (lowerOp == "and") // and the code for and (shortcut evaluation)
			{
				// The second argument is visited only when the first is true, so in "false and x"
				// the node x is skipped.
				fSubscribers = new SubscriberPair(fSubscribers.ResubscribeSubscriber, fSubscribers.ResubscribeSubscriber);
				N.Args[0].AcceptVisitor(this);
				if (fHelp.GetAsBoolean(N.Args[0]))
					N.Args[1].AcceptVisitor(this);
			}
			else
			{ //Visit all parameters from left to right
				for (i = 0; i < N.Args.Count(); i++) N.Args[i].AcceptVisitor(this);
			}

			// Apply the operation
			try
			{
				// Values holds the argument nodes, not their values; the symbol reads each node's
				// Element and writes into Result.
				actual_params = new TBoldOclSymbolParameters();
				actual_params.Pos = N.Position;
				BoldOclClasses.BoldClearOclSymbolParameters(ref actual_params);
				try
				{
					for (i = 0; i < N.Args.Count(); i++)
					{
						javaTempNode = N.Args[i];
						// A simple-typed argument that has no value but a concrete UML type gets a
						// fresh variable of that type, so the symbol has an element to read.
						if ((javaTempNode.OclType.IsSimpleType()) && (javaTempNode.Element == null) && (javaTempNode.OclType.HasUmlType()) &&
							(!javaTempNode.OclType.UMLType.IsAbstract))    // May happen when evaluating "abc".concat()...
						{
							javaTempNode.SetOwnedElement(fHelp.CreateNewSimpleVariable((ISimpleType)javaTempNode.OclType.UMLType));
							// The flag lets the finally block take the temporary value away again,
							// even when Evaluate throws.
							javaTempNode.HastemporaryDummyValue = true;
						}
						actual_params.Values[i] = javaTempNode;
					}
					// The symbol stores its result in this node.
					actual_params.Result = N;
					actual_params.SubscriberBlock = fSubscribers;
					actual_params.ParamCount = N.Args.Count();
					N.Symbol.Evaluate(actual_params);
				}
				finally {
					for (i = 0; i < N.Symbol.FormalParameters.Length; i++)
					{
						if (N.Args[i].HastemporaryDummyValue)
						{
							N.Args[i].SetReferenceElement(null);
							N.Args[i].HastemporaryDummyValue = false;
						}
					}
				}
			}
			catch (EBoldOclRunTimeError e)
			{
				// The error gets this operation's position and ErrorFixed is set before the error
				// is rethrown unchanged.
				e.fPosition = N.Position;
				e.ErrorFixed = true;
				throw;
			}

			// Runs after the symbol has set the result, so it subscribes to the result value.
			SubScribeToElem(N);
		}

		public override void VisitTBoldOclIteration(TBoldOclIteration N)
		{
			int i, j;
			TBoldOclSymbolParameters actual_params;
			IElementCollection argList;
			OclSortDirection sortDirection;
			IElement visitTempVariable;
			IElementCollection groupList;
			Dictionary<ITuple, IElementCollection> groupResult = null;
			actual_params = new TBoldOclSymbolParameters();
			actual_params.Pos = N.Position;
			actual_params.SubscriberBlock = fSubscribers;

			// Args[0] is the source collection and Args[1] onward are the body expressions; the
			// source is evaluated once, before the result is created.
			N.Args[0].AcceptVisitor(this);
			// A fresh result variable is created on every visit, so results from earlier runs are
			// never reused.
			N.SetOwnedElement(fHelp.CreateNewVariable(N.OclType));
			switch (N.IteratorSpecifier)
			{
				// Unique and forAll start from true and exists from false, so an empty source
				// yields those values unchanged.
				case TBoldOCLIteratorSpecifier.OclUnique:
					N.Element.AsObject = true;
					break;
				case TBoldOCLIteratorSpecifier.OclExists:
				case TBoldOCLIteratorSpecifier.OclForAll:
					N.Element.AsObject = (N.IteratorSpecifier == TBoldOCLIteratorSpecifier.OclForAll);
					break;
				case TBoldOCLIteratorSpecifier.OclSelect:
				case TBoldOCLIteratorSpecifier.OclReject:
				case TBoldOCLIteratorSpecifier.OclCollect:
				case TBoldOCLIteratorSpecifier.OclOrderBy:
				case TBoldOCLIteratorSpecifier.OclOrderDescending:
				case TBoldOCLIteratorSpecifier.OclOrderGeneric:
					// Result lists for the filtering, collecting and ordering iterators get
					// RemoveDeletedObjects turned off.
					if (N.Element is IObjectList)
						((IObjectList)N.Element).RemoveDeletedObjects = false;
					break;
				case TBoldOCLIteratorSpecifier.OclGroupBy:
					groupResult = new Dictionary<ITuple, IElementCollection>();
					break;
				default:
					// Any other iterator kind aborts evaluation with the node's position.
					throw new EBoldOCLAbort(String.Format("{0}:Semantics for this iterator has not been implemented", N.Position));
			}

			// With no source value nothing is iterated and the node keeps the initial result set
			// above.
			if (N.Args[0].Element != null)
			{
				actual_params.Values[0] = N.Args[1];
				actual_params.Values[1] = N.LoopVar;
				switch (N.IteratorSpecifier)
				{
					case TBoldOCLIteratorSpecifier.OclOrderBy:
					case TBoldOCLIteratorSpecifier.OclOrderDescending:
					case TBoldOCLIteratorSpecifier.OclOrderGeneric:
						// Holds one key list per source element, in source order, so DoSortList
						// can pair keys[i] with element i.
						var sortKeys = new List<List<IElement>>();
						argList = (IElementCollection)N.Args[0].Element;
						argList.EnsureRange(0, argList.Count - 1);
						for (i = 0; i < argList.Count; i++)
						{
							var lists = new List<IElement>();
							// The body expressions read the loop variable, so it is bound before
							// they are visited.
							N.LoopVar.SetReferenceElement(argList[i]);
							j = 1;
							// Each pass handles one key; for orderGeneric the key's direction
							// follows it at j+1, so with RepeatParameters of 2 Args[1] is a key
							// and Args[2] its direction, then Args[3] and Args[4].
							while (j < N.Args.Count())
							{
								N.Args[j].AcceptVisitor(this);
								sortDirection = OclSortDirection.ascending;
								if (N.IteratorSpecifier == TBoldOCLIteratorSpecifier.OclOrderBy)
									sortDirection = OclSortDirection.ascending;
								else if (N.IteratorSpecifier == TBoldOCLIteratorSpecifier.OclOrderDescending)
									sortDirection = OclSortDirection.descending;
								else if (N.IteratorSpecifier == TBoldOCLIteratorSpecifier.OclOrderGeneric)
								{
									N.Args[j + 1].AcceptVisitor(this);
									var eElement = N.Args[j+1].Element;
									// A missing direction, or one with a null value, falls back to
									// ascending.
									if ((eElement != null) && (eElement.AsObject != null))
										sortDirection = (OclSortDirection)fHelp.ConvertElement(fHelp.OclSortDirection, eElement);
									else sortDirection = OclSortDirection.ascending;
								}
								var eElement1 = N.Args[j].Element;
								// Keys are wrapped in SortElement so CompareElements can read
								// their direction; a null key becomes a plain new variable of the
								// key's type, for which CompareElements applies no descending
								// flip.
								if (eElement1 != null)
									lists.Add(new SortElement(eElement1, sortDirection));
								else
								{
									visitTempVariable = fHelp.CreateNewVariable(N.Args[j].OclType);
									lists.Add(visitTempVariable);
								}
								j += N.Symbol.RepeatParameters;
							}
							sortKeys.Add(lists);
						}
						// The elements are added to this node's result in sorted order.
						BoldOclEvaluator.DoSortList(N, argList, sortKeys, N.IteratorSpecifier);
						break;
					default:
						// The symbol updates N's value once for each source element.
						actual_params.Result = N;
						argList = (IElementCollection)N.Args[0].Element;
						argList.EnsureRange(0, argList.Count-1);
						if (fsideeffectsAllowed)             // We copy the list as we can not iterate over and change a collection at the same time.
						{
							argList = ((IElement)argList).CloneValue(true) as IElementCollection;
							if (argList is IObjectList)
								(argList as IObjectList).RemoveDeletedObjects = false;
						}
						// The loop variable is rebound and every body argument is re-evaluated
						// before each element's step.
						for (i = 0; i < argList.Count; i++)
						{
							IElement src_tmp = argList[i];
							N.LoopVar.SetReferenceElement(src_tmp);
							actual_params.Values[0] = N.LoopVar;
							for (j = 1; j < N.Args.Count(); j++)
							{
								N.Args[j].AcceptVisitor(this);
								actual_params.Values[j] = N.Args[j];
							}
							actual_params.ParamCount = N.Args.Count();
							// groupBy does not call the symbol; each element is filed under a
							// tuple built from its body values.
							if (N.IteratorSpecifier == TBoldOCLIteratorSpecifier.OclGroupBy)
							{
								var groupTupleType = (ITupleType)((ICollectionType)N.OclType.UMLType).ElementType;
								// valList has one slot per argument; only the first Count-1 are
								// filled here, so with one grouping expression it is [key, null].
								var valList = new object[N.Args.Count()];
								for (j = 1; j < N.Args.Count(); j++)
									valList[j - 1] = N.Args[j].Element.CloneValue(true);
								var groupTuple = new TupleImpl((IElementImplContext)fHelp.VariableFactory, groupTupleType, valList, false, false);
								// Finding an existing group depends on TupleImpl equality;
								// elements with equal keys share one list of the source's
								// collection type.
								if (groupResult.ContainsKey(groupTuple))
									groupList = groupResult[groupTuple];
								else
								{
									groupList = (IElementCollection)fHelp.CreateNewVariable(N.Args[0].OclType);
									groupResult[groupTuple] = groupList;
								}
								groupList.Add(src_tmp);
							}
							else N.Symbol.Evaluate(actual_params);
							// The loop variable is unbound after each element.
							N.LoopVar.SetReferenceElement(null);
						}
						if (N.IteratorSpecifier == TBoldOCLIteratorSpecifier.OclGroupBy)
						{
							var groupTupleType1 = (ITupleType)((ICollectionType)N.OclType.UMLType).ElementType;
							// Each result tuple copies the key features from the group tuple and
							// puts the group's element list in the last slot.
							foreach (var key in groupResult.Keys)
							{
								var val = new object[N.Args.Count()];
								for (i = 1; i < N.Args.Count(); i++)
									val[i - 1] = key.Properties[groupTupleType1.AllStructuralFeatures[i - 1]];
								val[N.Args.Count() - 1] = groupResult[key];
								var tempTuple = new TupleImpl((IElementImplContext)fHelp.VariableFactory, groupTupleType1, val, false, false);
								((IElementCollection)N.Element).Add(tempTuple);
							}
						}
						break;
				}
			}
		}

		/// <summary>
		/// The qualifier nodes must already be visited, because their current values are read here
		/// without visiting them.
		/// </summary>
		public IObject VisitTBoldOclMember_RetrieveQualifiedSingle(TBoldOclMember N, IFeatured featured)
		{
			IObject retreivedObject;
			var qualifierValues = new IElement[N.Qualifier.Count()];
			for (int i = 0; i < N.Qualifier.Count(); i++)
				qualifierValues[i] = N.Qualifier[i].Element;
			var retrievedValue = featured.Properties[N.MemberMeta];
			// The whole qualified property is subscribed through the resubscribe subscriber,
			// whatever N.Resubscribe says.
			SubscribeToIElement(retrievedValue, true);     // Always subscribe from now on.
			retreivedObject = ((IQualifiedAccess)retrievedValue).GetByQualifierAndSubscribe(qualifierValues, fSubscribers);
			return retreivedObject;
		}

		/// <summary>
		/// Builds a new collection holding the attribute value of each element, subscribing to each
		/// one; any element that is not IFeatured raises a runtime error.
		/// </summary>
		public IElementCollection VisitTBoldOclMember_retrieveAttribute(TBoldOclMember N, IElementCollection elementList)
		{
			IElementCollection result;
			result = (IElementCollection)fHelp.CreateNewVariable(N.OclType);
			foreach (IElement tempObj in elementList)
			{
				var featured = tempObj as IFeatured;
				if (featured == null)
					throw new EBoldOclRunTimeError(String.Format("{0}: Element in collection was not an IFeatured", N.Position));
				var tempVal = featured.Properties[N.MemberMeta];
				result.Add(tempVal);
				SubscribeToIElement(tempVal, N.Resubscribe);
			}
			return result;
		}

		/// <summary>
		/// Returns every instance of the iteration's element class from the extent service.
		/// </summary>
		public IObjectList VisitTBoldOclMember_retrieveClass(TBoldOclIteration N)
		{
			return fHelp.ExtentService.AllInstances((IClass)N.OclType.ElementType.UMLType);
		}

		public IElementCollection VisitTBoldOclMember_retrieveMultiLink(TBoldOclMember N, IElementCollection elementList)
		{
			// EnsureRelatedObjects is called for the member once on the whole non-empty object
			// list before it is walked; derived members skip this call.
			if (elementList is IObjectList && elementList.Count > 0 && !N.MemberMeta.IsDerived)
				(elementList as IObjectList).EnsureRelatedObjects(N.MemberName);
			IElementCollection result;
			IElementCollection tempVarList;
			result = (IElementCollection) fHelp.CreateNewVariable(N.OclType);
			int i;
			// Qualifiers are visited once, before the loop, so every element is looked up with the
			// same qualifier values.
			if (N.Qualifier != null)
				for (i = 0; i < N.Qualifier.Count(); i++)
					N.Qualifier[i].AcceptVisitor(this);
			foreach (IElement tempObj in elementList)
			{
				var featured = tempObj as IFeatured;
				if (featured == null)
					throw new EBoldOclRunTimeError(String.Format("{0}: Element in collection was not an IFeatured", N.Position));
				if (N.Qualifier != null)
				{
					result.Add(VisitTBoldOclMember_RetrieveQualifiedSingle(N, featured));
				}
				else
				{
					tempVarList = (IElementCollection)featured.Properties[N.MemberMeta];
					SubscribeToIElement(tempVarList, N.Resubscribe);
					// Without qualifiers the link lists are flattened, so two objects with 2 and 3
					// links give a result of 5 elements.
					for (int a = 0; a < tempVarList.Count; a++)
					{
						result.Add(tempVarList[a]);
					}
				}
			}
			// For derived members EnsureRange is called over the whole result before it is
			// returned.
			if (N.MemberMeta.IsDerived)
				result.EnsureRange(0, result.Count - 1);
			return result;
		}

		/// <summary>
		/// Collects the single linked object of each element; the same EnsureRelatedObjects call as
		/// for multi-links is made first.
		/// </summary>
		public IElementCollection VisitTBoldOclMember_RetrieveSingleLink(TBoldOclMember N, IElementCollection elementList)
		{
			if (elementList is IObjectList && elementList.Count > 0 && !N.MemberMeta.IsDerived)
				(elementList as IObjectList).EnsureRelatedObjects(N.MemberName);
			IElementCollection result;
			result = (IElementCollection)fHelp.CreateNewVariable(N.OclType);
			foreach (IElement tempObj in elementList)
			{
				var featured = tempObj as IFeatured;
				if (featured == null)
					throw new EBoldOclRunTimeError(String.Format("{0}: Element in collection was not an IFeatured", N.Position));
				var tempVal = (IObject)featured.Properties[N.MemberMeta];
				SubscribeToIElement(tempVal, N.Resubscribe);
				// Empty links are left out, so three objects of which one has no link give two
				// results.
				if (tempVal.Count > 0)
					result.Add(tempVal);
			}
			return result;
		}

		public override void VisitTBoldOclMember(TBoldOclMember N)
		{
			IFeatured featured = null;
			// The owner expression is evaluated first; its type decides between reading one member
			// and mapping the member over a list.
			N.MemberOf.AcceptVisitor(this);
			IOclType tempType = N.MemberOf.OclType;
			if ((tempType.HasUmlType()) && (tempType.UMLType.ClassifierType == ClassifierType.Class || tempType.UMLType.ClassifierType == ClassifierType.Tuple))
			{
				IObject memberOf = null;
				if (N.MemberOf.Element != null)
				{
					// A tuple is IFeatured but not an IObject, so memberOf stays null for tuples
					// and only featured is set.
					if (N.MemberOf.Element is IFeatured)
					{
						featured = (IFeatured)N.MemberOf.Element;
						if (featured is IObject)
						{
							memberOf = (IObject)featured;
						}
					}
					else if (N.MemberOf.Element != null)
						// Due to InvalidTypeInformation
						throw new InvalidOperationException(
							String.Format(CultureInfo.CurrentCulture, "unknown type of memberof: {0}",
														 N.MemberOf.Element.UmlType.Name));
				}
				// An owner with no value, or an object whose Count is 0, gives the member its
				// type's default value instead of reading the property.
				if ((featured != null) && (memberOf == null || memberOf.Count > 0))
				{
					if (N.Qualifier != null)
					{
						int i;
						for (i = 0; i < N.Qualifier.Count(); i++)
							N.Qualifier[i].AcceptVisitor(this);
						N.SetReferenceElement(VisitTBoldOclMember_RetrieveQualifiedSingle(N, featured));
					}
					else
					{
						// The property value is borrowed, not copied, so the node points at the
						// owner's live value.
						N.SetReferenceElement(featured.Properties[N.MemberMeta]);
					}
				}
				else
				{
					N.SetDefaultValue(fHelp);
				}
			}
			else if (tempType.IsListType())
			{ //multiLink
				IElementCollection tempVarList;

				tempVarList = (IElementCollection)N.MemberOf.Element;
				// The whole owner list is passed to EnsureRange before any of its elements are
				// read.
				tempVarList.EnsureRange(0, tempVarList.Count - 1);
				// The member's own type picks the branch: attributes map to values, single links
				// to objects and multi-links to flattened lists.
				if (N.MemberType.IsSimpleType())
				{
					N.SetOwnedElement(VisitTBoldOclMember_retrieveAttribute(N, tempVarList));
				}
				else if (N.MemberType.IsObjectType())
				{
					N.SetOwnedElement(VisitTBoldOclMember_RetrieveSingleLink(N, tempVarList));
				}
				else if (N.MemberType.IsListType())
				{
					N.SetOwnedElement(VisitTBoldOclMember_retrieveMultiLink(N, tempVarList));
				}
				else
					// Due to InvalidTypeInformation
					throw new InvalidOperationException(String.Format(CultureInfo.CurrentCulture, "unknown type of member: {0}", N.MemberType.GetType().Name()));
			}
			else
				// Due to InvalidTypeInformation
				throw new InvalidOperationException(String.Format(CultureInfo.CurrentCulture, "unknown type of member: {0}", N.MemberOf.Element.UmlType.Name));
			SubScribeToElem(N);
		}

		public override void VisitTBoldOclVariableReference(TBoldOclVariableReference N)
		{
			// The node borrows whatever the binding holds, including null.
			IElement tempVariableBinding = N.VariableBinding.Element;
			N.SetReferenceElement(tempVariableBinding);
			if (tempVariableBinding != null)
			{
				SubscribeToIElement(tempVariableBinding, N.Resubscribe);
			}
			// The resubscribe subscriber is attached to the binding itself, as well as to its
			// value.
			if (fSubscribers.ResubscribeSubscriber != null)
				N.VariableBinding.Subscribe(fSubscribers.ResubscribeSubscriber);

		}

		/// <summary>
		/// Named enum literals get no value from this visitor.
		/// </summary>
		public override void VisitTBoldOclNamedEnumLiteral(TBoldOclNamedEnumLiteral N)
		{
		}

		/// <summary>
		/// A constant of the enum's OCL type is created on every visit.
		/// </summary>
		public override void VisitTBoldOclTypedEnumLiteral(TBoldOclTypedEnumLiteral N)
		{
			N.SetReferenceElement(fHelp.CreateNewConstant(fHelp.GetOclTypeFor(N.EnumType), N.EnumValue.EnumValue));
		}

		public override void VisitTBoldOclCollectionLiteral(TBoldOClCollectionLiteral N)
		{
			// The list value is created once and cleared on each visit, so repeated evaluation
			// reuses the same collection.
			if (!N.OwnsValue)
				N.SetOwnedElement(fHelp.CreateNewVariable(N.OclType));
			int i;
			IElementCollection value = (IElementCollection)N.Element;

			value.Clear();
			// A range holds both ends: 1..3 gives 1, 2, 3, and a start above the stop gives an
			// empty list.
			if (N.IsRange)
			{
				N.RangeStart.AcceptVisitor(this);
				N.RangeStop.AcceptVisitor(this);
				if (N.RangeStart.Element == null)
				{
					throw new EBoldOclRunTimeError(String.Format("{0}:Invalid value of range", N.RangeStart.Position));
				}
				else if (N.RangeStop.Element == null)
				{
					throw new EBoldOclRunTimeError(String.Format("{0}:Invalid value of range", N.RangeStart.Position));
				}
				else
				{
					// Both ends are read as int, and the stop value is read again on each pass of
					// the loop.
					var x = (int)N.RangeStart.Element.AsObject;
					while (x <= (int)N.RangeStop.Element.AsObject)
					{
						value.Add(fHelp.CreateNewConstant(fHelp.IntegerType, x));
						x++;
					}
				}
			}
			else
			{
				for (i = 0; i < N.Elements.Count(); i++)
				{
					N.Elements[i].AcceptVisitor(this);
					// An element narrower than the common type the check settled on is converted to it
					// (Sequence{1, 2.5} holds 1.0), as the list takes only its element type.
					IElement element = N.Elements[i].Element;
					if (element != null && !element.UmlType.IsA(N.OclType.ElementType.UMLType))
						element = fHelp.CreateNewConstant(N.OclType.ElementType, fHelp.ConvertElement(N.OclType.ElementType, element));
					value.Add(element);
				}
			}

		}

		public override void VisitTBoldOclNumericLiteral(TBoldOclNumericLiteral N)
		{
			// Literal constants are created on the first visit only; later visits keep the
			// existing value.
			if (N.Element == null)
				N.SetOwnedElement(fHelp.CreateNewConstant(fHelp.RealType, N.FloatValue));
		}

		public override void VisitTBoldOclIntLiteral(TBoldOclIntLiteral N)
		{
			if (N.Element == null)
				N.SetOwnedElement(fHelp.CreateNewConstant(fHelp.IntegerType, N.IntValue));
		}

		public override void VisitTBoldOclStrLiteral(TBoldOclStrLiteral N)
		{
			if (N.Element == null)
				N.SetOwnedElement(fHelp.CreateNewConstant(fHelp.StringType, N.StrValue));
		}

		public override void VisitTBoldOclDateLiteral(TBoldOclDateLiteral N)
		{
			if (N.Element == null)
				N.SetOwnedElement(fHelp.CreateNewConstant(fHelp.DateTimeType, N.DateValue));
		}

		public override void VisitTBoldOclTimeLiteral(TBoldOclTimeLiteral N)
		{
			if (N.Element == null)
				N.SetOwnedElement(fHelp.CreateNewConstant(fHelp.TimeSpanType, N.TimeValue));
		}




		/// <summary>
		/// Subscribes the element through the resubscribe or value-change subscriber, as the flag
		/// says; a null element or a null chosen subscriber makes no subscription.
		/// </summary>
		public void SubscribeToIElement(IElement Element, bool Resubscribe)
		{
			if (Element == null)
				return;
			ISubscriber subscriber;
			if (Resubscribe)
				subscriber = fSubscribers.ResubscribeSubscriber;
			else subscriber = fSubscribers.ValueChangeSubscriber;
			if (subscriber != null)
				Element.SubscribeToValue(subscriber);
		}

	}
}
