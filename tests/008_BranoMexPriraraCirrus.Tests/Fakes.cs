using System;
using BranoMex.Prirara.Cirrus;
using Moq;

namespace BranoMex.Prirara.Cirrus.Tests
{
    /// <summary>Type and services doubles: the compiler's part in a test.</summary>
    static class Fakes
    {
        public static ITypeReference Type(string fullname)
        {
            var t = new Mock<ITypeReference>();
            t.Setup(x => x.Fullname).Returns(fullname);
            return t.Object;
        }

        /// <summary>Services whose GetType knows every name.</summary>
        public static IServices Services()
        {
            var s = new Mock<IServices>();
            s.Setup(x => x.GetType(It.IsAny<string>())).Returns((string n) => Type(n));
            return s.Object;
        }

        public static IParameter Param(ParameterModifier mode, string type)
        {
            var p = new Mock<IParameter>();
            p.Setup(x => x.Mode).Returns(mode);
            p.Setup(x => x.Type).Returns(type == null ? null : Type(type));
            return p.Object;
        }

        public static Mock<IMethodDefinition> Method(string owner, string name, params IParameter[] parameters)
        {
            var td = new Mock<ITypeDefinition>();
            td.Setup(x => x.Fullname).Returns(owner);
            var m = new Mock<IMethodDefinition>();
            m.Setup(x => x.ElementKind).Returns(ElementKind.Method);
            m.Setup(x => x.Owner).Returns(td.Object);
            m.Setup(x => x.Name).Returns(name);
            m.Setup(x => x.ParameterCount).Returns(parameters.Length);
            m.As<IMethod>().Setup(x => x.GetParameter(It.IsAny<int>())).Returns((int i) => parameters[i]);
            return m;
        }
    }
}
