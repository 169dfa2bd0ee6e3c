namespace ڄ
{
    public class DataFile : บ
    {
        private object data;

        public DataFile(บ parent,
            OverloadResolver resolver,
            ڎ owner,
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

        /// <summary>
        /// Returns the same object as Value, so setting Value changes what this yields; null until
        /// Value is set.
        /// </summary>
        public override object aFile
        {
            get
            {
                return data;
            }
        }

    }
}
