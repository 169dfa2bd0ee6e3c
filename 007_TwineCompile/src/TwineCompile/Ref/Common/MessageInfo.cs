namespace TwineCompile.Ref.Common
{
    /// <summary>
    /// One parsed tool output line. BaseTask fills the properties by reflection from the named
    /// groups of the output-parsing patterns (a group named "LineNumber" fills LineNumber).
    /// </summary>
    public class MessageInfo
    {
        private string subcategory;
        private string errorCode;
        private string helpKeyword;
        private string file;
        private string message = "";
        private int lineNumber;
        private int columnNumber;
        private int endLineNumber;
        private int endColumnNumber;

        public string Subcategory
        {
            get { return subcategory; }
            set { subcategory = value; }
        }

        public string ErrorCode
        {
            get { return errorCode; }
            set { errorCode = value; }
        }

        public string HelpKeyword
        {
            get { return helpKeyword; }
            set { helpKeyword = value; }
        }

        public string File
        {
            get { return file; }
            set { file = value; }
        }

        public string Message
        {
            get { return message; }
            set { message = value; }
        }

        public int LineNumber
        {
            get { return lineNumber; }
            set { lineNumber = value; }
        }

        public int ColumnNumber
        {
            get { return columnNumber; }
            set { columnNumber = value; }
        }

        public int EndLineNumber
        {
            get { return endLineNumber; }
            set { endLineNumber = value; }
        }

        public int EndColumnNumber
        {
            get { return endColumnNumber; }
            set { endColumnNumber = value; }
        }
    }
}
