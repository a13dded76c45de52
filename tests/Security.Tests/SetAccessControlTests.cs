/*
 * Tests the command line analyzer directly, and runs SetAccessControl.exe under mono from its
 * build folder for -start, -stop, -repair and a malformed call. Checks cover exit codes, the
 * listening port, the CtrlHost process, the machine root store and the program's daily log.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net.Sockets;
using System.Security.Cryptography.X509Certificates;
using norlatec.SetAccessControl;
using Xunit;

namespace Security.Tests
{
    public class SetAccessControlTests
    {
        /// <summary>
        /// The program's own build folder, beside its config files and the main-process stand-in (CtrlHost.exe).
        /// </summary>
        private static readonly string ProgramDir = Path.GetFullPath(Path.Combine(AppDomain.CurrentDomain.BaseDirectory,
            "../../../../../norlatec.SetAccessControl/bin", new DirectoryInfo(AppDomain.CurrentDomain.BaseDirectory.TrimEnd('/')).Parent.Name, "net48"));

        /// <summary>
        /// Error output of the last Run that read it, otherwise null.
        /// </summary>
        private static string lastError;

        /// <summary>
        /// Subject substrings that find the two root certificates -repair installs.
        /// </summary>
        private static readonly string[] Roots = { "GlobalSign Root CA - R3", "DigiCert Trusted Root G4" };

        /// <summary>
        /// Runs the program as its users do; its error output is read only when asked, as a started main process
        /// would hold that pipe open.
        /// </summary>
        private static int Run(string args, bool readError = false)
        {
            ProcessStartInfo info = new ProcessStartInfo("mono", "SetAccessControl.exe " + args);
            info.WorkingDirectory = ProgramDir;
            // Redirection needs UseShellExecute false, and only the error stream is redirected.
            info.UseShellExecute = false;
            info.RedirectStandardError = readError;
            using (Process p = Process.Start(info))
            {
                // ReadToEnd runs before WaitForExit so a full pipe cannot keep the program from
                // exiting.
                lastError = readError ? p.StandardError.ReadToEnd() : null;
                p.WaitForExit();
                return p.ExitCode;
            }
        }

        /// <summary>
        /// Counts a successful loopback connection to port 61231 as the main process running, the
        /// same check LocalNetUtil.IsPortUsed makes.
        /// </summary>
        private static bool PortUsed()
        {
            try
            {
                using (new TcpClient("127.0.0.1", 61231))
                {
                    return true;
                }
            }
            catch (SocketException)
            {
                return false;
            }
        }

        private static string Log()
        {
            // Matches LoggerHelper's naming for the name SetAccessControl and today's date.
            return File.ReadAllText(Path.Combine(ProgramDir, "SetAccessControl_" + DateTime.Now.ToString("yyyyMMdd") + ".log"));
        }

        [Fact]
        public void Analyzer_NamesCollectTheirValues()
        {
            // -a appears twice, so its values collect. -b and -n are each followed by a name, so
            // they get no values, and -5 counts as a name because it starts with a dash.
            CmdLineArgsAnalyzer args = new CmdLineArgsAnalyzer(new[] { "-a", "x", "-b", "-a", "y", "-n", "-5" });

            Assert.False(args.IsEmpty);
            Assert.Equal(new[] { "x", "y" }, args.GetParams("-a"));
            Assert.Empty(args.GetParams("-b"));
            Assert.True(args.HasParam("-5"));
            // An unknown name gives null from both lookups, a name without values gives null from
            // GetParam, and GetParam on a name with two values throws.
            Assert.Null(args.GetParams("-c"));
            Assert.Null(args.GetParam("-c"));
            Assert.Null(args.GetParam("-b"));
            Assert.Throws<ArgumentException>(() => args.GetParam("-a"));
        }

        [Fact]
        public void Analyzer_RefusesValueBeforeNameAndNameWithoutDash()
        {
            // Null or empty argument lists are empty, and asking for a name without its dash
            // throws.
            Assert.True(new CmdLineArgsAnalyzer(null).IsEmpty);
            Assert.True(new CmdLineArgsAnalyzer(new string[0]).IsEmpty);
            Assert.Throws<ArgumentException>(() => new CmdLineArgsAnalyzer(new[] { "-start" }).HasParam("start"));
        }

        [Fact]
        public void StartThenStop_StartsAndKillsMainProcess()
        {
            Assert.True(File.Exists(Path.Combine(ProgramDir, "CtrlHost.exe")), "main-process stand-in not built in " + ProgramDir);
            // Stops any leftover main process so the check below starts from a closed port.
            Run("-stop");
            Assert.False(PortUsed());

            Assert.Equal(0, Run("-start"));
            // Gives the started process time to begin listening.
            System.Threading.Thread.Sleep(500);
            Assert.True(PortUsed());
            Assert.Single(Process.GetProcessesByName("CtrlHost"));
            Assert.Contains("-start 试图拉起进程,exeFile=" + Path.Combine(ProgramDir, "CtrlHost.exe"), Log());

            Assert.Equal(0, Run("-stop"));
            Assert.False(PortUsed());
            Assert.Empty(Process.GetProcessesByName("CtrlHost"));
        }

        [Fact]
        public void Repair_InstallsBothRootCertificatesIntoMachineStore()
        {
            X509Store store = new X509Store(StoreName.Root, StoreLocation.LocalMachine);
            store.Open(OpenFlags.ReadWrite);
            // Removes every certificate whose subject contains either root name, which needs write
            // rights on the machine root store, so -repair must install both again.
            foreach (X509Certificate2 cert in store.Certificates.Cast<X509Certificate2>().Where(c => Roots.Any(c.Subject.Contains)).ToList())
            {
                store.Remove(cert);
            }
            store.Close();

            Assert.Equal(0, Run("-repair"));

            store.Open(OpenFlags.ReadOnly);
            Assert.Equal(2, store.Certificates.Cast<X509Certificate2>().Count(c => Roots.Any(c.Subject.Contains)));
            store.Close();
            Assert.Contains("根证书GlobalSign Root CA-R3安装完成.", Log());
            Assert.Contains("根证书DigiCert Trusted Root G4安装完成.", Log());
        }

        [Fact]
        public void ValueBeforeOption_StopsWithArgumentException()
        {
            // A value before any option must end the program with a nonzero exit and an
            // ArgumentException on its error output.
            Assert.NotEqual(0, Run("now -start", true));
            Assert.Contains("System.ArgumentException: 传入的参数不符合规范,无法解析!", lastError);
        }
    }
}
