/*
 * Copies the MGV configuration as a DataSet. CarregaDados, called from the base constructor,
 * exports it into ds when MGVTecnico is selected. Total is 1 when the first table has rows and 0
 * otherwise; it is not a row count. Sincroniza imports the same DataSet through MGVServiceLoja if
 * set, else through MGVServiceGlobal.
 */
using System.Collections.Generic;
using System.Data;
using System.Linq;
using Alnolor.MGV6.Comuns.Enums;
using Alnolor.MGV6.Negocio.Persistencia;
using Alnolor.MGV6.Comuns.Interfaces;

namespace CargaRemota
{
    public class SincronizacaoConfiguracaoMGV : SincronizacaoDados
    {
        /// <summary>
        /// Loaded during base construction; stays null if MGVTecnico is not selected.
        /// </summary>
        private DataSet ds = null;

        private SincronizacaoConfiguracaoMGV() : base(null) { }

        public SincronizacaoConfiguracaoMGV(ParametroDaSincronizacao parametro) : base(parametro) { Ordem = (int)OrdemDeSincronizacaoEnum.ImportaConfiguracaoMGV; }

        public override bool Sincroniza()
        {
            var retorno = true;
            // Only the first table is checked for rows. A DataSet whose first table is empty is
            // not sent and counts as success.
            if (ds != null && ds.Tables.Count > 0 && ds.Tables[0].Rows.Count > 0 && Parametro.VerificaTipo(TipoDadoEnum.MGVTecnico))
            {
                IEnumerable<Alnolor.MGV6.Comuns.EntidadesImportacao.ERetornoImp> retornoImportacao = null;
                if(Parametro.MGVServiceLoja == null)
                    retornoImportacao = Parametro.MGVServiceGlobal.ImportaConfiguracaoMGV(Parametro.NumeroDaImportacao, ds);
                else
                    retornoImportacao = Parametro.MGVServiceLoja.ImportaConfiguracaoMGV(Parametro.NumeroDaImportacao, ds);

                // Any result entry marks failure.
                if (retornoImportacao.Any())
                {
                    retorno = false;
                    Mensagem = ObtemErro(retornoImportacao);
                }
            }

            return retorno;
        }

        public override void CarregaDados()
        {
            if (Parametro.VerificaTipo(TipoDadoEnum.MGVTecnico))
            {
                Parametro.MGVServiceGlobal.ExportaConfiguracaoMGV(Parametro.PalavraChaveOrigem, Parametro.CodigoDaLojaDeOrigem, out ds);
                Total = 0;
                if (ds != null && ds.Tables.Count > 0 && ds.Tables[0].Rows.Count > 0)
                    Total = 1;
            }
        }
    }
}
