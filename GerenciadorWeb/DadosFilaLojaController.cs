/*
 * Bundles a store-and-scale record with its protocol data; no behavior.
 */
using Alnolor.MGV6.Comuns.TOs;
using Alnolor.MGV6.Negocio.GerenciadorWeb;

namespace GerenciadorWeb
{
    class DadosFilaLojaController
    {
        public DadosLojaEBalanca dadosLojaBalanca { get; set; }
        public DadosProtocoloTO dadosTcp { get; set; }
    }
}
