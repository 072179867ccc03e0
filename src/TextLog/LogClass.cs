/*
 * Keeps only a file path and reopens the file for every entry, so no handle stays open between
 * calls and several instances may point at the same file. The six public methods differ only in
 * the bracketed kind they pass to WriteLine, which callers pick to mark entry, exit, status,
 * warnings, errors or caught exceptions.
 */
using System;

namespace IXVEVO.Libraries.TextLog
{
    public class LogClass
    {
        #region Class Attributes
        private string m_strLogFilename = "";
        #endregion

        #region Constructor
        /// <summary>
        /// The path is not checked here; a bad one only shows up as entries that are silently
        /// dropped.
        /// </summary>
        public LogClass(string strLogFilename)
        {
            m_strLogFilename = strLogFilename;
        }
        #endregion

        #region Class Methods
        public void LogRoutineIn(string strMessage)
        {
            WriteLine("ROUTINE IN", strMessage);
        }

        public void LogRoutineOut(string strMessage)
        {
            WriteLine("ROUTINE OUT", strMessage);
        }

        public void LogStatus(string strMessage)
        {
            WriteLine("STATUS", strMessage);
        }

        public void LogWarning(string strMessage)
        {
            WriteLine("WARNING", strMessage);
        }

        public void LogError(string strMessage)
        {
            WriteLine("ERROR", strMessage);
        }

        public void LogException(string strMessage)
        {
            WriteLine("EXCEPTION", strMessage);
        }

        /// <summary>
        /// Appends one line with the time, the kind and the text. A log that cannot be written is
        /// left as it is, so logging never breaks the caller.
        /// </summary>
        private void WriteLine(string strKind, string strMessage)
        {
            try
            {
                // LogError("x") appends "<time> [ERROR] x", the time to milliseconds, followed by
                // the platform line ending.
                System.IO.File.AppendAllText(m_strLogFilename, string.Format("{0:s} [{1:s}] {2:s}{3:s}",
                    DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss.fff"), strKind, strMessage, Environment.NewLine));
            }
            catch (Exception)
            {
            }
        }
        #endregion
    }
}
