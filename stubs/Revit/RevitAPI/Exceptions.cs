// Stand-in for the Revit host's Autodesk.Revit.Exceptions.
namespace Autodesk.Revit.Exceptions
{
    public class ArgumentException : System.ArgumentException { public ArgumentException(string message) : base(message) { } }
    public class ArgumentNullException : System.ArgumentNullException { public ArgumentNullException(string paramName) : base(paramName) { } }
    public class ArgumentsInconsistentException : ArgumentException { public ArgumentsInconsistentException(string message) : base(message) { } }
    public class InvalidOperationException : System.InvalidOperationException { public InvalidOperationException(string message) : base(message) { } }
    public class ModificationOutsideTransactionException : InvalidOperationException { public ModificationOutsideTransactionException(string message) : base(message) { } }
    public class OperationCanceledException : System.OperationCanceledException { public OperationCanceledException(string message) : base(message) { } }
    public class InvalidObjectException : InvalidOperationException { public InvalidObjectException(string message) : base(message) { } }
}
