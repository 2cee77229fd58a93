/*
 * Runs a frAutorizaLeitura form on an STA thread; Main returns once that form closes.
 */
using System;
using System.Windows.Forms;

namespace AutorizaLeitura
{
    static class Program
    {
        [STAThread]
        static void Main()
        {
            Application.Run(new frAutorizaLeitura());
        }
    }
}
