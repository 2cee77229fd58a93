/*
 * Requests a synchronization on every check: Verifica calls Agenda unconditionally, so how often
 * requests are made depends only on Time.
 */
using Alnolor.MGV6.Comuns;
using Alnolor.MGV6.Comuns.TOs;

namespace CargaRemota
{
    public class AgendamentoDoPedidoFixo : AgendaPedidoDeSincronizacao
    {
        public AgendamentoDoPedidoFixo(ConfiguracaoBasicaDeContingenciaTO configuracaoBasicaDeContingencia, TipoDeSincronizacaoEnum tipoDeSincronizacaoEnum)
            : base(configuracaoBasicaDeContingencia, tipoDeSincronizacaoEnum)
        {
            // E.g. IntervaloFixo 5 gives 5 × 1000 × 60 = 300000 ms.
            Time = ConfiguracaoBasicaDeContingencia.IntervaloFixo * 1000 * 60; //A quantidade de minutos convertidos em milisegundos;
        }

        public override void Verifica()
        {
            Agenda();
        }        
    }
}
