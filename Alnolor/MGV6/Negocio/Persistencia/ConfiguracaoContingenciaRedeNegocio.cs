using System;
using System.Data;
using System.Data.SqlClient;
using System.Linq;
using Alnolor.MGV6.Comuns.TOs;
using Alnolor.MGV6.Negocio.TOs;

namespace Alnolor.MGV6.Negocio.Persistencia
{
    /// <summary>
    /// Configuração da contingência de rede (tabela TBCONFIGURACAOCONTINGENCIAREDE, registro 1): a central envia às
    /// lojas, pelo serviço web de cada uma, os tipos de dados escolhidos (códigos de TipoDadoEnum separados por ';'),
    /// com gatilhos, agenda, simultaneidade e e-mails. Sem registro, fica desligada.
    /// </summary>
    public class ConfiguracaoContingenciaRedeNegocio : AbstractNegocio
    {
        public ConfiguracaoContingenciaRedeNegocio(int codigoLoja) : base(codigoLoja)
        {
        }

        public ConfiguracaoContingenciaRedeTO Entidade { get; private set; }

        public void CarregaConfiguracaoAtual()
        {
            Entidade = new ConfiguracaoContingenciaRedeTO { ConfiguracaoBasicaDeContingencia = new ConfiguracaoBasicaDeContingenciaTO() };
            DataRow linha = ConsultaLinha("SELECT * FROM TBCONFIGURACAOCONTINGENCIAREDE WHERE CCR_CODIGO = 1");
            if (linha == null)
                return;
            Entidade.HabilitaConfiguracaoDeContingenciaDeRede = Flag(linha, "CCR_HABILITA");
            Entidade.TipoDeDados = (Texto(linha, "CCR_TIPOSDEDADOS") ?? "").Split(new[] { ';' }, StringSplitOptions.RemoveEmptyEntries)
                .Select(c => (AbstractTO)new TipoDadoTO { Codigo = c.Trim() }).ToList();
            ConfiguracaoBasicaDeContingenciaTO basica = Entidade.ConfiguracaoBasicaDeContingencia;
            basica.AtualizaPorIntervalo = Flag(linha, "CCR_ATUALIZAPORINTERVALO");
            basica.AtualizaAposCargaRemota = Flag(linha, "CCR_ATUALIZAAPOSCARGAREMOTA");
            basica.AtualizaAposImportacaoManualMt1 = Flag(linha, "CCR_ATUALIZAAPOSIMPORTACAOMT1");
            basica.IntevaloEstaFixo = Flag(linha, "CCR_INTERVALOFIXO");
            basica.IntervaloFixo = Inteiro(linha, "CCR_MINUTOS");
            basica.Horarios = Texto(linha, "CCR_HORARIOS");
            basica.Simultaneidade = Flag(linha, "CCR_SIMULTANEIDADE");
            basica.QuantidadeAtualizacaoSimultanea = Inteiro(linha, "CCR_QTDSIMULTANEA");
            basica.EnviarEmailFalha = Flag(linha, "CCR_ENVIAREMAILFALHA");
            basica.EnviarEmailSucesso = Flag(linha, "CCR_ENVIAREMAILSUCESSO");
            basica.CodiogDoEMail = linha["CCR_CODIGOEMAIL"] == DBNull.Value ? (int?)null : Inteiro(linha, "CCR_CODIGOEMAIL");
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
