/*
 * Static wrapper around one log4net ILog shared across the tool: Initialize stores the logger, and
 * each logging method forwards to the matching ILog call. Until Initialize receives a non-null
 * logger, every method here does nothing, so logging before setup is harmless.
 */
using System;
using log4net;

namespace Pridelio.ActivationTool.Core
{
    internal class LoggerHelper
    {
        private static ILog log;

        internal static void Initialize(ILog log)
        {
            LoggerHelper.log = log;
        }

        internal static void LogError(object message)
        {
            if (log != null)
            {
                log.Error(message);
            }
        }

        internal static void LogError(object message, Exception ex)
        {
            if (log != null)
            {
                log.Error(message, ex);
            }
        }

        /// <summary>
        /// formattedMessage follows string.Format rules, with args filling its placeholders.
        /// </summary>
        internal static void LogErrorFormatted(string formattedMessage, params object[] args)
        {
            if (log != null)
            {
                log.ErrorFormat(formattedMessage, args);
            }
        }

        internal static void LogInfo(object message)
        {
            if (log != null)
            {
                log.Info(message);
            }
        }

        internal static void LogInfo(object message, Exception ex)
        {
            if (log != null)
            {
                log.Info(message, ex);
            }
        }

        internal static void LogInfoFormatted(string formattedMessage, params object[] args)
        {
            if (log != null)
            {
                log.InfoFormat(formattedMessage, args);
            }
        }
    }
}
