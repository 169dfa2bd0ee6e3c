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
        public void ObjectsAreCreatedChangedLinkedAndDeleted()
        {
            SampleEcoSpace space = NewActiveSpace();
            Company acme = new Company(space);
            acme.Name = "Acme";
            Person ann = new Person(space);
            ann.Name = "Ann";
            ann.Name = "Anna";
            Person bob = new Person(space);
            bob.Employer = acme;
            ann.Employer = acme;
            Assert.Equal(2, acme.Employees.Count);
            Assert.Same(acme, bob.Employer);
            Assert.Equal("Anna", ann.Name);
            bob.AsIObject().Delete();
            Assert.Same(ann, acme.Employees.Single());
            Assert.Throws<InvalidOperationException>(() => bob.AsIObject().Delete());

            // An ordered end keeps the places its objects are put at; an object with many-to-many
            // links is deleted.
            PersistenceTests.StockEcoSpace stock = new PersistenceTests.StockEcoSpace { Active = true };
            PersistenceTests.Warehouse porto = new PersistenceTests.Warehouse(stock);
            PersistenceTests.Item first = new PersistenceTests.Item(stock) { Store = porto }, second = new PersistenceTests.Item(stock);
            porto.Items.Insert(0, second);
            Assert.Equal(new[] { second, first }, porto.Items);
            // A list of objects moves one to the place asked for.
            IObjectList list = stock.VariableFactory.CreateTypedObjectList(typeof(PersistenceTests.Item), true);
            list.Add(second.AsIObject());
            list.Add(first.AsIObject());
            list.Move(0, 1);
            Assert.Equal(new object[] { first, second }, list.Cast<IObjectInstance>().Select(o => o.AsObject));
            PersistenceTests.Depot attic = new PersistenceTests.Depot(stock);
            porto.Depots.Add(attic);
            Assert.Same(porto, attic.Warehouses.Single());
            attic.AsIObject().Delete();
            Assert.Empty(porto.Depots);
            // Deleting a whole deletes its parts.
            PersistenceTests.Bay bay = new PersistenceTests.Bay(stock) { Hall = porto };
            porto.AsIObject().Delete();
            Assert.True(bay.AsIObject().Deleted);
        }

        [Fact]
        public void ExpressionsAreEvaluatedOverObjects()
        {
            SampleEcoSpace space = NewActiveSpace();
            Company acme = new Company(space);
            acme.Name = "Acme";
            Person ann = new Person(space);
            ann.Name = "Ann";
            ann.Age = 41;
            ann.Employer = acme;
            new Person(space).Employer = acme;
            IOclService ocl = space.Ocl;
            Assert.Equal("Acme", ocl.Evaluate(ann.AsIObject(), "employer.name").AsObject);
            Assert.Equal(2, ocl.Evaluate(ann.AsIObject(), "employer.employees->size").AsObject);
            Assert.Equal(1, ocl.Evaluate(acme.AsIObject(), "employees->select(p | p.age > 40)->size").AsObject);
            Assert.Equal(7, ocl.Evaluate("1 + 2 * 3").AsObject);
            Assert.Equal(2.5, ocl.Evaluate("(7 - 2) / 2").AsObject);
            Assert.Equal(4, ocl.Evaluate(acme.AsIObject(), "Sequence{1, 2.5}->size + employees->collect(p | if p.age > 40 then 1 else 2.5 endif)->size").AsObject);
            Assert.Equal(5, ocl.Evaluate(acme.AsIObject(), "employees->collect(age)->union(Sequence{2.5})->size + Sequence{1}->symmetricDifference(Sequence{2.5})->size").AsObject);
            Assert.Equal(1, ocl.Evaluate("Sequence{1, 3}->intersection(Sequence{1.0, 2.5})->size + Sequence{1}->difference(Sequence{1.0})->size + Sequence{1}->symmetricDifference(Sequence{1.0})->size").AsObject);
            Assert.Equal("older", ocl.Evaluate(ann.AsIObject(), "if age > 40 then 'older' else 'younger' endif").AsObject);
            Assert.Equal(true, ocl.Evaluate(new Person(space).AsIObject(), "employer = nil and not employer.oclIsKindOf(Company)").AsObject);
            Assert.Equal(true, ocl.Evaluate(acme.AsIObject(), "employees->at(3).isNull").AsObject);
            Assert.Equal(true, ocl.Evaluate(acme.AsIObject(), "employees->includes(employees->first)").AsObject);
            Assert.Equal(1, ocl.Evaluate(acme.AsIObject(), "employees->indexOf(employees->last)").AsObject);
            Assert.Equal(1, ocl.Evaluate(acme.AsIObject(), "employees->collect(age)->count(41)").AsObject);
            Assert.Equal(true, ocl.Evaluate(acme.AsIObject(), "employees->collect(age)->includes(41.0)").AsObject);
            Assert.Equal(0, ocl.Evaluate(acme.AsIObject(), "employees->orderGeneric(age, #ascending)->first.age").AsObject);
            Assert.Equal(41, ocl.Evaluate(acme.AsIObject(), "employees->collect(name, age)->first.age").AsObject);
            Assert.Equal(2, ocl.Evaluate(acme.AsIObject(), "employees->collect(name, employer)->select(t | t.employer->notEmpty)->size").AsObject);
            Assert.Equal(2, ocl.Evaluate(acme.AsIObject(), "Person.allInstances->collect(employer)->select(c | c.name = 'Acme')->size").AsObject);
            Assert.Equal(1, ocl.Evaluate(acme.AsIObject(), "employees->collect(name, age)->first->size").AsObject);
            Assert.Equal(new object[] { 3, 1, 2 }, ((IElementCollection)ocl.Evaluate("Sequence{3, 1, 3, 2, 1}->asOrderedSet")).Cast<IElement>().Select(e => e.AsObject));
            // A literal is of its kind: a Set drops duplicates and equals another with the same members, a Bag keeps them, a Sequence its order too.
            Assert.Equal(new object[] { 2, 2, 3, 1, true, false }, new object[] { ocl.Evaluate("Set{1, 2, 2}->size").AsObject, ocl.Evaluate("Bag{1, 1}->size").AsObject, ocl.Evaluate("Sequence{3, 1, 3}->size").AsObject, ocl.Evaluate("Sequence{3, 1, 3}->at(2)").AsObject, ocl.Evaluate("Set{3, 1, 3}").IsEqual(ocl.Evaluate("Set{1, 3}")), ocl.Evaluate("Sequence{3, 1, 3}").IsEqual(ocl.Evaluate("Sequence{1, 3, 3}")) });
            Eco.FrameworkImpl.Ocl.EBoldOCLAbort e = Assert.Throws<Eco.FrameworkImpl.Ocl.EBoldOCLAbort>(() => ocl.Evaluate(ann.AsIObject(), "self.name->"));
            Assert.Contains("Syntax error", e.Message);
        }

        [Fact]
        public void DerivedAttributeFollowsItsExpression()
        {
            SampleEcoSpace space = NewActiveSpace();
            Company acme = new Company(space);
            Assert.Equal(0, acme.EmployeeCount);
            new Person(space).Employer = acme;
            new Person(space).Employer = acme;
            Assert.Equal(2, acme.EmployeeCount);
            Assert.Throws<InvalidOperationException>(() => acme.AsIObject().Properties["EmployeeCount"].AsObject = 5);
        }

        [Fact]
        public void UndoAndRedoRestoreValuesBlockByBlock()
        {
            SampleEcoSpace space = NewActiveSpace();
            Person ann = new Person(space);
            ann.Name = "Ann";
            space.Undo.StartUndoBlock("rename");
            ann.Name = "Anna";
            Assert.True(space.Undo.CanUndoBlock("rename"));
            space.Undo.UndoBlock("rename");
            Assert.Equal("Ann", ann.Name);
            Assert.True(space.Undo.CanRedoBlock("rename"));
            space.Undo.RedoBlock("rename");
            Assert.Equal("Anna", ann.Name);
            // A rolled-back transaction leaves nothing to redo.
            space.Undo.StartTransaction();
            ann.Name = "Bob";
            space.Undo.RollbackTransaction();
            space.Undo.RedoLatest();
            Assert.Equal("Anna", ann.Name);
            Assert.Throws<ArgumentException>(() => space.Undo.UndoBlock("no such block"));
            // A block is not merged back past a block that changed what it changed.
            space.Undo.StartUndoBlock("first"); ann.Name = "Cy"; space.Undo.StartUndoBlock("between"); ann.Age = 1; space.Undo.StartUndoBlock("last"); ann.Age = 2;
            Assert.Throws<InvalidOperationException>(() => space.Undo.UndoList.MergeBlocks("first", "last"));
            // An undone creation leaves no unsaved object behind; a redo brings it back.
            space.Undo.StartUndoBlock("make");
            Person dan = new Person(space);
            space.Undo.UndoBlock("make");
            Assert.False(space.GetEcoService<IStateService>().IsDirty(dan.AsIObject()));
            space.Undo.RedoBlock("make");
            Assert.True(space.GetEcoService<IStateService>().IsDirty(dan.AsIObject()));

            // A removed many-to-many link comes back.
            PersistenceTests.StockEcoSpace stock = new PersistenceTests.StockEcoSpace { Active = true };
            PersistenceTests.Warehouse porto = new PersistenceTests.Warehouse(stock);
            PersistenceTests.Depot attic = new PersistenceTests.Depot(stock);
            porto.Depots.Add(attic);
            stock.Undo.StartUndoBlock("unlink");
            porto.Depots.Remove(attic);
            stock.Undo.UndoBlock("unlink");
            Assert.Same(attic, porto.Depots.Single());
        }

        [Fact]
        public void ExtentsListAllObjectsOfAClassAndForgetDeletedOnes()
        {
            SampleEcoSpace space = NewActiveSpace();
            Person ann = new Person(space);
            Person bob = new Person(space);
            new Company(space);
            Assert.Equal(2, space.Extents.AllInstances<Person>().Count);
            ann.AsIObject().Delete();
            Assert.Single(space.Extents.AllInstances<Person>());
            Assert.Same(bob, space.Extents.AllInstances<Person>()[0]);
            Assert.Throws<ArgumentNullException>(() => space.Extents.AllInstances("NoSuchClass"));
        }

        class NamedIdSpace : SampleEcoSpace
        {
            protected override Eco.Services.Impl.ExternalIdServiceBase CreateExternalIdService(Eco.UmlRt.IEcoTypeSystem typeSystem)
            {
                return new Eco.Services.Impl.ExternalIdServiceImpl_Name(typeSystem);
            }
        }

        [Fact]
        public void ExternalIdsFindTheirObjectsAgain()
        {
            SampleEcoSpace space = NewActiveSpace();
            Person ann = new Person(space);
            Company acme = new Company(space);
            string annId = space.ExternalIds.IdForObject(ann);
            string acmeId = space.ExternalIds.IdForObject(acme);
            Assert.NotEqual(annId, acmeId);
            Assert.Same(ann, space.ExternalIds.ObjectForId(annId).AsObject);
            Assert.Same(acme, space.ExternalIds.ObjectForId(acmeId).AsObject);
            Assert.Throws<ArgumentException>(() => NewActiveSpace().ExternalIds.ObjectForId(annId));
            // a key of another type (here a mapper's text key) goes as a SOAP envelope after its class
            space = new NamedIdSpace { Active = true };
            IObjectInstance keyed = space.CacheContent.GetObject("P-7", typeof(Person));
            Assert.Same(keyed, space.ExternalIds.ObjectForId(space.ExternalIds.IdForObject(keyed)));
        }

        [Fact]
        public void ActionLanguageChangesObjects()
        {
            SampleEcoSpace space = NewActiveSpace();
            Person ann = new Person(space);
            space.ActionLanguage.Execute(ann.AsIObject(), "self.name := 'Ann'; self.age := 30");
            Assert.Equal("Ann", ann.Name);
            Assert.Equal(30, ann.Age);
            Assert.Throws<Eco.FrameworkImpl.Ocl.EBoldOCLError>(() => space.ActionLanguage.Execute(ann.AsIObject(), "self.age + 1 := 2"));
        }

        [Fact]
        public void SerializedSpaceIsRestoredInAnotherSpace()
        {
            SampleEcoSpace space = NewActiveSpace();
            Company acme = new Company(space);
            acme.Name = "Acme";
            Person ann = new Person(space);
            ann.Name = "Ann";
            ann.Employer = acme;
            System.IO.MemoryStream stream = new System.IO.MemoryStream();
            space.Serialize(stream);
            stream.Position = 0;
            SampleEcoSpace copy = new SampleEcoSpace();
            copy.Deserialize(stream);
            Assert.True(copy.Active);
            Person annCopy = copy.Extents.AllInstances<Person>().Single();
            Assert.Equal("Ann", annCopy.Name);
            Assert.Equal("Acme", annCopy.Employer.Name);
            // The restored new objects are dirty, so the copy saves them.
            Assert.Equal(2, copy.DirtyList.AllDirtyObjects().Count);
            Assert.Throws<InvalidOperationException>(() => copy.Deserialize(new System.IO.MemoryStream(new byte[] { 1 })));
            InvalidOperationException notASpace = Assert.Throws<InvalidOperationException>(() => new SampleEcoSpace().Deserialize(new System.IO.MemoryStream(System.Text.Encoding.ASCII.GetBytes("\u0005hello"))));
            Assert.Equal("The stream could not be deserialized: The stream does not hold a serialized space.", notASpace.Message);

            // A many-to-many link is restored at both ends.
            PersistenceTests.StockEcoSpace stock = new PersistenceTests.StockEcoSpace { Active = true };
            new PersistenceTests.Warehouse(stock) { Name = "Porto" }.Depots.Add(new PersistenceTests.Depot(stock) { Name = "Attic" });
            stream = new System.IO.MemoryStream();
            stock.Serialize(stream);
            stream.Position = 0;
            PersistenceTests.StockEcoSpace stockCopy = new PersistenceTests.StockEcoSpace();
            stockCopy.Deserialize(stream);
            Assert.Equal("Attic", stockCopy.Extents.AllInstances<PersistenceTests.Warehouse>().Single().Depots.Single().Name);
            Assert.Equal("Porto", stockCopy.Extents.AllInstances<PersistenceTests.Depot>().Single().Warehouses.Single().Name);
        }

        [Fact]
        public void RegionDefinitionsAreParsedAgainstTheModel()
        {
            Eco.UmlRt.IEcoTypeSystem ts = SampleEcoSpace.GetTypeSystemService().TypeSystem;
            Eco.FrameworkImpl.LockRegions.RegionParser parser = new Eco.FrameworkImpl.LockRegions.RegionParser(ts);
            Assert.True(parser.Parse("\"Staff[Company]: name | Team[employees]\",\"Team[Person]: name age\""), string.Join("\n", parser.Errors));
            Assert.NotNull(parser.RegionDefinitions.CoreDefinition("Staff"));
            Assert.NotNull(parser.RegionDefinitions.CoreDefinition("Team"));
            Assert.False(parser.Parse("Staff[NoSuchClass]: name"));
            Assert.NotEmpty(parser.Errors);
        }
    
        [Fact]
        public void SubscribersHearOfChangesTheirExpressionDependsOn()
        {
            SampleEcoSpace space = NewActiveSpace();
            Company acme = new Company(space);
            Person ann = new Person(space);
            ann.Employer = acme;
            Eco.Subscription.TestSubscriber subscriber = new Eco.Subscription.TestSubscriber(null);
            IElement result = space.Ocl.EvaluateAndSubscribe(ann.AsIObject(), "employer.name", subscriber, subscriber);
            Assert.Equal("", result.AsObject);
            new Person(space).Name = "Unrelated";
            Assert.Empty(subscriber.Events);
            acme.Name = "Acme";
            Assert.NotEmpty(subscriber.Events);
            // A client bound through PropertyChanged alone hears of a member change.
            Person cid = new Person(space);
            string changed = null;
            cid.PropertyChanged += (sender, e) => changed = e.PropertyName;
            cid.Name = "Cid";
            Assert.Equal("Name", changed);

            // A many-to-many link removed from a watched object is heard of.
            PersistenceTests.StockEcoSpace stock = new PersistenceTests.StockEcoSpace { Active = true };
            PersistenceTests.Warehouse porto = new PersistenceTests.Warehouse(stock);
            PersistenceTests.Depot attic = new PersistenceTests.Depot(stock);
            porto.Depots.Add(attic);
            Eco.Subscription.TestSubscriber watcher = new Eco.Subscription.TestSubscriber(null);
            Assert.Equal(1, stock.Ocl.EvaluateAndSubscribe(porto.AsIObject(), "depots->size", watcher, watcher).AsObject);
            porto.Depots.Remove(attic);
            Assert.NotEmpty(watcher.Events);
        }
    }
}
