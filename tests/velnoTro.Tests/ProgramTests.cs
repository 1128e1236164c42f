/*
 * Runs the program's entry point both inside the test process and as separate mono processes, then
 * checks the window title, the uninstall registry entry, an unprivileged start and JSON address
 * parsing. Deployed writes a minimal deployment manifest where ApplicationDeployment looks for
 * *.application files, then deletes it and its .lastrun file so later tests see an undeployed
 * program.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Windows.Forms;
using Microsoft.Win32;
using Newtonsoft.Json;
using Xunit;

namespace velnoTro.Tests
{
    /// <summary>
    /// Starts the program as its users do; one class, so no two windows are open at once.
    /// </summary>
    public class ProgramTests
    {
        static readonly string folder = AppDomain.CurrentDomain.BaseDirectory;
        static readonly string manifest = Path.Combine(folder, "velnoTro.application");
        const string uninstall = @"Software\Microsoft\Windows\CurrentVersion\Uninstall\velnoTroTest";

        /// <summary>
        /// Runs Program.Main with the arguments and gives the main window's title once it is up.
        /// </summary>
        static string Start(params string[] args)
        {
            string title = null;
            // Once the message loop goes idle, the handler records the main window's title and
            // closes the window, so the invoked Main can return.
            EventHandler close = (s, e) => { title = cCore.formMain.Text; cCore.formMain.Close(); };
            Application.Idle += close;
            // Main is called by reflection as the assembly's entry point, with args as its single
            // string[] parameter. The finally unhooks the handler even if Main throws.
            try { typeof(cCore).Assembly.EntryPoint.Invoke(null, new object[] { args }); }
            finally { Application.Idle -= close; }
            return title;
        }

        /// <summary>
        /// Puts a ClickOnce deployment manifest of the version beside the program, runs the test, then removes it.
        /// </summary>
        static void Deployed(string version, Action test)
        {
            // Only the assemblyIdentity version is read: ApplicationDeployment parses it into
            // CurrentVersion.
            File.WriteAllText(manifest, "<assembly xmlns=\"urn:schemas-microsoft-com:asm.v1\"><assemblyIdentity name=\"velnoTro.application\" version=\"" + version + "\"/></assembly>");
            try { test(); }
            finally { File.Delete(manifest); File.Delete(manifest + ".lastrun"); }
        }

        /// <summary>
        /// With no argument, the expected title carries 2.0.
        /// </summary>
        [Theory]
        [InlineData("velnoTro 3.1", "3.1")]
        [InlineData("velnoTro 2.0")]
        public void TitleShowsVersionArgument(string title, params string[] args)
        {
            Assert.Equal(title, Start(args));
        }

        [Fact]
        public void ClickOnceVersionOverridesArgument()
        {
            Deployed("2.5.0.0", () => Assert.Equal("velnoTro 2.5.0.0", Start("3.1")));
        }

        [Fact]
        public void FirstClickOnceRunSetsAddRemoveIcon()
        {
            // The key must exist before the run. On a first ClickOnce run, the program is expected
            // to add DisplayIcon to it.
            using (var key = Registry.CurrentUser.CreateSubKey(uninstall))
            {
                key.SetValue("DisplayName", "velnoTro");
            }
            Deployed("2.5.0.0", () =>
            {
                var program = Process.Start(new ProcessStartInfo("mono", "velnoTro.exe") { WorkingDirectory = folder, UseShellExecute = false });
                string icon = null;
                try
                {
                    // Polls every 500 ms for up to 60 tries, about 30 seconds, and stops once
                    // DisplayIcon appears.
                    for (var look = 0; look < 60 && icon == null; look++)
                    {
                        System.Threading.Thread.Sleep(500);
                        using (var key = Registry.CurrentUser.OpenSubKey(uninstall))
                        {
                            icon = (string)key.GetValue("DisplayIcon");
                        }
                    }
                }
                finally { program.Kill(); Registry.CurrentUser.DeleteSubKeyTree(uninstall); }
                Assert.Equal(Path.Combine(folder, "velnoTro128x128.ico"), icon);
            });
        }

        [Fact]
        public void UnelevatedStartEndsQuietly()
        {
            var copy = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), "velnoTroUser")).FullName;
            File.Copy(Path.Combine(folder, "velnoTro.exe"), Path.Combine(copy, "velnoTro.exe"), true);
            // Runs with another user and group id and cleared groups, under xvfb-run's virtual
            // display, so there are no administrator rights.
            var start = new ProcessStartInfo("setpriv", "--reuid=65534 --regid=65534 --clear-groups xvfb-run -a mono velnoTro.exe");
            start.WorkingDirectory = copy;
            start.UseShellExecute = false;
            start.RedirectStandardError = true;
            using (var program = Process.Start(start))
            {
                // Standard error is read to the end before WaitForExit, so a full pipe cannot
                // stall the child.
                var errors = program.StandardError.ReadToEnd();
                program.WaitForExit();
                Directory.Delete(copy, true);
                Assert.DoesNotContain("Exception", errors);
                Assert.Equal(0, program.ExitCode);
            }
        }

        [Fact]
        public void JsonStringArrayReadsAddresses()
        {
            Assert.Equal(new[] { "127.0.0.1", "::1" }, JsonConvert.DeserializeObject<JsonStringArray>("{\"aIp\": [\"127.0.0.1\", \"::1\"]}").aIp);
            // A missing aIp stays null.
            Assert.Null(JsonConvert.DeserializeObject<JsonStringArray>("{}").aIp);
        }
    }
}
