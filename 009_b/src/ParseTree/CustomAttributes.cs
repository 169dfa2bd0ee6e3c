/*
 * CustomAttributeCollection keeps attribute descriptions in an untyped CollectionBase list, and
 * its typed members cast every entry to CustomAttributeInfo. AddAll, Contains and FindAttribute
 * all end in CustomAttributeInfo.Equals. CustomAttributeInfo derives its short name from the full
 * name on each read. NamedArgument is a plain pair of name and value strings.
 */
namespace ParseTree
{
    using System;
    using System.Collections;
    using System.Collections.Generic;

    /// <summary>
    /// Untyped list of attribute descriptions with typed wrappers. Position, Node and IsLocked are
    /// plain stored fields; nothing in this class checks IsLocked.
    /// </summary>
    public class CustomAttributeCollection : CollectionBase
    {
        private SourcePosition fPosition;
        private SyntaxNode fNode;

        private CustomAttributeInfo GetItem(int index)
        {
            // The cast throws InvalidCastException if an entry of another type was put in through
            // the untyped List.
            return (CustomAttributeInfo)List[index];
        }

        private void SetItem(int index, CustomAttributeInfo value)
        {
            List[index] = value;
        }

        private bool fIsLocked = false;

        public CustomAttributeCollection()
        {
        }

        /// <summary>
        /// Returns the index the entry received, which equals Count before the call; on an empty
        /// collection the first Add returns 0.
        /// </summary>
        public int Add(CustomAttributeInfo attribute)
        {
            return List.Add(attribute);
        }

        /// <summary>
        /// Merging skips entries that are value-equal to one already present, so duplicates are
        /// dropped; a null collection is ignored.
        /// </summary>
        public void AddAll(CustomAttributeCollection attributes)
        {
            if (attributes != null)
            {
                foreach (CustomAttributeInfo attribute in attributes)
                {
                    // Contains also sees entries added earlier in this loop, so duplicates within
                    // the incoming collection are dropped as well.
                    if (!Contains(attribute))
                        Add(attribute);
                }
            }
        }

        public int IndexOfAttribute(CustomAttributeInfo attribute)
        {
            int result = -1;

            for (int i = 0; i < List.Count; i++)
            {
                // Matches by reference, unlike Contains and FindAttribute, which compare by value.
                if ((object)this[i] == (object)attribute)
                    return i;
            }

            return result;
        }

        /// <summary>
        /// Later entries shift up by one; index may range from 0 to Count, and Count appends.
        /// </summary>
        public void InsertAttribute(int index, CustomAttributeInfo attribute)
        {
            List.Insert(index, attribute);
        }

        public void Remove(CustomAttributeInfo attribute)
        {
            // CollectionBase matches the entry with Object.Equals, and Equals(CustomAttributeInfo)
            // is an overload, not an override, so only the same object is removed. An attribute
            // that is not present raises ArgumentException.
            List.Remove(attribute);
        }

        public CustomAttributeInfo FindAttribute(CustomAttributeInfo attribute)
        {
            foreach (CustomAttributeInfo item in this)
            {
                // Equals reads the argument's fields, so a null argument throws once the
                // collection has at least one entry; an empty collection returns null.
                if (item.Equals(attribute))
                    return item;
            }

            return null;
        }

        public bool Contains(CustomAttributeInfo attribute)
        {
            return FindAttribute(attribute) != null;
        }

        public CustomAttributeInfo this[int index]
        {
            get { return GetItem(index); }
            set { SetItem(index, value); }
        }

        public SourcePosition Position
        {
            get { return fPosition; }
            set { fPosition = value; }
        }

        public bool IsLocked
        {
            get { return fIsLocked; }
            set { fIsLocked = value; }
        }

        public SyntaxNode Node
        {
            get { return fNode; }
            set { fNode = value; }
        }
    }

    public class CustomAttributeInfo
    {
        private string fAssembly;
        private string fName;
        private string fFullName;
        private List<NamedArgument> fNamedArguments;

        private string GetShortName()
        {
            // When there is no dot, LastIndexOf gives -1 and the whole name is returned. For
            // example, "A.B.Foo" gives "Foo". A null full name throws.
            int index = fFullName.LastIndexOf('.');
            return fFullName.Substring(index + 1);
        }

        /// <summary>
        /// The initializer gives the parameterless constructor an empty argument list; the other
        /// constructor replaces it with a fresh one before adding its arguments.
        /// </summary>
        private ArgumentCollection fAttributes = new ArgumentCollection();

        public CustomAttributeInfo()
        {
        }

        public CustomAttributeInfo(string fullName, string name, string assembly, Argument[] arguments)
        {
            fAttributes = new ArgumentCollection();
            fFullName = fullName;
            fName = name;
            fAssembly = assembly;
            fAttributes.AddRange(arguments);
        }

        /// <summary>
        /// Value equality uses the short name, a case-insensitive name and the arguments; the
        /// assembly and named arguments are ignored.
        /// </summary>
        public bool Equals(CustomAttributeInfo other)
        {
            // ShortName uses case-sensitive == while Name ignores case, so full names A.Foo and
            // B.foo never match even when their names agree. A null other throws on its first
            // read.
            bool result = true;

            if (other.ShortName != ShortName)
                return false;
            if (string.Compare(other.fName, fName, StringComparison.InvariantCultureIgnoreCase) != 0)
                return false;
            if (!other.fAttributes.Equals(fAttributes))
                return false;

            return result;
        }

        public string Assembly
        {
            get { return fAssembly; }
            set { fAssembly = value; }
        }

        public string Name
        {
            get { return fName; }
            set { fName = value; }
        }

        public string FullName
        {
            get { return fFullName; }
            set { fFullName = value; }
        }

        public string ShortName
        {
            get { return GetShortName(); }
        }

        /// <summary>
        /// Unlike Attributes, this list has no initializer and stays null until it is assigned.
        /// </summary>
        public List<NamedArgument> NamedArguments
        {
            get { return fNamedArguments; }
            set { fNamedArguments = value; }
        }

        public ArgumentCollection Attributes
        {
            get { return fAttributes; }
            set { fAttributes = value; }
        }
    }

    public class NamedArgument
    {
        private string fName;
        private string fValue;

        public NamedArgument()
        {
        }

        public NamedArgument(string name, string value)
        {
            fName = name;
            fValue = value;
        }

        public string Name
        {
            get { return fName; }
            set { fName = value; }
        }

        public string Value
        {
            get { return fValue; }
            set { fValue = value; }
        }
    }
}
