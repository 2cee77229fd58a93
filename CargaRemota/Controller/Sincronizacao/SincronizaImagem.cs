/*
 * Moves images from the origin store into an import. CarregaDados exports them through the global
 * service into _dadosDaImportacao and sets Total. Sincroniza later sends that same sequence to the
 * store service if one is set, or else to the global one. The image data type gates both methods,
 * and Sincroniza reads what CarregaDados filled, so it must run second.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Alnolor.MGV6.Comuns.Enums;
using Alnolor.MGV6.Comuns.TOs;
using Alnolor.MGV6.Comuns.Utils;

namespace CargaRemota.Controller.Sincronizacao
{
    public class SincronizaImagem : SincronizacaoDados
    {
        /// <summary>
        /// Stays null until CarregaDados runs. Sincroniza treats null and empty alike and reports
        /// success without calling any service.
        /// </summary>
        protected IEnumerable<ImagemTO> _dadosDaImportacao = null;

        private SincronizaImagem() : base(null) { }

        public SincronizaImagem(ParametroDaSincronizacao parametro)
            : base(parametro)
        {
            // With the value 185, images come before items (190) when the controller sorts the
            // steps by Ordem.
            this.Ordem = (int)OrdemDeSincronizacaoEnum.ImportaImagem;
        }

        public override bool Sincroniza()
        {
            bool retorno = true;

            if (this._dadosDaImportacao != null &&
                this._dadosDaImportacao.Any() &&
                Parametro.VerificaTipo(TipoDadoEnum.Imagem))
            {
                IEnumerable<Alnolor.MGV6.Comuns.EntidadesImportacao.ERetornoImp> mensagens = null;

                // The store service gets an array and the global one the sequence as it is; both
                // use the import number the controller set on Parametro.
                if (Parametro.MGVServiceLoja == null)
                    mensagens = Parametro.MGVServiceGlobal.ImportaImagem(Parametro.NumeroDaImportacao, _dadosDaImportacao);
                else
                    mensagens = Parametro.MGVServiceLoja.ImportaImagem(Parametro.NumeroDaImportacao, _dadosDaImportacao.ToArray());

                // Any returned message means failure, and ObtemErro turns the messages into
                // Mensagem. An empty sequence means the import went through.
                if (mensagens.Any())
                {
                    retorno = false;
                    this.Mensagem = ObtemErro(mensagens);
                }
            }

            return retorno;
        }

        /// <summary>
        /// Images are exported only when images are selected, the same gate as the send; otherwise
        /// Total keeps its current value.
        /// </summary>
        public override void CarregaDados()
        {
            if (Parametro.VerificaTipo(TipoDadoEnum.Imagem))
            {
                Parametro.MGVServiceGlobal.ExportaImagem(Parametro.PalavraChaveOrigem, Parametro.CodigoDaLojaDeOrigem, out _dadosDaImportacao);
                
                this.Total = 0;

                if (_dadosDaImportacao != null && _dadosDaImportacao.Any())
                    this.Total = _dadosDaImportacao.Count();

            }
        }
    }
}
