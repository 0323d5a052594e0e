// Stands in for Smartpay's SDK, which can't be had here: see README.md.
// Each call sends one request to the terminal on another thread and raises OnResponse with its answer.
namespace Smartpay.Eftpos.SDK
{
    using System;
    using System.Collections.Generic;
    using System.IO;
    using System.Net.Sockets;
    using System.Threading.Tasks;
    using Logging;

    public class SimplePaymentProvider : ISimplePaymentProvider
    {
        private readonly string address;
        private readonly int port;
        private readonly LogEventLevel level;

        public SimplePaymentProvider(string address, int port, LogEventLevel level)
        {
            this.address = address;
            this.port = port;
            this.level = level;
        }

        public event EventHandler<LogEventArgs> OnLog;

        public event EventHandler<PrintEventArgs> OnPrint;

        public event EventHandler<ResponseEventArgs> OnResponse;

        public void Purchase(uint amount)
        {
            this.Send("Purchase", amount, 0, "");
        }

        public void PurchasePlusCash(uint purchase, uint cash)
        {
            this.Send("PurchasePlusCash", purchase + cash, cash, "");
        }

        public void Refund(uint amount)
        {
            this.Send("Refund", amount, 0, "");
        }

        public void ReprintReceipt()
        {
            this.Send("ReprintReceipt", 0, 0, "");
        }

        public void Logon(string posVersion)
        {
            this.Send("Logon", 0, 0, posVersion);
        }

        public void GetTransactionResult()
        {
            this.Send("GetTransactionResult", 0, 0, "");
        }

        private void Send(string type, uint total, uint cash, string text)
        {
            Dictionary<string, string> request = new Dictionary<string, string>
            {
                { MessageField.Type.ToString(), type },
                { MessageField.AmountTotal.ToString(), total.ToString() },
                { MessageField.AmountCash.ToString(), cash.ToString() },
                { MessageField.Text.ToString(), text }
            };
            Task.Run(() => this.Exchange(Wire.Format(request)));
        }

        private void Exchange(string request)
        {
            Message response;
            try
            {
                using (TcpClient client = new TcpClient(this.address, this.port))
                using (StreamReader reader = new StreamReader(client.GetStream()))
                using (StreamWriter writer = new StreamWriter(client.GetStream()))
                {
                    this.Log(LogEventLevel.Debug, "Sent: " + request);
                    writer.WriteLine(request);
                    writer.Flush();
                    string line = reader.ReadLine();
                    this.Log(LogEventLevel.Debug, "Received: " + line);
                    response = new Message(Wire.Parse(line));
                }
            }
            catch (Exception exception)
            {
                this.Log(LogEventLevel.Error, string.Format("No answer from the terminal at {0}:{1}: {2}", this.address, this.port, exception.Message));
                return;
            }

            if (response[MessageField.Receipt] != "")
            {
                this.OnPrint?.Invoke(this, new PrintEventArgs(response[MessageField.Receipt]));
            }

            this.OnResponse?.Invoke(this, new ResponseEventArgs(response));
        }

        private void Log(LogEventLevel eventLevel, string text)
        {
            if (eventLevel >= this.level)
            {
                this.OnLog?.Invoke(this, new LogEventArgs(eventLevel, text + "\n"));
            }
        }
    }
}
