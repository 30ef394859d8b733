using System;

namespace NewSES_Editor_WPF.Exceptions
{
    /// <summary>
    /// Thrown when an entity is to take a name that another entity already has.
    /// </summary>
    public class AlreadyExistsException : Exception
    {
        public AlreadyExistsException() : base() { }
        public AlreadyExistsException(string message) : base(message) { }
    }
}
