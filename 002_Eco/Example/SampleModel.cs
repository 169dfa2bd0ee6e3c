// A small model declared the way a caller of the framework declares one: a package type listing
// its classes and associations, classes whose properties read and write the object's content
// through IContent, an association, a derived attribute, versioned classes and a state
// machine (a person is a candidate until hired by a company, and may then quit).
using System.ComponentModel;
using Eco.Handles;
using Eco.ObjectImplementation;
using Eco.ObjectRepresentation;
using Eco.UmlCodeAttributes;

namespace Eco.Tests.Sample
{
    [UmlElement("Package")]
    [UmlMetaAttribute("ownedElement", typeof(Company))]
    [UmlMetaAttribute("ownedElement", typeof(Person))]
    public abstract class CorePackage
    {
        [UmlElement("Association")]
        public class Employment
        {
        }
    }

    /// <summary>Base of the sample classes: the object's content and the loopback calls.</summary>
    public abstract class SampleObject : ILoopBack2
    {
        protected IContent eco_Content;

        protected SampleObject(IEcoServiceProvider serviceProvider)
        {
            eco_Content = serviceProvider.GetEcoService<IInternalObjectContentFactory>().CreateContent(this);
            eco_Content.LoopbackValid();
        }

        protected SampleObject(IContent content)
        {
            eco_Content = content;
        }

        public void SetContent(IContent content) { eco_Content = content; }

        public IObjectInstance AsIObject() { return eco_Content.AsIObject(); }

        IObject IObjectProvider.AsIObject() { return eco_Content.AsIObject(); }

        public event PropertyChangedEventHandler PropertyChanged
        {
            add { eco_Content.PropertyChanged += value; }
            remove { eco_Content.PropertyChanged -= value; }
        }

        public virtual object get_MemberByIndex(int index) { return eco_Content.get_MemberByIndex(index); }

        public virtual void set_MemberByIndex(int index, object value) { eco_Content.set_MemberByIndex(index, value); }
    }

    [UmlElement]
    [UmlTaggedValue("Eco.Versioned", "True")]
    [StateMachine("Career",
        "<StateMachine StateAttribute='State'>" +
        "<Vertexes><Vertex Name='Start' Kind='InitialState'/><Vertex Name='Candidate'/><Vertex Name='Employed'/></Vertexes>" +
        "<Transitions><Transition Source='Start' Target='Candidate'/>" +
        "<Transition Source='Candidate' Target='Employed' Trigger='Hire' Guard='employer->notEmpty' Effect='self.age := self.age + 1'/>" +
        "<Transition Source='Employed' Target='Candidate' Trigger='Quit' Effect='self.employer := nil'/></Transitions>" +
        "</StateMachine>")]
    public class Person : SampleObject
    {
        public Person(IEcoServiceProvider serviceProvider) : base(serviceProvider) { }
        protected Person(IContent content) : base(content) { }

        [UmlElement(Index = 0)]
        public string Name
        {
            get { return (string)eco_Content.get_MemberByIndex(0); }
            set { eco_Content.set_MemberByIndex(0, value); }
        }

        [UmlElement(Index = 1)]
        public int Age
        {
            get { return (int)eco_Content.get_MemberByIndex(1); }
            set { eco_Content.set_MemberByIndex(1, value); }
        }

        [UmlElement("AssociationEnd", Index = 2)]
        [UmlMetaAttribute("association", typeof(CorePackage.Employment))]
        [UmlMetaAttribute("multiplicity", "0..1")]
        public Company Employer
        {
            get { return (Company)eco_Content.get_MemberByIndex(2); }
            set { eco_Content.set_MemberByIndex(2, value); }
        }

        [UmlElement(Index = 3)]
        [UmlTaggedValue("Eco.IsStateAttribute", "True")]
        public string State
        {
            get { return (string)eco_Content.get_MemberByIndex(3); }
            set { eco_Content.set_MemberByIndex(3, value); }
        }

        [UmlElement]
        [UmlTaggedValue("Eco.IsTrigger", "True")]
        public void Hire() { AsIObject().Invoke("Hire", new object[0]); }

        [UmlElement]
        [UmlTaggedValue("Eco.IsTrigger", "True")]
        public void Quit() { AsIObject().Invoke("Quit", new object[0]); }
    }

    [UmlElement]
    [UmlTaggedValue("Eco.Versioned", "True")]
    public class Company : SampleObject
    {
        public Company(IEcoServiceProvider serviceProvider) : base(serviceProvider) { }
        protected Company(IContent content) : base(content) { }

        [UmlElement(Index = 0)]
        public string Name
        {
            get { return (string)eco_Content.get_MemberByIndex(0); }
            set { eco_Content.set_MemberByIndex(0, value); }
        }

        [UmlElement("AssociationEnd", Index = 1)]
        [UmlMetaAttribute("association", typeof(CorePackage.Employment))]
        [UmlMetaAttribute("multiplicity", "0..*")]
        public IEcoList<Person> Employees
        {
            get { return (IEcoList<Person>)eco_Content.get_MemberByIndex(1); }
        }

        [UmlElement(Index = 2)]
        [UmlTaggedValue("derived", "True")]
        [UmlTaggedValue("Eco.DerivationOCL", "employees->size")]
        public int EmployeeCount
        {
            get { return (int)eco_Content.get_MemberByIndex(2); }
        }
    }

    [EcoSpace("SampleModel")]
    [EcoSpacePackage(typeof(CorePackage))]
    public class SampleEcoSpace : DefaultEcoSpace
    {
        private static Eco.Services.ITypeSystemService typeSystemProvider;

        public SampleEcoSpace() : base() { }

        public static Eco.Services.ITypeSystemService GetTypeSystemService()
        {
            if (typeSystemProvider == null)
                typeSystemProvider = MakeTypeService(typeof(SampleEcoSpace));
            return typeSystemProvider;
        }

        protected override Eco.Services.ITypeSystemService GetTypeSystemProvider()
        {
            return GetTypeSystemService();
        }
    }
}
