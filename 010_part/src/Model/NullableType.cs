/*
 * Models a nullable instance of a generic type whose one type argument mirrors UnderlyingType. Its
 * value accessor methods are looked up by name among instance methods on first request, then
 * cached in fields for later calls.
 */
namespace CoreModel
{
	public partial class NullableType : GenericInstance
	{
		private TypeReference underlyingType;
		
		private MethodSymbol getValueMethod;
		
		private MethodSymbol getValueOrDefaultMethod;
		
		public TypeReference UnderlyingType
		{
			get
			{
				return underlyingType;
			}
			set
			{
				underlyingType = value;
				// Clearing first leaves TypeArguments holding exactly the new underlying type, or
				// nothing when it is set to null.
				TypeArguments.Clear();
				if (underlyingType != null)
				{
					TypeArguments.Add(underlyingType);
				}
			}
		}
		
		public NullableType(OverloadResolver resolver, TypeReference genericType, TypeReference underlyingType) : base(null, resolver, genericType)
		{
			this.underlyingType = underlyingType;
			TypeArguments.Add(underlyingType);
		}
		
		public override bool IsNullable
		{
			get
			{
				return true;
			}
		}
		
		public MethodSymbol GetValueMethod()
		{
			if (getValueMethod != null)
			{
				return getValueMethod;
			}
			
			var methods = new MethodList();
			GetMethods(TypeFindMethodsMask.Instances, "GET_VALUE", methods);
			getValueMethod = methods.GetItem(0);
			return getValueMethod;
		}
		
		public MethodSymbol GetValueOrDefaultMethod()
		{
			if (getValueOrDefaultMethod != null)
			{
				return getValueOrDefaultMethod;
			}
			
			var methods = new MethodList();
			GetMethods(TypeFindMethodsMask.Instances, "GETVALUEORDEFAULT", methods);
			// Walking backwards keeps RemoveAt from shifting entries not yet checked; only
			// parameterless overloads remain, and the first of them is cached.
			for (var i = methods.Count - 1; i >= 0; i--)
			{
				if (methods.GetItem(i).ParameterCount != 0)
				{
					methods.RemoveAt(i);
				}
			}
			getValueOrDefaultMethod = methods.GetItem(0);
			return getValueOrDefaultMethod;
		}
	}
}
