/*
 * Holds a registry hive, key path and value name together as one mutable record.
 */
using Microsoft.Win32;

namespace TWLogging
{
    class RegistryLocation
    {
        /// <summary>
        /// Stores all three through the properties without validation, so null path or value is
        /// kept as given.
        /// </summary>
        internal RegistryLocation(RegistryHive hive, string path, string value)
        {
            this.Hive = hive;
            this.Path = path;
            this.Value = value;
        }
        public RegistryHive Hive { get { return this.hive; } set { this.hive = value; } }
        public string Path { get { return this.path; } set { this.path = value; } }
        public string Value { get { return this.value; } set { this.value = value; } }

        #region Class member declaration
        private RegistryHive hive;
        private string path;
        private string value;
        #endregion
    }
}
