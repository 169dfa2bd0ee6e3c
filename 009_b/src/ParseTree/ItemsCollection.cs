/*
 * Keeps CompilerMessage objects in an ordered list built on CollectionBase, whose inner List
 * stores them while the typed members cast to and from it. Besides list access, it finds the
 * highest message severity and joins message texts into one string. A static Shared instance is
 * made when the class is first used.
 */
namespace ParseTree
{
	using System;
	using System.Runtime.InteropServices;
	using System.Collections;
	using System.Text;

	[StructLayout(LayoutKind.Auto, CharSet=CharSet.Auto)]
  public class ItemsCollection : System.Collections.CollectionBase
  {
    public static ItemsCollection Shared = new ItemsCollection();

    public ItemsCollection()
    {
    }

    #region Routines

    protected CompilerMessage GetItem(int index)
    {
      return ((CompilerMessage)(List[index]));
    }

    protected void SetItem(int index, CompilerMessage value)
    {
      List[index] = value;
    }
    
    public int Add(CompilerMessage value)
    {
      return List.Add(value);
    }

    public void AddRange(ItemsCollection value)
    {
      // A null range is ignored rather than throwing.
      if (value != null)
      {
        foreach (CompilerMessage item in value)
        {
          Add(item);
        }
      }
    }

    public int IndexOf(CompilerMessage value)
    {
      return List.IndexOf(value);
    }

    public void Insert(int index, CompilerMessage value)
    {
      List.Insert(index, value);
    }

    public bool Contains(CompilerMessage value)
    {
      return List.Contains(value);
    }

    public MessageSeverity GetHighestSeverity()
    {
      // Starts at the enum value 0, so an empty list yields 0; severities are compared by their
      // integer values.
      MessageSeverity result = (MessageSeverity)0;

      if (this != null)
      {
        foreach (CompilerMessage co in this)
        {
          if ((int)co.Severity > (int)result)
            result = co.Severity;
        }
      }
      
      return result;
    }
    
    public override string ToString()
    {
      var sb = new StringBuilder();
      for (int i = 0; i < Count; i++)
      {
        // The separator goes only between items: messages "a" and "b" give "a\r\nb", with none
        // trailing.
        if (i > 0)
          sb.Append("\r\n");
        sb.Append(this[i].Message);
      }
      return sb.ToString();
    }

    #endregion

    #region Properties
    
    [System.Runtime.CompilerServices.IndexerName("Item")]
    public CompilerMessage this[int index]
    {
      get
      {
        return GetItem(index);
      }
      set
      {
        SetItem(index, value);
      }
    }

    #endregion
  }
}
