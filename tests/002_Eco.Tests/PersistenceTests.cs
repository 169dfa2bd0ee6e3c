using System;
using System.Linq;
using Eco.ObjectRepresentation;
using Eco.Persistence;
using Eco.Tests.Sample;
using Eco.UmlRt;
using Xunit;

namespace Eco.Tests
{
    public class PersistenceTests
    {
        private static SampleEcoSpace NewSpace(PersistenceMapper mapper)
        {
            SampleEcoSpace space = new SampleEcoSpace();
            space.PersistenceMapper = mapper;
            space.Active = true;
            return space;
        }

        [Fact]
        public void SavedObjectsAreFetchedIntoANewSpace()
        {
            PersistenceMapperMemory mapper = new PersistenceMapperMemory();
            SampleEcoSpace space = NewSpace(mapper);
            Company acme = new Company(space);
            acme.Name = "Acme";
            Person ann = new Person(space);
            ann.Name = "Ann";
            ann.Age = 41;
            ann.Employer = acme;
            Assert.True(space.DirtyList.HasDirtyObjects());
            space.Persistence.UpdateDatabaseWithList(space.DirtyList.AllDirtyObjects());
            Assert.False(space.DirtyList.HasDirtyObjects());
            Assert.Equal(2, mapper.Count);

            SampleEcoSpace other = NewSpace(mapper);
            Person annAgain = other.Extents.AllInstances<Person>().Single();
            Assert.Equal("Ann", annAgain.Name);
            Assert.Equal(41, annAgain.Age);
            Assert.Equal("Acme", annAgain.Employer.Name);
            Assert.Same(annAgain, annAgain.Employer.Employees.Single());

            IClass companyClass = other.TypeSystem.GetClassByType(typeof(Company));
            IObjectList companies = other.Persistence.GetAllWithCondition(new AllInstancesCondition(companyClass.InternalIndex));
            Assert.Equal("Acme", ((Company)companies[0].AsObject).Name);
        }

        [Fact]
        public void ChangesAndDeletionsAreSaved()
        {
            PersistenceMapperMemory mapper = new PersistenceMapperMemory();
            SampleEcoSpace space = NewSpace(mapper);
            Person ann = new Person(space);
            ann.Name = "Ann";
            Person bob = new Person(space);
            bob.Name = "Bob";
            space.Persistence.UpdateDatabaseWithList(space.DirtyList.AllDirtyObjects());
            ann.Name = "Anna";
            bob.AsIObject().Delete();
            space.Persistence.UpdateDatabaseWithList(space.DirtyList.AllDirtyObjects());
            Assert.Equal(1, mapper.Count);
            SampleEcoSpace other = NewSpace(mapper);
            Assert.Equal("Anna", other.Extents.AllInstances<Person>().Single().Name);
            Assert.Throws<InvalidOperationException>(() => other.PersistenceMapper = new PersistenceMapperMemory());
        }
    
        [Fact]
        public void OclQueriesAreAnsweredByTheMapper()
        {
            PersistenceMapperMemory mapper = new PersistenceMapperMemory();
            SampleEcoSpace space = NewSpace(mapper);
            Company acme = new Company(space);
            acme.Name = "Acme";
            foreach (string name in new[] { "Ann", "Bob", "Cid" })
            {
                Person p = new Person(space);
                p.Name = name;
                p.Employer = name == "Cid" ? null : acme;
            }
            space.Persistence.UpdateDatabaseWithList(space.DirtyList.AllDirtyObjects());

            SampleEcoSpace other = NewSpace(mapper);
            IObjectList found = other.OclPs.Execute("Person.allInstances->select(p | p.name = 'Bob' or p.employer->isEmpty)");
            Assert.Equal(new[] { "Bob", "Cid" }, found.Cast<IObjectInstance>().Select(o => ((Person)o.AsObject).Name).OrderBy(n => n));
            Assert.Equal(2, other.OclPs.Execute("Person.allInstances->select(p | p.employer.name = 'Acme')").Count);
            Assert.ThrowsAny<Exception>(() => other.OclPs.Execute("Person.allInstances->size"));
        }
    
        [Fact]
        public void VersionsOfLiveObjectsAreTheCurrentVersion()
        {
            PersistenceMapperMemory mapper = new PersistenceMapperMemory();
            SampleEcoSpace space = NewSpace(mapper);
            Person ann = new Person(space);
            Assert.Equal(space.Versioning.CurrentVersion, space.Versioning.ElementVersion(ann.AsIObject()));
            Assert.Equal(-1, space.Versioning.ElementVersion(space.Ocl.Evaluate("1")));
            space.Persistence.UpdateDatabaseWithList(space.DirtyList.AllDirtyObjects());
            Assert.Equal(1, space.Versioning.MaxSavedVersion);
            Assert.Throws<ArgumentNullException>(() => space.Versioning.ElementVersion(null));
        }
    }
}
