using System.Runtime.InteropServices;
using System.Text;


namespace TWLogging
{
  /// <summary>
  /// Thin wrapper over the kernel32 private-profile API for one INI file path.
  /// </summary>
  class IniFile
  {
    public string _Path;

    [DllImport("kernel32")]
    private static extern long WritePrivateProfileString(string section, string key, string val, string filePath);

    [DllImport("kernel32")]
    private static extern int GetPrivateProfileString(string section, string key, string def, StringBuilder retVal, int size, string filePath);

    #region Public methods

    /// <summary>
    /// INIFile Constructor.
    /// </summary>
    /// <param name="IniPath"></param>
    public IniFile(string IniPath)
    {
      _Path = IniPath;
    }

    /// <summary>
    /// Write Data to the INI File
    /// </summary>
    /// <param name="Section"></param>
    /// Section name
    /// <param name="Key"></param>
    /// Key Name
    /// <param name="Value"></param>
    /// Value Name
    public void IniWriteValue(string Section, string Key, string Value)
    {
      WritePrivateProfileString(Section, Key, Value, this._Path);
    }

    /// <summary>
    /// Read Data Value From the Ini File
    /// </summary>
    /// <param name="Section"></param>
    /// <param name="Key"></param>
    /// <param name="defualt"></param>
    /// <returns></returns>
    public string IniReadValue(string Section, string Key, string defualt = "")
    {
      StringBuilder temp = new StringBuilder(1024);

      // An empty string is passed as the API default, so a missing key and an empty value both
      // return 0 and give the caller's default. Values longer than 1023 characters come back
      // truncated.
      int i = GetPrivateProfileString(Section, Key, "", temp, 1024, this._Path);

      if (i > 0)
        return temp.ToString();
      else
        return defualt;
    }
    #endregion
  }
}
