using System;
using System.IO;

using Cricket.Main;


namespace Resources.Logs
{
    // A logging system
    class LogManager
    {
        public static string[] LOG_PREFIX = {"[.] MESSAGE: ", "[*] WARNING: ", "[!] ERROR  : "};

        public const int LOG_MESSAGE = 0;
        public const int LOG_WARNING = 1;
        public const int LOG_ERROR   = 2;

        private static LogManager manager = null;
        private StreamWriter logFile;
        private readonly object logLock = new object();

        /// <summary>
        /// Written to a fixed file under Game.APPFOLDER, and the file is recreated on every run.
        /// </summary>
        private string fileName = Game.APPFOLDER + @"\log-client.txt";


        private LogManager()
        {
            // The constructor truncates the log and writes a header. The writer is closed
            // afterwards, and AddMessage reopens the file for each message.
            logFile = new StreamWriter(fileName);
            logFile.WriteLine("LOG MANAGER");
            logFile.WriteLine("-----------");
            logFile.WriteLine();
            logFile.WriteLine("Run: " + DateTime.Now.ToString());
            logFile.WriteLine();
            logFile.Close();
        }


        public static LogManager Instance
        {
            get
            {
                if (manager == null)
                {
                    manager = new LogManager();
                }
                return manager;
            }
        }


        public void Close() 
        {
            logFile.Close();
        }


        public void AddMessage(int type, string message)
        {
            // The lock is taken on a dedicated object, so all callers share the same lock
            // while the field is replaced inside it.
            lock (logLock)
            {
                logFile = new StreamWriter(fileName, true);
                // type must be 0, 1 or 2, because it indexes LOG_PREFIX.
                logFile.WriteLine("(" + DateTime.Now.TimeOfDay.ToString() + ") " + LOG_PREFIX[type] + message);
                logFile.Close();
            }
        }
    }// END CLASS LogManager
}
