/*
 * Starts the form with the single command-line argument as the directory prefix for its files.
 * With no argument, or more than one, it passes an empty string and the form keeps its default
 * paths.
 */
namespace Smartpay.Eftpos.SDK.Smartlink
{
    using System;
    using System.Security.Principal;
    using System.Windows.Forms;
    using Logging;

    internal static class Program
    {
        [STAThread]
        static void Main(string[] args)
        {
            if (args.Length == 1)
            {
                Application.EnableVisualStyles();
                Application.SetCompatibleTextRenderingDefault(false);
                Application.Run(new MainForm(args[0]));
            }
            else
            {
                Application.EnableVisualStyles();
                Application.SetCompatibleTextRenderingDefault(false);
                Application.Run(new MainForm(""));
            }
        }
    }
}
