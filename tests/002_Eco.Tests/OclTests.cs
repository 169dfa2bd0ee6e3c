using System;
using Eco.FrameworkImpl.Ocl;
using Eco.ObjectRepresentation;
using Eco.Services;
using Eco.Tests.Sample;
using Eco.UmlRt;
using Xunit;

namespace Eco.Tests
{
    public class OclStaticTests
    {
        private static ITypeSystemService TypeService
        {
            get { return SampleEcoSpace.GetTypeSystemService(); }
        }

        [Fact]
        public void ExpressionTypesAreDeducedFromTheModel()
        {
            IOclTypeService ocl = TypeService.StaticEcoServices.GetEcoService<IOclTypeService>();
            IClass person = TypeService.TypeSystem.GetClassByType(typeof(Person));
            IClassifier t = ocl.ExpressionType("self.employer.employees->select(p | p.age > 30)", person, true);
            Assert.Equal(ClassifierType.Collection, t.ClassifierType);
            Assert.Same(person, ((ICollectionType)t).ElementType);
            Assert.Same(TypeService.TypeSystem.GetClassifierByType(typeof(string)), ocl.ExpressionType("name", person, true));
            Assert.False(ocl.ExpressionIsReadOnly("if age > 3 then name else employer.name endif", person, true));
            Assert.True(ocl.ExpressionIsReadOnly("if age > 3 then 'x' else name endif", person, true));
        }

        [Fact]
        public void SyntaxErrorIsReportedWithItsPosition()
        {
            IOclTypeService ocl = TypeService.StaticEcoServices.GetEcoService<IOclTypeService>();
            IClass person = TypeService.TypeSystem.GetClassByType(typeof(Person));
            EBoldOCLAbort e = Assert.Throws<EBoldOCLAbort>(() => ocl.ExpressionType("self.age + ", person, true));
            Assert.Contains("Syntax error", e.Message);
            Assert.Contains("\"#2001-02-30\" to System.DateTime", Assert.Throws<EBoldOCLAbort>(() => ocl.ExpressionType("#2001-02-30", person, true)).Message);
            Assert.Null(ocl.ExpressionType("self.nosuchmember", person, false));
        }

        [Fact]
        public void NumbersAndCollectionsHaveAsString()
        {
            SampleEcoSpace space = new SampleEcoSpace();
            space.Active = true;
            Company acme = new Company(space) { Name = "Acme" };
            new Person(space) { Age = 41, Employer = acme };
            Person bob = new Person(space) { Age = 7, Employer = acme };
            Assert.Equal("7", space.Ocl.Evaluate(bob.AsIObject(), "age.asString").AsObject);
            Assert.Equal("2", space.Ocl.Evaluate(acme.AsIObject(), "employees->size.asString").AsObject);
            Assert.Equal("Acme", space.Ocl.Evaluate(bob.AsIObject(), "employer.name.asString").AsObject);
        }
    }
}
