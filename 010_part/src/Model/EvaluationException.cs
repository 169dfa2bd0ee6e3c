namespace CoreModel
{
    /// <summary>Raised when a constant is read or combined as a kind it does not hold.</summary>
    public class EvaluationException : System.Exception
    {
        public EvaluationException(string message) : base(message)
        {
        }
    }
}
