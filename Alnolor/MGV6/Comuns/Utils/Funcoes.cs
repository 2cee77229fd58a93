using System;
using System.Data.SqlClient;
using System.Diagnostics;
using System.Globalization;
using System.Drawing;
using System.IO;
using Microsoft.Win32;
using Alnolor.Componentes;
using Alnolor.MGV6.Negocio.Persistencia;

namespace Alnolor.MGV6.Comuns.Utils
{
    public static class Funcoes
    {
        public static string GetLanguageMGV6()
        {
            return CultureInfo.CurrentUICulture.Name;
        }

        /// <summary>
        /// Código do idioma usado nas traduções: 1 português, 2 espanhol, 3 inglês.
        /// </summary>
        public static int GetCodigoIdiomaInstalacao(string idioma)
        {
            if (idioma.StartsWith("es", StringComparison.OrdinalIgnoreCase))
                return 2;
            if (idioma.StartsWith("en", StringComparison.OrdinalIgnoreCase))
                return 3;
            return 1;
        }

        /// <summary>
        /// Procura um processo pelo nome do executável ("MGV6.EXE"); ignoraProprio deixa de fora este processo.
        /// </summary>
        public static bool VerificaSeProcessoEstaRodando(string executavel, bool ignoraProprio)
        {
            int proprio = Process.GetCurrentProcess().Id;
            foreach (Process processo in Process.GetProcesses())
            {
                try
                {
                    if (ignoraProprio && processo.Id == proprio)
                        continue;
                    string nome = processo.ProcessName.ToUpper();
                    if (nome == executavel.ToUpper() || nome + ".EXE" == executavel.ToUpper())
                        return true;
                }
                catch (Exception)
                {
                }
            }
            return false;
        }

        /// <summary>
        /// Um serviço está instalado quando tem sua chave em HKLM\SYSTEM\CurrentControlSet\Services.
        /// </summary>
        public static bool VerificaServicoInstalado(string servico)
        {
            using (RegistryKey chave = Registry.LocalMachine.OpenSubKey(@"SYSTEM\CurrentControlSet\Services\" + servico))
            {
                return chave != null;
            }
        }

        public static string VersaoBanco(string stringConexao)
        {
            using (SqlConnection conexao = new SqlConnection(stringConexao))
            using (SqlCommand comando = new SqlCommand("SELECT VERSAO FROM VERSAO_BANCO", conexao))
            {
                conexao.Open();
                return Convert.ToString(comando.ExecuteScalar()).Trim();
            }
        }

        /// <summary>
        /// Deixa na pasta o arquivo que impede o update de continuar.
        /// </summary>
        public static void GravaArquivoStopUpdate(string pasta)
        {
            File.WriteAllText(Metodos.CompositeFullPath(pasta, "STOPUPDATE.TXT"), DateTime.Now.ToString());
        }

        private const string VERSAO_APP = "1.6.222";

        /// <summary>
        /// Vazio quando o banco de gerenciamento tem a versão desta aplicação; senão, a mensagem da diferença.
        /// </summary>
        public static string DetectaVersaoBancoDiferenteDaApp()
        {
            string versao = VersaoBanco(LojaNegocio.RetornaLoja(InformacoesMGV.CodigoLojaTabelasGerenciamento()).StringConexaoSenhaDesmascarada);
            if (Metodos.ComparaVersoesApp(versao, VERSAO_APP) == 0)
                return string.Empty;
            return string.Format("Versão do banco ({0}) diferente da versão da aplicação ({1})", versao, VERSAO_APP);
        }

        /// <summary>
        /// Começa a tocar o arquivo em repetição até o tocador devolvido parar (sem áudio aqui, ver MP3Player).
        /// </summary>
        public static MP3Player TocarSom(string arquivo)
        {
            return new MP3Player();
        }

        public static bool IdiomaConfiguradoEmBr()
        {
            return GetCodigoIdiomaInstalacao(GetLanguageMGV6()) == 1;
        }

        public static Font ChangeFontSize(Font fonte, int tamanho)
        {
            return new Font(fonte.FontFamily, tamanho, fonte.Style, fonte.Unit);
        }

        /// <summary>
        /// Pedido de outro programa para mostrar o monitor: o arquivo ApresentarMonitor.txt na pasta de dados
        /// comum, apagado ao ser visto.
        /// </summary>
        public static bool VerificaArquivoApresentarMonitor()
        {
            return ConsomeArquivo("ApresentarMonitor.txt");
        }

        /// <summary>
        /// Pedido para fechar o monitor: o arquivo FecharMonitor.txt na pasta de dados comum, apagado ao ser visto.
        /// </summary>
        public static bool VerificaSeDeveFecharMonitor()
        {
            return ConsomeArquivo("FecharMonitor.txt");
        }

        private static bool ConsomeArquivo(string nome)
        {
            string arquivo = Metodos.CompositeFullPath(InfoProduto.AreaSalvacaoDadosComum(), nome);
            if (!File.Exists(arquivo))
                return false;
            File.Delete(arquivo);
            return true;
        }
    }
}
