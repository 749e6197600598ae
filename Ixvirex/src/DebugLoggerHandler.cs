/*
 * Writes timestamped text lines to a log file under a date-named folder beside the data path, with
 * the file named by time of day down to 100-nanosecond ticks. The static constructor creates the
 * one Logger when CanLog is set, and each public method checks CanLog before forwarding to it.
 * Every line is flushed as it is written. After Close the writer is null and WriteLine drops
 * further lines.
 */
using UnityEngine;
using System.IO;
using System.Text;
using System;


public static class DebugLoggerHandler
{
    private static bool CanLog = true;
    private static string C_DirPath = Application.dataPath + "/../Log/{0}/";
    private static string C_FilePath = "TankServerLog_{0}.txt";
    private static string mLog = null;

    class Logger
    {
        public Logger()
        {
            DateTime dateTime = DateTime.Now;
            string _directoryPath = string.Format(C_DirPath, dateTime.ToString("yyyyMMdd"));
            string _clientLogPath = string.Format(C_FilePath, dateTime.ToString("HH_mm_ss_fffffff"));
            Directory.CreateDirectory(_directoryPath);
            // OpenOrCreate plus the seek to the end appends if a file with that name already
            // exists.
            FileStream logFileStream = new FileStream(Path.Combine(_directoryPath, _clientLogPath), FileMode.OpenOrCreate, FileAccess.Write);
            logFileStream.Seek(0, SeekOrigin.End);
            streamWriter = new StreamWriter(logFileStream, Encoding.UTF8, 1024);
            streamWriter.AutoFlush = true;
        }

        /// <summary>
        /// Static, so every Logger instance shares this one writer.
        /// </summary>
        private static StreamWriter streamWriter = null;

        ~Logger()
        {
            Close();
        }

        public void Close()
        {
            if (streamWriter == null)
                return;
            streamWriter.Flush();
            streamWriter.Close();
            streamWriter.Dispose();
            streamWriter = null;
        }

        public void Flush()
        {
            streamWriter.Flush();
        }

        public void WriteLine(string str)
        {
            if (streamWriter == null)
                return;
            streamWriter.WriteLine(str);
            streamWriter.Flush();
        }
    }

    static Logger logger = null;

    static DebugLoggerHandler()
    {
        if (CanLog)
        {
            logger = new Logger();
        }
    }

    public static void Flush()
    {
        if (CanLog)
        {
            logger.Flush();
        }
    }


    public static void LogWriteToTxt(params object[] _log)
    {
        if (CanLog)
        {
            // Arguments are joined with no separator: LogWriteToTxt("hp=", 5) writes
            // "[HH:mm:ss:fffffff] hp=5" with the current time.
            logger.WriteLine(String.Format("[{0}] {1}", System.DateTime.Now.ToString("HH:mm:ss:fffffff"), String.Concat(_log)));
        }
    }

    public static void LogWriteToTxt(string _log)
    {
        if (CanLog)
        {
            logger.WriteLine(String.Format("[{0}] {1}", System.DateTime.Now.ToString("HH:mm:ss:fffffff"), _log));
        }
    }

    public static void Close()
    {
        if (CanLog)
        {
            logger.Close();
        }
    }
}
