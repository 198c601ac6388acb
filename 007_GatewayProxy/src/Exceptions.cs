/*
 * Declares four exception types that add no members of their own and only pass a message and an
 * optional inner exception on to Exception. NoNewResourceDirectory alone also offers a
 * parameterless constructor and the serialization constructor.
 */
namespace GatewayProxy
{
    using System;
    using System.Runtime.Serialization;

    public class ConfigException : Exception
    {
        public ConfigException(string message) : base(message)
        {
        }

        public ConfigException(string message, Exception innerException) : base(message, innerException)
        {
        }
    }

    public class NoNewResourceDirectory : Exception
    {
        public NoNewResourceDirectory()
        {
        }

        public NoNewResourceDirectory(string message) : base(message)
        {
        }

        public NoNewResourceDirectory(string message, Exception inner) : base(message, inner)
        {
        }

        /// <summary>
        /// Lets runtime deserialization rebuild this exception from SerializationInfo; the other
        /// three types have no such constructor.
        /// </summary>
        public NoNewResourceDirectory(SerializationInfo info, StreamingContext context) : base(info, context)
        {
        }
    }

    public class NoResourceDirectory : Exception
    {
        public NoResourceDirectory(string message) : base(message)
        {
        }

        public NoResourceDirectory(string message, Exception innerException) : base(message, innerException)
        {
        }
    }

    public class NoTaskException : Exception
    {
        public NoTaskException(string message) : base(message)
        {
        }

        public NoTaskException(string message, Exception innerException) : base(message, innerException)
        {
        }
    }
}
