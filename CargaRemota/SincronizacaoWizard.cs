/*
 * Copies the wizard configuration as a single string. CarregaDados, run from the base constructor,
 * exports it into base64String when Wizard is selected. Total is 1 when the string is non-empty
 * and 0 otherwise. Sincroniza passes the same string to ImportaWizardGlobal on MGVServiceLoja if
 * set, else on MGVServiceGlobal.
 */
using System.Collections.Generic;
using System.Linq;
using Alnolor.MGV6.Comuns.Enums;
using Alnolor.MGV6.Negocio.Persistencia;
using Alnolor.MGV6.Comuns.Interfaces;
using Alnolor.MGV6.WebService.Negocio.MGVService;
using Alnolor.MGV6.Comuns.TOs;

namespace CargaRemota
{
    public class SincronizacaoWizard : SincronizacaoDados
    {
        /// <summary>
        /// Holds the exported string unchanged; it is forwarded to the import without being parsed
        /// here.
        /// </summary>
        private string base64String = null;

        private SincronizacaoWizard() : base(null) { }

        public SincronizacaoWizard(ParametroDaSincronizacao parametro) : base(parametro) { Ordem = (int)OrdemDeSincronizacaoEnum.ImportaWizardGlobal; }

        public override bool Sincroniza()
        {
            var retorno = true;
            // A null or empty string, or an unselected Wizard type, skips the import and returns
            // true.
            if (base64String != null && base64String.Length > 0 && Parametro.VerificaTipo(TipoDadoEnum.Wizard))
            {
                IEnumerable<Alnolor.MGV6.Comuns.EntidadesImportacao.ERetornoImp> retornoImportacao = null;
                if (Parametro.MGVServiceLoja == null)
                    retornoImportacao = Parametro.MGVServiceGlobal.ImportaWizardGlobal(Parametro.NumeroDaImportacao, base64String);
                else
                    retornoImportacao = Parametro.MGVServiceLoja.ImportaWizardGlobal(Parametro.NumeroDaImportacao, base64String);

                // Any returned entry marks failure; Mensagem gets the joined messages.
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
            if (Parametro.VerificaTipo(TipoDadoEnum.Wizard))
            {
                Parametro.MGVServiceGlobal.ExportaConfiguracoesWizard(Parametro.PalavraChaveOrigem, Parametro.CodigoDaLojaDeOrigem, out base64String);
                Total = 0;
                if (base64String != null && base64String.Length > 0)
                    Total = 1;
            }
        }
    }
}
