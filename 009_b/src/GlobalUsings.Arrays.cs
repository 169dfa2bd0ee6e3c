// names the code model (a/) gives to classes that stand under other names.

// A static array (bounds per dimension, a value type): 010's BoundedArray (a/IDEManager.cs prints
// its low..high bounds).
global using StaticArrayType = BoundedArray;
