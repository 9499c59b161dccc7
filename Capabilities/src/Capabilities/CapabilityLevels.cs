namespace Capabilities {
    internal static class CapabilityLevels {
        #region || Licensing

        /// <summary>
        /// These level names are plain const strings, compiled into each use, so editing the text
        /// changes every comparison using them.
        /// </summary>
        internal const string NoneAvailable = "None available";
        internal const string Full = "Full";
        internal const string Basic = "Basic";
        internal const string Advanced = "Advanced";

        internal const string WebCamChannelName = "TSWebCam";

        #endregion
    }
}
