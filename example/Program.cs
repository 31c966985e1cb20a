// Plays the setup's part and no more: hands SlInstaller1 INSTALLDIR and calls its steps.
using System.Collections;
using System.Configuration.Install;
using System.Reflection;

namespace SlInstaller
{
    public class Program
    {
        public static void Main(string[] args)
        {
            var installer = new SlInstaller1 { Context = new InstallContext() };
            if (args[0] == "uninstall")
            {
                installer.Uninstall(null);
                return;
            }
            if (args.Length > 1)
                installer.Context.Parameters["INSTALLDIR"] = args[1];
            // The step that Installer.Install ends with; Mono's Install is empty.
            typeof(SlInstaller1).GetMethod("OnAfterInstall", BindingFlags.Instance | BindingFlags.NonPublic)
                .Invoke(installer, new object[] { new Hashtable() });
        }
    }
}
