/*
 * Rebuilds the list of scales for the current communication configuration (cfgComunicacao). For
 * each configured scale that exists and is active, it creates either a file-transfer or a network
 * BalancaPrix, plus a DadosRedeFast that points back to it. It then connects both objects' events
 * to this controller's handlers. balancasPrix and codigoBalancasPrix are cleared and filled
 * together, so their entries stay in step. The bool result tells whether any scale is ready.
 */
using System;
using System.Collections.Generic;
using Alnolor.Componentes;
using Alnolor.MGV6.Comuns.TOs;
using Alnolor.MGV6.Comunicacao.Balancas;
using Alnolor.MGV6.Comunicacao.RedeFast;
using Alnolor.MGV6.Comuns.Enums;
using Alnolor.MGV6.Negocio.Persistencia;

namespace Controle.Controller
{
    partial class LojaController
    {
        /// <summary>
        /// Monta balancasPrix com as balanças da comunicação em andamento, marca dataPreparacao e liga os
        /// eventos das balanças e dos pedidos da rede Fast aos tratadores desta classe.
        /// </summary>
        private bool PreparaBalancas()
        {
            // Set before the list is rebuilt, so it marks the start of this preparation.
            dataPreparacao = DateTime.Now;
            balancasPrix.Clear();
            codigoBalancasPrix.Clear();
            List<ConfComunicacaoBalancaNegocio> registros;
            using (ConfComunicacaoBalancaNegocio neg = new ConfComunicacaoBalancaNegocio(CodigoLojaInt))
                registros = neg.ConsultaConfComunicacaoBalanca(cfgComunicacao);
            foreach (ConfComunicacaoBalancaNegocio registro in registros)
            {
                BalancaTO dados;
                using (BalancaNegocio neg = new BalancaNegocio(CodigoLojaInt))
                    dados = neg.SelecionaPorCodigo(registro.CodigoBalanca, true);
                // A missing or inactive scale is reported as BalancaInativa under its
                // configuration code and left out of both lists.
                if (dados == null || !dados.Ativa)
                {
                    InformaEstadoBalanca(registro.CodigoBalanca, registro.Codigo, EstadoComunicacaoBalancaEnum.BalancaInativa);
                    continue;
                }
                DadosRedeFast dadosFast = new DadosRedeFast { Balanca = registro.CodigoBalanca, Loja = CodigoLojaInt, Departamento = dados.CodDepartamento };
                BalancaPrix balanca;
                // FTP scales exchange files instead of talking over the network; all others use
                // the network class with the scale's IP address and port.
                if (dados.MeioComunicacao == (int)MeioComunicacaoBalancaEnum.FTP)
                {
                    dadosFast.ComunicacaoViaArquivo = true;
                    // Each scale gets its own folder named by a three-digit code; scale 7 uses
                    // FTP/007 under the common data area.
                    dadosFast.PastaParaSalvarArquivosFTP = System.IO.Path.Combine(InfoProduto.AreaSalvacaoDadosComum(), "FTP", registro.CodigoBalanca.ToString("000"));
                    BalancaPrixTransferenciaArquivo balancaArquivo = new BalancaPrixTransferenciaArquivo { DadosFast = dadosFast };
                    // Only the file-transfer variant has this reception event, so it is connected
                    // here instead of in LigaEventos.
                    balancaArquivo.OnTrataRecepcaoBalancaTransferencia += LojaController_OnTrataRecepcaoBalancaTransferencia;
                    balanca = balancaArquivo;
                }
                else
                    balanca = new BalancaPrixRedeFast { DadosFast = dadosFast, EnderecoIP = dados.EnderecoIP, Porta = dados.Porta };
                // The back-reference lets handlers that receive the DadosRedeFast reach the scale
                // object.
                dadosFast.ObjetoBalanca = balanca;
                balanca.Codigo = registro.CodigoBalanca;
                balanca.CodigoConfiguracaoBalanca = Convert.ToInt32(registro.Codigo);
                balanca.CodigoTipoBalanca = dados.CodTipoBalanca;
                // The same communication configuration (cfgComunicacao.Codigo) is loaded again for
                // each scale, and each scale gets the object returned by its own query.
                using (ConfiguracaoComunicacaoNegocio neg = new ConfiguracaoComunicacaoNegocio(CodigoLojaInt))
                    balanca.ConfiguracaoComunicacao = neg.SelecionaPorCodigo(cfgComunicacao.Codigo);
                LigaEventos(balanca, dadosFast);
                balancasPrix.Add(balanca);
                codigoBalancasPrix.Add(balanca.Codigo);
            }
            // False when every record was missing or inactive, or when cfgComunicacao has no
            // scales.
            return balancasPrix.Count > 0;
        }

        private void LigaEventos(BalancaPrix balanca, DadosRedeFast dados)
        {
            // Subscriptions are added with +=, so each scale object must pass through here only
            // once, or each event would call its handler twice. Each subscription also makes the
            // scale hold a reference to this controller.
            balanca.OnComunicacaoUpdate += balanca_OnComunicacaoUpdate;
            balanca.OnSucessoTransmissao += balanca_OnSucessoTransmissao;
            balanca.OnFalhaComunicacao += balanca_OnFalhaComunicacao;
            balanca.OnBalancaCancelada += balanca_OnBalancaCancelada;
            balanca.OnVerificaComunicacaoCancelada += Balanca_OnVerificaComunicacaoCancelada;
            balanca.OnEstadoDetalhadoBalanca += balanca_OnEstadoDetalhadoBalanca;
            balanca.OnSobrecargaBalanca += LojaController_OnSobrecargaBalanca;
            balanca.OnEtiquetasBalanca += LojaController_OnEtiquetasBalanca;
            balanca.OnCapturaZeroBalanca += LojaController_OnCapturaZeroBalanca;
            balanca.OnTransacaoBalanca += LojaController_OnTransacaoBalanca;
            balanca.OnItemAcumuladoBalanca += LojaController_OnItemAcumuladoBalanca;
            balanca.onAutorizaComunicacao += balanca_onAutorizaComunicacao;
            balanca.onLimpaDadosDMP += balanca_onLimpaDadosDMP;
            // Requests that arrive from the scale over the Fast network are routed to the
            // DadosFast handlers, one per data type, plus the two export requests.
            dados.OnPedidoItens += DadosFast_OnPedidoItens;
            dados.OnPedidoMensagem += DadosFast_OnPedidoMensagem;
            dados.OnPedidoConfiguracao += DadosFast_OnPedidoConfiguracao;
            dados.OnPedidoTeclado += DadosFast_OnPedidoTeclado;
            dados.OnPedidoMidias += DadosFast_OnPedidoMidias;
            dados.OnPedidoImagem += DadosFast_OnPedidoImagem;
            dados.OnPedidoCamposExtra1 += DadosFast_OnPedidoCamposExtra1;
            dados.OnPedidoCamposExtra2 += DadosFast_OnPedidoCamposExtra2;
            dados.OnPedidoCamposExtra3 += DadosFast_OnPedidoCamposExtra3;
            dados.OnPedidoCamposExtra4 += DadosFast_OnPedidoCamposExtra4;
            dados.OnPedidoTaras += DadosFast_OnPedidoTaras;
            dados.OnPedidoFracionadores += DadosFast_OnPedidoFracionadores;
            dados.OnPedidoConservacoes += DadosFast_OnPedidoConservacoes;
            dados.OnPedidoFornecedores += DadosFast_OnPedidoFornecedores;
            dados.OnPedidoInformacoesNutricionais += DadosFast_OnPedidoInformacoesNutricionais;
            dados.OnPedidoInformacoesExtras += DadosFast_OnPedidoInformacoesExtras;
            dados.OnPedidoTextoGenerico += DadosFast_OnPedidoTextoGenerico;
            dados.onPedidoExportacao += DadosFast_onPedidoExportacao;
            dados.OnPedidoExportacaoNCarga += DadosFast_OnPedidoExportacaoNCarga;
        }
    }
}
