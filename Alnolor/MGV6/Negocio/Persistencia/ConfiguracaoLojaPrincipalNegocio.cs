using System;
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
            Entidade.TipoDeDados = (Texto(linha, "CLP_TIPOSDEDADOS") ?? "").Split(new[] { ';' }, StringSplitOptions.RemoveEmptyEntries)
                .Select(c => (AbstractTO)new TipoDadoTO { Codigo = c.Trim() }).ToList();
            ConfiguracaoBasicaDeContingenciaTO basica = Entidade.ConfiguracaoBasicaDeContingencia;
            basica.AtualizaPorIntervalo = Flag(linha, "CLP_ATUALIZAPORINTERVALO");
            basica.AtualizaAposCargaRemota = Flag(linha, "CLP_ATUALIZAAPOSCARGAREMOTA");
            basica.AtualizaAposImportacaoManualMt1 = Flag(linha, "CLP_ATUALIZAAPOSIMPORTACAOMT1");
            basica.IntevaloEstaFixo = Flag(linha, "CLP_INTERVALOFIXO");
            basica.IntervaloFixo = Inteiro(linha, "CLP_MINUTOS");
            basica.Horarios = Texto(linha, "CLP_HORARIOS");
            basica.Simultaneidade = Flag(linha, "CLP_SIMULTANEIDADE");
            basica.QuantidadeAtualizacaoSimultanea = Inteiro(linha, "CLP_QTDSIMULTANEA");
            basica.EnviarEmailFalha = Flag(linha, "CLP_ENVIAREMAILFALHA");
            basica.EnviarEmailSucesso = Flag(linha, "CLP_ENVIAREMAILSUCESSO");
            basica.CodiogDoEMail = linha["CLP_CODIGOEMAIL"] == DBNull.Value ? (int?)null : Inteiro(linha, "CLP_CODIGOEMAIL");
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
