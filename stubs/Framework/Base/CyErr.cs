// Stand-in for the maker's framework: the error value that its calls return.
namespace NorleNo.Common.Base
{
    /// <summary>An error message, or none (Ok).</summary>
    public class CyErr
    {
        public static readonly CyErr Ok = new CyErr(null);

        public CyErr(string message)
        {
            Message = message;
        }

        public string Message { get; private set; }

        public bool IsOk { get { return Message == null; } }

        public bool IsNotOk { get { return !IsOk; } }
    }

    /// <summary>A result, or the error that prevented it.</summary>
    public class CyRsltOrErr<T>
    {
        public CyRsltOrErr(T value)
        {
            Value = value;
            Error = CyErr.Ok;
        }

        public CyRsltOrErr(CyErr error)
        {
            Error = error;
        }

        public CyErr Error { get; private set; }

        public T Value { get; private set; }
    }
}
