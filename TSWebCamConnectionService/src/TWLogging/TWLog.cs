using System;
using System.Diagnostics;
using System.IO;
using System.Reflection;
using System.Security.Cryptography;
using System.Text;
using System.Threading;


namespace TWLogging
{
    /// <summary>
    /// The process's logger. Each line goes to LogFolder\LogFileName, plain when Settings.IsDebug is
    /// set and encrypted otherwise, and also to the console when ShowInConsoleProp is set.
    /// </summary>
    class TWLog
    {
        private static readonly TWLog instance = new TWLog();
        private const string DefaultPassword = "TWLogging default log key";
        private static readonly byte[] Salt = Encoding.ASCII.GetBytes("TWLogging");
        private readonly Settings settings = new Settings();
        private readonly object writeLock = new object();

        public static TWLog Instance
        {
            get
            {
                return instance;
            }
        }

        public Settings Settings
        {
            get
            {
                return settings;
            }
        }

        /// <summary>
        /// Switches logging on. A log folder or file name that is not set yet becomes the folder of
        /// this assembly and the process name with ".log"; the other settings are left as they are.
        /// </summary>
        public void Initialize()
        {
            if (string.IsNullOrEmpty(settings.LogFolder))
                settings.LogFolder = Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location);
            if (string.IsNullOrEmpty(settings.LogFileName))
                settings.LogFileName = Process.GetCurrentProcess().ProcessName + ".log";
            settings.IsLoggingEnabled = true;
        }

        /// <summary>
        /// Writes one line when its level is not greater than Settings.LogLevel. The first line
        /// initializes the logger. With withTime the line starts with the local time.
        /// </summary>
        public void Debug(string message, LogLevel level, bool withTime)
        {
            if (!settings.IsLoggingEnabled)
                Initialize();
            if (level > settings.LogLevel)
                return;

            StringBuilder line = new StringBuilder();
            if (withTime)
                line.Append(DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss.fff "));
            if (settings.ShowThreadInfo)
                line.Append("[thread " + Thread.CurrentThread.ManagedThreadId + "] ");
            line.Append(level + " " + message);

            lock (writeLock)
            {
                if (settings.ShowInConsoleProp)
                    Console.WriteLine(line);
                string text = settings.IsDebug ? line.ToString() : Encrypt(line.ToString());
                File.AppendAllText(Path.Combine(settings.LogFolder, settings.LogFileName), text + Environment.NewLine);
            }
        }

        /// <summary>
        /// AES with a key derived from PrivateKeyLocationProp, or from the default password when it is
        /// empty. The result is the IV and the cipher text, in Base64.
        /// </summary>
        private string Encrypt(string text)
        {
            string password = string.IsNullOrEmpty(settings.PrivateKeyLocationProp) ? DefaultPassword : settings.PrivateKeyLocationProp;
            using (Rfc2898DeriveBytes key = new Rfc2898DeriveBytes(password, Salt, 1000))
            using (Aes aes = Aes.Create())
            {
                aes.Key = key.GetBytes(32);
                aes.GenerateIV();
                byte[] plain = Encoding.UTF8.GetBytes(text);
                using (ICryptoTransform encryptor = aes.CreateEncryptor())
                {
                    byte[] cipher = encryptor.TransformFinalBlock(plain, 0, plain.Length);
                    byte[] all = new byte[aes.IV.Length + cipher.Length];
                    aes.IV.CopyTo(all, 0);
                    cipher.CopyTo(all, aes.IV.Length);
                    return Convert.ToBase64String(all);
                }
            }
        }
    }
}
