/*
 * Forwards every IUndoService member to the undo service given at construction, so a subclass can
 * override any virtual member to act before or after delegating. The next service is fixed once
 * constructed, because no setter exists, and it is not checked for null, so with null every call
 * fails.
 */
using Eco.Services;

namespace Eco.Services
{
  public class ChainedUndoServiceBase : IUndoService
  {
    private IUndoService m_NextUndoService;

    public ChainedUndoServiceBase(IUndoService nextUndoService)
    {
      m_NextUndoService = nextUndoService;
    }

    public IUndoService NextUndoService
    {
      get
      {
        return m_NextUndoService;
      }
    }

    public virtual string GetUniqueBlockName(string suggestedName)
    {
      // Block naming, the can-undo and can-redo checks, and the undo and redo lists all come from
      // the next service.
      return NextUndoService.GetUniqueBlockName(suggestedName);
    }

    public virtual bool CanUndoBlock(string blockName)
    {
      return NextUndoService.CanUndoBlock(blockName);
    }

    public virtual bool CanRedoBlock(string blockName)
    {
      return NextUndoService.CanRedoBlock(blockName);
    }

    #region IUndoService Members

    public virtual void UndoLatest()
    {
      NextUndoService.UndoLatest();
    }
    
    public virtual void RedoLatest()
    {
      NextUndoService.RedoLatest();
    }
    
    public virtual void UndoBlock(string blockName)
    {
      NextUndoService.UndoBlock(blockName);
    }
    
    public virtual void RedoBlock(string blockName)
    {
      NextUndoService.RedoBlock(blockName);
    }
    public virtual void StartUndoBlock(string blockName)
    {
      NextUndoService.StartUndoBlock(blockName);
    }
    
    public virtual void StartUndoBlock()
    {
      NextUndoService.StartUndoBlock();
    }

    public virtual void ClearAllUndoBlocks()
    {
      NextUndoService.ClearAllUndoBlocks();
    }


    public virtual IUndoBlockList UndoList
    {
      get { return NextUndoService.UndoList; }
    }

    public virtual IUndoBlockList RedoList
    {
      get { return NextUndoService.RedoList; }
    }

    #endregion

    #region IUndoService Members (Transactions)

    /// <summary>
    /// Transaction start, commit, rollback, state and nesting depth are likewise kept entirely by
    /// the next service.
    /// </summary>
    public virtual void StartTransaction()
    {
      NextUndoService.StartTransaction();
    }

    public virtual void CommitTransaction()
    {
      NextUndoService.CommitTransaction();
    }

    public virtual void RollbackTransaction()
    {
      NextUndoService.RollbackTransaction();
    }

    public virtual bool IsInTransaction
    {
      get { return NextUndoService.IsInTransaction; }
    }

    public virtual int TransactionNesting
    {
      get { return NextUndoService.TransactionNesting; }
    }

    #endregion
  }
}
