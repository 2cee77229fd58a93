/*
 * xUnit class fixture that builds the environment shared by ServicoWebTests: four databases, two
 * remote-load controllers each in its own AppDomain with its own data folder and granted
 * functionalities, and a web-manager controller in this domain. The constructor seeds rows, starts
 * each piece and waits until its port accepts TCP connections; any failure disposes what was
 * already started and rethrows. Dispose stops the web manager, resets one of its static flags
 * through reflection, and for each child domain runs Encerra inside it before unloading it.
 */
using System;
using System.Collections.Generic;
using System.Data.SqlClient;
using System.Net.Sockets;
using System.Threading;
using Alnolor.MGV6.Comuns.Enums;
using Alnolor.MGV6.Comuns.Utils;
using Alnolor.MGV6.Negocio.Persistencia;

namespace Backend.Tests.Part005
{
    /// <summary>
    /// O MGV 6 Global: a carga remota em modo central com o serviço web em 127.0.0.1:24001, a contingência de rede ligada e as
    /// lojas 1 (w9_loja1) e 3 (w9_global3); a carga remota da loja 1 (serviço web em 24003); cada uma num AppDomain seu deste
    /// processo (modo, serviço web e permissões são únicos por AppDomain), com a sua pasta de dados; e, neste processo, o
    /// Gerenciador Web da loja 3 (w9_loja3, porta 24004).
    /// </summary>
    public class ServicoWebGlobal : IDisposable
    {
        /// <summary>
        /// Child domains in creation order; Dispose stops and unloads only the ones added here.
        /// </summary>
        private readonly List<AppDomain> cargasRemotas = new List<AppDomain>();

        public ServicoWebGlobal()
        {
            foreach (string banco in new[] { "w9_central", "w9_loja1", "w9_global3", "w9_loja3" })
                Banco.Cria(banco);
            // The central serves on 24001 and replicates only department data by network
            // contingency every 0 minutes; department 5 'Frios' is the row later expected in store
            // 1.
            Banco.Executa("w9_central", "INSERT INTO TBCONFIGURACAOSISTEMA (CSI_CODIGO, CSI_PORTAWS, CSI_TIPOPROTOCOLOWS, CSI_UTILIZACFGSERVIDORESCENTRALIZADA, CSI_IPCARGAREMOTA) VALUES (1, 24001, 0, 1, '127.0.0.1');" +
                "INSERT INTO TBCONFIGURACAOCONTINGENCIAREDE (CCR_CODIGO, CCR_HABILITA, CCR_ATUALIZAPORINTERVALO, CCR_MINUTOS, CCR_TIPOSDEDADOS) VALUES (1, 1, 1, 0, @tipos);" +
                "INSERT INTO TBDEPARTAMENTO VALUES (5, 'Frios', 1);", new SqlParameter("@tipos", ((int)TipoDadoEnum.Departamento).ToString()));
            // Store 1 syncs with the Global on 24001, serves its own endpoint on 24003 and holds
            // two unsent raw transactions, T1 and T2.
            Banco.Executa("w9_loja1", "INSERT INTO TBCONFIGURACAOSISTEMA (CSI_CODIGO, CSI_SINCRONIZACAOGLOBALATIVA, CSI_ENDERECOWSGLOBAL, CSI_PORTACONTINGENCIA, CSI_PORTAWS, CSI_TIPOPROTOCOLOWS, CSI_IPCARGAREMOTA) " +
                "VALUES (1, 1, '127.0.0.1', 24001, 24003, 0, '127.0.0.1'); UPDATE TBCONFIGURACAOAPLICACAO SET CAP_ENDIPCARGAREMOTA = '127.0.0.1';" +
                "INSERT INTO TBTRANSACAOBALANCARAW (TBR_OPCODE, TBR_DADOS, TBR_DATA) VALUES (51, 'T1', CURRENT_TIMESTAMP), (51, 'T2', CURRENT_TIMESTAMP)");
            // Scale 7 has program load 456 in the Global's copy of store 3 and 123 in the store's
            // own database, so a reply carrying 456 shows it came from the Global.
            Banco.Executa("w9_global3", "INSERT INTO TBBALANCA (BAL_CODIGO, BAL_ENDERECOIP, BAL_NUMEROCARGAPROGRAMA) VALUES (7, '127.0.0.1', 456)");
            Banco.Executa("w9_loja3", "INSERT INTO TBCFGPAINELCONTROLE VALUES (1, '127.0.0.1', 24004); INSERT INTO TBBALANCA (BAL_CODIGO, BAL_ENDERECOIP, BAL_NUMEROCARGAPROGRAMA) VALUES (7, '127.0.0.1', 123);" +
                "INSERT INTO TBCONFIGURACAOSISTEMA (CSI_CODIGO, CSI_SINCRONIZACAOGLOBALATIVA, CSI_ENDERECOWSGLOBAL, CSI_PORTACONTINGENCIA) VALUES (1, 1, '127.0.0.1', 24001)");

            try
            {
                // The Global domain serves the central plus stores 1 and 3; its store 3 uses
                // w9_global3, not w9_loja3.
                IniciaCargaRemota(24001, "w9-global", new[] { FuncionalidadesSistemaEnum.ServicoWindows, FuncionalidadesSistemaEnum.ContingenciaDeRede, FuncionalidadesSistemaEnum.SincronizacoesGlobais },
                    "-1|Central|" + Banco.StringConexao("w9_central"), "1|Loja 1|" + Banco.StringConexao("w9_loja1"), "3|Loja 3|" + Banco.StringConexao("w9_global3"));
                IniciaCargaRemota(24003, "w9-loja1", new[] { FuncionalidadesSistemaEnum.ServicoWindows }, "1|Loja 1|" + Banco.StringConexao("w9_loja1"));
                Banco.PastaDados("w9-loja3", "3|Loja 3|" + Banco.StringConexao("w9_loja3"));
                // Reset before starting, since these statics may still hold what earlier tests in
                // the process left.
                InformacoesMGV.ModoCentral = false;
                InformacoesMGV.LojaLogada = null;
                GerenciadorWeb.Controller.LojasController.Instancia.Inicializa();
                if (!Ouve(24004))
                    throw new Exception("O Gerenciador Web da loja 3 não abriu a porta 24004");
            }
            catch (Exception)
            {
                // A failed fixture constructor never returns an object, so nothing else would stop
                // the started pieces.
                Dispose();
                throw;
            }
        }

        /// <summary>
        /// O LojasController da carga remota, que o serviço inicia, num AppDomain seu com a pasta de dados comum dada e as
        /// funcionalidades permitidas pelo teste nele; espera o serviço web.
        /// </summary>
        private void IniciaCargaRemota(int portaWS, string pasta, FuncionalidadesSistemaEnum[] funcionalidades, params string[] lojas)
        {
            // Same base directory, so the test assemblies load there, and the service's own config
            // file so the domain reads its settings.
            AppDomain dominio = AppDomain.CreateDomain(pasta, null, new AppDomainSetup { ApplicationBase = AppDomain.CurrentDomain.BaseDirectory, ConfigurationFile = Programa.Exe("CargaRemota.exe.config") });
            dominio.SetData("ALNOLOR_DADOS_COMUM", Banco.PastaDados(pasta, lojas));
            dominio.SetData("funcionalidades", funcionalidades);
            // Added before DoCallBack, so a failed start or a closed port still leaves the domain
            // to be unloaded.
            cargasRemotas.Add(dominio);
            dominio.DoCallBack(Inicia);
            if (!Ouve(portaWS))
                throw new Exception("O serviço web de " + pasta + " não abriu a porta " + portaWS);
        }

        private static void Inicia()
        {
            // Runs inside the child domain and reads the functionalities that IniciaCargaRemota
            // stored in that domain's data.
            foreach (FuncionalidadesSistemaEnum f in (FuncionalidadesSistemaEnum[])AppDomain.CurrentDomain.GetData("funcionalidades"))
                FuncionalidadesSistemaNegocio.Permite(f);
            CargaRemota.Controller.LojasController.Instancia.Inicializa();
        }

        private static void Encerra()
        {
            CargaRemota.Controller.LojasController.Instancia.Encerra();
            foreach (FuncionalidadesSistemaEnum f in (FuncionalidadesSistemaEnum[])AppDomain.CurrentDomain.GetData("funcionalidades"))
                FuncionalidadesSistemaNegocio.Permite(f, false);
        }

        /// <summary>
        /// Tries to connect every 500 ms for up to 60 seconds; a successful connection counts as
        /// the port being open.
        /// </summary>
        private static bool Ouve(int porta)
        {
            for (DateTime limite = DateTime.Now.AddSeconds(60); DateTime.Now < limite; Thread.Sleep(500))
            {
                try
                {
                    using (new TcpClient("127.0.0.1", porta))
                        return true;
                }
                catch (SocketException)
                {
                }
            }
            return false;
        }

        public void Dispose()
        {
            GerenciadorWeb.Controller.LojasController.Instancia.Encerra();
            // Sets the static property ModoSincronizacaoGlobalHabilitado back to false, so code
            // using the web manager later in the process does not see it still on.
            typeof(GerenciadorWeb.Controller.LojasController).Assembly.GetType("GerenciadorWeb.Controller.LojaController").GetProperty("ModoSincronizacaoGlobalHabilitado").SetValue(null, false);
            foreach (AppDomain dominio in cargasRemotas)
            {
                // Encerra runs in the child domain, because its controller and permissions are
                // separate from this domain's.
                dominio.DoCallBack(Encerra);
                AppDomain.Unload(dominio);
            }
        }
    }
}
