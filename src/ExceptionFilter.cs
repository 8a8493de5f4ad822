using System;
using System.IO;
using System.Security;
using System.Text.RegularExpressions;

namespace NationalInstruments.PackageBuilder.Engine
{
    /// <summary>
    /// Predicates for use in catch-when clauses, so that only the expected exception kinds from
    /// each kind of operation are caught.
    /// </summary>
    public static class ExceptionFilter
    {
        /// <summary>
        /// ArgumentException and NotSupportedException are included because malformed path strings
        /// raise them rather than IOException.
        /// </summary>
        public static bool IO(Exception ex) => ex is IOException || ex is UnauthorizedAccessException ||
                                               ex is ArgumentException || ex is NotSupportedException;

        public static bool Regex(Exception ex) => ex is ArgumentException || ex is ArgumentOutOfRangeException ||
                                                  ex is RegexMatchTimeoutException;

        public static bool Registry(Exception ex) => ex is ArgumentException || ex is SecurityException ||
                                                     ex is ObjectDisposedException || ex is PlatformNotSupportedException ||
                                                     ex is UnauthorizedAccessException || ex is IOException;

        /// <summary>
        /// Returns true if type of ex or any of its inner exceptions is type PluginSaveException, otherwise false.
        /// </summary>
        /// <param name="ex"></param>
        public static bool PluginSave(Exception ex) => GetInnermostPluginSaveException(ex) != null;

        /// <summary>
        /// Returns innermost PluginSaveException, or null if ex or none of its inner exceptions are type PluginSaveException.
        /// </summary>
        /// <param name="ex"></param>
        public static PluginSaveException GetInnermostPluginSaveException(Exception ex)
        {
            PluginSaveException result = null;

            // Walks the whole InnerException chain and keeps overwriting the result, so the
            // deepest match wins rather than the first.
            for (var innerException = ex; innerException != null; innerException = innerException.InnerException)
            {
                if (innerException is PluginSaveException pluginSaveException)
                {
                    result = pluginSaveException;
                }
            }

            return result;
        }
    }
}
