/*
 * A trigger bound to a method, whose Name is the method's name.
 */
namespace Eco.UmlRt.Impl
{
	public class MethodTriggerImpl : IMethodTrigger
	{
		#region Instance fields

        private readonly IMethod m_Method;

		#endregion
	
		#region Constructors and initializers

        /// <summary>
        /// Constructing registers the trigger in the method's Triggers collection, so each new
        /// instance adds one more entry there.
        /// </summary>
        public MethodTriggerImpl(Method Method)
		{
			m_Method = Method;
            Method.Triggers.Add(this);
		}

		#endregion

		#region Instance properties

        public IMethod Method
        {
            get { return m_Method; }
        }

		#endregion
		
		#region ITrigger Members

		public string Name
		{
            get { return m_Method.Name; }
		}

		#endregion
		
	}
}
