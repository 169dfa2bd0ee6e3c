/*
 * Models a type built from an ordered, mutable list of element type references that never reports
 * itself as nullable or as having method scope. Elements come from the constructor array or from
 * Add, and FullName renders them in list order.
 */
namespace CoreModel
{
	public class CompositeType : TypeReference
	{
		private System.Collections.Generic.List<TypeReference> elements;
		
		/// <summary>
		/// Gets the kind of type member this is.
		/// </summary>
		public override TypeKind Kind
		{
			get
			{
				return TypeKind.Composite;
			}
		}
		
		public override bool IsNullable
		{
			get
			{
				return false;
			}
		}
		
		public override bool HasMethodScope { get { return false; } }
		
		public CompositeType(OverloadResolver resolver) : base(null, resolver)
		{
			elements = new System.Collections.Generic.List<TypeReference>();
		}
		
		public CompositeType(OverloadResolver resolver, TypeReference[] types) : base(null, resolver)
		{
			elements = new System.Collections.Generic.List<TypeReference>(types);
		}
		
		public override string FullName
		{
			get
			{
				// Joins display names with commas inside brackets: elements A and B give "[A,B]",
				// and an empty list gives "[]".
				var result = "[";
				
				for (var i = 0; i < elements.Count; i++)
				{
					result += (i == 0 ? "" : ",") + Helpers.GetDisplayTypeName(elements[i]);
				}
				
				return result + "]";
			}
		}
		
		public int Count
		{
			get
			{
				return elements.Count;
			}
		}
		
		[System.Runtime.CompilerServices.IndexerName("ࢶ")]
		public TypeReference this[int index]
		{
			get
			{
				return elements[index];
			}
		}
		
		public void Add(TypeReference type)
		{
			elements.Add(type);
		}
		
		public void Remove(TypeReference type)
		{
			// List removal drops only the first matching element and ignores a type that is not
			// present.
			elements.Remove(type);
		}
		
		public void RemoveAt(int index)
		{
			elements.RemoveAt(index);
		}
	}
}
