/*
 * Holds one parsed OCL expression with its 'self' variable binding, its context classifier and the
 * flags a cache owner uses to track sharing. Setup must run before SelfVar or
 * ClearReferencedValues is used, because the binding starts null. Clear sets the context and
 * binding back to null.
 */
namespace Eco.Ocl.Impl
{
using Eco.UmlRt;
using Eco.Ocl.Support;

public class OclEntry
{
	public string OclString { get { return m_OclString; } }
	public OclVariableBinding SelfVar { get { return m_SelfVar; } set { m_SelfVar = value; } }
	public IClassifier Context { get { return m_Context; } }
	public bool IsEvaluatedOnce { get { return m_IsEvaluatedOnce; } }
	public void EvaluatedOnce() { m_IsEvaluatedOnce = true; }
	public bool OwnedByDictionary { get { return m_OwnedByDictionary; } set { m_OwnedByDictionary = value; } }
	public OclNode OclNode { get { return m_OclNode; } set { m_OclNode = value; } }
	public bool IsInUse { get { return m_IsInUse; } set { m_IsInUse = value; } }

	private readonly string m_OclString;
	private OclNode m_OclNode;

	public OclEntry(string Str, OclNode OclNode)
	{
		m_OclString = Str;
		m_OclNode = OclNode;
	}

	private OclVariableBinding m_SelfVar = null;
	private IClassifier m_Context = null;
	private bool m_IsEvaluatedOnce = false;
	private bool m_OwnedByDictionary = false;
	private bool m_IsInUse = false;

	/// <summary>
	/// The self binding must already exist, either from Setup or from the SelfVar setter. After
	/// Clear it is null again.
	/// </summary>
	public void ClearReferencedValues()
	{
		m_SelfVar.ClearReferencedValues();
		m_OclNode.ClearReferencedValues();
	}

	public void Setup(IClassifier context)
	{
		m_Context = context;
		m_SelfVar = new OclVariableBinding();
		SelfVar.VariableName = "self";
		// With no context, self is typed as the Any type instead of a class type.
		if (context != null)
			SelfVar.OclType = new OclTypeImpl(context);
		else
			SelfVar.OclType = Impl.OclTypeImpl.AnyType();
	}

	public void Clear()
	{
		m_Context = null;
		m_SelfVar = null;
	}
}
}
