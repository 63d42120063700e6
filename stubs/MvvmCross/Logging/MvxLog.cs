// Stand-in for MvvmCross.Logging (MvvmCross is not served here): the log types selmelia calls, handed on to NLog.
using System;

namespace MvvmCross.Logging
{
    public enum MvxLogLevel
    {
        Trace,
        Debug,
        Info,
        Warn,
        Error,
        Fatal
    }

    /// <summary>
    /// Only three providers exist in this stub, whereas MvvmCross's MvxLogProviderType also lists
    /// several other logging libraries.
    /// </summary>
    public enum MvxLogProviderType
    {
        None,
        Console,
        NLog
    }

    public interface IMvxLog
    {
        bool Log(MvxLogLevel logLevel, Func<string> messageFunc, Exception exception = null, params object[] formatParameters);
    }

    public interface IMvxLogProvider
    {
        IMvxLog GetLogFor(Type type);
        IMvxLog GetLogFor<T>();
        IMvxLog GetLogFor(string name);
    }

    public static class MvxLogExtensions
    {
        public static void Trace(this IMvxLog log, string message, params object[] args) => log.Log(MvxLogLevel.Trace, () => message, null, args);
        public static void Debug(this IMvxLog log, string message, params object[] args) => log.Log(MvxLogLevel.Debug, () => message, null, args);
        public static void Info(this IMvxLog log, string message, params object[] args) => log.Log(MvxLogLevel.Info, () => message, null, args);
        public static void Warn(this IMvxLog log, string message, params object[] args) => log.Log(MvxLogLevel.Warn, () => message, null, args);
        public static void Warn(this IMvxLog log, Exception exception, string message, params object[] args) => log.Log(MvxLogLevel.Warn, () => message, exception, args);
        public static void Error(this IMvxLog log, string message, params object[] args) => log.Log(MvxLogLevel.Error, () => message, null, args);
        public static void Error(this IMvxLog log, Exception exception, string message, params object[] args) => log.Log(MvxLogLevel.Error, () => message, exception, args);
        public static void WarnException(this IMvxLog log, string message, Exception exception, params object[] args) => log.Log(MvxLogLevel.Warn, () => message, exception, args);
        public static void InfoException(this IMvxLog log, string message, Exception exception, params object[] args) => log.Log(MvxLogLevel.Info, () => message, exception, args);
    }

    /// <summary>Hands each log call on to the NLog logger of the same name.</summary>
    public class NLogLogProvider : IMvxLogProvider
    {
        public IMvxLog GetLogFor(Type type) => GetLogFor(type.FullName);

        public IMvxLog GetLogFor<T>() => GetLogFor(typeof(T));

        public IMvxLog GetLogFor(string name) => new NLogLog(NLog.LogManager.GetLogger(name));

        private class NLogLog : IMvxLog
        {
            private readonly NLog.Logger _logger;

            public NLogLog(NLog.Logger logger)
            {
                _logger = logger;
            }

            public bool Log(MvxLogLevel logLevel, Func<string> messageFunc, Exception exception = null, params object[] formatParameters)
            {
                var level = NLog.LogLevel.FromOrdinal((int)logLevel);
                if (messageFunc == null)
                    return _logger.IsEnabled(level);
                var message = messageFunc();
                if (formatParameters != null && formatParameters.Length > 0)
                    message = string.Format(message, formatParameters);
                _logger.Log(level, exception, message);
                return true;
            }
        }
    }
}
