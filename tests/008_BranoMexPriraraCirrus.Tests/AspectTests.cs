using System;
using System.IO;
using System.Runtime.Remoting;
using System.Threading;
using BranoMex.Prirara.Cirrus.Implementation;
using BranoMex.Prirara.Cirrus.Statements;
using BranoMex.Prirara.Cirrus.Values;
using Moq;
using Xunit;

namespace BranoMex.Prirara.Cirrus.Tests
{
    /// <summary>An aspect that sets each method's body to a logging call and a placeholder.</summary>
    public class LogCallsAspect : Attribute, IMethodImplementationDecorator
    {
        public void HandleImplementation(IServices Services, IMethodDefinition aMethod)
        {
            aMethod.SetBody(Services, (s, m) => new BeginStatement(
                new StandaloneStatement(new ProcValue(new TypeValue((IType)s.GetType("System.Console")), "WriteLine", new DataValue(m.Name))),
                new PlaceHolderStatement()));
        }
    }

    /// <summary>Counts how often the runner calls each hook (one test at a time uses it).</summary>
    public class CountingAspect : Attribute, IAutoGenMethodImplementationDecorator, IMethodImplementationDecorator
    {
        public static int AutoGen, Handled;
        public void AutoGenHandleInterface(IServices Services, ITypeDefinition aType) { }
        public void AutoGenHandleImplementation(IServices Services, ITypeDefinition aType) { AutoGen++; }
        public void HandleImplementation(IServices Services, IMethodDefinition aMethod) { Handled++; }
    }

    public class SlowAspect : Attribute, IMethodImplementationDecorator
    {
        public void HandleImplementation(IServices Services, IMethodDefinition aMethod) { Thread.Sleep(Timeout.Infinite); }
    }

    public class FailingAspect : BaseFilteredAspect, IMethodImplementationDecorator
    {
        public void HandleImplementation(IServices Services, IMethodDefinition aMethod) { throw new InvalidOperationException("aspect failed on " + aMethod.Name); }
    }

    public class AspectTests
    {
        static IParameter P(ParameterModifier m, string t) => Fakes.Param(m, t);

        [Fact]
        public void FilterAppliesIncludeAndExcludePatternsToSignatures()
        {
            var aspect = new BaseFilteredAspect { Include = new[] { @"^method:ns\.foo\.\.Add" }, Exclude = new[] { @"\(.*var " } };

            Assert.True(aspect.ShouldProcessMember(Fakes.Method("NS.Foo", "Add", P(ParameterModifier.In, "System.Int32")).Object));
            Assert.False(aspect.ShouldProcessMember(Fakes.Method("NS.Foo", "Remove").Object));
            // Exclusion wins over inclusion; a by-reference parameter is written "var ".
            Assert.False(aspect.ShouldProcessMember(Fakes.Method("NS.Foo", "Add", P(ParameterModifier.Out, "System.Int32"), P(ParameterModifier.Ref, "System.String")).Object));
        }

        [Fact]
        public void FilterWritesParametersAndAdmitsAllWithoutIncludes()
        {
            // Out parameters are written "out T"; a method without parameters has no parentheses.
            var outOnly = new BaseFilteredAspect { Include = new[] { @"^Method:NS\.Foo\.\.Get\(out System\.Int32,System\.String\)$" } };
            Assert.True(outOnly.ShouldProcessMember(Fakes.Method("NS.Foo", "Get", P(ParameterModifier.Out, "System.Int32"), P(ParameterModifier.In, "System.String")).Object));
            var noParens = new BaseFilteredAspect { Include = new[] { @"\.\.Get$" } };
            Assert.True(noParens.ShouldProcessMember(Fakes.Method("NS.Foo", "Get").Object));

            var everything = new BaseFilteredAspect { Exclude = new[] { "^Type:NS\\.Hidden$" } };
            var type = new Mock<ITypeDefinition>();
            type.Setup(x => x.ElementKind).Returns(ElementKind.Type);
            type.Setup(x => x.Fullname).Returns("NS.Shown");
            Assert.True(everything.ShouldProcessMember(type.Object));
            type.Setup(x => x.Fullname).Returns("NS.Hidden");
            Assert.False(everything.ShouldProcessMember(type.Object));
            var parameter = new Mock<IElementDefinition>();
            parameter.Setup(x => x.ElementKind).Returns(ElementKind.Parameter);
            Assert.False(everything.ShouldProcessMember(parameter.Object));
        }

        [Fact]
        public void RunnerWorksInItsOwnAppDomain()
        {
            var setup = new AppDomainSetup { ApplicationBase = Path.GetDirectoryName(typeof(Runner).Assembly.Location) };
            AppDomain domain = AppDomain.CreateDomain("aspects", null, setup);
            try
            {
                var runner = (Runner)domain.CreateInstanceAndUnwrap(typeof(Runner).Assembly.FullName, typeof(Runner).FullName);
                Assert.True(RemotingServices.IsTransparentProxy(runner));

                AttributeReference att = runner.CreateAttribute(typeof(BaseFilteredAspect).AssemblyQualifiedName);
                runner.SetAttributeNamedParameter(att, "include", new[] { "x" });
                var missing = Assert.Throws<CirrusException>(() => runner.SetAttributeNamedParameter(att, "Nope", 1));
                Assert.Equal("Type BaseFilteredAspect has no public field or property named Nope.", missing.Message);
                var notAspect = Assert.Throws<CirrusException>(() => runner.CreateAttribute(typeof(InjectIntoTargetAttribute).AssemblyQualifiedName));
                Assert.Equal("The attribute does not implement BranoMex.Prirara.Cirrus.IBaseAspect.", notAspect.Message);
                runner.Dispose();
            }
            finally
            {
                AppDomain.Unload(domain);
            }
        }

        [Fact]
        public void AspectReplacesMethodBodyThroughTheRunner()
        {
            var method = Fakes.Method("NS.Foo", "Run");
            Statement body = null;
            method.Setup(m => m.ReplaceMethodBody(It.IsAny<Statement>())).Callback((Statement s) => body = s);
            using (var runner = new Runner { Services = Fakes.Services(), Timeout = TimeSpan.FromSeconds(10) })
                runner.ProcessImplementation(runner.CreateAttribute(typeof(LogCallsAspect).AssemblyQualifiedName), method.Object);

            Assert.Equal(string.Join(Environment.NewLine, "begin", "  System.Console.WriteLine('Run');", "  {PLACEHOLDER}", "end"), body.ToString());
        }

        [Fact]
        public void RunnerCallsTypeGenerationOncePerAttribute()
        {
            CountingAspect.AutoGen = CountingAspect.Handled = 0;
            using (var runner = new Runner { Services = Fakes.Services(), Timeout = TimeSpan.FromSeconds(10) })
            {
                var att = runner.CreateAttribute(typeof(CountingAspect).AssemblyQualifiedName);
                runner.ProcessImplementation(att, Fakes.Method("NS.Foo", "A").Object);
                runner.ProcessImplementation(att, Fakes.Method("NS.Foo", "B").Object);
            }
            Assert.Equal(1, CountingAspect.AutoGen);
            Assert.Equal(2, CountingAspect.Handled);
        }

        [Fact]
        public void RunnerReportsFailuresAndSkipsFilteredMembers()
        {
            using (var runner = new Runner { Services = Fakes.Services(), Timeout = TimeSpan.FromSeconds(10) })
            {
                var att = runner.CreateAttribute(typeof(FailingAspect).AssemblyQualifiedName);
                runner.SetAttributeNamedParameter(att, "Exclude", new[] { @"\.\.Skipped$" });
                runner.ProcessImplementation(att, Fakes.Method("NS.Foo", "Skipped").Object);
                var e = Assert.Throws<InvalidOperationException>(() => runner.ProcessImplementation(att, Fakes.Method("NS.Foo", "Used").Object));
                Assert.Equal("aspect failed on Used", e.Message);
            }
        }

        [Fact]
        public void RunnerAbortsAnAspectThatRunsTooLong()
        {
            var runner = new Runner { Services = Fakes.Services(), Timeout = TimeSpan.FromMilliseconds(300) };
            var att = runner.CreateAttribute(typeof(SlowAspect).AssemblyQualifiedName);
            var e = Assert.Throws<CirrusException>(() => runner.ProcessImplementation(att, Fakes.Method("NS.Foo", "Slow").Object));
            Assert.Equal("The aspect did not finish within the time allowed.", e.Message);
            runner.Dispose();
        }
    }
}
