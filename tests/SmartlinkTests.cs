namespace Smartpay.Eftpos.SDK.Smartlink.Tests
{
    using System;
    using System.Diagnostics;
    using System.IO;
    using Xunit;

    public class SmartlinkTests
    {
        [Fact]
        public void PurchaseWritesTheTerminalsApproval()
        {
            var result = Run("pos", "<TranType>Credit</TranType><Amount>1500</Amount>")[0];

            Assert.Contains("<Result>OK</Result>", result.Rsp);
            Assert.Contains("<AmountTotal>1500</AmountTotal>", result.Rsp);
            Assert.Equal("GO", result.Flag);
            Assert.Contains("Debug: Received: Type=Purchase&", result.Log);
        }

        // Starts the terminal stand-in on a free port, runs Smartlink on a new folder per request and reads its files.
        private static (string Rsp, string Log, string Flag)[] Run(string folderName, params string[] requests)
        {
            string root = Path.GetFullPath(Path.Combine(AppContext.BaseDirectory, "../../../.."));
            string configuration = new DirectoryInfo(AppContext.BaseDirectory).Parent.Name;
            Process terminal = Start("dotnet", Path.Combine(root, "stubs/Terminal/bin", configuration, "net10.0/Terminal.dll") + " 0");
            try
            {
                string listening = terminal.StandardOutput.ReadLine();
                string port = listening.Substring(listening.LastIndexOf(':') + 1);
                var results = new (string, string, string)[requests.Length];
                for (int i = 0; i < requests.Length; i++)
                {
                    string folder = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString(), folderName) + "/";
                    Directory.CreateDirectory(folder);
                    File.WriteAllText(folder + "Rqst.txt", requests[i] + "<IP>127.0.0.1</IP><Port>" + port + "</Port>");
                    Process smartlink = Start("mono", "\"" + Path.Combine(root, "src/Smartlink/bin", configuration, "net48/Smartlink.exe") + "\" " + folder.Replace(" ", "*"));
                    Assert.True(smartlink.WaitForExit(150000), "Smartlink did not exit");
                    results[i] = (Read(folder + "Rsp.txt"), Read(folder + "log.txt"), Read(folder + "flag.txt"));
                }

                return results;
            }
            finally
            {
                terminal.Kill();
            }
        }

        private static Process Start(string program, string arguments)
        {
            return Process.Start(new ProcessStartInfo(program, arguments) { RedirectStandardOutput = true });
        }

        private static string Read(string path)
        {
            return File.Exists(path) ? File.ReadAllText(path) : "";
        }
    }
}
