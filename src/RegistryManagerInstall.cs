using System;
using Microsoft.Win32;

namespace CustomActionLib
{
  public static class RegistryManagerInstall
  {
    /// <summary>
    /// Writes 1 or 0 as a DWORD under the add-in key. If the key cannot be opened under either
    /// path, nothing is written and no error is raised.
    /// </summary>
    public static void SetOneValue(string valueName, bool value)
    {
      RegistryKey oRegistryKey = null;
      // try to get the addin key the normal way
      try
      {
        // OpenSubKey returns null when the key is missing. Any exception, such as denied access,
        // is also turned into null so the second path is still tried.
        oRegistryKey = Registry.LocalMachine.OpenSubKey(@"Software\WelleTec\OutlookAddIn\", true);
      }
      catch
      {
        oRegistryKey = null;
      }
      // check, if getting failed
      // if failed, try to access with with wow6432 redirection
      if (oRegistryKey == null)
      {
        try
        {
          // This is the 32-bit registry location. It is used when the key exists only there on
          // 64-bit Windows.
          oRegistryKey = Registry.LocalMachine.OpenSubKey(@"Software\Wow6432Node\WelleTec\OutlookAddIn\", true);
        }
        catch
        {
          oRegistryKey = null;
        }
      }

      if (oRegistryKey != null)
      {
        int valueToWrite = 0;
        if (value)
        {
          valueToWrite = 1;
        }
        oRegistryKey.SetValue(valueName, valueToWrite, RegistryValueKind.DWord);
        // The key is closed only on the success path. An exception from SetValue would leave it to
        // be released by the finalizer.
        oRegistryKey.Close();
      }
    }
    public static void WriteTimeStamp(DateTime value)
    {
      RegistryKey oRegistryKey = null;
      // try to get the addin key the normal way
      try
      {
        oRegistryKey = Registry.LocalMachine.OpenSubKey(@"Software\WelleTec\OutlookAddIn\", true);
      }
      catch
      {
        oRegistryKey = null;
      }
      // check, if getting failed
      // if failed, try to access with with wow6432 redirection
      if (oRegistryKey == null)
      {
        try
        {
          oRegistryKey = Registry.LocalMachine.OpenSubKey(@"Software\Wow6432Node\WelleTec\OutlookAddIn\", true);
        }
        catch
        {
          oRegistryKey = null;
        }
      }

      if (oRegistryKey != null)
      {
        // The fields are comma-separated and not zero-padded, so a time of 9:05:07 ends in
        // ",9,5,7".
        string valueToWrite = String.Format("{0},{1},{2},{3},{4},{5}",
                                            value.Year, value.Month, value.Day,
                                            value.Hour, value.Minute, value.Second);
        oRegistryKey.SetValue("UsageTimeStamp", valueToWrite, RegistryValueKind.String);
        oRegistryKey.Close();
      }
    }

    /// <summary>
    /// Uses the same two-path lookup as SetOneValue and silently does nothing if neither key opens.
    /// </summary>
    internal static void WriteHelpURL(string url)
    {
      RegistryKey oRegistryKey = null;
      // try to get the addin key the normal way
      try
      {
        oRegistryKey = Registry.LocalMachine.OpenSubKey(@"Software\WelleTec\OutlookAddIn\", true);
      }
      catch
      {
        oRegistryKey = null;
      }
      // check, if getting failed
      // if failed, try to access with with wow6432 redirection
      if (oRegistryKey == null)
      {
        try
        {
          oRegistryKey = Registry.LocalMachine.OpenSubKey(@"Software\Wow6432Node\WelleTec\OutlookAddIn\", true);
        }
        catch
        {
          oRegistryKey = null;
        }
      }

      if (oRegistryKey != null)
      {
        oRegistryKey.SetValue("Web Site", url, RegistryValueKind.String);
        oRegistryKey.Close();
      }
    }
  }
}
