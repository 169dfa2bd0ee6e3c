// Example of a caller of the framework: the model in SampleModel.cs, an object space, objects
// created, linked, evaluated with OCL, moved through their state machine, undone, saved with the
// in-memory mapper and read back in a second object space.
using System;
using System.Linq;
using Eco.Persistence;
using Eco.Tests.Sample;

namespace Eco.Example
{
    public static class Program
    {
        public static int Main(string[] args)
        {
            PersistenceMapperMemory mapper = new PersistenceMapperMemory();
            SampleEcoSpace space = new SampleEcoSpace();
            space.PersistenceMapper = mapper;
            space.Active = true;

            Company acme = new Company(space);
            acme.Name = "Acme";
            foreach (string name in new[] { "Ann", "Bob", "Cid" })
            {
                Person p = new Person(space);
                p.Name = name;
                p.Age = 20 + name.Length * 7;
                p.Employer = acme;
            }
            Console.WriteLine("Model: " + string.Join(", ", space.TypeSystem.AllClasses.Cast<Eco.UmlRt.IClass>().Select(c => c.Name)));
            Console.WriteLine("Employees of Acme: " + acme.EmployeeCount);
            Console.WriteLine("OCL employees->collect(name): " + string.Join(", ",
                ((Eco.ObjectRepresentation.IElementCollection)space.Ocl.Evaluate(acme.AsIObject(), "employees->collect(p | p.name)")).Cast<Eco.ObjectRepresentation.IElement>().Select(e => e.AsObject)));

            Person ann = acme.Employees.Single(e => e.Name == "Ann");
            Console.Write("State machine: " + ann.State);
            ann.Hire();
            Console.Write(" -Hire-> " + ann.State);
            ann.Quit();
            Console.WriteLine(" -Quit-> " + ann.State + " (employees of Acme: " + acme.EmployeeCount + ")");

            space.Undo.StartUndoBlock("rename");
            acme.Name = "Acme Ltd";
            space.Undo.UndoBlock("rename");
            Console.WriteLine("After undo: " + acme.Name);

            space.Persistence.UpdateDatabaseWithList(space.DirtyList.AllDirtyObjects());
            Console.WriteLine("Saved objects: " + mapper.Count);

            SampleEcoSpace other = new SampleEcoSpace();
            other.PersistenceMapper = mapper;
            other.Active = true;
            Company again = other.Extents.AllInstances<Company>().Single();
            Console.WriteLine("Read back: " + again.Name + " with " + string.Join(", ", again.Employees.Select(e => e.Name).OrderBy(n => n)));
            return 0;
        }
    }
}
