/*
 * Message texts and composite-format templates for exceptions raised by the object layer. Callers
 * fill the {0}, {1}… placeholders with string.Format at the throw site. For example,
 * AttributePropertyAdapter fills sIncompatibleTypesInSetAsObject with five arguments, and
 * MemberPropertyAdapter fills sMemberFailureMessage with the operation name and the member's owner
 * and name. Constants without placeholders, such as sNoSuitableConstructorFound, are passed to the
 * exception as they are.
 */
namespace BORepresentationConst.Units
{
    public class BORepresentationConst
    {
        #region Exception Messages

        /// <summary>
        /// {0} is a class name and {1} is the role name that was looked up on it.
        /// </summary>
        public const string sNoSuchRoleInClass = "FetchLinksWithObjects: class {0} has no role called {1}";

        public const string sIllegalArrayDimension = "The dimensionality of the array is not valid";

        public const string sNoMemberWithName = "{0}: No member named {1}";

        public const string sObjectNotAssigned = "The referenced object is null";

        public const string sElementNotObject = "Element is not an object";

        public const string sNoSuitableConstructorFound = "No suitable constructor found";

        public const string sElementIsReadOnly = "Element is ReadOnly";

        public const string sListIsReadOnly = "list is read only";

        public const string sPreDeleteRaisedException = "object cannot be deleted because PreDelete raised an exception";

        public const string sPreDeleteFailed = "object cannot be deleted because PreDelete failed";

        public const string sParameterNotReferingAnEcoObject = "Does not refer to a Eco object";

        public const string sCannotDeleteDeletedObject = "Cannot delete an object that is already deleted";

        /// <summary>
        /// {0}.{1} names the association end, as owner and member, whose non-empty content blocks
        /// the delete.
        /// </summary>
        public const string sCannotDeleteObject = "Cannot delete object, the relation \"{0}.{1}\" is not empty";

        public const string sCannotSetOrderNo_NotAReference = "Cannot set order number. Member is not an object reference.";

        /// <summary>
        /// Four placeholders: owner, member, the value's actual type and the type the model
        /// expects.
        /// </summary>
        public const string sIncompatibleAssignment = "Tried to assign a value to {0}.{1} that is not compatible with the model (was: {2}, expected {3})";

        public const string sListOfLinkObjectsIsReadOnly = "List of link objects is read-only";

        public const string sEndOfLinkObjectIsReadOnly = "End of link object is read-only";

        public const string sMemberIsDerived = "Member is derived";

        public const string sDerivedAssociationIsReadOnly = "derived association is read-only";

        public const string sEnumeratorIsPositionedBeforeFirstElement = "Enumerator is positioned before first element";

        public const string sEnumeratorIsPositionedAfterLastElement = "Enumerator is positioned after last element";

        public const string sClassIsNotInModel = "Class {0} is not a part of the runtime model. Check your packages";

        public const string sStringTooLong = "String length exceeds maximum value";

        /// <summary>
        /// {0} is the operation, and {1}.{2} is owner and member. MemberPropertyAdapter passes
        /// "set_AsObject", the feature's owner name and the feature name when a read-only member is
        /// written.
        /// </summary>
        public const string sMemberFailureMessage = "Operation {0} failed for {1}.{2}";

        /// <summary>
        /// The class-level counterpart of sMemberFailureMessage, with {0} the operation and {1} the
        /// class.
        /// </summary>
        public const string sClassFailureMessage = "Operation {0} failed for {1}";

        public const string sObjectsBelongToDifferentEcoSpace = "Objects belong to different EcoSpaces";

        public const string ObjectIsAlreadyDeleted = "Object is already deleted";

        public const string sEcoTypeLacksNetClass = "Eco type {0} lacks corresponding .NET class";

        public const string sInvalidCallToInternalConstructor = "Invalid call to internal constructor. Call Create(ServiceProvider) instead";

        public const string sUnknownMethodOnClass = "Class {0} has no method called {1}";

        public const string sCannotSetStateAttributeDirectly = "Cannot set State attribute directly";

        public const string sAttributeDoesNotAllowNull = "Attribute {0}.{1} does not allow NULL values";

        public const string CacheNotActive = "The cache is not active";

        /// <summary>
        /// Argument order used by AsObjectConvertError: owner name, member name, runtime type of
        /// the value, value.ToString(), declared .NET type of the member.
        /// </summary>
        public const string sIncompatibleTypesInSetAsObject = "Trying to set {0}.{1} to a {2} (value: {3}), but it is declared as a {4}";

        #endregion
    }
}
