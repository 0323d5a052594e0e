namespace Smartpay.Eftpos.SDK.Smartlink.Tests
{
    using System;
    using System.Diagnostics;
    using System.IO;
    using System.Text.RegularExpressions;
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

        [Fact]
        public void PurchasePlusCashSendsThePurchaseLessTheCash()
        {
            string rsp = Run("pos folder", "<TranType>Credit</TranType><Amount>2000</Amount><Cash>500</Cash>")[0].Rsp;

            Assert.Contains("<Type>PurchasePlusCash</Type>", rsp);
            Assert.Contains("<AmountCash>500</AmountCash>", rsp);
            Assert.Contains("<AmountTotal>2000</AmountTotal>", rsp);
        }

        [Fact]
        public void RefundIsApproved()
        {
            string rsp = Run("pos", "<TranType>Refund</TranType><Amount>700</Amount>")[0].Rsp;

            Assert.Contains("<Type>Refund</Type>", rsp);
            Assert.Contains("<TransactionResult>OK-ACCEPTED</TransactionResult>", rsp);
            Assert.Contains("<AmountTotal>700</AmountTotal>", rsp);
        }

        [Fact]
        public void ReprintGivesTheLastPurchasesReceipt()
        {
            var results = Run("pos", "<TranType>Credit</TranType><Amount>1500</Amount>", "<TranType>Reprint</TranType>");

            // Singleline lets .+ cross the newlines inside the receipt, and NotEmpty stops two
            // empty receipts from passing the check.
            string receipt = Regex.Match(results[0].Rsp, "<Receipt>(.+)</Receipt>", RegexOptions.Singleline).Groups[1].Value;
            Assert.NotEmpty(receipt);
            Assert.Contains("<Receipt>" + receipt + "</Receipt>", results[1].Rsp);
        }

        [Fact]
        public void LogonCarriesThePosVersion()
        {
            string rsp = Run("pos", "<TranType>Logon</TranType><posVersion>ezPower 15</posVersion>")[0].Rsp;

            Assert.Contains("<Result>OK</Result>", rsp);
            Assert.Matches("<Text>.*ezPower 15</Text>", rsp);
        }

        [Fact]
        public void LastTransGivesTheLastRefund()
        {
            var results = Run("pos", "<TranType>Refund</TranType><Amount>700</Amount>", "<TranType>LastTrans</TranType>");

            Assert.Contains("<Type>Refund</Type>", results[1].Rsp);
            // GetTransactionResult returns the same dictionary the terminal saved for the refund,
            // so both response files must match in full.
            Assert.Equal(results[0].Rsp, results[1].Rsp);
        }

        [Fact]
        public void UnknownTranTypeAnswersUnknownError()
        {
            var result = Run("pos", "<TranType></TranType>")[0];

            // All five result and text fields must carry the message. TrimEnd drops trailing white
            // space after the last log line.
            Assert.Equal(5, Regex.Matches(result.Rsp, "<(Result|TransactionResult|Status|Receipt|Text)>unknown error</").Count);
            Assert.Equal("GO", result.Flag);
            Assert.EndsWith("*** Error ***", result.Log.TrimEnd());
        }

        [Fact]
        public void NoAnswerWithin90SecondsAnswersTimeOutError()
        {
            // The first Port tag is read: nothing listens on port 1.
            var result = Run("pos", "<TranType>Credit</TranType><Amount>1500</Amount><Port>1</Port>")[0];

            Assert.Equal(5, Regex.Matches(result.Rsp, "<(Result|TransactionResult|Status|Receipt|Text)>TimeOut error</").Count);
            Assert.Equal("GO", result.Flag);
            Assert.Contains("Error: No answer from the terminal at 127.0.0.1:1", result.Log);
            Assert.Contains("*** Timeout ***", result.Log);
        }

        // Starts the terminal stand-in on a free port, runs Smartlink on a new folder per request and reads its files.
        private static (string Rsp, string Log, string Flag)[] Run(string folderName, params string[] requests)
        {
            // For a base directory such as <root>/tests/bin/Debug/net10.0/, four levels up give
            // <root> and the parent folder's name gives Debug. The terminal and Smartlink are then
            // run from that same build configuration.
            string root = Path.GetFullPath(Path.Combine(AppContext.BaseDirectory, "../../../.."));
            string configuration = new DirectoryInfo(AppContext.BaseDirectory).Parent.Name;
            // Port 0 makes the system pick a free port. The terminal's first output line ends with
            // the port it got, after the last colon.
            Process terminal = Start("dotnet", Path.Combine(root, "stubs/Terminal/bin", configuration, "net10.0/Terminal.dll") + " 0");
            try
            {
                string listening = terminal.StandardOutput.ReadLine();
                string port = listening.Substring(listening.LastIndexOf(':') + 1);
                var results = new (string, string, string)[requests.Length];
                for (int i = 0; i < requests.Length; i++)
                {
                    // A new GUID folder for each request keeps each request's files apart. The
                    // trailing slash lets file names be appended directly.
                    string folder = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString(), folderName) + "/";
                    Directory.CreateDirectory(folder);
                    File.WriteAllText(folder + "Rqst.txt", requests[i] + "<IP>127.0.0.1</IP><Port>" + port + "</Port>");
                    // Spaces in the folder path are replaced by '*' so the path reaches
                    // Smartlink.exe as one argument.
                    Process smartlink = Start("mono", "\"" + Path.Combine(root, "src/Smartlink/bin", configuration, "net48/Smartlink.exe") + "\" " + folder.Replace(" ", "*"));
                    // 150 seconds leaves room beyond the 90-second wait that the timeout test
                    // names.
                    Assert.True(smartlink.WaitForExit(150000), "Smartlink did not exit");
                    results[i] = (Read(folder + "Rsp.txt"), Read(folder + "log.txt"), Read(folder + "flag.txt"));
                }

                return results;
            }
            finally
            {
                // The terminal loops forever, so it is killed here in finally, even when an
                // assertion fails.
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
