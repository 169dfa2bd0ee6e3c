/*
 * Models a field that also carries a constant value, exposed as an untyped Object.
 */
namespace BranoMex.Prirara.Cirrus;

using System;

public interface IConstant : IField
{
  Object Value { get; }
}
