using System;
using System.Windows.Forms;

namespace TmmXpress
{
    static class Program
    {
        /// <summary>
        /// TmmXpress [-f config_file]
        /// </summary>
        [STAThread]
        static void Main(string[] args)
        {
            Application.EnableVisualStyles();
            Application.SetCompatibleTextRenderingDefault(false);

            // On false the usage or the error has been shown already.
            if (!StartupParams.ParseStartUpParams(args))
                return;

            Application.Run(new MainForm(StartupParams.ConfigFile));
        }
    }
}
