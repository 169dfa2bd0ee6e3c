/*
 * Base type for cache entries: holds an object's content array and its ObjectId. Setting ObjectId
 * throws unless the id's ClassId equals the InternalIndex of the locator's own class.
 */
using Eco.Cache;
using Eco.UmlRt;
using System;
using Eco.DataRepresentation;

namespace Eco.Framework.Impl
{
	public abstract class CacheLocator : Locator
  {
    private ObjectId m_Id = null;
    
    public abstract IClass UmlClass { get;}

    /// <summary>
    /// Null until a class policy creates content; CacheImpl.GetObjectContents checks for null and
    /// creates it.
    /// </summary>
    private object[] m_Contents;
    public object[] Contents
    {
      get { return m_Contents; }
      set { m_Contents = value; }
    }

    public override ObjectId Id
    {
      get { return m_Id; }
    }


    public ObjectId ObjectId
    { get { return m_Id; } set { if (value.ClassId!=this.UmlClass.InternalIndex) throw new Exception("Internal error, wrong Id or wrong class"); m_Id = value; } }

  }
}
