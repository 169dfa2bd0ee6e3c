using System;
using System.IO;
using Eco.DataRepresentation;
using Eco.Interfaces;
using Eco.Subscription;
using Eco.Support;
using Xunit;

namespace Eco.Tests
{
    public class InterfacesTests
    {
        [Fact]
        public void ValuesSurviveTheValueStream()
        {
            MemoryStream stream = new MemoryStream();
            SerializationSupport.Write(stream, 12.75m, false);
            SerializationSupport.Write(stream, "text", true);
            SerializationSupport.Write(stream, null, true);
            SerializationSupport.Write(stream, (double?)2.5, true);
            stream.Position = 0;
            Assert.Equal(12.75m, SerializationSupport.Read(stream, typeof(decimal), false));
            Assert.Equal("text", SerializationSupport.Read(stream, typeof(string), true));
            Assert.Null(SerializationSupport.Read(stream, typeof(string), true));
            Assert.Equal(2.5, SerializationSupport.Read(stream, typeof(double?), true));
        }

        [Fact]
        public void StringResourcesComeFromTheEmbeddedResources()
        {
            Assert.Equal("This operation requires an open connection.", InterfacesStringRes.sConnectionNotOpen);
            Assert.Equal("Argument is not a Person.", InterfacesStringRes.sArgumentIsNotA("Person"));
            Assert.Equal("[sNoSuchKey - Eco.Interfaces]", Eco.Globalization.ResManager.GetString(typeof(InterfacesStringRes), "sNoSuchKey"));
        }

        [Fact]
        public void PublisherDeliversToLiveSubscribersOnly()
        {
            Publisher publisher = new Publisher();
            TestSubscriber live = new TestSubscriber(null);
            TestSubscriber gone = new TestSubscriber(null);
            publisher.AddSubscription(live);
            publisher.AddSubscription(gone);
            gone.Deactivate();
            publisher.Send(this, EventArgs.Empty);
            publisher.Send(this, new EventArgs());
            Assert.Equal(2, live.Events.Length);
            EventSubscriber subscriber = new EventSubscriber();
            int received = 0;
            subscriber.Receive += delegate { received++; };
            publisher.AddSubscription(subscriber.AsISubscriber);
            publisher.Send(this, EventArgs.Empty);
            subscriber.CancelAllSubscriptions();
            publisher.Send(this, EventArgs.Empty);
            Assert.Equal(1, received);
        }

        [Fact]
        public void IdTranslationsMapOldIdsToNewOnes()
        {
            ObjectId temporary = new InternalObjectId(1, 3);
            DefaultId saved = new DefaultId(Guid.NewGuid(), 3);
            IdTranslationList list = new IdTranslationList();
            list.AddTranslation(temporary, saved.CloneWithTimestamp(5));
            Assert.Equal(saved.Key, list.TranslateToNewId(temporary).Key);
            Assert.Equal(5, list.TranslateTimestamp(temporary));
            Assert.Same(saved, list.TranslateToNewId(saved));
            Assert.Equal(-1, list.TranslateTimestamp(saved));
            Assert.Throws<ArgumentNullException>(() => list.AddTranslation(null, saved));
        }

        [Fact]
        public void CommaTextRoundTrips()
        {
            var items = new[] { "a", "b c", "d,e" };
            string text = CommaTextSupport.StringCollectionToCommaText(items);
            Assert.Equal(items, CommaTextSupport.CommaTextToStringCollection(text));
            Assert.Equal(new[] { "a", "", "b", "" }, CommaTextSupport.CommaTextToStringCollection("a,,b,"));
            foreach (var list in new[] { new[] { "", "a" }, new[] { "" }, new[] { "a", "", "b c", "" } })
                Assert.Equal(list, CommaTextSupport.CommaTextToStringCollection(CommaTextSupport.StringCollectionToCommaText(list)));
        }
    }
}
