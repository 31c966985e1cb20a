using System;
using System.Collections;
using System.Configuration.Install;
using System.Diagnostics;

namespace SlInstaller
{
    [System.ComponentModel.RunInstaller(true)]
    public class SlInstaller1 : Installer
    {
        private string Launcher
        {
            get { return string.Format("{0}\\Microsoft Silverlight\\sllauncher.exe", 
                Environment.GetFolderPath(Environment.SpecialFolder.ProgramFiles)); }
        }

        private string XAP
        {
            get { string installDir = Context.Parameters["INSTALLDIR"];
                // Drops the last character of INSTALLDIR before appending the file name, so a
                // value like "C:\App\\" becomes "C:\App\SlApp.xap"; a missing parameter throws
                // here.
                return string.Format("{0}{1}", installDir.Substring(0, installDir.Length - 1), "SlApp.xap");
            }
        }

        public const string originUri = "http://localhost:5555/ClientBin/SlApp.xap";
        
        public EventLog log;

        protected override void OnAfterInstall(IDictionary savedState)
        {
            if (!EventLog.SourceExists("MyApp"))
                EventLog.CreateEventSource("MyApp", "Application");
            log = new EventLog { Source = "MyApp" };
            Install();
            base.OnAfterInstall(savedState);
        }

        public override void Uninstall(IDictionary savedState)
        {
            // Uninstall can run without OnAfterInstall in the same session, so the log is created
            // here if it is still null.
            log = log ?? new EventLog { Source = "MyApp" };
            Uninstall();
            base.Uninstall(savedState);
        }

        private void Install()
        {
            try
            {
                // The same origin is passed on uninstall, so both commands name one package.
                var args =  string.Format("/install:\"{0}\" /origin:\"{1}\" /shortcut:\"desktop+startmenu\" /overwrite",
                    XAP,
                    originUri);

                StartProcess(args);
            }
            catch (Exception ex)
            {
                // Errors are logged rather than rethrown, so a launcher failure does not roll back
                // the setup.
                log.WriteEntry(ex.Message, EventLogEntryType.Error);
            }
        }

        private void Uninstall()
        {
            try
            {
                var args =
                    string.Format("/uninstall /origin:\"{0}\"", originUri);

                StartProcess(args);
            }
            catch (Exception ex)
            {
                log.WriteEntry(ex.Message, EventLogEntryType.Error);
            }
        }

        private void StartProcess(string args)
        {
            var startInfo = new ProcessStartInfo
            {
                CreateNoWindow = true,
                UseShellExecute = false,
                RedirectStandardOutput = true,
                FileName = Launcher,
                Arguments = args
            };

            // Reading standard output to the end blocks until the launcher closes its output, so
            // the install step waits for the launcher to finish.
            using (var loader = Process.Start(startInfo))
                loader.StandardOutput.ReadToEnd();
        }
    }
}
