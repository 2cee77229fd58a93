/*
 * Reads and updates one store's scale records in two ways. Query methods build a BalancaTO
 * straight from a row. In the record style, AtualizaDados fills this object's properties and
 * ObtemParametros hands a subset of them back for saving. The private codigo field links the two:
 * it is copied from Codigo on load and used as the key when parameters are built. SelecionaTOs
 * lists codes and calls SelecionaPorCodigo for each one, and the existence and load-number checks
 * are thin wrappers over SelecionaPorCodigo. TipoBalanca and EtiquetaLoja lend this object's
 * connection to nested objects.
 */
using System;
using System.Data;
using System.Data.SqlClient;
using Alnolor.MGV6.Comuns.TOs;
using System.Collections.Generic;
using Alnolor.MGV6.Comuns.Enums;

namespace Alnolor.MGV6.Negocio.Persistencia
{
    /// <summary>Balanças da loja (TBBALANCA).</summary>
    public class BalancaNegocio : AbstractNegocio
    {
        /// <summary>
        /// Table and key names for the base class's generic operations.
        /// </summary>
        public BalancaNegocio(int codigoLoja) : base(codigoLoja)
        {
            Tabela = "TBBALANCA";
            ChavePrimaria = "BAL_CODIGO";
        }

        /// <summary>
        /// Key that ObtemParametros sends. Only AtualizaDados(DataSet) assigns it, so it stays 0
        /// until a record is loaded.
        /// </summary>
        private int codigo;

        /// <summary>
        /// Only the first matching row is used, and null is returned when the code doesn't exist. A
        /// NULL in DeviceId, SharedKey or the GW date becomes null through the as-casts, while a
        /// NULL in any column read with Convert.ToInt32 throws InvalidCastException. The TO's
        /// Codigo is text even though the key is searched as an int.
        /// </summary>
        public BalancaTO SelecionaPorCodigo(int codigo, bool carregaDetalhes = false)
        {
            DataTable linhas = Consulta("SELECT * FROM TBBALANCA WHERE BAL_CODIGO = @codigo", new SqlParameter("@codigo", codigo)).Tables[0];
            if (linhas.Rows.Count == 0)
                return null;
            DataRow r = linhas.Rows[0];
            return new BalancaTO
            {
                Codigo = Convert.ToString(r["BAL_CODIGO"]),
                EnderecoIP = Convert.ToString(r["BAL_ENDERECOIP"]),
                Porta = Convert.ToInt32(r["BAL_PORTA"]),
                MeioComunicacao = Convert.ToInt32(r["BAL_MEIOCOMUNICACAO"]),
                Ativa = Convert.ToInt32(r["BAL_ATIVA"]) != 0,
                CodDepartamento = Convert.ToInt32(r["BAL_CODDEPARTAMENTO"]),
                PossuiDadosDMP = Convert.ToInt32(r["BAL_POSSUIDADOSDMP"]) != 0,
                CodParametro = Convert.ToInt32(r["BAL_CODPARAMETRO"]),
                Observacao = Convert.ToString(r["BAL_OBSERVACAO"]),
                NumeroCargaPrograma = Convert.ToInt32(r["BAL_NUMEROCARGAPROGRAMA"]),
                CodTipoBalanca = Convert.ToInt32(r["TBA_CODIGO"]),
                DeviceId = r["BAL_DEVICEID"] as string,
                SharedKey = r["BAL_SHAREDKEY"] as string,
                EstadoUltimaCom = (EstadoBalancaControleEnum)Convert.ToInt32(r["BAL_ESTADO_ULTIMA_COM"]),
                DataUltimaComunicacaoGW = r["BAL_DATAULTIMACOMUNICACAOGW"] as DateTime?
            };
        }

        public bool BalancaExisteNaBaseOficial(int codigo)
        {
            // True when SelecionaPorCodigo finds the row; the check costs a full row read.
            return SelecionaPorCodigo(codigo) != null;
        }

        public int SelecionaNumeroCargaProgramaPorBalanca(int codigo)
        {
            BalancaTO balanca = SelecionaPorCodigo(codigo);
            // Returns 0 both for a missing scale and for one whose program load number is 0, so a
            // caller can't tell the two apart.
            return balanca == null ? 0 : balanca.NumeroCargaPrograma;
        }

        /// <summary>Código da balança com o IP dado; 0 quando nenhuma.</summary>
        public int SelecionaCodigoPorIP(string ip)
        {
            // With several scales on the same IP, ORDER BY makes the lowest code win; for example,
            // codes 4 and 9 on one address return 4.
            DataTable linhas = Consulta("SELECT BAL_CODIGO FROM TBBALANCA WHERE BAL_ENDERECOIP = @ip ORDER BY BAL_CODIGO", new SqlParameter("@ip", ip)).Tables[0];
            return linhas.Rows.Count == 0 ? 0 : Convert.ToInt32(linhas.Rows[0][0]);
        }

        public void AtualizaDataUltimaComunicacaoGW(int codigo)
        {
            // The timestamp comes from the database server's clock, not from the application
            // machine's.
            Executa("UPDATE TBBALANCA SET BAL_DATAULTIMACOMUNICACAOGW = CURRENT_TIMESTAMP WHERE BAL_CODIGO = @codigo", new SqlParameter("@codigo", codigo));
        }

        public void MarcaSituacaoLoginBalanca(int codigo, byte situacao)
        {
            // The byte is widened to int before it is bound.
            Executa("UPDATE TBBALANCA SET BAL_SITUACAOLOGIN = @situacao WHERE BAL_CODIGO = @codigo", new SqlParameter("@situacao", (int)situacao), new SqlParameter("@codigo", codigo));
        }

        public void MarcaNumeroCargaBalanca(int codigo, int numeroCarga)
        {
            Executa("UPDATE TBBALANCA SET BAL_NUMEROCARGABALANCA = @carga WHERE BAL_CODIGO = @codigo", new SqlParameter("@carga", numeroCarga), new SqlParameter("@codigo", codigo));
        }

        public override void LimpaCampos()
        {
        }

        /// <summary>
        /// Only these seven columns are sent, so IP, department, observation and the other
        /// configuration fields are not part of this save. A null VersaoBalanca goes as an empty
        /// string. A missing InformacoesDMP goes as store 0, which
        /// VerificaSeBalancaEstaAutorizadaParaComunicar treats as authorized.
        /// </summary>
        protected override SqlParameter[] ObtemParametros()
        {
            return new SqlParameter[]
            {
                new SqlParameter("@BAL_CODIGO", codigo),
                new SqlParameter("@BAL_ESTADO_ULTIMA_COM", (int)EstadoUltimaCom),
                new SqlParameter("@BAL_NUMEROCARGABALANCA", NumeroCargaBalanca),
                new SqlParameter("@BAL_NUMERO_ETIQUETA_IMPRESSA", NumeroEtiquetaImpressa),
                new SqlParameter("@BAL_VERSAO", VersaoBalanca ?? string.Empty),
                new SqlParameter("@BAL_POSSUIDADOSDMP", PossuiDadosDMP ? 1 : 0),
                new SqlParameter("@BAL_LOJADMP", InformacoesDMP == null ? 0 : InformacoesDMP.Loja)
            };
        }

        public BalancaNegocio()
        {
        }

        public bool Ativa { get; set; }

        public int CodDepartamento { get; set; }

        public int? CodEtiqueta { get; set; }

        public int? CodMsgPublicitaria { get; set; }

        public int CodParametro { get; set; }

        public int? CodTeclado { get; set; }

        public int? CodTexto { get; set; }

        public string DeviceId { get; set; }

        public string SharedKey { get; set; }

        public string NumeroSerie { get; set; }

        public string LoteFabricacao { get; set; }

        public EstadoBalancaControleEnum EstadoUltimaCom { get; set; }

        public InformacoesDMPTO InformacoesDMP { get; set; }

        public bool PossuiDadosDMP { get; set; }

        public int NumeroCargaBalanca { get; set; }

        public int NumeroCargaPrograma { get; set; }

        public int NumeroEtiquetaImpressa { get; set; }

        public string VersaoBalanca { get; set; }

        public List<AbstractTO> SelecionaTOs(bool somenteAtivas)
        {
            List<AbstractTO> lista = new List<AbstractTO>();
            // One query lists the codes, then SelecionaPorCodigo runs once per code, so n scales
            // cost n + 1 queries. The list keeps BAL_CODIGO order, and any nonzero BAL_ATIVA
            // counts as active.
            foreach (DataRow linha in Consulta("SELECT BAL_CODIGO FROM TBBALANCA" + (somenteAtivas ? " WHERE BAL_ATIVA <> 0" : "") + " ORDER BY BAL_CODIGO").Tables[0].Rows)
                lista.Add(SelecionaPorCodigo(Convert.ToInt32(linha[0])));
            return lista;
        }

        /// <summary>A consulta nomeada "selecionarTodosSupervisao": as balanças (ativas, se pedido).</summary>
        public List<AbstractTO> SelecionaTOs(string consulta, bool ativas)
        {
            return SelecionaTOs(ativas);
        }

        /// <summary>
        /// Número da carga de programa da balança na supervisão (-1 sem registro) e a data dela.
        /// </summary>
        public Tuple<int, DateTime?> SelecionaNumeroCargaProgramaPorBalancaTabelaSupervisao(int codigo, bool mantemConexao)
        {
            DataSet dados = Consulta("SELECT SBA_NUMERO_CARGA_PROGRAMA, SBA_DATA FROM TBSUPERVISAOBALANCA WHERE BAL_CODIGO = @BAL_CODIGO", new SqlParameter("@BAL_CODIGO", codigo));
            // The rows are read afterwards from the already filled DataSet, so they are still
            // available after FinalizaConexao.
            if (!mantemConexao)
                FinalizaConexao();
            // -1 marks a missing supervision row, unlike SelecionaNumeroCargaProgramaPorBalanca,
            // which returns 0 for a missing scale.
            if (dados.Tables[0].Rows.Count == 0)
                return Tuple.Create(-1, (DateTime?)null);
            DataRow linha = dados.Tables[0].Rows[0];
            return Tuple.Create(Convert.ToInt32(linha["SBA_NUMERO_CARGA_PROGRAMA"]), linha["SBA_DATA"] as DateTime?);
        }

        /// <summary>
        /// Passa ao AutoManager os dados de cada balança ativa: versão, números de carga da balança e do programa e estado da última comunicação.
        /// </summary>
        public void AtualizaDadosAutoManager()
        {
            // The message object is disposed when the using block ends, after every active scale's
            // line has been registered.
            using (AutoManagerMessageNegocio registro = new AutoManagerMessageNegocio(NumeroUnidadeNegocio))
            {
                // Each row becomes one semicolon-joined line, and DBNull fields turn into empty
                // text. The state is written by its enum name, or as its number when the value
                // isn't defined. For example, code 3, version V1 and loads 10 and 11 give
                // "DADOSBALANCA;3;V1;10;11;" followed by the state.
                foreach (DataRow b in Consulta("SELECT BAL_CODIGO, BAL_VERSAO, BAL_NUMEROCARGABALANCA, BAL_NUMEROCARGAPROGRAMA, BAL_ESTADO_ULTIMA_COM FROM TBBALANCA WHERE BAL_ATIVA <> 0 ORDER BY BAL_CODIGO").Tables[0].Rows)
                    registro.RegistraTexto(string.Join(";", "DADOSBALANCA", b[0], b[1], b[2], b[3], (EstadoBalancaControleEnum)Convert.ToInt32(b[4])));
            }
        }

        /// <summary>A balança que guarda dados de outra loja não está autorizada a comunicar com esta.</summary>
        public static bool VerificaSeBalancaEstaAutorizadaParaComunicar(bool conteudoDMP, InformacoesDMPTO informacoesDMP, short codLoja)
        {
            // Worked cases: with no DMP content the result is true, and with DMP content but no
            // info or store 0 it is also true. Store 5 data on store 5 gives true, while store 7
            // data on store 5 gives false.
            return !conteudoDMP || informacoesDMP == null || informacoesDMP.Loja == 0 || informacoesDMP.Loja == codLoja;
        }

        public override void AtualizaDados(DataSet dados)
        {
            // Only the first row is read, and an empty table throws here. ETL_CODIGO and the
            // keyboard, ad-message and text codes may be NULL and become null; every other integer
            // column must be non-NULL.
            DataRow linha = dados.Tables[0].Rows[0];
            Codigo = Convert.ToInt32(linha["BAL_CODIGO"]);
            Observacao = linha["BAL_OBSERVACAO"].ToString();
            EnderecoIP = linha["BAL_ENDERECOIP"].ToString();
            CodTipoBalanca = Convert.ToInt32(linha["TBA_CODIGO"]);
            CodEtiqueta = linha["ETL_CODIGO"] == DBNull.Value ? (int?)null : Convert.ToInt32(linha["ETL_CODIGO"]);
            NumeroCargaBalanca = Convert.ToInt32(linha["BAL_NUMEROCARGABALANCA"]);
            NumeroCargaPrograma = Convert.ToInt32(linha["BAL_NUMEROCARGAPROGRAMA"]);
            NumeroEtiquetaImpressa = Convert.ToInt32(linha["BAL_NUMERO_ETIQUETA_IMPRESSA"]);
            VersaoBalanca = linha["BAL_VERSAO"].ToString();
            DataUltimaComunicacaoGW = linha["BAL_DATAULTIMACOMUNICACAOGW"] as DateTime?;
            // Keeps the key used by ObtemParametros in step with the record just loaded.
            codigo = Codigo;
            Ativa = Convert.ToInt32(linha["BAL_ATIVA"]) != 0;
            CodDepartamento = Convert.ToInt32(linha["BAL_CODDEPARTAMENTO"]);
            EstadoUltimaCom = (EstadoBalancaControleEnum)Convert.ToInt32(linha["BAL_ESTADO_ULTIMA_COM"]);
            CodTeclado = linha["BAL_CODTECLADO"] == DBNull.Value ? (int?)null : Convert.ToInt32(linha["BAL_CODTECLADO"]);
            CodMsgPublicitaria = linha["BAL_CODMSGPUBLICITARIA"] == DBNull.Value ? (int?)null : Convert.ToInt32(linha["BAL_CODMSGPUBLICITARIA"]);
            CodTexto = linha["BAL_CODTEXTO"] == DBNull.Value ? (int?)null : Convert.ToInt32(linha["BAL_CODTEXTO"]);
            PossuiDadosDMP = Convert.ToInt32(linha["BAL_POSSUIDADOSDMP"]) != 0;
            CodParametro = Convert.ToInt32(linha["BAL_CODPARAMETRO"]);
            // A new InformacoesDMPTO is built on every load and replaces any instance set earlier.
            InformacoesDMP = new InformacoesDMPTO { Loja = Convert.ToInt32(linha["BAL_LOJADMP"]) };
        }

        /// <summary>
        /// Created on the first read of TipoBalanca and reused after that; the same holds for
        /// etiquetaLoja.
        /// </summary>
        private TipoBalancaNegocio tipoBalanca;

        private EtiquetaLojaNegocio etiquetaLoja;

        /// <summary>
        /// Com false a conexão aberta é usada em todas as consultas até FinalizaConexao.
        /// </summary>
        public bool TrabalharDesconectado { get; set; }

        public int Codigo { get; private set; }

        public string Observacao { get; private set; }

        public string EnderecoIP { get; private set; }

        public int CodTipoBalanca { get; private set; }

        public DateTime? DataUltimaComunicacaoGW { get; private set; }

        /// <summary>
        /// Usa a conexão desta balança, fechada com ela.
        /// </summary>
        public TipoBalancaNegocio TipoBalanca
        {
            get
            {
                // AbreConexao runs before the hand-over, so the nested object receives the
                // connection after it has been opened here.
                AbreConexao();
                if (tipoBalanca == null)
                    tipoBalanca = new TipoBalancaNegocio(NumeroUnidadeNegocio);
                // Reassigned on every read, so the nested object follows this object's current
                // connection even if it changed after the first read.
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
                // Same hand-over as TipoBalanca: the connection is reassigned on every read.
                etiquetaLoja.Conexao = Conexao;
                return etiquetaLoja;
            }
        }

        public bool Localiza(int codigo, SqlTransaction transacao = null)
        {
            // Delegates to the base column lookup on BAL_CODIGO.
            return Localiza("BAL_CODIGO", codigo);
        }

        /// <summary>Carrega a balança do registro e toma dele os dados DMP, para Salva.</summary>
        public void AtualizaDados(BalancaTO balanca)
        {
            // Codigo is parsed from the TO's text. The DMP values are set after the load, so they
            // replace whatever the load put into these two properties.
            Localiza(Convert.ToInt32(balanca.Codigo));
            PossuiDadosDMP = balanca.PossuiDadosDMP;
            InformacoesDMP = balanca.InformacoesDMP;
        }
    }
}
