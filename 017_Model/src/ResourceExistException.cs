/*
 * Exception type with the four usual constructors, including the one taking SerializationInfo and
 * StreamingContext for serialization.
 */
using System;

namespace Model
{
    public class ResourceExistException : Exception
    {
        public ResourceExistException():base(){}
        public ResourceExistException(string message) : base(message) { }
        public ResourceExistException(string message, Exception inner) : base(message, inner) { }
        public ResourceExistException(System.Runtime.Serialization.SerializationInfo info, System.Runtime.Serialization.StreamingContext context) : base(info, context) { }
    }
}
