using System;
using System.Linq;
using Eco.ObjectRepresentation;
using Eco.Services;
using Eco.Tests.Sample;
using Xunit;

namespace Eco.Tests
{
    public class EcoSpaceTests
    {
        private static SampleEcoSpace NewActiveSpace()
        {
            SampleEcoSpace space = new SampleEcoSpace();
            space.Active = true;
            return space;
        }

        [Fact]
        public void ObjectsAreCreatedChangedLinkedAndEvaluated()
        {
            SampleEcoSpace space = NewActiveSpace();
            Company acme = new Company(space);
            acme.Name = "Acme";
            Person ann = new Person(space);
            ann.Name = "Ann";
            ann.Age = 41;
            Person bob = new Person(space);
            bob.Name = "Bob";
            bob.Employer = acme;
            ann.Employer = acme;
            Assert.Equal(2, acme.Employees.Count);
            Assert.Same(acme, bob.Employer);
            IOclService ocl = space.Ocl;
            Assert.Equal(2, ocl.Evaluate(acme.AsIObject(), "employees->size").AsObject);
            Assert.Equal("Acme", ocl.Evaluate(ann.AsIObject(), "employer.name").AsObject);
            Assert.Equal(7, ocl.Evaluate("1 + 2 * 3").AsObject);
        }
    }
}
