// Stands in for the Windows Installer: it hands the custom action the setup's /Name=Value pairs
// and runs it as the installer engine does. It does not create the add-in key; the add-in's own
// setup does that.
using System.Collections;
using System.Configuration.Install;
using System.Reflection;

namespace CustomActionExample
{
  static class Program
  {
    static void Main(string[] args)
    {
      // The pairs go in verbatim: InstallContext(string, string[]) would rewrite "1" to "true".
      InstallContext context = new InstallContext();
      foreach (string arg in args)
      {
        int equals = arg.IndexOf('=');
        if (arg.StartsWith("/") && equals > 1)
        {
          context.Parameters[arg.Substring(1, equals - 1)] = arg.Substring(equals + 1);
        }
      }

      CustomActionLib.Installer installer = new CustomActionLib.Installer();
      installer.Context = context;
      IDictionary state = new Hashtable();
      installer.Install(state);
      // Installer.Install does not call OnAfterInstall under Mono; its installutil calls it so.
      typeof(System.Configuration.Install.Installer)
        .GetMethod("OnAfterInstall", BindingFlags.Instance | BindingFlags.NonPublic)
        .Invoke(installer, new object[] { state });
    }
  }
}
