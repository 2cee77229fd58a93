/*
 * An advertising message with a code and a date. Its list of lines stays null until assigned.
 */
using System;
using System.Collections.Generic;

namespace Alnolor.MGV6.Comuns.TOs
{
    public class MensagemPublicitariaTO
    {
        public int Codigo { get; set; }

        public DateTime Data { get; set; }

        public List<MensagemLinhaTO> ListaMensagemLinha { get; set; }
    }
}
