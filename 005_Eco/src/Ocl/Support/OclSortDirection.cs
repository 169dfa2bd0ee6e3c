/*
 * The two orderings an OCL sort can take, ascending or descending.
 */
namespace Eco.Ocl.Support {
	
	public enum OclSortDirection {
		ascending,
		descending
	}
	
}
