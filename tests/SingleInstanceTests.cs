using System.Diagnostics;
using System.IO;
using System.Net;
using System.Net.Sockets;
using Xunit;

namespace FileInspection.Tests
{
    public class SingleInstanceTests
    {
        // as run.sh starts it: through a copy of Mono's runtime named like the program
        static readonly string runtime = ProgramRun.Bin + "/FileInspection";

        static Process Mono(string exe)
        {
            // The copy is made only once and kept for later runs, so whatever file is already at
            // that path gets reused.
            if (!File.Exists(runtime))
                File.Copy(Process.GetCurrentProcess().MainModule.FileName, runtime);
            return Process.Start(new ProcessStartInfo(runtime, exe) { UseShellExecute = false, WorkingDirectory = Path.GetDirectoryName(exe) });
        }

        [Fact]
        public void SecondCopyLogsAlreadyRunningAndExits()
        {
            using (ProgramRun run = new ProgramRun())
            {
                // a first copy that waits for a database which never answers
                TcpListener silentDatabase = new TcpListener(IPAddress.Loopback, 0);
                silentDatabase.Start();
                string firstCopy = run.InWork("firstcopy");
                Directory.CreateDirectory(firstCopy);
                foreach (string file in new[] { "FileInspection.exe", "DotNetZip.dll" })
                    File.Copy(ProgramRun.Bin + "/" + file, firstCopy + "/" + file);
                File.WriteAllText(firstCopy + "/FileInspection.exe.config", System.Text.RegularExpressions.Regex.Replace(File.ReadAllText(ProgramRun.Bin + "/FileInspection.Tests.dll.config"),
                    "Port=\\d+", "Port=" + ((IPEndPoint)silentDatabase.LocalEndpoint).Port));
                Process first = Mono(firstCopy + "/FileInspection.exe");
                try
                {
                    // This blocks until the first copy connects, so the first copy is surely
                    // running before the second starts.
                    silentDatabase.AcceptTcpClient();
                    Process second = Mono(ProgramRun.Bin + "/FileInspection.exe");
                    Assert.True(second.WaitForExit(60000));
                    Assert.Contains("Application Already Running", ProgramRun.Log());
                    Assert.DoesNotContain("Inspection Started", ProgramRun.Log());
                }
                finally
                {
                    // The first copy never gets an answer, so it is killed rather than awaited.
                    first.Kill();
                    silentDatabase.Stop();
                }
            }
        }
    }
}
