namespace App.Semantics
{
    public class MetadataException : System.Exception
    {
        public MetadataException(string message) : base(message)
        {
        }
    }
}
