using System;
using System.Diagnostics;
using System.IO;
using System.Net.Sockets;
using System.Threading;
using Alnolor.MGV6.Comuns.Enums;
using Alnolor.MGV6.Comuns.Utils;

namespace Backend.Tests.Part005
{
    /// <summary>
    /// O MGV 6 Global: a carga remota em modo central (mono-service CargaRemota.exe) com o serviço web em 127.0.0.1:24001,
    /// a contingência de rede ligada e as lojas 1 (w9_loja1) e 3 (w9_global3); a carga remota da loja 1 (outro
    /// mono-service, serviço web em 24003); e, neste processo, o Gerenciador Web da loja 3 (w9_loja3, porta 24004).
    /// </summary>
    public class ServicoWebGlobal : IDisposable
    {
        private static readonly string[] Travas = { "/tmp/w9-global.lock", "/tmp/w9-loja1.lock" };

        public ServicoWebGlobal()
        {
            foreach (string banco in new[] { "w9_central", "w9_loja1", "w9_global3", "w9_loja3" })
                Banco.Cria(banco);
            Banco.Executa("w9_central", "INSERT INTO TBCONFIGURACAOSISTEMA (CSI_CODIGO, CSI_PORTAWS, CSI_TIPOPROTOCOLOWS, CSI_UTILIZACFGSERVIDORESCENTRALIZADA, CSI_IPCARGAREMOTA) VALUES (1, 24001, 0, 1, '127.0.0.1');" +
                "INSERT INTO TBCONFIGURACAOCONTINGENCIAREDE (CCR_CODIGO, CCR_HABILITA, CCR_ATUALIZAPORINTERVALO, CCR_MINUTOS, CCR_TIPOSDEDADOS) VALUES (1, 1, 1, 0, '" + (int)TipoDadoEnum.Departamento + "');" +
                "INSERT INTO TBDEPARTAMENTO VALUES (5, 'Frios');" + Funcionalidades(FuncionalidadesSistemaEnum.ServicoWindows,
                FuncionalidadesSistemaEnum.ContingenciaDeRede, FuncionalidadesSistemaEnum.SincronizacoesGlobais));
            Banco.Executa("w9_loja1", "INSERT INTO TBCONFIGURACAOSISTEMA (CSI_CODIGO, CSI_SINCRONIZACAOGLOBALATIVA, CSI_ENDERECOWSGLOBAL, CSI_PORTACONTINGENCIA, CSI_PORTAWS, CSI_TIPOPROTOCOLOWS, CSI_IPCARGAREMOTA) " +
                "VALUES (1, 1, '127.0.0.1', 24001, 24003, 0, '127.0.0.1'); INSERT INTO TBCONFIGURACAOAPLICACAO (CAP_CODIGO, CAP_ENDIPCARGAREMOTA) VALUES (1, '127.0.0.1');" + Funcionalidades(FuncionalidadesSistemaEnum.ServicoWindows) +
                "INSERT INTO TBTRANSACAOBALANCARAW (TBR_OPCODE, TBR_DADOS, TBR_DATA) VALUES (51, 'T1', CURRENT_TIMESTAMP), (51, 'T2', CURRENT_TIMESTAMP)");
            Banco.Executa("w9_global3", "INSERT INTO TBBALANCA (BAL_CODIGO, BAL_ENDERECOIP, BAL_NUMEROCARGAPROGRAMA) VALUES (7, '127.0.0.1', 456)");
            Banco.Executa("w9_loja3", "INSERT INTO TBCFGPAINELCONTROLE VALUES (1, '127.0.0.1', 24004); INSERT INTO TBBALANCA (BAL_CODIGO, BAL_ENDERECOIP, BAL_NUMEROCARGAPROGRAMA) VALUES (7, '127.0.0.1', 123);" +
                "INSERT INTO TBCONFIGURACAOSISTEMA (CSI_CODIGO, CSI_SINCRONIZACAOGLOBALATIVA, CSI_ENDERECOWSGLOBAL, CSI_PORTACONTINGENCIA) VALUES (1, 1, '127.0.0.1', 24001)");

            try
            {
                IniciaCargaRemota(Travas[0], 24001, "w9-global", "-1|Central|" + Banco.StringConexao("w9_central"), "1|Loja 1|" + Banco.StringConexao("w9_loja1"), "3|Loja 3|" + Banco.StringConexao("w9_global3"));
                IniciaCargaRemota(Travas[1], 24003, "w9-loja1", "1|Loja 1|" + Banco.StringConexao("w9_loja1"));
                Banco.PastaDados("w9-loja3", "3|Loja 3|" + Banco.StringConexao("w9_loja3"));
                InformacoesMGV.ModoCentral = false;
                InformacoesMGV.LojaLogada = null;
                GerenciadorWeb.Controller.LojasController.Instancia.Inicializa();
                if (!Ouve(24004))
                    throw new Exception("O Gerenciador Web da loja 3 não abriu a porta 24004");
            }
            catch (Exception)
            {
                Dispose();
                throw;
            }
        }

        /// <summary>A carga remota como o usuário a inicia (mono-service), com a pasta de dados comum dada; espera o serviço web.</summary>
        private static void IniciaCargaRemota(string trava, int portaWS, string pasta, params string[] lojas)
        {
            File.Delete(trava);
            ProcessStartInfo info = new ProcessStartInfo("mono-service", "-l:" + trava + " CargaRemota.exe") { WorkingDirectory = AppDomain.CurrentDomain.BaseDirectory, UseShellExecute = false };
            info.EnvironmentVariables["ALNOLOR_DADOS_COMUM"] = Banco.PastaDados(pasta, lojas);
            info.EnvironmentVariables["MONO_IOMAP"] = "all";
            Process.Start(info).WaitForExit();
            if (!Ouve(portaWS))
                throw new Exception("O serviço web de " + pasta + " não abriu a porta " + portaWS);
        }

        private static string Funcionalidades(params FuncionalidadesSistemaEnum[] funcionalidades)
        {
            string sql = "";
            foreach (FuncionalidadesSistemaEnum f in funcionalidades)
                sql += "INSERT INTO TBFUNCIONALIDADESISTEMA VALUES (" + (int)f + ", 1);";
            return sql;
        }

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
            foreach (string trava in Travas)
                if (File.Exists(trava))
                    Process.GetProcessById(int.Parse(File.ReadAllText(trava).Trim())).Kill();
        }
    }
}
