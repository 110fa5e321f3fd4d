using System;
using Velbedex.Core.Enums;

namespace Velbedex.Core.Contracts.Services
{
    /// <summary>
    /// Logging contract. LogMessage defaults to LogLevel.Info when no level is given, and the
    /// message for LogException is optional and may be null.
    /// </summary>
    public interface ILoggerService
    {
        /// <summary>
        /// Logs the message.
        /// </summary>
        /// <param name="message">The message.</param>
        /// <param name="logLevel">The log level of a message.</param>
        void LogMessage(string message, LogLevel logLevel = LogLevel.Info);

        /// <summary>
        /// Logs the exception.
        /// </summary>
        /// <param name="exception">The exception.</param>
        /// <param name="message">The message.</param>
        void LogException(Exception exception, string message = null);
    }
}
