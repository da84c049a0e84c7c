using System;

namespace Autodesk.Electrical.AceDataStore.Common
{
    public static class AceConstants
    {
        /// <summary>
        /// Separates the header from the body of a task dialog message; the dialog hosts split
        /// on it.
        /// </summary>
        public const string MESSAGE_LINE_BREAK = "അ";
    }

    /// <summary>
    /// Base of every error the catalog and footprint stores raise.
    /// </summary>
    public class AceDataAccessException : Exception
    {
        public AceDataAccessException(string message) : base(message) { }
        public AceDataAccessException(string message, Exception inner) : base(message, inner) { }
    }

    /// <summary>
    /// A database server error; ErrorCode is the server's error number.
    /// </summary>
    public class AceDbSqlException : AceDataAccessException
    {
        public AceDbSqlException(string message, int errorCode, Exception inner = null) : base(message, inner)
        {
            ErrorCode = errorCode;
        }

        public int ErrorCode { get; private set; }
    }

    public class AceDbSqlAuthenticationException : AceDbSqlException
    {
        public AceDbSqlAuthenticationException(string message, int errorCode, Exception inner = null) : base(message, errorCode, inner) { }
    }

    public class AceDbSqlConnectionException : AceDbSqlException
    {
        public AceDbSqlConnectionException(string message, int errorCode, Exception inner = null) : base(message, errorCode, inner) { }
    }

    public class AceDbSqlDbInaccessibleException : AceDbSqlException
    {
        public AceDbSqlDbInaccessibleException(string message, int errorCode, Exception inner = null) : base(message, errorCode, inner) { }
    }

    public class AceDbSqlPermissionDeniedException : AceDbSqlException
    {
        public AceDbSqlPermissionDeniedException(string message, int errorCode, Exception inner = null) : base(message, errorCode, inner) { }
    }

    public class AceDbSqlTimeoutException : AceDbSqlException
    {
        public AceDbSqlTimeoutException(string message, int errorCode, Exception inner = null) : base(message, errorCode, inner) { }
    }

    /// <summary>
    /// A database whose tables or columns do not match its template.
    /// </summary>
    public class AceDbValidationException : AceDataAccessException
    {
        public AceDbValidationException(string message) : base(message) { }
    }
}
