/*
 * Entry point that enables visual styles, picks the default text rendering, then runs FormMain on
 * this STA thread until that window closes.
 */
using System;
using System.Windows.Forms;

namespace SYNOVEX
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
            Application.Run(new FormMain());
        }
      

    }
}
