using System;
using System.Linq;
using Eco.ObjectImplementation;
using Eco.ObjectRepresentation;
using Eco.Persistence;
using Eco.Services;
using Eco.Tests.Sample;
using Eco.UmlCodeAttributes;
using Eco.UmlRt;
using Xunit;

namespace Eco.Tests
{
    public class PersistenceTests
    {
        private static SampleEcoSpace NewSpace(PersistenceMapper mapper, bool optimisticLocking = false)
        {
            SampleEcoSpace space = new SampleEcoSpace();
            space.PersistenceMapper = mapper;
            space.OptimisticLocking = optimisticLocking;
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
            // An object reached by a link, its many end read first, still reads its own members.
            Company acmeByLink = NewSpace(mapper).Extents.AllInstances<Person>().Single().Employer;
            Assert.Equal("Ann", acmeByLink.Employees.Single().Name);
            Assert.Equal("Acme", acmeByLink.Name);

            IClass companyClass = other.TypeSystem.GetClassByType(typeof(Company));
            IObjectList companies = other.Persistence.GetAllWithCondition(new AllInstancesCondition(companyClass.InternalIndex));
            Assert.Equal("Acme", ((Company)companies[0].AsObject).Name);

            // An ordered end is read back in its order, a many-to-many association from its link
            // objects.
            PersistenceMapperMemory stockMapper = new PersistenceMapperMemory();
            StockEcoSpace stock = new StockEcoSpace { PersistenceMapper = stockMapper, Active = true };
            Warehouse porto = new Warehouse(stock);
            new Item(stock) { Quantity = 1, Store = porto, Grade = Grade.Fragile };
            porto.Items.Insert(0, new Item(stock) { Quantity = 2 });
            porto.Depots.Add(new Depot(stock) { Name = "Attic" });
            stock.Persistence.UpdateDatabaseWithList(stock.DirtyList.AllDirtyObjects());
            // A member the database assigns to a new object is read from it after the save.
            Assert.True(stock.GetEcoService<IStateService>().IsInvalid(porto.AsIObject().Properties["Number"]));
            StockEcoSpace stockAgain = new StockEcoSpace { PersistenceMapper = stockMapper, Active = true };
            Warehouse portoAgain = stockAgain.Extents.AllInstances<Warehouse>().Single();
            Assert.Equal(new[] { 2, 1 }, portoAgain.Items.Select(i => i.Quantity));
            Assert.Equal("Attic", portoAgain.Depots.Single().Name);
            Assert.Equal(1, stockAgain.OclPs.Execute("Depot.allInstances->select(d | d.warehouses->notEmpty)").Count);
            Assert.Equal(1, stockAgain.OclPs.Execute("Item.allInstances->select(i | i.grade = #Fragile)").Count);
            // An object put in place of another on a many-to-many end, read again after a discarded
            // delete, replaces the stored one.
            StockEcoSpace stockThird = new StockEcoSpace { PersistenceMapper = stockMapper, Active = true };
            Warehouse portoThird = stockThird.Extents.AllInstances<Warehouse>().Single();
            IEcoList<Depot> depots = portoThird.Depots;
            portoThird.AsIObject().Delete();
            stockThird.Persistence.DiscardChanges(stockThird.DirtyList.AllDirtyObjects());
            depots[0] = new Depot(stockThird) { Name = "Study" };
            Assert.Equal("Study", portoThird.Depots.Single().Name);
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
            // A saved object whose delete is undone is back in the extent at once; a deleted saved
            // object leaves it at once and stays out after the save.
            Assert.Equal(2, space.Extents.AllInstances<Person>().Count);
            space.Undo.StartUndoBlock("scrap");
            ann.AsIObject().Delete();
            space.Undo.UndoBlock("scrap");
            ann.Name = "Anna";
            Assert.Equal(2, space.Extents.AllInstances<Person>().Count);
            bob.AsIObject().Delete();
            Assert.Same(ann, space.Extents.AllInstances<Person>().Single());
            space.Persistence.UpdateDatabaseWithList(space.DirtyList.AllDirtyObjects());
            Assert.Equal(1, space.Ocl.Evaluate("Person.allInstances->size").AsObject);
            Assert.Equal(1, mapper.Count);
            // Discarded changes give the saved values back.
            ann.Name = "Annie";
            space.Persistence.DiscardChanges(new[] { ann });
            Assert.Equal("Anna", ann.Name);
            Assert.False(space.DirtyList.HasDirtyObjects());
            // A deleted new object is not dirty; an undone delete puts it back in the extent.
            Person cid = new Person(space);
            space.Undo.StartUndoBlock("cid");
            cid.AsIObject().Delete();
            Assert.False(space.DirtyList.HasDirtyObjects());
            space.Undo.UndoBlock("cid");
            Assert.Contains(cid, space.Extents.AllInstances<Person>());
            SampleEcoSpace other = NewSpace(mapper);
            Assert.Equal("Anna", other.Extents.AllInstances<Person>().Single().Name);
            Assert.Throws<InvalidOperationException>(() => other.PersistenceMapper = new PersistenceMapperMemory());
            // A deleted saved object whose delete is discarded reads its stored links again, a
            // many-to-many end and one held by the other side's single end, whichever comes first.
            PersistenceMapperMemory stockMapper = new PersistenceMapperMemory();
            StockEcoSpace stock = new StockEcoSpace { PersistenceMapper = stockMapper, Active = true };
            Depot attic = new Depot(stock) { Name = "Attic" };
            new Warehouse(stock) { Name = "Porto" }.Depots.Add(attic);
            new Item(stock) { Quantity = 1, Keeper = attic };
            stock.Persistence.UpdateDatabaseWithList(stock.DirtyList.AllDirtyObjects());
            for (int run = 0; run < 2; run++)
            {
                StockEcoSpace stockAgain = new StockEcoSpace { PersistenceMapper = stockMapper, Active = true };
                Depot atticAgain = stockAgain.Extents.AllInstances<Depot>().Single();
                atticAgain.AsIObject().Delete();
                stockAgain.Persistence.DiscardChanges(stockAgain.DirtyList.AllDirtyObjects());
                Assert.Same(atticAgain, stockAgain.Extents.AllInstances<Depot>().Single());
                if (run == 0)
                    Assert.Equal(1, atticAgain.Items.Single().Quantity);
                Assert.Equal("Porto", atticAgain.Warehouses.Single().Name);
                Assert.Equal(1, atticAgain.Items.Single().Quantity);
                Assert.False(stockAgain.DirtyList.HasDirtyObjects());
                // Deleted again after the discard, its delete and its links' are saved.
                if (run == 1)
                {
                    atticAgain.AsIObject().Delete();
                    stockAgain.Persistence.UpdateDatabaseWithList(stockAgain.DirtyList.AllDirtyObjects());
                }
            }
            StockEcoSpace stockLast = new StockEcoSpace { PersistenceMapper = stockMapper, Active = true };
            Assert.Empty(stockLast.Extents.AllInstances<Depot>());
            Assert.Equal(0, stockLast.Ocl.Evaluate("Supplying.allInstances->size").AsObject);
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
            Assert.Equal(3, other.OclPs.Execute("Person.allInstances->select(p | p.age < 0.5 and p.age = 0.0)").Count);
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

        [Fact]
        public void AStaleSaveIsRefused()
        {
            PersistenceMapperMemory mapper = new PersistenceMapperMemory();
            // New objects have nothing stored to compare and are saved.
            SampleEcoSpace space = NewSpace(mapper, true);
            new Person(space).Name = "Ann";
            new Person(space).Name = "Bob";
            space.Persistence.UpdateDatabaseWithList(space.DirtyList.AllDirtyObjects());
            SampleEcoSpace first = NewSpace(mapper, true), second = NewSpace(mapper, true);
            Person inFirst = first.Extents.AllInstances<Person>().Single(p => p.Name == "Ann");
            Person inSecond = second.Extents.AllInstances<Person>().Single(p => p.Name == "Ann");
            Person bobInSecond = second.Extents.AllInstances<Person>().Single(p => p.Name == "Bob");
            inFirst.Name = "Anna";
            first.Persistence.UpdateDatabaseWithList(first.DirtyList.AllDirtyObjects());
            inFirst.Age = 42;
            first.Persistence.UpdateDatabaseWithList(first.DirtyList.AllDirtyObjects());
            first.Extents.AllInstances<Person>().Single(p => p.Name == "Bob").AsIObject().Delete();
            first.Persistence.UpdateDatabaseWithList(first.DirtyList.AllDirtyObjects());

            inSecond.Name = "Annie";
            Assert.Throws<OptimisticLockException>(() => second.Persistence.UpdateDatabaseWithList(new[] { inSecond }));
            // An object deleted meanwhile is refused too.
            bobInSecond.Age = 3;
            Assert.Throws<OptimisticLockException>(() => second.Persistence.UpdateDatabaseWithList(new[] { bobInSecond }));
            Person saved = NewSpace(mapper).Extents.AllInstances<Person>().Single();
            Assert.Equal("Anna", saved.Name);
            Assert.Equal(42, saved.Age);

            // A class that locks its modified members only (Item) saves a change to another member
            // than the one saved meanwhile.
            PersistenceMapperMemory stockMapper = new PersistenceMapperMemory();
            StockEcoSpace stock = new StockEcoSpace { PersistenceMapper = stockMapper, OptimisticLocking = true, Active = true };
            new Item(stock) { Quantity = 1 };
            stock.Persistence.UpdateDatabaseWithList(stock.DirtyList.AllDirtyObjects());
            StockEcoSpace stockFirst = new StockEcoSpace { PersistenceMapper = stockMapper, OptimisticLocking = true, Active = true };
            StockEcoSpace stockSecond = new StockEcoSpace { PersistenceMapper = stockMapper, OptimisticLocking = true, Active = true };
            Item itemSecond = stockSecond.Extents.AllInstances<Item>().Single();
            stockFirst.Extents.AllInstances<Item>().Single().Quantity = 2;
            stockFirst.Persistence.UpdateDatabaseWithList(stockFirst.DirtyList.AllDirtyObjects());
            itemSecond.Keeper = new Depot(stockSecond) { Name = "Attic" };
            stockSecond.Persistence.UpdateDatabaseWithList(stockSecond.DirtyList.AllDirtyObjects());
            Item both = new StockEcoSpace { PersistenceMapper = stockMapper, Active = true }.Extents.AllInstances<Item>().Single();
            Assert.Equal(2, both.Quantity);
            Assert.Equal("Attic", both.Keeper.Name);
            // An object with many-to-many links is deleted without a conflict.
            new Warehouse(stock).Depots.Add(new Depot(stock) { Name = "Study" });
            stock.Persistence.UpdateDatabaseWithList(stock.DirtyList.AllDirtyObjects());
            StockEcoSpace stockThird = new StockEcoSpace { PersistenceMapper = stockMapper, OptimisticLocking = true, Active = true };
            stockThird.Extents.AllInstances<Depot>().Single(d => d.Name == "Study").AsIObject().Delete();
            stockThird.Persistence.UpdateDatabaseWithList(stockThird.DirtyList.AllDirtyObjects());
            Assert.Equal("Attic", new StockEcoSpace { PersistenceMapper = stockMapper, Active = true }.Extents.AllInstances<Depot>().Single().Name);
        }

        [Fact]
        public void AVersionedObjectIsReadAsSavedAtAnOldVersion()
        {
            PersistenceMapperMemory mapper = new PersistenceMapperMemory();
            SampleEcoSpace space = NewSpace(mapper);
            Company acme = new Company(space);
            acme.Name = "Acme";
            new Person(space) { Name = "Ann", Employer = acme };
            space.Persistence.UpdateDatabaseWithList(space.DirtyList.AllDirtyObjects());
            DateTime between = DateTime.Now;
            System.Threading.Thread.Sleep(20);
            acme.Name = "Acme Ltd";
            new Person(space) { Name = "Bob", Employer = acme };
            space.Persistence.UpdateDatabaseWithList(space.DirtyList.AllDirtyObjects());

            SampleEcoSpace other = NewSpace(mapper);
            Assert.Equal(1, other.Versioning.VersionAtTime(between));
            Assert.Equal(2, other.Versioning.VersionAtTime(DateTime.Now));
            Assert.True(other.Versioning.TimeForVersion(1) <= between && other.Versioning.TimeForVersion(2) > between);
            Company current = other.Extents.AllInstances<Company>().Single();
            Company old = (Company)((IObject)other.Versioning.GetVersion(1, current.AsIObject())).AsObject;
            Assert.Equal("Acme", old.Name);
            Assert.Equal(1, other.Versioning.ElementVersion(old.AsIObject()));
            Assert.Equal(new[] { "Ann" }, old.Employees.Select(p => p.Name));
            Assert.Equal("Acme Ltd", current.Name);
            Assert.Equal(2, current.Employees.Count);
            // allInstancesAtTime lists the objects as saved then, with that version's values and
            // links, an object deleted since among them.
            other.Extents.AllInstances<Person>().Single(p => p.Name == "Ann").AsIObject().Delete();
            other.Persistence.UpdateDatabaseWithList(other.DirtyList.AllDirtyObjects());
            Assert.Equal(new[] { "Acme" }, ((IElementCollection)other.Ocl.Evaluate("Person.allInstancesAtTime(1)->collect(employer.name)")).Cast<IElement>().Select(e => e.AsObject));
        }

        [UmlElement("Package")]
        [UmlMetaAttribute("ownedElement", typeof(Item))]
        [UmlMetaAttribute("ownedElement", typeof(Warehouse))]
        [UmlMetaAttribute("ownedElement", typeof(Depot))]
        [UmlMetaAttribute("ownedElement", typeof(Bay))]
        public abstract class StockPackage
        {
            [UmlElement("Association")]
            public class Stocking { }

            [UmlElement("Association")]
            public class Keeping { }

            [UmlElement("Association")]
            public class Supplying { }

            [UmlElement("Association")]
            public class Housing { }
        }

        public enum Grade { Plain, Fragile }

        [UmlElement]
        [UmlTaggedValue("Eco.Versioned", "True")]
        [UmlTaggedValue("Eco.OptimisticLocking", "ModifiedMembers")]
        public class Item : SampleObject
        {
            public Item(IEcoServiceProvider serviceProvider) : base(serviceProvider) { }
            protected Item(IContent content) : base(content) { }

            [UmlElement(Index = 0)]
            public int Quantity
            {
                get { return (int)eco_Content.get_MemberByIndex(0); }
                set { eco_Content.set_MemberByIndex(0, value); }
            }

            [UmlElement("AssociationEnd", Index = 1)]
            [UmlMetaAttribute("association", typeof(StockPackage.Stocking))]
            [UmlMetaAttribute("multiplicity", "0..1")]
            public Warehouse Store
            {
                get { return (Warehouse)eco_Content.get_MemberByIndex(1); }
                set { eco_Content.set_MemberByIndex(1, value); }
            }

            [UmlElement("AssociationEnd", Index = 2)]
            [UmlMetaAttribute("association", typeof(StockPackage.Keeping))]
            [UmlMetaAttribute("multiplicity", "0..1")]
            public Depot Keeper
            {
                get { return (Depot)eco_Content.get_MemberByIndex(2); }
                set { eco_Content.set_MemberByIndex(2, value); }
            }

            [UmlElement(Index = 3)]
            public Grade Grade
            {
                get { return (Grade)eco_Content.get_MemberByIndex(3); }
                set { eco_Content.set_MemberByIndex(3, value); }
            }
        }

        [UmlElement]
        [UmlTaggedValue("Eco.Versioned", "True")]
        public class Warehouse : SampleObject
        {
            public Warehouse(IEcoServiceProvider serviceProvider) : base(serviceProvider) { }
            protected Warehouse(IContent content) : base(content) { }

            [UmlElement(Index = 0)]
            public string Name
            {
                get { return (string)eco_Content.get_MemberByIndex(0); }
                set { eco_Content.set_MemberByIndex(0, value); }
            }

            [UmlElement("AssociationEnd", Index = 1)]
            [UmlMetaAttribute("association", typeof(StockPackage.Stocking))]
            [UmlMetaAttribute("multiplicity", "0..*")]
            [UmlTaggedValue("Eco.Ordered", "True")]
            public IEcoList<Item> Items
            {
                get { return (IEcoList<Item>)eco_Content.get_MemberByIndex(1); }
            }

            [UmlElement("AssociationEnd", Index = 2)]
            [UmlMetaAttribute("association", typeof(StockPackage.Supplying))]
            [UmlMetaAttribute("multiplicity", "0..*")]
            public IEcoList<Depot> Depots
            {
                get { return (IEcoList<Depot>)eco_Content.get_MemberByIndex(2); }
            }

            /// <summary>A number the database assigns.</summary>
            [UmlElement(Index = 3)]
            [UmlTaggedValue("Eco.SaveAction", "DbAssign")]
            public int Number
            {
                get { return (int)eco_Content.get_MemberByIndex(3); }
            }

            /// <summary>The bays the warehouse is made of.</summary>
            [UmlElement("AssociationEnd", Index = 4)]
            [UmlMetaAttribute("association", typeof(StockPackage.Housing))]
            [UmlMetaAttribute("multiplicity", "0..*")]
            [UmlMetaAttribute("aggregation", AggregationKind.Composite)]
            public IEcoList<Bay> Bays
            {
                get { return (IEcoList<Bay>)eco_Content.get_MemberByIndex(4); }
            }
        }

        /// <summary>A part of a warehouse.</summary>
        [UmlElement]
        public class Bay : SampleObject
        {
            public Bay(IEcoServiceProvider serviceProvider) : base(serviceProvider) { }
            protected Bay(IContent content) : base(content) { }

            [UmlElement("AssociationEnd", Index = 0)]
            [UmlMetaAttribute("association", typeof(StockPackage.Housing))]
            [UmlMetaAttribute("multiplicity", "0..1")]
            public Warehouse Hall
            {
                get { return (Warehouse)eco_Content.get_MemberByIndex(0); }
                set { eco_Content.set_MemberByIndex(0, value); }
            }
        }

        /// <summary>A warehouse whose class is not versioned.</summary>
        [UmlElement]
        public class Depot : SampleObject
        {
            public Depot(IEcoServiceProvider serviceProvider) : base(serviceProvider) { }
            protected Depot(IContent content) : base(content) { }

            [UmlElement(Index = 0)]
            public string Name
            {
                get { return (string)eco_Content.get_MemberByIndex(0); }
                set { eco_Content.set_MemberByIndex(0, value); }
            }

            [UmlElement("AssociationEnd", Index = 1)]
            [UmlMetaAttribute("association", typeof(StockPackage.Keeping))]
            [UmlMetaAttribute("multiplicity", "0..*")]
            public IEcoList<Item> Items
            {
                get { return (IEcoList<Item>)eco_Content.get_MemberByIndex(1); }
            }

            [UmlElement("AssociationEnd", Index = 2)]
            [UmlMetaAttribute("association", typeof(StockPackage.Supplying))]
            [UmlMetaAttribute("multiplicity", "0..*")]
            public IEcoList<Warehouse> Warehouses
            {
                get { return (IEcoList<Warehouse>)eco_Content.get_MemberByIndex(2); }
            }
        }

        [EcoSpace("StockModel")]
        [EcoSpacePackage(typeof(StockPackage))]
        public class StockEcoSpace : Eco.Handles.DefaultEcoSpace
        {
            private static ITypeSystemService typeSystemProvider;

            protected override ITypeSystemService GetTypeSystemProvider()
            {
                if (typeSystemProvider == null)
                    typeSystemProvider = MakeTypeService(typeof(StockEcoSpace));
                return typeSystemProvider;
            }
        }

        [Fact]
        public void AnOldVersionLinksTheObjectsItLinkedThen()
        {
            PersistenceMapperMemory mapper = new PersistenceMapperMemory();
            StockEcoSpace space = new StockEcoSpace { PersistenceMapper = mapper, Active = true };
            Item item = new Item(space) { Store = new Warehouse(space) { Name = "Porto" }, Keeper = new Depot(space) { Name = "Porto" } };
            for (int quantity = 1; quantity <= 3; quantity++)
            {
                item.Quantity = quantity;
                space.Persistence.UpdateDatabaseWithList(space.DirtyList.AllDirtyObjects());
            }

            StockEcoSpace other = new StockEcoSpace { PersistenceMapper = mapper, Active = true };
            Item current = other.Extents.AllInstances<Item>().Single();
            // The current links are loaded first.
            Assert.Equal("Porto", current.Store.Name);
            Assert.Equal("Porto", current.Keeper.Name);
            for (int version = 1; version <= 3; version++)
            {
                Item old = (Item)((IObject)other.Versioning.GetVersion(version, current.AsIObject())).AsObject;
                Assert.Equal(version, old.Quantity);
                Assert.Equal("Porto", old.Store.Name);
                Assert.Equal(version, other.Versioning.ElementVersion(old.Store.AsIObject()));
                Assert.Same(current.Keeper, old.Keeper);
            }
            // An old version is read-only, so it is not put in place of another object on a
            // many-to-many end.
            Depot shed = new Depot(other) { Name = "Shed" };
            shed.Warehouses.Add(current.Store);
            Warehouse oldStore = (Warehouse)((IObject)other.Versioning.GetVersion(1, current.Store.AsIObject())).AsObject;
            Assert.Throws<InvalidOperationException>(() => shed.Warehouses[0] = oldStore);
            Assert.Same(current.Store, shed.Warehouses.Single());

            // An item saved on three depots in turn, another left on the first: reading their old
            // versions, before or after the current links and in the space that saved them,
            // leaves each current depot's items as they are.
            string[] depots = { "Attic", "Study", "Lounge", "Lounge", "Study", "Study", null };
            space = new StockEcoSpace { PersistenceMapper = mapper, Active = true };
            Depot attic = new Depot(space) { Name = "Attic" }, study = new Depot(space) { Name = "Study" }, lounge = new Depot(space) { Name = "Lounge" };
            Item dune = new Item(space), emma = new Item(space) { Quantity = 20, Keeper = attic };
            foreach (string depot in depots)
            {
                dune.Quantity++;
                dune.Keeper = new[] { attic, study, lounge }.FirstOrDefault(d => d.Name == depot);
                space.Persistence.UpdateDatabaseWithList(space.DirtyList.AllDirtyObjects());
            }
            int first = space.Versioning.MaxSavedVersion - depots.Length + 1;
            for (int run = 0; run < 3; run++)
            {
                StockEcoSpace reader = run == 2 ? space : new StockEcoSpace { PersistenceMapper = mapper, Active = true };
                Depot[] shelves = new[] { "Attic", "Study", "Lounge" }.Select(n => reader.Extents.AllInstances<Depot>().Single(d => d.Name == n)).ToArray();
                if (run > 0)
                    Assert.Equal(new[] { 1, 0, 0 }, shelves.Select(d => d.Items.Count));
                Item[] olds = new[] { depots.Length, 20 }.SelectMany(q => Enumerable.Range(first, depots.Length).Select(v =>
                    (Item)((IObject)reader.Versioning.GetVersion(v, reader.Extents.AllInstances<Item>().Single(i => i.Quantity == q).AsIObject())).AsObject)).ToArray();
                Assert.Equal(depots.Concat(depots.Select(d => "Attic")), olds.Select(o => o.Keeper?.Name));
                Assert.Equal(new[] { "20", "", "" }, shelves.Select(d => string.Join(",", d.Items.Select(i => i.Quantity))));
                Assert.Equal(depots.Concat(depots.Select(d => "Attic")), olds.Select(o => o.Keeper?.Name));
                Assert.Same(shelves[0], olds.Last().Keeper);
            }
        }
    }
}
