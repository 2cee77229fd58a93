using System;
using System.Collections.Generic;
using System.IO;
using Alnolor.Componentes;
using Alnolor.MGV6.Comuns.TOs;
using System.Data.SqlClient;
using Alnolor.Componentes.Logger;
using Alnolor.MGV6.Comuns;
using Alnolor.MGV6.Comuns.Utils;

namespace Alnolor.MGV6.Negocio.Persistencia
{
    /// <summary>
    /// Lojas do arquivo Lojas.txt: uma linha por loja, "codigo|nome|string de conexão[|P[|endereço IP da loja]]"; a central tem o código -1.
    /// </summary>
    public class LojaNegocio : IDisposable
    {
        public const string ArquivoLojas = "Lojas.txt";

        private static List<LojaTO> lojas = new List<LojaTO>();

        /// <summary>Toda loja já lida, para que uma loja tirada do arquivo ainda alcance o seu banco.</summary>
        private static Dictionary<int, LojaTO> conhecidas = new Dictionary<int, LojaTO>();

        public static void ObtemLojasConfiguradas(string pasta = "")
        {
            if (string.IsNullOrEmpty(pasta))
                pasta = InfoProduto.AreaSalvacaoDadosComum();
            List<LojaTO> lidas = new List<LojaTO>();
            string arquivo = Metodos.CompositeFullPath(pasta, ArquivoLojas);
            if (File.Exists(arquivo))
            {
                foreach (string linha in File.ReadAllLines(arquivo))
                {
                    string[] campos = linha.Split(new char[] { '|' }, 5);
                    if (campos.Length < 3)
                        continue;
                    lidas.Add(new LojaTO { Codigo = campos[0].Trim(), Nome = campos[1].Trim(), StringConexaoSenhaDesmascarada = campos[2].Trim(), EstaMarcadaComoPrincipal = campos.Length > 3 && campos[3].Trim() == "P", EnderecoIP = campos.Length > 4 ? campos[4].Trim() : string.Empty });
                }
            }
            lojas = lidas;
            lock (conhecidas)
                foreach (LojaTO loja in lidas)
                    conhecidas[loja.CodigoInt] = loja;
        }

        public static List<LojaTO> RetornaListaLojas(string pasta = "")
        {
            ObtemLojasConfiguradas(pasta);
            return new List<LojaTO>(lojas);
        }

        public static List<LojaTO> RetornaListaSomenteLojas(string pasta = "")
        {
            return RetornaListaLojas(pasta).FindAll(l => l.CodigoInt > 0);
        }

        /// <summary>
        /// A loja de código dado entre as lidas do arquivo (lido agora se ainda não foi), ou entre as já lidas antes.
        /// </summary>
        public static LojaTO RetornaLoja(int codigo)
        {
            if (lojas.Count == 0)
                ObtemLojasConfiguradas();
            LojaTO loja = lojas.Find(l => l.CodigoInt == codigo);
            if (loja == null)
                lock (conhecidas)
                    conhecidas.TryGetValue(codigo, out loja);
            return loja;
        }

        public static LojaTO RetornaDadosCentral(string pasta = "")
        {
            return RetornaListaLojas(pasta).Find(l => l.CodigoInt == -1);
        }

        /// <summary>
        /// Relê o arquivo de lojas.
        /// </summary>
        public static void VerificaSePrecisaAtualizarArquivoLojas()
        {
            ObtemLojasConfiguradas();
        }

        /// <summary>
        /// Liga na central (modo central) cada loja de outro servidor como linked server; a falha é registrada no log.
        /// </summary>
        public void VerificaLinkedServers(List<LojaTO> lojasCentral)
        {
            LojaTO central = RetornaDadosCentral();
            if (central == null)
                return;
            string servidorCentral = new SqlConnectionStringBuilder(central.StringConexaoSenhaDesmascarada).DataSource;
            foreach (LojaTO loja in lojasCentral)
            {
                string servidor = new SqlConnectionStringBuilder(loja.StringConexaoSenhaDesmascarada).DataSource;
                if (servidor.Equals(servidorCentral, StringComparison.OrdinalIgnoreCase))
                    continue;
                try
                {
                    using (SqlConnection conexao = new SqlConnection(central.StringConexaoSenhaDesmascarada))
                    using (SqlCommand comando = new SqlCommand("sp_addlinkedserver", conexao))
                    {
                        comando.CommandType = System.Data.CommandType.StoredProcedure;
                        comando.Parameters.AddWithValue("@server", servidor);
                        conexao.Open();
                        comando.ExecuteNonQuery();
                    }
                }
                catch (Exception erro)
                {
                    LoggerApp.GeraLog(CategoriaLogAplicacao.Erro, erro, "LojaNegocio", "VerificaLinkedServers");
                }
            }
        }

        public void Dispose()
        {
        }

        /// <summary>As lojas do arquivo de lojas, sem a central.</summary>
        public List<AbstractTO> SelecionaTOs()
        {
            return RetornaListaSomenteLojas().ConvertAll(l => (AbstractTO)l);
        }

        private static LojaTO lojaConectada;

        /// <summary>
        /// Verdadeiro quando a loja logada (InformacoesMGV.LojaLogada) mudou desde a última verificação.
        /// </summary>
        public static bool VerificaTrocarLoja()
        {
            if (InformacoesMGV.LojaLogada == lojaConectada)
                return false;
            lojaConectada = InformacoesMGV.LojaLogada;
            return true;
        }

        /// <summary>
        /// Hora da última gravação do arquivo de lojas (DateTime.MinValue sem arquivo).
        /// </summary>
        public static DateTime DataHoraUltimaAtualizacaoArqLojas()
        {
            string arquivo = Metodos.CompositeFullPath(InfoProduto.AreaSalvacaoDadosComum(), ArquivoLojas);
            return File.Exists(arquivo) ? File.GetLastWriteTime(arquivo) : DateTime.MinValue;
        }

        /// <summary>
        /// Lojas do arquivo cujo banco responde (todas com incluiInacessiveis), com a central quando pedida.
        /// </summary>
        public IEnumerable<LojaTO> SelecionaLojasNoBD(bool incluiCentral, bool incluiInacessiveis)
        {
            return RetornaListaLojas().FindAll(l => (l.CodigoInt > 0 || (incluiCentral && l.CodigoInt == -1))
                && (incluiInacessiveis || Validador.ValidaConexao(false, l.StringConexaoSenhaDesmascarada)));
        }
    }
}
