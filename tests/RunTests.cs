/*
 * Launches the built updater under Mono against a Python download server and the stub installer,
 * then checks which installer arguments were recorded. xUnit builds a fresh instance per test, so
 * each test gets its own temporary directory, and Dispose kills the server and deletes that
 * directory. Start passes the shared environment to every child process, StartServer waits for the
 * port to accept connections, and Press sends keys to a window. Finish waits for the program to
 * exit, checks that no vxs-* folder is left, and reads the arguments file.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using Xunit;

namespace vorpUpdater.Tests
{
    // Runs the built program under the X display (xvfb-run) against the stand-in server and installer.
    public class RunTests : IDisposable
    {
        /// <summary>
        /// Ends in exactly one slash, so file names can be appended directly.
        /// </summary>
        private readonly string m_bin = AppDomain.CurrentDomain.BaseDirectory.TrimEnd('/') + "/";

        private readonly string m_dir = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), "run-" + Guid.NewGuid())).FullName;

        private Process m_server;

        private Process Start(string fileName, string arguments)
        {
            var startInfo = new ProcessStartInfo(fileName, arguments) { UseShellExecute = false };
            // Points the child's temporary files into m_dir, where Finish inspects them and
            // Dispose removes them.
            startInfo.EnvironmentVariables["TMPDIR"] = m_dir;
            startInfo.EnvironmentVariables["MONO_IOMAP"] = "all";
            // The stub installer appends its arguments here.
            startInfo.EnvironmentVariables["INSTALLER_ARGS_FILE"] = Path.Combine(m_dir, "args.txt");
            return Process.Start(startInfo);
        }

        private void StartServer(string password)
        {
            // Port 18642 must match the port used by the program and by CancelStopsTheDownload.
            m_server = Start("python3", $"\"{m_bin}download_server.py\" \"{m_bin}installer.exe\" 18642 /setup.exe setup {password}");
            // Polls up to 100 times at 100 ms, about ten seconds in all; if the port never opens,
            // it returns anyway and the test fails later.
            for (int i = 0; i < 100; i++)
            {
                try
                {
                    new TcpClient("127.0.0.1", 18642).Close();
                    return;
                }
                catch (SocketException)
                {
                    Thread.Sleep(100);
                }
            }
        }

        private void Press(string windowName, string key)
        {
            // --sync waits until a window title matches the pattern, and %@ sends the key to every
            // matching window.
            Process xdotool = Start("xdotool", $"search --sync --name {windowName} key --window %@ {key}");
            Assert.True(xdotool.WaitForExit(60000));
        }

        private string Finish(Process program)
        {
            Assert.True(program.WaitForExit(60000));
            Assert.Empty(Directory.GetDirectories(m_dir, "vxs-*"));
            string args = Path.Combine(m_dir, "args.txt");
            // Null means the installer never ran.
            return File.Exists(args) ? File.ReadAllText(args).Trim() : null;
        }

        [Fact]
        public void SetupRunsInstallerAndClosesCompanions()
        {
            StartServer("secret12");
            // A copy of sleep named vorpConfig serves as the companion process the program is
            // expected to close.
            File.Copy("/bin/sleep", Path.Combine(m_dir, "vorpConfig"));
            Process companion = Start(Path.Combine(m_dir, "vorpConfig"), "60");
            Assert.Equal("/CLOSEAPPLICATIONS", Finish(Start("mono", m_bin + "vorpWebSetup.exe")));
            Assert.True(companion.HasExited);
        }

        [Fact]
        public void UpdateNameRunsInstallerInUpdateMode()
        {
            StartServer("secret12");
            // Overwriting lets the copy be refreshed on every run.
            File.Copy(m_bin + "vorpWebSetup.exe", m_bin + "vxs-update.exe", true);
            Assert.Equal("/UPDATE /CLOSEAPPLICATIONS /SP- /SILENT /NOICONS /SUPPRESSMSGBOXES /NOCANCEL", Finish(Start("mono", m_bin + "vxs-update.exe")));
        }

        [Fact]
        public void CancelStopsTheDownload()
        {
            // The listener accepts connections but never answers, so the download stalls until
            // Cancel is pressed.
            var listener = new TcpListener(IPAddress.Loopback, 18642);
            listener.Start();
            Process program = Start("mono", m_bin + "vorpWebSetup.exe");
            Assert.True(listener.AcceptTcpClientAsync().Wait(60000));
            Press("^Cancel$", "space");
            Assert.Null(Finish(program));
            listener.Stop();
        }

        [Fact]
        public void RefusedDownloadShowsErrorAndExits()
        {
            // Uses a different password from the successful tests, so the download is refused and
            // an error box with OK appears.
            StartServer("another");
            Process program = Start("mono", m_bin + "vorpWebSetup.exe");
            Press("^OK$", "space");
            Assert.Null(Finish(program));
        }

        public void Dispose()
        {
            // Null when the test used its own listener instead of the server.
            if (m_server != null)
            {
                m_server.Kill();
                m_server.WaitForExit();
            }
            Directory.Delete(m_dir, true);
        }
    }
}
