using System;
using System.Diagnostics;
using System.IO;
using System.ServiceProcess;
using System.Threading;
using System.Windows.Forms;
using Alnolor.Componentes;
using GerenciadorWeb.Controller;
using Alnolor.Componentes.DadosAplicacao;
using Alnolor.Componentes.ControleConexoesBancos;
using Alnolor.Componentes.Logger;
using Alnolor.MGV6.Comuns.Utils;
using System.Reflection;

namespace GerenciadorWeb
{
    static class Program
    {
        /// <summary>
        /// Ponto de entrada principal para o aplicativo.
        /// </summary>
        static void Main()
        {
            ControleConexoesBancos.Objeto.GerarExcecaoSeFaltarBancoControlado = true;
            Logger.VersaoApp = "1.6.222";
            Logger.NomeAplicacao = "GerenciadorWeb";
            // Cleanup starts off; LoggerApp.GeraLogBD enables it on each database write.
            Logger.RealizaLimpezaLogsAoLogar = false;
            Funcoes.AssociaTraducaoLogger();

            // Evento para capturar erros do tipo THREAD (o da aplicação só com laço de mensagens; o do domínio nas threads do serviço)
            Application.ThreadException += new ThreadExceptionEventHandler(ApplicationThreadException);
            AppDomain.CurrentDomain.UnhandledException += (s, e) => ApplicationThreadException(s, new ThreadExceptionEventArgs((Exception)e.ExceptionObject));

            // Runs as a console program when a debugger is attached or C:\GW.CMD exists. Otherwise
            // it is hosted by the Service Control Manager.
            if (!Debugger.IsAttached && !File.Exists("C:\\GW.CMD"))
            {
                ServiceBase[] ServicesToRun;
                ServicesToRun = new ServiceBase[]
                { 
                    new srvGerenciadorWeb()
                };
                ServiceBase.Run(ServicesToRun);
            }
            else 
            {
                LojasController.Instancia.Inicializa();
                // Keeps the console process alive until a key is pressed.
                Console.ReadKey();
            }
        }

        // Método chamado no evento da thread principal que trata as exceções tipo THREAD
        private static void ApplicationThreadException(object sender, ThreadExceptionEventArgs e)
        {
            // Goes to the text log with the stack trace appended.
            LoggerApp.GeraLogTXT(System.Reflection.MethodBase.GetCurrentMethod().Name, "Program.cs", e.Exception.Message + " - " + e.Exception.StackTrace, CategoriaLogAplicacao.Erro);
        }
    }
}
