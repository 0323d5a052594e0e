// A plain stand-in for the Smartpay EFTPOS terminal, a device that can't be had here: it listens on 127.0.0.1
// (port given as the one argument, default 11234), prints each request and answers it: purchases, purchases plus
// cash and refunds are approved with a masked card; it keeps the last one for GetTransactionResult and ReprintReceipt.
namespace Smartpay.Eftpos.SDK.Terminal
{
    using System;
    using System.Collections.Generic;
    using System.IO;
    using System.Net;
    using System.Net.Sockets;

    internal static class Program
    {
        private static Dictionary<string, string> last = new Dictionary<string, string> { ["Result"] = "FAILED", ["Text"] = "NO TRANSACTION" };
        private static int number;

        private static void Main(string[] args)
        {
            TcpListener listener = new TcpListener(IPAddress.Loopback, args.Length > 0 ? int.Parse(args[0]) : 11234);
            listener.Start();
            Console.WriteLine("Terminal listening on " + listener.LocalEndpoint);
            while (true)
            {
                using (TcpClient client = listener.AcceptTcpClient())
                using (StreamReader reader = new StreamReader(client.GetStream()))
                using (StreamWriter writer = new StreamWriter(client.GetStream()))
                {
                    string request = reader.ReadLine();
                    Console.WriteLine("Request: " + request);
                    writer.WriteLine(Wire.Format(Answer(Wire.Parse(request))));
                }
            }
        }

        private static Dictionary<string, string> Answer(Dictionary<string, string> request)
        {
            string type = request["Type"];
            switch (type)
            {
                case "GetTransactionResult":
                    return last;
                case "ReprintReceipt":
                    return new Dictionary<string, string> { ["Type"] = type, ["Result"] = "OK", ["Receipt"] = last.GetValueOrDefault("Receipt", "") };
                case "Logon":
                    return new Dictionary<string, string> { ["Type"] = type, ["Result"] = "OK", ["Status"] = "LOGGED ON", ["Text"] = "LOGON OK " + request["Text"] };
            }

            number++;
            string card = "XXXXXXXXXXXX" + (4000 + number);
            request["Result"] = "OK";
            request["Status"] = "APPROVED";
            request["TransactionResult"] = "OK-ACCEPTED";
            request["AuthId"] = (100000 + number * 7919).ToString();
            request["AcquirerRef"] = "TRM" + number.ToString("D6");
            request["RequestId"] = number.ToString();
            request["AccountType"] = "CREDIT";
            request["CardPan"] = card;
            request["CardType"] = "VISA";
            request["Text"] = "APPROVED";
            request["Receipt"] = string.Join("\n", "SMARTPAY STAND-IN", type.ToUpper(), "CASH " + request["AmountCash"], "TOTAL " + request["AmountTotal"], "CARD " + card, "AUTH " + request["AuthId"], "APPROVED");
            last = request;
            return request;
        }
    }
}
