using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using Alnolor.MGV6.Comuns.Enums;
using Alnolor.MGV6.Comuns.TOs;

namespace Alnolor.MGV6.Negocio.Persistencia
{
    /// <summary>
    /// Balanças da loja (TBBALANCA) e a carga de programa registrada na supervisão (TBSUPERVISAOBALANCA).
    /// </summary>
    public class BalancaNegocio : AbstractNegocio
    {
        private TipoBalancaNegocio tipoBalanca;
        private EtiquetaLojaNegocio etiquetaLoja;

        public BalancaNegocio(int codigoLoja) : base(codigoLoja)
        {
            Tabela = "TBBALANCA";
            ChavePrimaria = "BAL_CODIGO";
        }

        /// <summary>
        /// Com false a conexão aberta é usada em todas as consultas até FinalizaConexao.
        /// </summary>
        public bool TrabalharDesconectado { get; set; }

        public int Codigo { get; private set; }
        public string Observacao { get; private set; }
        public string EnderecoIP { get; private set; }
        public int CodTipoBalanca { get; private set; }
        public int? CodEtiqueta { get; private set; }
        public int NumeroCargaBalanca { get; set; }
        public int NumeroCargaPrograma { get; private set; }
        public int NumeroEtiquetaImpressa { get; set; }
        public string VersaoBalanca { get; set; }
        public DateTime? DataUltimaComunicacaoGW { get; private set; }

        /// <summary>
        /// Usa a conexão desta balança, fechada com ela.
        /// </summary>
        public TipoBalancaNegocio TipoBalanca
        {
            get
            {
                AbreConexao();
                if (tipoBalanca == null)
                    tipoBalanca = new TipoBalancaNegocio(NumeroUnidadeNegocio);
                tipoBalanca.Conexao = Conexao;
                return tipoBalanca;
            }
        }

        /// <summary>
        /// Usa a conexão desta balança, fechada com ela.
        /// </summary>
        public EtiquetaLojaNegocio EtiquetaLoja
        {
            get
            {
                AbreConexao();
                if (etiquetaLoja == null)
                    etiquetaLoja = new EtiquetaLojaNegocio(NumeroUnidadeNegocio);
                etiquetaLoja.Conexao = Conexao;
                return etiquetaLoja;
            }
        }

        public List<AbstractTO> SelecionaTOs(bool somenteAtivas)
        {
            List<AbstractTO> balancas = new List<AbstractTO>();
            DataSet dados = Consulta("SELECT BAL_CODIGO, BAL_ESTADO_ULTIMA_COM, BAL_DATA_ULTIMA_COM_GW FROM TBBALANCA" + (somenteAtivas ? " WHERE BAL_ATIVA = 1" : "") + " ORDER BY BAL_CODIGO");
            foreach (DataRow linha in dados.Tables[0].Rows)
            {
                balancas.Add(new BalancaTO
                {
                    Codigo = linha["BAL_CODIGO"].ToString(),
                    EstadoUltimaCom = (EstadoBalancaControleEnum)Convert.ToInt32(linha["BAL_ESTADO_ULTIMA_COM"]),
                    DataUltimaComunicacaoGW = linha["BAL_DATA_ULTIMA_COM_GW"] as DateTime?
                });
            }
            return balancas;
        }

        public bool Localiza(int codigo, SqlTransaction transacao = null)
        {
            return Localiza("BAL_CODIGO", codigo);
        }

        /// <summary>
        /// Número da carga de programa da balança na supervisão (-1 sem registro) e a data dela.
        /// </summary>
        public Tuple<int, DateTime?> SelecionaNumeroCargaProgramaPorBalancaTabelaSupervisao(int codigo, bool mantemConexao)
        {
            DataSet dados = Consulta("SELECT SBA_NUMERO_CARGA_PROGRAMA, SBA_DATA FROM TBSUPERVISAOBALANCA WHERE BAL_CODIGO = @BAL_CODIGO", new SqlParameter("@BAL_CODIGO", codigo));
            if (!mantemConexao)
                FinalizaConexao();
            if (dados.Tables[0].Rows.Count == 0)
                return Tuple.Create(-1, (DateTime?)null);
            DataRow linha = dados.Tables[0].Rows[0];
            return Tuple.Create(Convert.ToInt32(linha["SBA_NUMERO_CARGA_PROGRAMA"]), linha["SBA_DATA"] as DateTime?);
        }

        public override void LimpaCampos()
        {
            Codigo = 0;
            Observacao = EnderecoIP = VersaoBalanca = string.Empty;
            CodTipoBalanca = NumeroCargaBalanca = NumeroCargaPrograma = NumeroEtiquetaImpressa = 0;
            CodEtiqueta = null;
            DataUltimaComunicacaoGW = null;
        }

        public override void AtualizaDados(DataSet dados)
        {
            DataRow linha = dados.Tables[0].Rows[0];
            Codigo = Convert.ToInt32(linha["BAL_CODIGO"]);
            Observacao = linha["BAL_OBSERVACAO"].ToString();
            EnderecoIP = linha["BAL_ENDERECO_IP"].ToString();
            CodTipoBalanca = Convert.ToInt32(linha["TBA_CODIGO"]);
            CodEtiqueta = linha["ETL_CODIGO"] == DBNull.Value ? (int?)null : Convert.ToInt32(linha["ETL_CODIGO"]);
            NumeroCargaBalanca = Convert.ToInt32(linha["BAL_NUMERO_CARGA_BALANCA"]);
            NumeroCargaPrograma = Convert.ToInt32(linha["BAL_NUMERO_CARGA_PROGRAMA"]);
            NumeroEtiquetaImpressa = Convert.ToInt32(linha["BAL_NUMERO_ETIQUETA_IMPRESSA"]);
            VersaoBalanca = linha["BAL_VERSAO"].ToString();
            DataUltimaComunicacaoGW = linha["BAL_DATA_ULTIMA_COM_GW"] as DateTime?;
        }

        protected override SqlParameter[] ObtemParametros()
        {
            return new SqlParameter[0];
        }
    }
}
