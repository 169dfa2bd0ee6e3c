using System;
using System.Linq;
using Eco.ReflectionReader;
using Eco.Tests.Sample;
using Eco.UmlRt;
using Xunit;

namespace Eco.Tests
{
    public class ModelTests
    {
        [Fact]
        public void ReflectionReaderBuildsTypeSystemFromAttributedClasses()
        {
            IEcoTypeSystem ts = new ReflectionReader.ReflectionReader().Convert(typeof(SampleEcoSpace));
            Assert.True(ts.IsRunnable, string.Join("\n", ts.Errors));
            IClass person = ts.GetClassByType(typeof(Person));
            IClass company = (IClass)ts.GetClassifierByName("Company");
            Assert.Equal("Person", person.Name);
            Assert.Same(company, ts.GetClassifierByType(typeof(Company)));
            IAttribute age = (IAttribute)person.AllStructuralFeatures.GetItemByName("Age");
            Assert.Same(ts.GetClassifierByType(typeof(int)), age.Type_);
            Assert.Contains("abc", Assert.Throws<ArgumentException>(() => ((ISimpleType)age.Type_).AsObjectFromString("abc")).Message);
            Assert.Equal(5, ((Eco.UmlRt.Impl.EcoTypeSystem)ts).GetEnsuredSimpleType(typeof(int?)).AsObjectFromString("5"));
            IAssociationEnd employer = (IAssociationEnd)person.AllStructuralFeatures.GetItemByName("Employer");
            Assert.True(employer.Multiplicity.IsSingle);
            Assert.Same(company, employer.Type_);
            Assert.Equal("Employees", employer.OppositeEnd.Name);
            Assert.False(employer.OppositeEnd.Multiplicity.IsSingle);
            Assert.True(company.AllStructuralFeatures.GetItemByName("EmployeeCount").IsDerived);
        }

        [UmlCodeAttributes.EcoSpacePackage(typeof(CorePackage))]
        [UmlCodeAttributes.EcoSpacePackage(typeof(BrokenPackage))]
        private class BrokenSpace { }

        [UmlCodeAttributes.UmlElement("Package")]
        [UmlCodeAttributes.UmlMetaAttribute("ownedElement", typeof(string))]
        private abstract class BrokenPackage { }

        [UmlCodeAttributes.EcoSpacePackage(typeof(MachinePackage))]
        private class BrokenMachineSpace { }

        [UmlCodeAttributes.UmlElement("Package")]
        [UmlCodeAttributes.UmlMetaAttribute("ownedElement", typeof(Machine))]
        private abstract class MachinePackage { }

        [UmlCodeAttributes.UmlElement]
        [UmlCodeAttributes.StateMachine("Broken", "<StateMachine><Vertexes><Vertex Name='Start' Kind='InitialState'/></Vertexes>" +
            "<Transitions><Transition Source='Start' Target='Nowhere'/></Transitions></StateMachine>")]
        private class Machine { }

        [Fact]
        public void ModelErrorsMakeTypeSystemNotRunnable()
        {
            IEcoTypeSystem ts = new ReflectionReader.ReflectionReader().Convert(typeof(BrokenSpace));
            Assert.False(ts.IsRunnable);
            Assert.Contains(ts.Errors, e => e.Contains("String"));
            ts = new ReflectionReader.ReflectionReader().Convert(typeof(BrokenMachineSpace));
            Assert.False(ts.IsRunnable);
            Assert.Contains(ts.Errors, e => e.Contains("Machine") && e.Contains("Nowhere"));
        }
    }
}
