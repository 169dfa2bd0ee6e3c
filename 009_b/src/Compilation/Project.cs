/*
 * Declares an empty Project class with only a parameterless constructor.
 */
namespace Compilation
{
    public class Project
    {
        public Project()
        {
        }
    }
}
