/*
 * Checks that saving custom parameters twice into one state dictionary overwrites entries rather
 * than adding them; each save reads its values from a fresh install context holding a single
 * name/value pair.
 */
using System.Collections;
using System.Configuration.Install;
using Xunit;

namespace CustomActionLib.Tests
{
  public class CustomParametersTests
  {
    /// <summary>
    /// The context carries only this one parameter.
    /// </summary>
    static CustomParameters FromContext(string name, string value)
    {
      InstallContext context = new InstallContext();
      context.Parameters[name] = value;
      return new CustomParameters(context);
    }

    [Fact]
    public void SavingTwiceIntoOneDictionaryUpdatesInPlace()
    {
      IDictionary state = new Hashtable();

      CustomParameters.SaveCustomParametersInStateSaverDictionary(state, FromContext("SMSign", "True"));
      CustomParameters.SaveCustomParametersInStateSaverDictionary(state, FromContext("SMSign", "False"));

      Assert.Equal(24, state.Count);
      // The second save's value wins.
      Assert.Equal("False", state["SMSign"]);
    }
  }
}
