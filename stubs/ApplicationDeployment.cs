// Stand-in for ClickOnce's System.Deployment.Application.ApplicationDeployment, which Mono lacks.
// It plays a ClickOnce launch: a deployment manifest (*.application) in the program's folder.
using System.IO;
using System.Linq;
using System.Xml.Linq;

namespace System.Deployment.Application
{
    /// <summary>
    /// The ClickOnce deployment the program was started from, read from its deployment manifest.
    /// </summary>
    public sealed class ApplicationDeployment
    {
        private ApplicationDeployment(string manifest)
        {
            var identity = XDocument.Load(manifest).Root.Elements().First(e => e.Name.LocalName == "assemblyIdentity");
            CurrentVersion = new Version((string)identity.Attribute("version"));
            // The last version started is remembered beside the manifest.
            var lastRun = manifest + ".lastrun";
            IsFirstRun = !File.Exists(lastRun) || File.ReadAllText(lastRun) != CurrentVersion.ToString();
            File.WriteAllText(lastRun, CurrentVersion.ToString());
        }

        private static string Manifest
        {
            get { return Directory.GetFiles(AppDomain.CurrentDomain.BaseDirectory, "*.application").FirstOrDefault(); }
        }

        public static bool IsNetworkDeployed
        {
            get { return Manifest != null; }
        }

        public static ApplicationDeployment CurrentDeployment
        {
            get { return new ApplicationDeployment(Manifest); }
        }

        public Version CurrentVersion { get; private set; }

        public bool IsFirstRun { get; private set; }
    }
}
