/*
 * Runs one EFTPOS request handed over through files. The constructor reads tags from the request
 * file, builds the payment provider for the configured address and port, attaches its log and
 * response handlers, starts a 90-second timer and then issues the single call that TranType
 * selects. Whichever finishes first, the provider's response or the timer, appends the buffered
 * log, writes a tagged response file and a flag file containing "GO", then exits. An unknown
 * TranType writes the same files with error text once the form has loaded. StopTimer decides which
 * of the response and timeout handlers gets to answer.
 */
namespace Smartpay.Eftpos.SDK.Smartlink
{
    using System;
    using System.IO;
    using System.Windows.Forms;
    using Logging;
    using System.Timers;

    public partial class MainForm : Form
    {
        /// <summary>
        /// Created once in the constructor; every terminal request goes through it.
        /// </summary>
        private ISimplePaymentProvider provider;

        /// <summary>
        /// Used when the request has no Port tag.
        /// </summary>
        int iPort = 11234;
        /// <summary>
        /// Starts as the Amount tag and has any Cash amount subtracted, so it holds the non-cash
        /// part.
        /// </summary>
        uint purchaseAmount;
        /// <summary>
        /// Stays zero without a Cash tag, which sends Credit to a plain Purchase.
        /// </summary>
        uint cashAmount;
        string str;
        /// <summary>
        /// Always replaced in the constructor by the IP tag's text, so this initial value never
        /// reaches the provider.
        /// </summary>
        string sAddress = "203.0.113.12";
        string command;
        /// <summary>
        /// These four paths apply only when the program gets no path argument.
        /// </summary>
        string sPathLog = @"C:\Users\Public\Documents\DR14\SL\log.txt";
        string sPathRqst = @"C:\Users\Public\Documents\DR14\SL\Rqst.txt";
        string sPathRsp = @"C:\Users\Public\Documents\DR14\SL\Rsp.txt";
        string sPathFlg = @"C:\Users\Public\Documents\DR14\SL\Flag.txt";
        /// <summary>
        /// Provider log lines gather here and reach the log file only when a result or error is
        /// written.
        /// </summary>
        String sLog = "";
        string posVersion = "ezPower 14";
        /// <summary>
        /// Elapsed runs on a thread-pool thread, not the UI thread, which is why SetText may need
        /// to marshal.
        /// </summary>
        System.Timers.Timer myTimer = new System.Timers.Timer();

        /// <summary>
        /// Path is a directory prefix joined directly to file names, so it must end with a
        /// separator: "C:\Pos*Data\" becomes "C:\Pos Data\" and the log becomes "C:\Pos
        /// Data\log.txt".
        /// </summary>
        public MainForm(String Path)
        {
            this.InitializeComponent();
            // Forces the window handle to exist so SetText's InvokeRequired and Invoke work for
            // callbacks that arrive before the form is shown.
            this.CreateHandle();

            if (Path != "")
            {
                Path = Path.Replace("*", " ");
                sPathLog = Path + "log.txt";
                sPathFlg = Path + "flag.txt";
                sPathRsp = Path + "Rsp.txt";
                sPathRqst = Path + "Rqst.txt";
            }

            //check file paths and remove flag/done file if exist
            if (File.Exists(sPathFlg))
            {
                // Removing a leftover flag and response first means any that appear later come
                // from this run.
                File.Delete(sPathFlg);
            }

            if (File.Exists(sPathRsp))
            {
                File.Delete(sPathRsp);
            }


            // Each ReadXML call rereads the whole request file.
            sAddress = ReadXML("IP");

            command = ReadXML("TranType");

            str = ReadXML("Port");
            if (str != "")
            {
                // int.Parse throws on non-numeric text, which aborts the constructor before any
                // request is sent.
                iPort = int.Parse(str);
            }

            str = ReadXML("Amount");
            if (str != "")
            {
                purchaseAmount = uint.Parse(str);
            }

            str = ReadXML("Cash");
            if (str != "")
            {
                // Amount is the total including cash: Amount 5000 with Cash 2000 sends purchase
                // 3000 and cash 2000. Cash must not exceed Amount, because the subtraction is
                // unsigned.
                cashAmount = uint.Parse(str);
                purchaseAmount = purchaseAmount - cashAmount;
            }

            str = ReadXML("posVersion");
            if (str != "")
            {
                posVersion = str;
            }


            // Handlers are attached before the switch issues a request, so no log or response
            // event from that call can be missed.
            this.provider = new SimplePaymentProvider(this.sAddress, this.iPort, LogEventLevel.Debug);
            this.provider.OnLog += new EventHandler<LogEventArgs>(this.WriteToLog);
            this.provider.OnPrint += new EventHandler<PrintEventArgs>(this.provider_OnPrint);
            this.provider.OnResponse += new EventHandler<ResponseEventArgs>(this.provider_OnResponse);
            this.SetText("Use Terminal");
            // 90000 ms is 90 seconds. AutoReset stays on, so TimeOut's own StopTimer call is what
            // stops the timer from firing again.
            myTimer.Interval = 90000;
            myTimer.Start();
            myTimer.Elapsed += new System.Timers.ElapsedEventHandler((sender, e) => TimeOut());

            // Each case issues one request. The answer then comes from provider_OnResponse or
            // TimeOut.
            switch (command)
            {
                case "Credit":
                    if (cashAmount != 0)
                    {
                        this.provider.PurchasePlusCash(purchaseAmount, cashAmount);
                    }
                    else
                    {
                        this.provider.Purchase(purchaseAmount);
                    }
                    break;

                case "Refund":
                    // Refund uses purchaseAmount, which already has any Cash tag subtracted.
                    this.provider.Refund(purchaseAmount);
                    break;

                case "Reprint":
                    this.SetText("Re-printing Last Receipt");
                    this.provider.ReprintReceipt();
                    break;

                case "Logon":
                    this.SetText("Logon");
                    this.provider.Logon(posVersion);
                    break;

                case "LastTrans":
                    this.SetText("Get Last Transaction");
                    this.provider.GetTransactionResult();
                    break;

                default:
                    // Application.Exit only ends a running message loop, so answer once the form is loaded.
                    this.Load += (sender, e) => aborterror();
                    break;
            }


        }

        /// <summary>
        /// Runs a provider call and turns any exception into a line in sLog instead of letting it
        /// escape.
        /// </summary>
        private void CallPaymentProvider(Action<ISimplePaymentProvider> paymentFunction)
        {
            try
            {
                paymentFunction.Invoke(this.provider);
            }
            catch (Exception exception)
            {
                this.sLog += string.Format("Error: {0}{1}", exception.ToString(), Environment.NewLine);
            }
        }

        /// <summary>
        /// Plain text search, not XML parsing. It returns the text between the first opening tag
        /// and the first closing tag, or "" when the tag is missing. A read failure shows a message
        /// box and leaves the buffer empty, so every tag then reads as "".
        /// </summary>
        private String ReadXML(String Match)
        {
            String sBuffer = "";
            String reading = "";

            String StrStart = "<" + Match + ">";
            String StrEnd = "</" + Match + ">";
            try
            {
                using (TextReader reader = new StreamReader(sPathRqst))
                {
                    sBuffer = reader.ReadToEnd();
                }
            }
            catch (IOException e)
            {
                MessageBox.Show(e.ToString());
            }

            //start looking for data
            int StartIndex = sBuffer.IndexOf(StrStart);
            if (StartIndex >= 0)
            {
                int EndIndex = sBuffer.IndexOf(StrEnd);
                if (EndIndex > 0)
                {
                    // For "<Port>11234</Port>", StartIndex is 0, the opening tag is 6 long and
                    // EndIndex is 11, so Substring(6, 5) gives "11234".
                    reading = sBuffer.Substring(StartIndex + StrStart.Length, EndIndex - (StartIndex + StrStart.Length));
                }
            }
            return reading;
        }

        private void provider_OnResponse(object sender, ResponseEventArgs e)
        {
            // False means TimeOut has already written its answer, so this late response is
            // dropped.
            if (!this.StopTimer())
            {
                return;
            }

            this.SetText("Transaction Complete");

            // The buffered log is appended, with "\n" turned into platform newlines.
            StreamWriter swl = File.AppendText(sPathLog);
            sLog = sLog + "\n";
            sLog = sLog.Replace("\n", System.Environment.NewLine);
            swl.Write(sLog);
            swl.Close();

            // One tag per response field, in the same tag format the request uses, so the caller
            // can read it the way ReadXML does.
            String sRsp = String.Format("<Result>{0}</Result>\n", e.Response[MessageField.Result]);
            sRsp = sRsp + String.Format("<Status>{0}</Status>\n", e.Response[MessageField.Status]);
            sRsp = sRsp + String.Format("<TransactionResult>{0}</TransactionResult>\n", e.Response[MessageField.TransactionResult]);
            sRsp = sRsp + String.Format("<AmountCash>{0}</AmountCash>\n", e.Response[MessageField.AmountCash]);
            sRsp = sRsp + String.Format("<AmountSurcharge>{0}</AmountSurcharge>\n", e.Response[MessageField.AmountSurcharge]);
            sRsp = sRsp + String.Format("<AmountTip>{0}</AmountTip>\n", e.Response[MessageField.AmountTip]);
            sRsp = sRsp + String.Format("<AmountTotal>{0}</AmountTotal>\n", e.Response[MessageField.AmountTotal]);
            sRsp = sRsp + String.Format("<AcquirerRef>{0}</AcquirerRef>\n", e.Response[MessageField.AcquirerRef]);
            sRsp = sRsp + String.Format("<AuthId>{0}</AuthId>\n", e.Response[MessageField.AuthId]);
            // The request ID is written under the tag ID.
            sRsp = sRsp + String.Format("<ID>{0}</ID>\n", e.Response[MessageField.RequestId]);
            sRsp = sRsp + String.Format("<Type>{0}</Type>\n", e.Response[MessageField.Type]);
            sRsp = sRsp + String.Format("<AccountType>{0}</AccountType>\n", e.Response[MessageField.AccountType]);
            sRsp = sRsp + String.Format("<CardPan>{0}</CardPan>\n", e.Response[MessageField.CardPan]);
            sRsp = sRsp + String.Format("<CardType>{0}</CardType>\n", e.Response[MessageField.CardType]);
            sRsp = sRsp + String.Format("<Receipt>{0}</Receipt>\n", e.Response[MessageField.Receipt]);
            sRsp = sRsp + String.Format("<Text>{0}</Text>\n", e.Response[MessageField.Text]);
            sRsp = sRsp.Replace("\n", System.Environment.NewLine);

            // The response is fully written and closed before the flag is created, so the flag's
            // presence means the response is complete.
            StreamWriter sw = new StreamWriter(sPathRsp);
            sw.Write(sRsp);
            sw.Close();

            StreamWriter swf = new StreamWriter(sPathFlg);
            swf.Write("GO");
            swf.Close();

            // Ends the message loop, so Application.Run in Main returns and the process finishes.
            Application.Exit();
        }

        /// <summary>
        /// Print events are received and discarded; receipt content reaches the caller only through
        /// the Receipt tag.
        /// </summary>
        private void provider_OnPrint(object sender, PrintEventArgs e)
        {
        }

        /// <summary>
        /// Appends each provider log entry to sLog as "Level: text".
        /// </summary>
        private void WriteToLog(object sender, LogEventArgs e)
        {
            sLog = sLog + String.Format("{0}: {1}", e.Level, e.Text);
        }

        /// <summary>
        /// Answers an unrecognised TranType with the same log, response and flag sequence as
        /// TimeOut, using "unknown error" in every tag.
        /// </summary>
        private void aborterror()
        {
            this.SetText("unknown error");

            StreamWriter swl = File.AppendText(sPathLog);
            sLog = sLog + "\n\n*** Error ***\n\n";
            sLog = sLog.Replace("\n", System.Environment.NewLine);
            swl.Write(sLog);
            swl.Close();


            String sRsp = String.Format("<Result>{0}</Result>\n", "unknown error");
            sRsp = sRsp + String.Format("<TransactionResult>{0}</TransactionResult>\n", "unknown error");
            sRsp = sRsp + String.Format("<Status>{0}</Status>\n", "unknown error");
            sRsp = sRsp + String.Format("<Receipt>{0}</Receipt>\n", "unknown error");
            sRsp = sRsp + String.Format("<Text>{0}</Text>\n", "unknown error");
            sRsp = sRsp.Replace("\n", System.Environment.NewLine);

            StreamWriter sw = new StreamWriter(sPathRsp);
            sw.Write(sRsp);
            sw.Close();

            StreamWriter swf = new StreamWriter(sPathFlg);
            swf.Write("GO");
            swf.Close();

            Application.Exit();
        }

        /// <summary>
        /// Runs on the timer's thread after 90 seconds without a response.
        /// </summary>
        private void TimeOut()
        {
            // False means the response has already been answered, so the timeout does nothing.
            if (!this.StopTimer())
            {
                return;
            }

            this.SetText("Timeout error");

            StreamWriter swl = File.AppendText(sPathLog);
            sLog = sLog + "\n\n*** Timeout ***\n\n";
            sLog = sLog.Replace("\n", System.Environment.NewLine);
            swl.Write(sLog);
            swl.Close();


            String sRsp = String.Format("<Result>{0}</Result>\n", "TimeOut error");
            sRsp = sRsp + String.Format("<TransactionResult>{0}</TransactionResult>\n", "TimeOut error");
            sRsp = sRsp + String.Format("<Status>{0}</Status>\n", "TimeOut error");
            sRsp = sRsp + String.Format("<Receipt>{0}</Receipt>\n", "TimeOut error");
            sRsp = sRsp + String.Format("<Text>{0}</Text>\n", "TimeOut error");
            sRsp = sRsp.Replace("\n", System.Environment.NewLine);

            StreamWriter sw = new StreamWriter(sPathRsp);
            sw.Write(sRsp);
            sw.Close();

            StreamWriter swf = new StreamWriter(sPathFlg);
            swf.Write("GO");
            swf.Close();

            Application.Exit();
        }

        // Stops the timer; false when the response or the timeout has already stopped it and answered.
        private bool StopTimer()
        {
            // The lock makes reading Enabled and stopping one step. If a response and a timeout
            // race, only the first sees true and writes files.
            lock (this.myTimer)
            {
                bool running = this.myTimer.Enabled;
                this.myTimer.Stop();
                return running;
            }
        }

        /// <summary>
        /// Calls from the timer or provider threads are re-run on the UI thread through Invoke. The
        /// UI thread sets the label directly.
        /// </summary>
        private void SetText(string text)
        {
            if (this.label1.InvokeRequired)
            {
                SetTextCallback method = new SetTextCallback(this.SetText);
                this.Invoke(method, new object[] { text });
            }
            else
            {
                this.label1.Text = text;
            }
        }

        private delegate void SetTextCallback(string text);
    }
}
