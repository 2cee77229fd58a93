using Alnolor.MGV6.Comuns;
using Alnolor.MGV6.Comuns.TOs;
using Alnolor.MGV6.Negocio.Persistencia;
using Alnolor.MGV6.Comuns.Utils;
using System;

namespace CargaRemota
{
    public class AgendamentoDePedidoVariavel : AgendaPedidoDeSincronizacao
    {
        public AgendamentoDePedidoVariavel(ConfiguracaoBasicaDeContingenciaTO configuracaoBasicaDeContingencia, TipoDeSincronizacaoEnum tipoDeSincronizacaoEnum)
            : base(configuracaoBasicaDeContingencia, tipoDeSincronizacaoEnum)
        {
            // The check runs every minute (1 × 60 × 1000 = 60000 ms), so each configured
            // hour:minute has a chance to match once.
            Time = 1 * 60 * 1000; //verifica se é necessario agendar pedido de sincronia a cada 1 min
        }


        public override void Verifica()
        {
            var horaBase = DateTime.Now;
            var intervalos = ConfiguracaoBasicaDeContingencia.ObtemInvervalos();

            // Null entries are skipped. Only hour and minute are compared; the date and seconds of
            // each interval are ignored.
            foreach (DateTime? intervalo in intervalos) //verifica se a hora exata do dia bate co a horario de intervalo em que deve ser realizada uma pesquisa de sincronia
            {
                // For example, an interval of 14:30 matches any check made during 14:30, and a
                // request is filed for that minute.
                if (intervalo.HasValue && intervalo.Value.Hour == horaBase.Hour && intervalo.Value.Minute == horaBase.Minute)
                {
                    Agenda();
                }
            }
        }
    }
}
