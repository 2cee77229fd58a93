/*
 * Runs frPrincipalMonitor as the main window until it closes.
 */
using System;
using System.Windows.Forms;

namespace MGV6Monitor
{
    static class Program
    {
        [STAThread]
        static void Main()
        {
            Application.Run(new frPrincipalMonitor());
        }
    }
}
