/*
 * Implements the logger contract: LogMessage takes a level that defaults to Info, and LogException
 * takes an optional message.
 */
using Velbedex.Core.Contracts.Services;
using System;
using Velbedex.Core.Enums;

namespace Velbedex.Core.Services
{
    public class LoggerService : ILoggerService
    {
        public void LogMessage(string message, LogLevel logLevel = LogLevel.Info)
        {
        }

        public void LogException(Exception exception, string message = null)
        {
            if (!string.IsNullOrEmpty(message))
			{
			}
        }
    }
}
