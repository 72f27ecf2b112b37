/*
 * The entry point sets visual styles and the text rendering default before any window exists, then
 * runs FrmMain until it closes.
 */
using System;
using System.Windows.Forms;

namespace TRTools
{
    static class Program
    {
        /// <summary>
        /// 应用程序的主入口点。
        /// </summary>
        [STAThread]
        static void Main()
        {
            Application.EnableVisualStyles();
            Application.SetCompatibleTextRenderingDefault(false);
            Application.Run(new FrmMain());
        }
    }
}
