using Eco.UmlRt.Impl;
using System.Collections.Generic;

namespace Eco.ReflectionReader
{
  /// <summary>
  /// This is a read class element. It contains a UmlClass and its state machines. 
  /// </summary>
  public class ClassData
  {
    private readonly UmlClass m_Class;
    private readonly IList<StateMachineTransport> m_StateMachineTransports;

    /// <summary>
    /// Defaults to false; set from outside once the class is found to play the old-style
    /// association class role.
    /// </summary>
    private bool m_IsOldStyleAssociationClass = false; //This is used to mark a class as an "old style" association class. I.e a class that require special actions by
    //the association framework when used as a Class in an Association clause
    private bool m_FoundInPackage = false;

    /// <summary>
    /// Creates
    /// </summary>
    public ClassData(UmlClass Class_, IList<StateMachineTransport> StateMachineTransports)
    {
      m_Class = Class_;
      m_StateMachineTransports = StateMachineTransports;
    }

    /// <summary>
    /// Returns all state machines on the class.  
    /// </summary>
    public IList<StateMachineTransport> StateMachineTransports
    {
      get { return m_StateMachineTransports; }
    }

    /// <summary>
    /// The UmlClass of this element.
    /// </summary>
    public UmlClass UmlClass
    {
      get { return m_Class; }
    }

    /// <summary>
    /// Returns true if this class is an old style association class, false otherwise.
    /// </summary>
    public bool IsOldStyleAssociationClass
    {
      get { return m_IsOldStyleAssociationClass; }
      set { m_IsOldStyleAssociationClass = value; }
    }

    /// <summary>
    /// Defaults to false; set from outside when the class is found in a package.
    /// </summary>
    public bool FoundInPackage
    {
      get { return m_FoundInPackage; }
      set { m_FoundInPackage = value; }
    }
  }
}
