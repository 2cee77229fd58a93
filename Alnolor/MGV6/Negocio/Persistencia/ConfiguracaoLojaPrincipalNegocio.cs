using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.Linq;
using Alnolor.MGV6.Comuns.TOs;
using Alnolor.MGV6.Negocio.TOs;

namespace Alnolor.MGV6.Negocio.Persistencia
{
    /// <summary>
    /// Configuração da replicação via loja principal (tabela TBCONFIGURACAOLOJAPRINCIPAL, registro 1): gatilhos,
    /// agenda, simultaneidade, e-mails e tipos de dados (códigos de TipoDadoEnum separados por ';'). A loja principal
    /// é a marcada com P no arquivo de lojas. Sem registro, a replicação fica desligada.
    /// </summary>
    public class ConfiguracaoLojaPrincipalNegocio : AbstractNegocio
    {
        public ConfiguracaoLojaPrincipalNegocio(int codigoLoja) : base(codigoLoja)
        {
        }

        public ConfiguracaoLojaPrincipalTO Entidade { get; private set; }

        public void CarregaConfiguracaoAtual()
        {
            Entidade = new ConfiguracaoLojaPrincipalTO { ConfiguracaoBasicaDeContingencia = new ConfiguracaoBasicaDeContingenciaTO() };
            LojaTO principal = LojaNegocio.RetornaListaLojas().FirstOrDefault(l => l.EstaMarcadaComoPrincipal == true);
            if (principal != null)
                Entidade.CodigoDaLojaPrincipal = principal.CodigoInt;
            DataRow linha = ConsultaLinha("SELECT * FROM TBCONFIGURACAOLOJAPRINCIPAL WHERE CLP_CODIGO = 1");
            FinalizaConexao();
            if (linha == null)
                return;
            Entidade.HabilitaReplicacaoViaLojaPrincipal = Flag(linha, "CLP_HABILITAREPLICACAO");
            Entidade.TipoDeDados = TiposDeDados(linha, "CLP");
            Entidade.ConfiguracaoBasicaDeContingencia = ConfiguracaoBasica(linha, "CLP");
        }

        /// <summary>Os tipos de dados (coluna prefixo_TIPOSDEDADOS: códigos de TipoDadoEnum separados por ';').</summary>
        internal static List<AbstractTO> TiposDeDados(DataRow linha, string prefixo)
        {
            return (Texto(linha, prefixo + "_TIPOSDEDADOS") ?? "").Split(new[] { ';' }, StringSplitOptions.RemoveEmptyEntries)
                .Select(c => (AbstractTO)new TipoDadoTO { Codigo = c.Trim() }).ToList();
        }

        /// <summary>Gatilhos, agenda, simultaneidade e e-mails, das colunas com o prefixo dado (CLP aqui, CCR na contingência de rede).</summary>
        internal static ConfiguracaoBasicaDeContingenciaTO ConfiguracaoBasica(DataRow linha, string prefixo)
        {
            return new ConfiguracaoBasicaDeContingenciaTO
            {
                AtualizaPorIntervalo = Flag(linha, prefixo + "_ATUALIZAPORINTERVALO"),
                AtualizaAposCargaRemota = Flag(linha, prefixo + "_ATUALIZAAPOSCARGAREMOTA"),
                AtualizaAposImportacaoManualMt1 = Flag(linha, prefixo + "_ATUALIZAAPOSIMPORTACAOMT1"),
                IntevaloEstaFixo = Flag(linha, prefixo + "_INTERVALOFIXO"),
                IntervaloFixo = Inteiro(linha, prefixo + "_MINUTOS"),
                Horarios = Texto(linha, prefixo + "_HORARIOS"),
                Simultaneidade = Flag(linha, prefixo + "_SIMULTANEIDADE"),
                QuantidadeAtualizacaoSimultanea = Inteiro(linha, prefixo + "_QTDSIMULTANEA"),
                EnviarEmailFalha = Flag(linha, prefixo + "_ENVIAREMAILFALHA"),
                EnviarEmailSucesso = Flag(linha, prefixo + "_ENVIAREMAILSUCESSO"),
                CodiogDoEMail = linha[prefixo + "_CODIGOEMAIL"] == DBNull.Value ? (int?)null : Inteiro(linha, prefixo + "_CODIGOEMAIL")
            };
        }

        public override void LimpaCampos()
        {
        }

        public override void AtualizaDados(DataSet dados)
        {
        }

        protected override SqlParameter[] ObtemParametros()
        {
            return new SqlParameter[0];
        }
    }
}
