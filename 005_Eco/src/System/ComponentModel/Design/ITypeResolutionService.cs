/*
 * Declares a one-member contract that maps a type-name string to a System.Type.
 */
using System;

namespace System.ComponentModel.Design
{
    public interface ITypeResolutionService
    {
        Type GetType(string typeName);
    }
}
