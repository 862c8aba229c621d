using System;

namespace Talbevia.Reports.Core.Tests
{
    /// <summary>
    /// The kind of failure a <see cref="GenericExceptionForTests"/> stands for.
    /// </summary>
    public enum ExceptionType
    {
        Generic,
        InvalidOperation,
        Argument,
        NotSupported,
        IO,
        Com,
    }

    /// <summary>
    /// An exception of a type no production code catches or specializes, for tests that throw or
    /// hand over "some exception" and check that it is passed on, wrapped or tracked as it is.
    /// </summary>
    [Serializable]
    public class GenericExceptionForTests : Exception
    {
        public GenericExceptionForTests()
            : this("Exception thrown by a test.")
        {
        }

        public GenericExceptionForTests(string message)
            : this(ExceptionType.Generic, message, null)
        {
        }

        public GenericExceptionForTests(string message, Exception innerException)
            : this(ExceptionType.Generic, message, innerException)
        {
        }

        public GenericExceptionForTests(ExceptionType type, string message, Exception innerException)
            : base(message, innerException)
        {
            Type = type;
        }

        /// <summary>
        /// The kind of failure this exception stands for; it does not change its .NET type.
        /// </summary>
        public ExceptionType Type { get; }
    }
}
