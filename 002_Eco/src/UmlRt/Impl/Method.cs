/*
 * Models a method feature of a class. The constructor registers the method with its owner and it
 * then holds parameters, overloads, triggers, return type, precondition and reflection info. The
 * implementation activity is built lazily from the Body tagged value. A parameter with a name
 * already present is not added; the problem is logged as an initialization error through the
 * owner's type system.
 */
using System.Reflection;

using Eco.Interfaces;

namespace Eco.UmlRt.Impl {
	public sealed class Method : Feature, IEcoMethod {
		IActivity m_Implementation;
		bool m_IsEcoCallable;
		bool m_IsQuery;
		MethodInfo m_MethodInfo;
		MethodCollection m_Overloads = new MethodCollection();
		readonly ParameterCollection m_Parameters;
		IExpression m_Precondition;
		IClassifier m_ReturnType;
		readonly TriggerCollection m_Triggers;

		public Method(UmlClass owner, string name)
			: base(owner, name) {
			// Construction alone makes the method a feature of its owning class; no separate add
			// call is needed.
			owner.AddFeature(this);
			m_Parameters = new ParameterCollection();
			m_Triggers = new TriggerCollection();
		}

        public override FeatureType FeatureType => FeatureType.Method;

        public bool IsQuery
		{
			get { return m_IsQuery; }
			set { m_IsQuery = value; }
		}

		public IParameterCollection Parameters
		{
			get { return m_Parameters; }
		}

		public IMethodCollection Overloads
		{
			get { return m_Overloads; }
		}

		public void AddOverload(IMethod method)
		{
			m_Overloads.Add(method);
		}

		public IClassifier ReturnType
		{
			get { return m_ReturnType; }
			set { m_ReturnType = value; }
		}

		#region IEcoMethod Members

		public IEcoMethod EcoMethod { get { return this; } }

		public MethodInfo MethodInfo {
			get { return m_MethodInfo; }
			set { m_MethodInfo = value; }
		}

		public bool IsTrigger {
			// Read from the tagged values on every access rather than stored, so it follows later
			// changes to those values.
			get { return EcoTaggedValues.IsTrigger.GetValue(TaggedValues); }
		}

		public bool IsEcoCallable {
			get { return m_IsEcoCallable; }
			set { m_IsEcoCallable = value; }
		}

		public TriggerCollection Triggers {
			get { return m_Triggers; }
		}

		ITriggerCollection IMethod.Triggers
		{
			get { return m_Triggers; }
		}
		#endregion

		#region IMethod Members

		public bool IsImplementedAsActivity {
			get { return Implementation != null; }
		}

		/// <summary>
		/// Built lazily from the Body tagged value; an empty body leaves it null, so
		/// IsImplementedAsActivity is false for such a method.
		/// </summary>
		public IActivity Implementation {
			get {
				// Once built the activity is cached and later Body changes are not seen; while the
				// body stays empty the tagged value is re-read on each access.
				if(m_Implementation == null) {
					string body = EcoTaggedValues.Body.GetValue(TaggedValues, "");
					if(!string.IsNullOrEmpty(body)) {
						m_Implementation = new OclActivity(body);
					}
				}
				return m_Implementation;
			}
		}

		public IExpression Precondition {
			get { return m_Precondition; }
			set { m_Precondition = value; }
		}
		#endregion
		#region IEcoMethod Members


		public void AddParameter(IParameter Parameter)
		{
			// The first parameter with a given name is kept; a later one is dropped and
			// InitializationError(true, ...) is reported with the owner class and parameter names.
			// The cast throws InvalidCastException if the owner's type system is not an
			// IErrorLogger.
			if(m_Parameters.GetItemByName(Parameter.Name) == null) {
				m_Parameters.Add(Parameter);
			} else {
				((IErrorLogger)Owner.TypeSystem).InitializationError(true, InterfacesStringRes.sMultipleParametersSameName(Owner.Name, Parameter.Name));
			}
		}
		#endregion
		///<summary>Override this abstract method in each subclass and return its UML metamodel class</summary>
		protected override string GetUmlClassName()
		{
			// The UML metamodel class name for this element.
			return "Method";
		}


	}
}
