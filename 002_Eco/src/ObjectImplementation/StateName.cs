/*
 * Holds a name string fixed at construction and returns it from both Name and ToString.
 */
using Eco.Cache;
using Eco.UmlRt;
using Eco.Services;

namespace Eco.ObjectImplementation
{
	public class StateName : IStateName
	{
		private readonly string name;
        
        public StateName(string name)
        {
            this.name = name;
        }

        public string Name 
        {
            get {return name;}
        }

        public override string ToString()
        {
            return Name;
        }
    }
}
