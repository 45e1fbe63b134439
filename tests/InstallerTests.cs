/*
 * Exercises the custom action against a throwaway Mono registry. It checks which integer values
 * land under the add-in key, the empty-string defaults left in the install state, the usage time
 * stamp, and the fallback to the Wow6432Node key. The static constructor points Mono at a fresh
 * temp directory before any registry access. Each test creates the keys it needs, calls Run with
 * name/value pairs and reads back through Values. Dispose then removes Software, so the next test
 * starts with neither key.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Configuration.Install;
using System.IO;
using System.Linq;
using System.Reflection;
using Microsoft.Win32;
using Xunit;

// The registry is shared state: the tests run one after another.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace CustomActionLib.Tests
{
  public class InstallerTests : IDisposable
  {
    const string AddInKey = @"Software\WelleTec\OutlookAddIn";
    const string Wow64Key = @"Software\Wow6432Node\WelleTec\OutlookAddIn";

    // The options in the order of CustomParameters.Keys.
    static readonly string[] Options = { "SMWarning", "SMEncrypt", "SMSign", "SMWebmail", "SMEncryptSelected",
      "SMSignSelected", "SMWebmailSelected", "SMHelp", "Tooltips", "LMonly", "subject-mod", "SMInternalEncryption",
      "SMNoEncryption", "SMNoEncryptionSelected", "PlaceSubjectFlagsAtStart" };
    /// <summary>
    /// These take "1" and "FALSE" in CommandLineValuesWinByTheirRules, where the other options take
    /// "tRUE" and "1".
    /// </summary>
    static readonly string[] OnUnlessFalse = { "SMSign", "SMWebmail", "SMHelp" };
    static readonly string[] WithoutGuiTwin = { "SMHelp", "Tooltips", "LMonly", "subject-mod",
      "SMInternalEncryption", "PlaceSubjectFlagsAtStart" };
    /// <summary>
    /// The 15 options less the 6 without a twin leave 9, so the parameter list holds 15 + 9 GUI
    /// names = 24.
    /// </summary>
    static readonly string[] WithGuiTwin = Options.Except(WithoutGuiTwin).ToArray();

    static InstallerTests()
    {
      // Mono reads this at the first registry use, so no test touches the machine's own registry.
      string registry = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
      Directory.CreateDirectory(registry);
      // The static constructor runs before the first test instance, so every registry call below
      // uses this directory.
      Environment.SetEnvironmentVariable("MONO_REGISTRY_PATH", registry);
    }

    public void Dispose()
    {
      // xUnit disposes each test's instance. Passing false keeps tests that created no key from
      // throwing here.
      Registry.LocalMachine.DeleteSubKeyTree("Software", false);
    }

    // Runs the custom action as the installer engine does: values verbatim in the Context,
    // Install, then OnAfterInstall, which Mono's Installer.Install does not call.
    static IDictionary Run(IEnumerable<string> pairs)
    {
      InstallContext context = new InstallContext();
      string[] items = pairs.ToArray();
      // Pairs alternate name then value, so the sequence must have even length. A repeated name
      // keeps its last value.
      for (int n = 0; n < items.Length; n += 2)
        context.Parameters[items[n]] = items[n + 1];
      Installer installer = new Installer();
      installer.Context = context;
      IDictionary state = new Hashtable();
      installer.Install(state);
      typeof(System.Configuration.Install.Installer)
        .GetMethod("OnAfterInstall", BindingFlags.Instance | BindingFlags.NonPublic)
        .Invoke(installer, new object[] { state });
      return state;
    }

    // Runs twice, every other option on and then the others, so that each is seen both ways and a
    // value read under its neighbour's name shows.
    static void EachWayRound(string[] names, Func<string, bool, string[]> pairs)
    {
      for (int run = 0; run < 2; run++)
      {
        // Index plus run, mod 2: in run 0 the first name expects 0 and the second 1; run 1 flips
        // both. The values are boxed ints so they compare equal to what the registry returns.
        Dictionary<string, object> expected =
          names.ToDictionary(name => name, name => (object)((Array.IndexOf(names, name) + run) % 2));
        Run(names.SelectMany(name => pairs(name, (int)expected[name] == 1)));
        Assert.Equal(expected, Values(names));
      }
    }

    static void CreateKey(string path)
    {
      Registry.LocalMachine.CreateSubKey(path).Close();
    }

    static Dictionary<string, object> Values(IEnumerable<string> names, string path = AddInKey)
    {
      // A name with no value in the key maps to null.
      using (RegistryKey key = Registry.LocalMachine.OpenSubKey(path))
        return names.ToDictionary(name => name, name => key.GetValue(name));
    }

    [Fact]
    public void InstallSavesEveryParameterNameWithTheGivenValueOrEmpty()
    {
      CreateKey(AddInKey);
      Dictionary<string, string> given =
        new Dictionary<string, string> { { "SMEncrypt", "True" }, { "GUISMSign", "1" }, { "subject-mod", "false" } };
      IDictionary state = Run(given.SelectMany(pair => new[] { pair.Key, pair.Value }));

      // The Hashtable is empty, so only the key list is read here. Every name missing from the
      // given pairs must come back as "", and given values such as "1" stay verbatim.
      string[] names = new CustomParameters(new Hashtable()).arrStrParamKeys;
      Assert.Equal(24, names.Length);
      foreach (string name in names)
        Assert.Equal(given.ContainsKey(name) ? given[name] : "", state[name]);
    }

    [Fact]
    public void CommandLineValuesWinByTheirRules()
    {
      CreateKey(AddInKey);

      // "True" in any case turns an option on and "1" does not; for the reversed rule only "False"
      // turns it off. The setup screen says the opposite (names without a twin are not read).
      EachWayRound(Options, (name, on) => new[] {
        name, OnUnlessFalse.Contains(name) ? (on ? "1" : "FALSE") : (on ? "tRUE" : "1"),
        "GUI" + name, on ? "0" : "1" });
    }

    [Fact]
    public void SetupScreenValueCountsOnlyWithoutACommandLineValue()
    {
      CreateKey(AddInKey);

      // Only "1" counts: another value writes 0.
      EachWayRound(WithGuiTwin, (name, on) => on ? new[] { name, "", "GUI" + name, "1" } : new[] { "GUI" + name, "true" });
    }

    [Fact]
    public void OptionWithoutSetupScreenTwinLeftEmptyKeepsTheValueInTheKey()
    {
      // The value 7 is neither 0 nor 1, so any overwrite would show.
      using (RegistryKey key = Registry.LocalMachine.CreateSubKey(AddInKey))
        foreach (string name in WithoutGuiTwin)
          key.SetValue(name, 7, RegistryValueKind.DWord);

      // The first three names are passed empty and the other three not at all. All six must still
      // read 7.
      Run(WithoutGuiTwin.Take(3).SelectMany(name => new[] { name, "" }));

      Assert.Equal(WithoutGuiTwin.ToDictionary(name => name, name => (object)7), Values(WithoutGuiTwin));
    }

    [Fact]
    public void UsageTimeStampIsTheInstallTimeNotZeroPadded()
    {
      CreateKey(AddInKey);
      // Going back one second allows for the stamp storing whole seconds, which truncates the
      // current time.
      DateTime before = DateTime.Now.AddSeconds(-1);

      Run(new string[0]);

      int[] fields = ((string)Values(new[] { "UsageTimeStamp" })["UsageTimeStamp"]).Split(',').Select(int.Parse).ToArray();
      DateTime written = new DateTime(fields[0], fields[1], fields[2], fields[3], fields[4], fields[5]);
      Assert.InRange(written, before, DateTime.Now);

      RegistryManagerInstall.WriteTimeStamp(new DateTime(2026, 1, 2, 3, 4, 5));
      // Fields are unpadded: month 1 is written "1", not "01".
      Assert.Equal("2026,1,2,3,4,5", Values(new[] { "UsageTimeStamp" })["UsageTimeStamp"]);
    }

    [Fact]
    public void ValuesGoToTheWow6432NodeKeyOnlyWhenTheAddInKeyIsMissing()
    {
      CreateKey(Wow64Key);
      Run(new[] { "SMEncrypt", "True" });
      // With only the Wow6432Node key present, both the option and the time stamp go there, and
      // the add-in key is not created.
      Assert.Equal(1, Values(new[] { "SMEncrypt" }, Wow64Key)["SMEncrypt"]);
      Assert.NotNull(Values(new[] { "UsageTimeStamp" }, Wow64Key)["UsageTimeStamp"]);
      Assert.Null(Registry.LocalMachine.OpenSubKey(AddInKey));

      CreateKey(AddInKey);
      Run(new[] { "SMEncrypt", "False" });
      Assert.Equal(0, Values(new[] { "SMEncrypt" })["SMEncrypt"]);
      // Once the add-in key exists it takes the write, and the Wow6432Node key keeps its earlier
      // 1.
      Assert.Equal(1, Values(new[] { "SMEncrypt" }, Wow64Key)["SMEncrypt"]);
    }

    [Fact]
    public void WithNeitherKeyNothingIsWrittenAndNothingThrows()
    {
      Run(new[] { "SMEncrypt", "True", "SMHelp", "1" });

      // Neither parent key may be created as a side effect.
      Assert.Null(Registry.LocalMachine.OpenSubKey(@"Software\WelleTec"));
      Assert.Null(Registry.LocalMachine.OpenSubKey(@"Software\Wow6432Node"));
    }
  }
}
