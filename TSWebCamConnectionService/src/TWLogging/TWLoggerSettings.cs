using System.Security.Cryptography;
using Microsoft.Win32;


namespace TWLogging
{
    /// <summary>
    /// Logging settings. The defaults are level INFO, one log file of size 5, encryption on, and
    /// console and thread info off.
    /// </summary>
    class Settings
    {
        LogLevel _LogLevel = LogLevel.INFO;
        int _MaxFileNumber = 1;
        int _MaxFileSize = 5;        
        private bool _isValidKey;
        private bool _Console = false;
        private bool _Thread = false;
        private bool _Crypted = true;
        private string _LogFolder = "";
        private string _LogFileName = "";
        private string _IncludedModules;
        private string _ExcludedModules;
        private string _PrivateKeyLocation;
        private bool _IsLoggingEnabled;

        /// <summary>
        /// Flag to be set or not to write thread infos in debug messages
        /// </summary>
        public bool ShowThreadInfo
        {
            get
            {
                return _Thread;
            }
            set
            {
                _Thread = value;
            }
        }

        public string ExcludedModules
        {
            get
            {
                return _ExcludedModules;
            }
            set
            {
                _ExcludedModules = value;
            }
        }

        public string IncludedModules
        {
            get
            {
                return _IncludedModules;
            }
            set
            {
                _IncludedModules = value;
            }
        }

        public string LogFileName
        {
            get
            {
                return _LogFileName;
            }
            set
            {
                _LogFileName = value;
            }
        }
        public string LogFolder
        {
            get
            {
                return _LogFolder;
            }
            set
            {
                _LogFolder = value;
            }
        }
        /// <summary>
        /// Flag to be set or not to write debug messages in console output window
        /// </summary>
        public bool ShowInConsoleProp
        {
            get
            {
                return _Console;
            }
            set
            {
                _Console = value;
            }
        }
        /// <summary>
        /// Indicates if the license key used to enable the logging is valid or not
        /// </summary>
        public bool IsValidKey
        {
            get
            {
                return _isValidKey;
            }
            set
            {
                _isValidKey = value;
            }
        }
        /// <summary>
        /// Flag to be set or not to crypt debug messages in output file
        /// </summary>
        public bool IsDebug
        {
            // The inverse of the encryption flag. Setting IsDebug to true turns off encryption of
            // the log output, and OnStart does exactly that.
            get
            {
                return !_Crypted;
            }
            set
            {
                _Crypted = !value;
            }
        }
        /// <summary>
        /// Define maximum number of log files to be created
        /// </summary>
        public int MaxFileNumber
        {
            get
            {
                return _MaxFileNumber;
            }
            set
            {
                _MaxFileNumber = value;
            }
        }
        /// <summary>
        /// Define maximum size for each log file to be created
        /// </summary>
        public int MaxFileSize
        {
            get
            {
                return _MaxFileSize;
            }
            set
            {
                _MaxFileSize = value;
            }
        }
        /// <summary>
        /// Define level of information to be included in the log file
        /// 0 -> INFO
        /// 1 -> WARN
        /// 2 -> ERROR
        /// 3 -> FATAL
        /// NO LOGGING will be done for level greater than specified value here
        /// </summary>
        public LogLevel LogLevel
        {
            get
            {
                return _LogLevel;
            }
            set
            {
                _LogLevel = value;
            }
        }
        /// <summary>
        /// This is the value that will be used as password to encrypt log messages
        /// If it is empty a default key will be used
        /// If is sent by library during init method call no key needs to be provided
        /// </summary>
        public string PrivateKeyLocationProp
        {
            get
            {
                return _PrivateKeyLocation;
            }
            set
            {
                _PrivateKeyLocation = value;
            }
        }

        public bool IsLoggingEnabled
        {
            get
            {
                return _IsLoggingEnabled;
            }
            // Only code in this assembly can switch logging on or off.
            internal set
            {
                _IsLoggingEnabled = value;
            }
        }
    }

    /// <summary>
    /// Ordered by severity. The numeric values 0 to 3 matter, because LogLevel filtering compares
    /// against them.
    /// </summary>
    public enum LogLevel : int
    {
        INFO,
        WARN,
        ERROR,
        FATAL
    }
}
