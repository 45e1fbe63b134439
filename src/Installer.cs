/*
 * Reads the installer's parameters at install time, carries them through the state dictionary to
 * the after-install step, and there turns each setting into a 0 or 1 DWORD in the add-in's
 * machine-wide registry key. Install copies every known key from the install context into the
 * dictionary before running the base install, which then raises OnAfterInstall with that
 * dictionary. For each setting a non-empty command-line value wins. Where a GUI counterpart
 * exists, an empty command-line value falls back to the GUI value; otherwise the registry value is
 * left as it is. A usage timestamp is written last.
 */
using System;
using System.Collections;
using System.ComponentModel;
using System.Configuration.Install;

namespace CustomActionLib
{
  /// <summary>
  /// RunInstaller(true) is what lets install tooling, such as InstallUtil or a setup custom action,
  /// find this class and run it.
  /// </summary>
  [RunInstaller(true)]
  public class Installer : System.Configuration.Install.Installer
  {
    /// <summary>
    /// Created by InitializeComponent and released in Dispose; nothing is ever added to it here.
    /// </summary>
    private IContainer components;

    public Installer()
    {
      // This call is required by the Designer.
      InitializeComponent();
    }
    /// <summary>
    /// Context parameters are read only here, so they must be put into stateSaver before
    /// base.Install, which goes on to call OnAfterInstall with this same dictionary.
    /// </summary>
    public override void Install(IDictionary stateSaver)
    {
      // Each key absent from the context is stored as an empty string, not null, because the save
      // step reads values through the indexer, which maps null to empty.
      CustomParameters customParams = new CustomParameters(this.Context);

      //passing parameters
      CustomParameters.SaveCustomParametersInStateSaverDictionary(stateSaver, customParams);

      base.Install(stateSaver);
    }
    protected override void OnAfterInstall(IDictionary savedState)
    {
      // Keys missing from savedState come back as empty strings through the indexer, so every
      // Equals call below runs on a non-null string.
      CustomParameters savedParams = new CustomParameters(savedState);

      //--------------------------------------------
      // control the installer properties

      // check, if the cli properties were really NOT set
      //
      if (string.IsNullOrEmpty(savedParams[CustomParameters.Keys.SMEncrypt]))
      {
        // A GUI value counts as true only when it is "1"; empty, "0" or any other text writes 0,
        // so SMEncrypt is always written.
        if (savedParams[CustomParameters.Keys.GUISMEncrypt].Equals("1", StringComparison.CurrentCultureIgnoreCase))
        {
          // SetOneValue opens the add-in key under HKLM\Software for writing and falls back to the
          // Wow6432Node path. If neither key opens, it writes nothing and raises no error.
          RegistryManagerInstall.SetOneValue("SMEncrypt", true);
        }
        else
        {
          RegistryManagerInstall.SetOneValue("SMEncrypt", false);
        }
      }
      else
      {
        // The command-line text must equal "True" in any case, because bool.ToString gives "True".
        // So SMEncrypt=1 or SMEncrypt=yes writes 0.
        if (savedParams[CustomParameters.Keys.SMEncrypt].Equals(true.ToString(), StringComparison.CurrentCultureIgnoreCase))
        {
          RegistryManagerInstall.SetOneValue("SMEncrypt", true);
        }
        else
        {
          RegistryManagerInstall.SetOneValue("SMEncrypt", false);
        }
      }

      if (string.IsNullOrEmpty(savedParams[CustomParameters.Keys.SMSign]))
      {
        if (savedParams[CustomParameters.Keys.GUISMSign].Equals("1", StringComparison.CurrentCultureIgnoreCase))
        {
          RegistryManagerInstall.SetOneValue("SMSign", true);
        }
        else
        {
          RegistryManagerInstall.SetOneValue("SMSign", false);
        }
      }
      else
      {
        // This test is the reverse of SMEncrypt's: only "false" in any case writes 0, and any
        // other non-empty text writes 1. For example, SMSign=yes writes 1, while SMEncrypt=yes
        // writes 0.
        if (savedParams[CustomParameters.Keys.SMSign].Equals(false.ToString(), StringComparison.CurrentCultureIgnoreCase))
        {
          RegistryManagerInstall.SetOneValue("SMSign", false);
        }
        else
        {
          RegistryManagerInstall.SetOneValue("SMSign", true);
        }
      }

      if (string.IsNullOrEmpty(savedParams[CustomParameters.Keys.SMWebmail]))
      {
        if (savedParams[CustomParameters.Keys.GUISMWebmail].Equals("1", StringComparison.CurrentCultureIgnoreCase))
        {
          RegistryManagerInstall.SetOneValue("SMWebmail", true);
        }
        else
        {
          RegistryManagerInstall.SetOneValue("SMWebmail", false);
        }
      }
      else
      {
        // Uses the same reversed test as SMSign, so any non-empty text other than "false" enables
        // webmail.
        if (savedParams[CustomParameters.Keys.SMWebmail].Equals(false.ToString(), StringComparison.CurrentCultureIgnoreCase))
        {
          RegistryManagerInstall.SetOneValue("SMWebmail", false);
        }
        else
        {
          RegistryManagerInstall.SetOneValue("SMWebmail", true);
        }
      }

      if (string.IsNullOrEmpty(savedParams[CustomParameters.Keys.SMWarning]))
      {
        if (savedParams[CustomParameters.Keys.GUISMWarning].Equals("1", StringComparison.CurrentCultureIgnoreCase))
        {
          RegistryManagerInstall.SetOneValue("SMWarning", true);
        }
        else
        {
          RegistryManagerInstall.SetOneValue("SMWarning", false);
        }
      }
      else
      {
        // Uses the SMEncrypt rule: only "True" writes 1.
        if (savedParams[CustomParameters.Keys.SMWarning].Equals(true.ToString(), StringComparison.CurrentCultureIgnoreCase))
        {
          RegistryManagerInstall.SetOneValue("SMWarning", true);
        }
        else
        {
          RegistryManagerInstall.SetOneValue("SMWarning", false);
        }
      }

      if (string.IsNullOrEmpty(savedParams[CustomParameters.Keys.SMEncryptSelected]))
      {
        if (savedParams[CustomParameters.Keys.GUISMEncryptSelected].Equals("1", StringComparison.CurrentCultureIgnoreCase))
        {
          RegistryManagerInstall.SetOneValue("SMEncryptSelected", true);
        }
        else
        {
          RegistryManagerInstall.SetOneValue("SMEncryptSelected", false);
        }
      }
      else
      {
        if (savedParams[CustomParameters.Keys.SMEncryptSelected].Equals(true.ToString(), StringComparison.CurrentCultureIgnoreCase))
        {
          RegistryManagerInstall.SetOneValue("SMEncryptSelected", true);
        }
        else
        {
          RegistryManagerInstall.SetOneValue("SMEncryptSelected", false);
        }
      }

      if (string.IsNullOrEmpty(savedParams[CustomParameters.Keys.SMWebmailSelected]))
      {
        if (savedParams[CustomParameters.Keys.GUISMWebmailSelected].Equals("1", StringComparison.CurrentCultureIgnoreCase))
        {
          RegistryManagerInstall.SetOneValue("SMWebmailSelected", true);
        }
        else
        {
          RegistryManagerInstall.SetOneValue("SMWebmailSelected", false);
        }
      }
      else
      {
        if (savedParams[CustomParameters.Keys.SMWebmailSelected].Equals(true.ToString(), StringComparison.CurrentCultureIgnoreCase))
        {
          RegistryManagerInstall.SetOneValue("SMWebmailSelected", true);
        }
        else
        {
          RegistryManagerInstall.SetOneValue("SMWebmailSelected", false);
        }
      }

      if (string.IsNullOrEmpty(savedParams[CustomParameters.Keys.SMSignSelected]))
      {
        if (savedParams[CustomParameters.Keys.GUISMSignSelected].Equals("1", StringComparison.CurrentCultureIgnoreCase))
        {
          RegistryManagerInstall.SetOneValue("SMSignSelected", true);
        }
        else
        {
          RegistryManagerInstall.SetOneValue("SMSignSelected", false);
        }
      }
      else
      {
        if (savedParams[CustomParameters.Keys.SMSignSelected].Equals(true.ToString(), StringComparison.CurrentCultureIgnoreCase))
        {
          RegistryManagerInstall.SetOneValue("SMSignSelected", true);
        }
        else
        {
          RegistryManagerInstall.SetOneValue("SMSignSelected", false);
        }
      }

      
      // SMHelp has no GUI counterpart, so an empty value leaves whatever is already in the
      // registry.
      if (string.IsNullOrEmpty(savedParams[CustomParameters.Keys.SMHelp])) // nothing
      {
        //do nothing
      }
      else
      {
        // Like SMSign, only "false" writes 0; any other non-empty text writes 1.
        if (savedParams[CustomParameters.Keys.SMHelp].Equals(false.ToString(), StringComparison.CurrentCultureIgnoreCase))
        {
          RegistryManagerInstall.SetOneValue("SMHelp", false);
        }
        else
        {
          RegistryManagerInstall.SetOneValue("SMHelp", true);
        }
      }
      
      if (string.IsNullOrEmpty(savedParams[CustomParameters.Keys.Tooltips])) // nothing
      {
        //do nothing
      }
      else
      {
        // Only "True" writes 1; other non-empty text such as "1" writes 0. An empty value changes
        // nothing.
        if (savedParams[CustomParameters.Keys.Tooltips].Equals(true.ToString(), StringComparison.CurrentCultureIgnoreCase))
        {
          RegistryManagerInstall.SetOneValue("Tooltips", true);
        }
        else
        {
          RegistryManagerInstall.SetOneValue("Tooltips", false);
        }
      }

      if (string.IsNullOrEmpty(savedParams[CustomParameters.Keys.LMonly])) // nothing
      {
        //do nothing
      }
      else
      {
        // Follows the same only-"True" rule as Tooltips and changes nothing when empty.
        if (savedParams[CustomParameters.Keys.LMonly].Equals(true.ToString(), StringComparison.CurrentCultureIgnoreCase))
        {
          RegistryManagerInstall.SetOneValue("LMonly", true);
        }
        else
        {
          RegistryManagerInstall.SetOneValue("LMonly", false);
        }
      }

      if (string.IsNullOrEmpty(savedParams[CustomParameters.Keys.SubjectMod]))
      {
        //do nothing
      }
      else
      {
        if (savedParams[CustomParameters.Keys.SubjectMod].Equals(true.ToString(), StringComparison.CurrentCultureIgnoreCase))
        {
          // The registry value name is the hyphenated "subject-mod", which matches the parameter
          // key rather than the Keys constant name.
          RegistryManagerInstall.SetOneValue("subject-mod", true);
        }
        else
        {
          RegistryManagerInstall.SetOneValue("subject-mod", false);
        }
      }

      if (string.IsNullOrEmpty(savedParams[CustomParameters.Keys.SMInternalEncryption]))
      {
        // do nothing
      }
      else
      {
        // Has no GUI fallback, so an empty value keeps the current registry value.
        if (savedParams[CustomParameters.Keys.SMInternalEncryption].Equals(true.ToString(), StringComparison.CurrentCultureIgnoreCase))
        {
          RegistryManagerInstall.SetOneValue("SMInternalEncryption", true);
        }
        else
        {
          RegistryManagerInstall.SetOneValue("SMInternalEncryption", false);
        }
      }

      // 'No encryption'-properties might not be available with older outlook addin installers
      if (string.IsNullOrEmpty(savedParams[CustomParameters.Keys.SMNoEncryption])) {
        // using the gui-value here
        if (savedParams[CustomParameters.Keys.GUISMNoEncryption].Equals("1", StringComparison.CurrentCultureIgnoreCase)) {
          // If the GUI key was absent too, the indexer yields an empty string and 0 is written.
          // This setting is therefore always written, like the other settings that have a GUI
          // counterpart.
          RegistryManagerInstall.SetOneValue("SMNoEncryption", true);
        }
        else {
          RegistryManagerInstall.SetOneValue("SMNoEncryption", false);
        }
      }
      else {
        if (savedParams[CustomParameters.Keys.SMNoEncryption].Equals(true.ToString(), StringComparison.CurrentCultureIgnoreCase)) {
          // Only "True" in any case enables it; "1" passed on the command line writes 0.
          RegistryManagerInstall.SetOneValue("SMNoEncryption", true);
        }
        else {
          RegistryManagerInstall.SetOneValue("SMNoEncryption", false);
        }
      }


      // Uses the same order as SMNoEncryption: a non-empty command-line value first, then the GUI
      // value.
      if (string.IsNullOrEmpty(savedParams[CustomParameters.Keys.SMNoEncryptionSelected])) {
        // using the gui-value here
        if (savedParams[CustomParameters.Keys.GUISMNoEncryptionSelected].Equals("1", StringComparison.CurrentCultureIgnoreCase)) {
          RegistryManagerInstall.SetOneValue("SMNoEncryptionSelected", true);
        }
        else {
          RegistryManagerInstall.SetOneValue("SMNoEncryptionSelected", false);
        }
            }
            else {
        if (savedParams[CustomParameters.Keys.SMNoEncryptionSelected].Equals(true.ToString(), StringComparison.CurrentCultureIgnoreCase)) {
          RegistryManagerInstall.SetOneValue("SMNoEncryptionSelected", true);
        }
        else {
          RegistryManagerInstall.SetOneValue("SMNoEncryptionSelected", false);
        }
      }

      if (string.IsNullOrEmpty(savedParams[CustomParameters.Keys.PlaceSubjectFlagsAtStart]))
      {
        // do nothing
      }
      else
      {
        // This is the last flag, and it follows the only-"True" rule. The timestamp that follows
        // is a comma-separated string of local year, month, day, hour, minute and second, stored
        // as UsageTimeStamp.
        if (savedParams[CustomParameters.Keys.PlaceSubjectFlagsAtStart].Equals(true.ToString(), StringComparison.CurrentCultureIgnoreCase))
        {
          RegistryManagerInstall.SetOneValue("PlaceSubjectFlagsAtStart", true);
        }
        else
        {
          RegistryManagerInstall.SetOneValue("PlaceSubjectFlagsAtStart", false);
        }
      }

      // --------------------------------
      // store usage
      RegistryManagerInstall.WriteTimeStamp(DateTime.Now);

      //afterinstall
      base.OnAfterInstall(savedState);
    }
    #region Component Designer generated code

    /// <summary> 
    /// Clean up any resources being used.
    /// </summary>
    protected override void Dispose(bool disposing)
    {
      // Managed components are released only when called from Dispose(), not from a finalizer.
      if (disposing)
      {
        if (components != null)
        {
          components.Dispose();
        }
      }
      // Runs in both cases so the base installer releases its own resources.
      base.Dispose(disposing);
    }

    /// <summary>
    /// Creates the container that Dispose later releases; the constructor must call it.
    /// </summary>
    private void InitializeComponent()
    {
      components = new System.ComponentModel.Container();
    }

    #endregion
  }
}
