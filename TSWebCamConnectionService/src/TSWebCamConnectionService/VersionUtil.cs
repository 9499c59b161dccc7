using System;

namespace TSWebCamConnectionService
{
    /// <summary>
    /// Version helper for comparing dotted version strings.
    /// </summary>
    class VersionUtil
    {
        /// <summary>
        /// Compare two version strings in x.x.x.x format
        /// </summary>
        /// <param name="strA"></param>
        /// <param name="strB"></param>
        /// <returns>value equal to +1,0,-1 depending if A&gt;,=,&lt; to B</returns>
        public static int CompareVersions(string strA, string strB)
        {
            System.Version verA = new System.Version(strA.Replace(",", "."));
            System.Version verB = new System.Version(strB.Replace(",", "."));
            // Returns Version.CompareTo's sign: positive, 0 or negative.
            return verA.CompareTo(verB);
        }
    }   
}
