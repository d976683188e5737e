using System;
using System.IO;
using System.Reflection;
using Microsoft.Extensions.DependencyInjection;

namespace EvteRexLogger
{
    /// <summary>
    /// Hands out the loggers: GetLogger().GetService&lt;ILog&lt;T&gt;&gt;() gives the logger of category T.
    /// Every entry is one line, written to the log file beside the running program and to standard error.
    /// </summary>
    public static class LogProvider
    {
        private static readonly IServiceProvider provider = new ServiceCollection()
            .AddSingleton(typeof(ILog<>), typeof(FileLog<>))
            .BuildServiceProvider();

        /// <summary>The file the entries go to: &lt;program name&gt;.log in the program's folder.</summary>
        public static string LogFilePath { get; } = Path.Combine(AppDomain.CurrentDomain.BaseDirectory ?? "",
            (Assembly.GetEntryAssembly()?.GetName().Name ?? "EvteRex") + ".log");

        internal static readonly object FileLock = new object();

        public static IServiceProvider GetLogger()
        {
            return provider;
        }
    }

    internal class FileLog<T> : ILog<T>
    {
        public void Verbose(string message, Exception exception = null, string member = "") => Write("VRB", message, exception, member);
        public void Debug(string message, Exception exception = null, string member = "") => Write("DBG", message, exception, member);
        public void Information(string message, Exception exception = null, string member = "") => Write("INF", message, exception, member);
        public void Warning(string message, Exception exception = null, string member = "") => Write("WRN", message, exception, member);
        public void Error(string message, Exception exception = null, string member = "") => Write("ERR", message, exception, member);

        private static void Write(string level, string message, Exception exception, string member)
        {
            var line = $"{DateTime.Now:yyyy-MM-dd HH:mm:ss.fff} [{level}] {typeof(T).Name}.{member}: {message}";
            if (exception != null)
            {
                line += " | " + exception.GetType().Name + ": " + exception.Message.Replace(Environment.NewLine, " ");
            }
            lock (LogProvider.FileLock)
            {
                try
                {
                    File.AppendAllText(LogProvider.LogFilePath, line + Environment.NewLine);
                }
                catch (Exception)
                {
                    // A read-only folder leaves standard error as the only place for the entry.
                }
                Console.Error.WriteLine(line);
            }
        }
    }
}
