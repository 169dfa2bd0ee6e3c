/*
 * Stores one untyped object that is set through Value and read back through either Value or the
 * overridden aFile member.
 */
namespace CoreModel
{
    public class DataFile : ResolutionContext
    {
        /// <summary>
        /// Null until Value is first set, so aFile returns null before then.
        /// </summary>
        private object data;

        public DataFile(ResolutionContext parent,
            OverloadResolver resolver,
            TypeReference owner,
            DisplayContext context)
            :
            base(parent, resolver, owner, context)
        {
        }

        public object Value
        {
            get
            {
                return data;
            }
            set
            {
                data = value;
            }
        }

        public override object aFile
        {
            get
            {
                return data;
            }
        }

    }
}
