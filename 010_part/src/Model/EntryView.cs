namespace CoreModel
{
    using System.Collections.Generic;

    /// <summary>
    /// A constant declared in source: an entry of a const section (a type's, the unit's or a
    /// method's) or an element of an enum or set type. Attributes holds the value as written
    /// until it is evaluated into Children (the constant's Value; a TypeCode of 0 means not yet
    /// evaluated); Parent is the backing field of an array-literal constant.
    /// </summary>
    public class EntryView : ConstantSymbol
    {
        public EntryView()
        {
            Value = new ConstantValue();
        }

        /// <summary>The value expression as parsed; null once evaluated (or for an element that takes the next value).</summary>
        public ExpressionNode Attributes { get; set; }

        /// <summary>The evaluated value (the same as Value).</summary>
        public ConstantValue Children { get { return Value; } set { Value = value; } }

        /// <summary>The field that holds an array-literal constant's value.</summary>
        public FieldSymbol Parent { get; set; }

        /// <summary>The attributes written before the entry.</summary>
        public AttributeList AttributeData { get; set; }

        public int NameHash { get { return Helpers.GetStringHash(UpperName); } }
    }

    public partial class ClassSymbol
    {
        /// <summary>Adds an element (a static constant member) to an enum or set type and returns it.</summary>
        public EntryView AddElement()
        {
            EntryView element = new EntryView();
            element.DeclaringType = this;
            AddMember(element);
            return element;
        }

        /// <summary>The elements AddElement gave the type, in declaration order.</summary>
        public List<EntryView> Elements
        {
            get
            {
                List<EntryView> result = new List<EntryView>();
                foreach (MemberDefinition member in DeclaredMembers)
                {
                    EntryView element = member as EntryView;
                    if (element != null)
                        result.Add(element);
                }
                return result;
            }
        }
    }

    public partial class MethodDefinition
    {
        private List<EntryView> constants;

        /// <summary>The constants of the method's own const sections (a nested method reads its parents' too).</summary>
        public List<EntryView> Constants { get { return constants ?? (constants = new List<EntryView>()); } }
    }
}
