using Eco.UmlRt;

namespace Eco.ObjectRepresentation.Impl
{
  /// <summary>
  /// A readonly constraint value value.
  /// </summary>
  public sealed class ConstraintConstImpl : PrimitiveImpl, IConstraintCheck
  {
    private readonly IConstraint m_Constraint;
    private readonly IObjectInstance m_Subject;

    /// <summary>
    /// Pairs the check result with the constraint and object it was evaluated for.
    /// </summary>
    public ConstraintConstImpl(
        IElementImplContext elementImplContext,
        IDataType umlType,
        object initialValue,
        IConstraint constraint,
        IObjectInstance subject)
      : base(elementImplContext, umlType, initialValue)
    {
      m_Constraint = constraint;
      m_Subject = subject;
    }

    public override bool ReadOnly
    {
      get { return true; }
    }

    #region IConstraintCheck Members

    IConstraint IConstraintCheck.Constraint
    {
      get { return m_Constraint; }
    }

    IObjectInstance IConstraintCheck.Subject
    {
      get { return m_Subject; }
    }

    #endregion

    /// <summary>
    /// Makes a clone of the element.
    /// </summary>
    /// <param name="readOnly">Must the copy be read only.</param>
    /// <returns>The clone - a new primitive.</returns>
    public override IElement CloneValue(bool readOnly)
    {
      // Returning this for a read-only clone keeps the constraint and subject; a writable clone
      // carries only the plain value.
      if (readOnly)
        return this;
      else
        return new PrimitiveVariableImpl(ElementImplContext, UmlDataType, AsObject);
    }

    /// <summary>
    /// Tests equality with another element. If the other element is also a constraint value,
    /// the constaint and the subject will also be compared.
    /// </summary>
    /// <param name="element">The element to test against.</param>
    /// <returns>The result of the comparison</returns>
    public override bool IsEqual(IElement element)
    {
      // Equal only when the value matches and the other element is also a constraint check with
      // the same constraint and subject, compared by reference.
      bool baseEqual = base.IsEqual(element);
      if (!baseEqual)
        return false;

      ConstraintConstImpl constraintConstValue = element as ConstraintConstImpl;
      if (constraintConstValue == null)
        return false;

      if (constraintConstValue.m_Constraint != m_Constraint)
        return false;

      if (constraintConstValue.m_Subject != m_Subject)
        return false;

      return true;
    }
  }
}
