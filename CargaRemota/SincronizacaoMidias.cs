using System.Collections.Generic;
using Alnolor.MGV6.Comuns.EntidadesImportacao;
using Alnolor.MGV6.Comuns.TOs;
using System.Linq;
using Alnolor.MGV6.Comuns.Enums;
using System;
using Alnolor.MGV6.Comuns;

namespace CargaRemota
{
    /// <summary>
    /// Classe que realiza a sincronização das midias
    /// </summary>
    public class SincronizacaoMidias : SincronizacaoDados
    {
        #region Variáveis

        /// <summary>
        /// CarregaDados fills this one media at a time; only codes above 500 end up here.
        /// </summary>
        protected IEnumerable<MidiaTO> _dadosDaImportacao = null;

        #endregion Variáveis

        /// <summary>
        /// Construtor privado para obriga-la a criar o objeto através da definição do parametro detalhes da sincronização.
        /// </summary>
        private SincronizacaoMidias()
            : base(null)
        {
        }
        
        /// <summary>
        /// Construtor padrão
        /// </summary>
        /// <param name="parametro">Parametro</param>
        public SincronizacaoMidias(ParametroDaSincronizacao parametro)
            : base(parametro)
        {
            Ordem = (int)OrdemDeSincronizacaoEnum.ImportaMidia;
        }

        /// <summary>
        /// Comando para realiza sincronização dos dados
        /// </summary>
        /// <returns>Retorna TRUE se executou com sucesso, caso contrario FALSE</returns>
        public override bool Sincroniza()
        {
            Boolean sincronizacaoComSucesso = true;

            if (_dadosDaImportacao != null && _dadosDaImportacao.Any() && Parametro.VerificaTipo(TipoDadoEnum.Midia))
            {
                // Each media item is imported by a separate call, so one failure does not stop the
                // rest.
                foreach (MidiaTO midia in _dadosDaImportacao)
                {
                    IEnumerable<ERetornoImp> retorno = null;
                    
                    if (Parametro.MGVServiceLoja == null)
                        retorno = Parametro.MGVServiceGlobal.ImportaMidia(Parametro.NumeroDaImportacao, midia);
                    else
                        retorno = Parametro.MGVServiceLoja.ImportaMidia(Parametro.NumeroDaImportacao, midia);
                    
                    // Mensagem is overwritten on each failing item, so only the last failure's
                    // errors remain, while the overall result stays false.
                    if (retorno.Any())
                    {
                        sincronizacaoComSucesso = false;
                        Mensagem = ObtemErro(retorno);
                    }
                }
            }

            return sincronizacaoComSucesso;
        }

         /// <summary>
        /// Comando para realizar carregamento dos dados
        /// </summary>
        public override void CarregaDados()
        {
            if (Parametro.VerificaTipo(TipoDadoEnum.Midia))
            {
                IEnumerable<int> listaDeMidia;
                
                // Coleta da lista de midia na central
                Parametro.MGVServiceGlobal.ExportaMidias(Parametro.PalavraChaveOrigem, Parametro.CodigoDaLojaDeOrigem, out listaDeMidia);
                
                // Processa a exportação da midias
                var midias = new List<MidiaTO>();

                // Valida até a Midia 500, esta é exportada através da Exportação Total
                var midiasValidas = listaDeMidia.Where(p => p > 500);

                // One export call per code above 500; a list of N such codes means N calls to the
                // central service.
                foreach (int codMidia in midiasValidas)
                {
                    MidiaTO midiaDetalhe;
                    ERetornoExp retornoMidia = Parametro.MGVServiceGlobal.ExportaMidia(Parametro.PalavraChaveOrigem, Parametro.CodigoDaLojaDeOrigem, codMidia, out midiaDetalhe);

                    // A null return, or one with an empty Msg, counts as success. Otherwise the
                    // item is left out and its error replaces Mensagem, so only the last export
                    // error is kept.
                    if (retornoMidia == null || String.IsNullOrEmpty(retornoMidia.Msg))
                        midias.Add(midiaDetalhe);
                    else
                        Mensagem = ObtemErro(new[] { retornoMidia });
                }

                // Always a list here, possibly empty, and it replaces any earlier load.
                _dadosDaImportacao = midias;

                // The count covers only the media that exported without error, not every listed
                // code.
                Total = 0;
                if (_dadosDaImportacao != null && _dadosDaImportacao.Any())
                    Total = _dadosDaImportacao.Count();
            }
        }
    }
}
