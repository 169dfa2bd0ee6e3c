/*
 * Compiler services handed to aspects. They report errors, warnings and hints with or without a
 * position, and build derived types: arrays, pointers, managed references, modified types and
 * generic instances. They also look up and create type definitions, list and add assembly
 * references, and expand path variables in names.
 */
namespace BranoMex.Prirara.Cirrus
{
    using System;
    using System.Reflection;

    public interface IServices
    {
        void EmitError(IPosition Position, String Message);
        void EmitWarning(IPosition Position, String Message);
        void EmitHint(IPosition Position, String Message);

        void EmitError(String Message);
        void EmitWarning(String Message);
        void EmitHint(String Message);

        ISimpleArrayType CreateArray(IType subtype);
        /// <summary>
        /// lowbounds and highbounds give one low and one high bound per dimension, which
        /// IMultiDimArrayType later returns through GetLow and GetHigh.
        /// </summary>
        IMultiDimArrayType CreateArray(IType subtype, int[] lowbounds, int[] highbounds);
        IGenericInstantiationType CreateGenericInstance(IType generictype, params IType[] parameters);
        IModifiedType CreateModifiedType(IType modified, IType modifier);
        IPointerType CreatePointer(IType subtype);
        IManagedReferenceType CreateReference(IType subtype);

        ITypeReference GetType(String fullname);
        ITypeReference FindType(String fullname);
        ITypeDefinition CreateTypeDefinition(ITypeDefinition nestedin, String name, TypeDefKind kind);
        ITypeDefinition CreateTypeDefinition(String @namespace, String name, TypeDefKind kind);

        Int32 ReferenceCount { get; }
        AssemblyName GetReference(Int32 no);
        void AddReference(String aFile);

        String ExpandPathVariables(String aName);
    }
}
