/*
 * Exception type, internal to this assembly, carrying only a message.
 */
namespace ClipperLib
{
    internal class ClipperException : System.Exception
    {
        public ClipperException(string description): base(description){}
    }
}
