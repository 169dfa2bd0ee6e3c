using System;
using Eco.ObjectRepresentation;
using Eco.Tests.Sample;
using Xunit;

namespace Eco.Tests
{
    public class StateMachineTests
    {
        [Fact]
        public void TriggersMoveObjectsBetweenTheStatesTheClassDeclares()
        {
            SampleEcoSpace space = new SampleEcoSpace();
            space.Active = true;
            Person ann = new Person(space);
            ann.Age = 30;
            IObjectStateMachine sm = ann.AsIObject().StateMachine;
            Assert.Equal("Candidate", ann.State);
            Assert.False(sm.CanTrigger("Hire", new object[0]));
            Assert.Equal("Unable to find a transition for trigger Hire from state Candidate in class Person.", Assert.Throws<NoTransitionException>(() => sm.Trigger("Hire", new object[0])).Message);
            Assert.Equal("Trigger Hire: found 1 parameters, expected 0.", Assert.Throws<InvalidOperationException>(() => sm.Trigger("Hire", new object[] { 1 })).Message);
            Assert.Equal("Candidate", ann.State);

            ann.Employer = new Company(space);
            sm.Trigger("Hire", new object[0]);
            Assert.True(sm.IsInState("Employed"));
            Assert.Equal(31, ann.Age);
            ann.Quit();
            Assert.Equal("Candidate", ann.State);
            Assert.Null(ann.Employer);
        }
    }
}
