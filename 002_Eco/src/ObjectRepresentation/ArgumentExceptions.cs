using System;
using Eco.Interfaces;

namespace Eco.ObjectRepresentation
{
    /// <summary>
    /// Thrown when an argument is not of the .NET type an operation needs.
    /// </summary>
    [Serializable]
    public class ArgumentTypeException : ArgumentException
    {
        private readonly Type m_ActualType;
        private readonly Type m_ExpectedType;

        public ArgumentTypeException(Type expectedType)
            : base(InterfacesStringRes.sArgumentIsNotA(expectedType))
        {
            m_ExpectedType = expectedType;
        }

        public ArgumentTypeException(Type actualType, Type expectedType)
            : base(InterfacesStringRes.sIsNotA(actualType, expectedType))
        {
            m_ActualType = actualType;
            m_ExpectedType = expectedType;
        }

        public Type ActualType
        {
            get { return m_ActualType; }
        }

        public Type ExpectedType
        {
            get { return m_ExpectedType; }
        }
    }

    /// <summary>
    /// Thrown when a value's model type does not conform to the model type an operation needs.
    /// </summary>
    [Serializable]
    public class ArgumentNonConformException : ArgumentException
    {
        public ArgumentNonConformException(string actualTypeName, string expectedTypeName)
            : base(InterfacesStringRes.sDoesNotConform(actualTypeName, expectedTypeName))
        {
        }
    }
}
