using System;
using System.Configuration.Install;
using System.Collections;
using System.Collections.Generic;

namespace CustomActionLib
{
  public class CustomParameters
  {
    // This defines all the valid keys for KeyValue pairs.
    // this makes it easier to refer to specific keys later on,
    // after adding and removing or reording keys (you get compile time errors).
    // Please note that you have to change the setter of the installer class
    // accordingly
    public static class Keys
    {
      /// <summary>
      /// Each constant is an index into arrStrParamKeys and the value array, so it must match the
      /// name at that position; for example SubjectMod = 17 selects "subject-mod".
      /// </summary>
      public const int SMWarning = 0;
      public const int SMEncrypt = 1;
      public const int SMSign = 2;
      public const int SMWebmail = 3;
      public const int SMEncryptSelected = 4;
      public const int SMSignSelected = 5;
      public const int SMWebmailSelected = 6;
      public const int GUISMWarning = 7;
      public const int GUISMEncrypt = 8;
      public const int GUISMSign = 9;
      public const int GUISMWebmail = 10;
      public const int GUISMEncryptSelected = 11;
      public const int GUISMSignSelected = 12;
      public const int GUISMWebmailSelected = 13;
      public const int SMHelp = 14;
      public const int Tooltips = 15;
      public const int LMonly = 16;
      public const int SubjectMod = 17;
      public const int SMInternalEncryption = 18;
      public const int SMNoEncryption = 19;
      public const int SMNoEncryptionSelected = 20;
      public const int GUISMNoEncryption = 21;
      public const int GUISMNoEncryptionSelected = 22;
      public const int PlaceSubjectFlagsAtStart = 23;
    }
    /// <summary>
    /// Returns an empty string, never null, for an unset value or an index past the array, so
    /// callers can call Equals on the result without a null check.
    /// </summary>
    public string this[int index]
    {
      get
      {
        if (index < arrStrParamValues.Length)
        {
          if (arrStrParamValues[index] != null)
            return arrStrParamValues[index];
          else
            return string.Empty;
        }
        else
          return string.Empty;
      }
    }
    /// <summary>
    /// The order here fixes the indices in Keys. The names are both the command-line parameter
    /// names and the stateSaver keys, so reordering or renaming means updating Keys and the readers
    /// in Installer.
    /// </summary>
    public string[] arrStrParamKeys = 
      { "SMWarning", "SMEncrypt", "SMSign", "SMWebmail", "SMEncryptSelected", 
        "SMSignSelected", "SMWebmailSelected","GUISMWarning", "GUISMEncrypt",
        "GUISMSign", "GUISMWebmail", "GUISMEncryptSelected", "GUISMSignSelected",
        "GUISMWebmailSelected", "SMHelp", "Tooltips", "LMonly", "subject-mod",
        "SMInternalEncryption", "SMNoEncryption", "SMNoEncryptionSelected",
        "GUISMNoEncryption", "GUISMNoEncryptionSelected", "PlaceSubjectFlagsAtStart"
      };

    private string[] arrStrParamValues;
    /// <summary>
    /// Loads the parameters from the active Installer.
    /// </summary>
    public CustomParameters(InstallContext installContext)
    {
      // One slot per key. A slot stays null when the parameter was not supplied.
      arrStrParamValues = new string[arrStrParamKeys.Length];

      // get the parameter from the install context
      for (int n = 0; n < arrStrParamKeys.Length; n++)
      {
        // InstallContext.Parameters yields null for a parameter that was not passed.
        arrStrParamValues[n] = installContext.Parameters[arrStrParamKeys[n]];
      }
    }

    /// <summary>
    /// Adds the CustomParameters to a IDictionary.
    /// It can be passed to the Installer-Process. There values will be
    /// available as StateSaver-Contents in the "savedState" dictionary of 
    /// methods like Install(IDictionary savedState) or 
    /// OnAfterInstall(IDictionary savedState) 
    /// </summary>
    /// <param name="stateSaver">valid dictionary reference</param>
    /// <param name="customParameters">valid instance</param>
    public static void SaveCustomParametersInStateSaverDictionary(IDictionary stateSaver, CustomParameters customParameters)
    {
      // create a new entry in stateSaver or update existing ones
      for (int n = 0; n < customParameters.arrStrParamKeys.Length; n++)
      {
        // Updating in place lets this run more than once on the same dictionary, where a second
        // Add of an existing key would throw.
        if (stateSaver.Contains(customParameters.arrStrParamKeys[n]))
        {
          stateSaver[customParameters.arrStrParamKeys[n]] = customParameters[n];
        }
        else
        {
          // Unset parameters are stored as an empty string, because the indexer turns null into
          // empty.
          stateSaver.Add(customParameters.arrStrParamKeys[n], customParameters[n]);
        }
      }
    }
    /// <summary>
    /// Restore the saved dictionary contents in a new CustomParameters instance.
    /// </summary>
    /// <param name="savedState">valid dictionary with CustomParameters data</param>
    public CustomParameters(IDictionary savedState)
    {
      // Keys missing from savedState keep a null slot and read back as an empty string.
      this.arrStrParamValues = new string[arrStrParamKeys.Length];

      // restore values from stateSaver
      for (int n = 0; n < arrStrParamKeys.Length; n++)
      {
        // The cast assumes every stored value is a string, as
        // SaveCustomParametersInStateSaverDictionary writes them.
        if (savedState.Contains(arrStrParamKeys[n]))
          this.arrStrParamValues[n] = (string)savedState[arrStrParamKeys[n]];
      }
    }
  }
}
