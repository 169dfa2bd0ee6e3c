/*
 * Converts a semantically checked OCL tree into a parallel tree of TBoldOLW nodes by visiting it.
 * Each Visit method leaves its converted node in RootNode, and parent visits read RootNode right
 * after visiting each child. Constructs that cannot be converted call SetFailure, which marks
 * Failed, but visiting goes on. Converted variable bindings are kept in two parallel lists so that
 * later references reuse them, and bindings first reached through a reference are also listed as
 * external. Object values become storable ObjectIds through the representation provider and the
 * cache. A helper accepts non-persistent inner-link ends whose main end is persistent.
 */
namespace Eco.Ocl.Impl
{
using System;
using System.Linq;
using System.Collections.Generic;
using Eco.UmlRt;
using Eco.ObjectRepresentation;
using Eco.DataRepresentation;
using Eco.Cache;
using Eco.Ocl.Support;
using Eco.Support;

public class TBoldOLWNodeMaker: OclVisitor
{
	// output
	public TBoldOLWNode RootNode { get { return fRootNode; } }
	public bool Failed { get { return fFailed; } }
	public string FailureReason { get { return fFailureReason; } }
	public int FailurePosition { get { return fFailurePosition; } }
	public List<TBoldOLWVariableBinding> ExternalVarBindings { get { return fExternalVarBindings; } }
	protected List<TBoldOLWVariableBinding> OLWVarBindings { get { return fOLWVarBindings; } }
	protected List<OclVariableBinding> VarBindings { get { return fVarBindings; } }

	private bool fFailed = false;
	private int fFailurePosition = 0;
	private string fFailureReason = string.Empty;
	private TBoldOLWNode fRootNode = null;
	/// <summary>
	/// Parallel lists filled together: index i of fVarBindings maps to index i of fOLWVarBindings.
	/// </summary>
	private List<TBoldOLWVariableBinding> fOLWVarBindings = null;
	private List<OclVariableBinding> fVarBindings = null;
	private List<TBoldOLWVariableBinding> fExternalVarBindings = null;
	private OclNode fOclRootNode = null;
	private OclEnvironment fEnv = null;
	private OclSupport fHelp = null;
	private ICache fCache = null;
	private Eco.Framework.IObjectRepresentationProvider fObjRepProv = null;


	public TBoldOLWNodeMaker(OclNode OclRootNode, OclEnvironment Env, OclSupport Help, ICache cache, Eco.Framework.IObjectRepresentationProvider objRepProv, PsMode psmode)
	{
		this.fOLWVarBindings = new List<TBoldOLWVariableBinding>();
		this.fVarBindings = new List<OclVariableBinding>();
		this.fOclRootNode = OclRootNode;
		this.fExternalVarBindings =  new List<TBoldOLWVariableBinding>();
		this.fEnv = Env;
		this.fHelp = Help;
		this.fCache = cache;
		this.fObjRepProv = objRepProv;
		// In ObjectList mode the whole expression must yield an object list; otherwise the maker
		// starts out already failed.
		if (psmode == PsMode.ObjectList && (!OclRootNode.OclType.IsObjectListType())) 
			SetFailure(0, String.Format("Result of PS-evaluation must be an object list (was type: {0})", OclRootNode.OclType.Name()));
	}

	/// <summary>
	/// Each call overwrites the previous reason and position, so the last failure is the one
	/// reported. Failed never resets.
	/// </summary>
	protected void SetFailure(int Position, string Message)
	{
		fFailed = true;
		fFailureReason = Message;
		fFailurePosition = Position;
		fOclRootNode = null;
	}

	/// <summary>
	/// Returns null when the binding has not been converted yet, which tells
	/// VisitTBoldOclVariableReference to convert it.
	/// </summary>
	public TBoldOLWVariableBinding OLWBindingForVarBinding(OclVariableBinding VarBinding)
	{
		TBoldOLWVariableBinding Result = null;
		int index = fVarBindings.IndexOf(VarBinding);
		if (index != -1)
			Result = OLWVarBindings[index];
		return Result;
	}

	public override void VisitTBoldOclCollectionLiteral(TBoldOClCollectionLiteral N)
	{
		SetFailure(N.Position, "OLWNodes does not support CollectionLiterals");
	}

	public override void VisitTBoldOclNamedEnumLiteral(TBoldOclNamedEnumLiteral N)
	{
		// The integer value is unknown here. The -1 placeholder is overwritten in
		// VisitTBoldOclOperation when the literal is compared with = or <> against an
		// enumeration-typed operand.
		this.fRootNode = new TBoldOLWEnumLiteral(N.Position);
		// backpatching - we will need to cheat here...
		((TBoldOLWEnumLiteral)this.fRootNode).Intvalue = -1;
	}

	public override void VisitTBoldOclTypedEnumLiteral(TBoldOclTypedEnumLiteral N)
	{
		this.fRootNode = new TBoldOLWEnumLiteral(N.Position);
		((TBoldOLWEnumLiteral)this.fRootNode).Intvalue = N.EnumValue.IntegerValue;
	}

	public override void VisitTBoldOclIntLiteral(TBoldOclIntLiteral N)
	{
		this.fRootNode = new TBoldOLWIntLiteral(N.Position, N.IntValue);
	}

	public override void VisitTBoldOclIteration(TBoldOclIteration N)
	{
		// The loop variable is visited first, so its converted binding is in RootNode for the cast
		// below and is registered before the arguments reference it.
		N.LoopVar.AcceptVisitor(this);
		TBoldOLWIteration m = new TBoldOLWIteration(N.Position, N.OperationName, ((TBoldOLWVariableBinding)RootNode));
		for (int i=0;i<N.Args.Count();i++)
		{
			N.Args[i].AcceptVisitor(this);
			// Each argument's node is read from RootNode right after its visit, which keeps the
			// argument order.
			m.Args.Add(RootNode);
		}
		fRootNode = m;
	}

	public override void VisitTBoldOclListCoercion(OclListCoercion N)
	{
		N.Child.AcceptVisitor(this);
		fRootNode = new TBoldOLWListCoercion(N.Position, RootNode);
	}

	public override void VisitTBoldOclLiteral(TBoldOclLiteral N)
	{
	}

	public override void VisitTBoldOclMember(TBoldOclMember N)
	{
		base.VisitTBoldOclMember(N);
		N.MemberOf.AcceptVisitor(this);
		bool isBoolean = N.OclType.ConformsTo(fHelp.BooleanType);
		TBoldOLWMember Result = new TBoldOLWMember(N.Position, N.MemberName, N.MemberMeta, RootNode, isBoolean);
		// A non-persistent member is still accepted when it is an inner-link association end whose
		// main end is persistent. Anything else fails.
		if (!N.MemberMeta.Persistent)
		{
			if (!Units.BoldOclLightWeightNodeMaker.MainRolePersistent(N.MemberMeta))
			{
				SetFailure(N.Position, String.Format("Non persistent members ({0}) can not be used in OLWNodes", N.MemberMeta.Name));
			}
		}
		if (N.Qualifier != null)
		{
			for (int i = 0; i < N.Qualifier.Count();i++)
			{
				N.Qualifier[i].AcceptVisitor(this);
				Result.Qualifier.Add(RootNode);
			}
		}
		this.fRootNode = Result;

	}

	public override void VisitTBoldOclNode(OclNode N)
	{
	}

	public override void VisitTBoldOclNumericLiteral(TBoldOclNumericLiteral N)
	{
		// Exact type check, so a subclass instance reaching this method leaves RootNode unchanged.
		if (N.GetType().Equals(typeof(TBoldOclNumericLiteral)))
		{
			this.fRootNode = new TBoldOLWFloatLiteral(N.Position, N.FloatValue);
		}
	}

	public override void VisitTBoldOclOperation(OclOperation N)
	{
		// Exact type check, so an operation subclass reaching this method produces no node and
		// leaves RootNode unchanged.
		if (N.GetType().Equals(typeof(OclOperation)))
		{
			TBoldOLWOperation Result = new TBoldOLWOperation(N.Position, N.OperationName);
			for (int i = 0; i < N.Args.Count();i++)
			{
				N.Args[i].AcceptVisitor(this);
				Result.Args.Add(RootNode);
			}
			this.fRootNode = Result;
			// For = and <>, a named enum literal compared with a non-literal operand takes its
			// integer value from the other operand's enumeration, matched by name ignoring case.
			// Example: if the other operand's enumeration has literal Closed with value 2,
			// comparing it with the named literal closed changes the placeholder from -1 to 2.
			if ((N.OperationName == "=")  || (N.OperationName == "<>"))
			{
				string enumName = "";
				TBoldOLWEnumLiteral myLiteral = null;
				IOclType otherType = null;
				// When both operands are named literals, neither branch runs and myLiteral stays
				// null.
				if ((Object)N.Args[0] is TBoldOclNamedEnumLiteral && !((Object)N.Args[1] is TBoldOclNamedEnumLiteral))
				{
					enumName = ((TBoldOclNamedEnumLiteral)(N.Args[0])).Name;
					otherType = N.Args[1].OclType;
					myLiteral = (TBoldOLWEnumLiteral)(Result.Args[0]);
				}
				if ((Object)N.Args[1] is TBoldOclNamedEnumLiteral && !((Object)N.Args[0] is TBoldOclNamedEnumLiteral))
				{
					enumName = ((TBoldOclNamedEnumLiteral)(N.Args[1])).Name;
					otherType = N.Args[0].OclType;
					myLiteral = (TBoldOLWEnumLiteral)(Result.Args[1]);
				}
				if (N.Args[0].OclType.ConformsTo(fHelp.BooleanType) && N.Args[1].OclType.ConformsTo(fHelp.BooleanType))
					this.SetFailure(N.Position,"Can not compare two booleans to each other with \"=\" or \"<>\", use boolean operations instead");
				if (myLiteral != null)
				{
					if (otherType.ConformsTo(fHelp.BooleanType))
						this.SetFailure(N.Position, "Can not compare boolean values to literals when converting to SQL, use boolean operations instead");

					IEnumerationLiteralCollection elits = ((IEnumerationType)(otherType.UMLType)).Literals;

					bool found = false;
					for (int i = 0; i < elits.Count; i++)
					{
						if (EcoSupport.CaseIndependentEqual(elits[i].Name, enumName))
						{
							myLiteral.Intvalue = elits[i].IntegerValue;
							found = true;
							break;
						}
					}
					if (!found)
						SetFailure(N.Position, String.Format("EnumName ({0}) not valid for {1}", enumName, otherType.Name()));
				}
			}
		}
	}

	public override void VisitTBoldOclStrLiteral(TBoldOclStrLiteral N)
	{
		base.VisitTBoldOclStrLiteral(N);
		fRootNode = new TBoldOLWStrLiteral(N.Position, N.StrValue);
	}

	public override void VisitTBoldOclTypeNode(OclTypeNode N)
	{
		// Only class types convert. Their InternalIndex identifies the class in the lightweight
		// node.
		if (N.ClassifierValue.ClassifierType == ClassifierType.Class)
		{
			fRootNode = new TBoldOLWTypeNode(N.Position, N.TypeName, ((IClass)(N.ClassifierValue)).InternalIndex);
		}
		else
			SetFailure(N.Position, String.Format("OLWNodes does not support the type {0}", N.TypeName));
	}

	/// <summary>
	/// Returns null unless obj is an object whose locator maps to a storable cache id.
	/// </summary>
	public ObjectId VisitTBoldOclVariableBinding_IdForObject(IElement obj)
	{
		ObjectId result = null;
		if (obj is IObject)
		{
			Locator l = fObjRepProv.LocatorForIObject(((IObject)obj).ObjectInstance);
			if (l != null)
			{
				ObjectId id = fCache.GetIdByLocator(l);
				if (id.IsStorable)
				{					
					result = id;
				}
			}
		}
		return result;
	}

	public override void VisitTBoldOclVariableBinding(OclVariableBinding N)
	{
		// Converted when the binding holds a value or is typed as a single object. The type index
		// is the class InternalIndex of the object type or of the list element type, and -1
		// otherwise.
		if ((N.Element != null) || N.OclType.IsObjectType())
		{
			int TypeIndex = -1;
			if (N.OclType.IsObjectType())
			{
				TypeIndex = ((IClass)(N.OclType.UMLType)).InternalIndex;
			}
			else if (N.OclType.IsObjectListType())
			{
				TypeIndex = ((IClass)(N.OclType.ElementType.UMLType)).InternalIndex;
			}

			TBoldOLWVariableBinding Result = new TBoldOLWVariableBinding(N.Position, N.VariableName, TypeIndex);
			if (N.OclType.HasUmlType())
				Result.ClassifierName = N.OclType.UMLType.Name;
			// innehåll
			if (N.OclType.IsObjectType())
			{
				// The bound value is carried as an ObjectId, as a list of ObjectIds with null for
				// each non-storable object, or as the primitive value itself.
				Result.ExternalVarvalue = VisitTBoldOclVariableBinding_IdForObject(N.Element);
			}
			else if (N.OclType.IsObjectListType())
			{
				ObjectIdList olist = new ObjectIdList();
				foreach (IObjectInstance c in (IObjectList)N.Element)
				{
					olist.Add(VisitTBoldOclVariableBinding_IdForObject(c));
				}
				Result.ExternalVarvalue = olist;
			}
			else if (N.Element.ContentType == ContentType.Primitive)
			{
				Result.ExternalVarvalue = N.Element.AsObject;
			}
			// Both lists get the new entry at the same index, so OLWBindingForVarBinding can map
			// one to the other.
			VarBindings.Add(N);
			OLWVarBindings.Add(Result);
			this.fRootNode = Result;
		}
		else
		{
			// A placeholder binding keeps the RootNode casts in VisitTBoldOclIteration and
			// VisitTBoldOclVariableReference valid even though conversion has failed.
			fRootNode = new TBoldOLWVariableBinding(N.Position, N.VariableName, -1);
			SetFailure(N.Position, String.Format("Loop variables can only have class type, not {0}", N.OclType.Name()));
		}
	}


	public override void VisitTBoldOclVariableReference(TBoldOclVariableReference N)
	{
		// A binding not yet converted is converted now and recorded as external. Later references
		// to the same binding find it through the parallel lists and are not added again.
		TBoldOLWVariableBinding b = OLWBindingForVarBinding(N.VariableBinding);
		if (b == null)
		{
			N.VariableBinding.AcceptVisitor(this);
			b = (TBoldOLWVariableBinding)(RootNode);
			this.ExternalVarBindings.Add(b);
		}
		this.fRootNode = new TBoldOLWVariableReference(N.Position, b);
	}

	public override void VisitTBoldOclDateLiteral(TBoldOclDateLiteral N)
	{
		this.fRootNode = new TBoldOLWDateLiteral(N.Position, N.DateValue);
	}

	public override void VisitTBoldOclTimeLiteral(TBoldOclTimeLiteral N)
	{
		this.fRootNode = new TBoldOLWTimeLiteral(N.Position, N.TimeValue);
	}
}
}

namespace Units {
using System;
using System.Linq;
using System.Collections.Generic;
using Eco.UmlRt;
using Eco.Ocl.Impl;

	public class BoldOclLightWeightNodeMaker
	{
		/// <summary>
		/// Gives true only for an inner-link association end whose main association end is
		/// persistent. Attributes and all other ends give false.
		/// </summary>
		public static bool MainRolePersistent(IStructuralFeature Member)
		{
			bool Result = false;
			if (Member.FeatureType == Eco.UmlRt.FeatureType.AssociationEnd)
			{
				IAssociationEnd member = (IAssociationEnd)(Member);
				if (member.AssociationEndKind == AssociationEndKind.InnerLink)
					Result = member.MainAssociationEnd.Persistent;
			}
			return Result;
		}
	}
}
