/*
 * Holds the state of one TCP connection: the DadosLojaEBalanca data, the send and receive PTOL
 * handlers, the TCP server, the MessageController, the remote IP and an inactivity stopwatch.
 * Encerra shuts these down in order. It first stops the controller's queue and replaces it with an
 * empty one, then stops both handlers, and finally ends the controller's sender thread.
 */
using System.Diagnostics;
using Alnolor.Componentes;
using Alnolor.MGV6.Negocio.GerenciadorWeb.ProtocoloTCP;
using Alnolor.MGV6.Negocio.GerenciadorWeb;
using Alnolor.MGV6.Comuns;
using Alnolor.MGV6.Negocio.Dados;

namespace GerenciadorWeb.Controller
{
    class ConexoesTCP
    {
        public DadosLojaEBalanca DadosLoja;

        public PTOL ProtocoloEnvio { get; set; }
        public PTOL ProtocoloRecebimento { get; set; }
        public TCPServerAlnolor TcpServer { get; set; }
        public bool Ativo { get; set; }

        public MessageController MsgController { get; set; }

        public string IpRemetente { get; set; }

        public Stopwatch TempoInatividade { get; set; }


        public void Encerra()
        {
            if (MsgController != null)
                MsgController.NotificaEncerramento();
            // Each handler is stopped inside its own empty catch. A failure while stopping the
            // send side still lets the receive side and the controller shut down.
            try
            {
                if (ProtocoloEnvio != null)
                    ProtocoloEnvio.PararTratamento(MgvIni.GW_UtilizaAbortParaFinalizarThreads, MgvIni.GW_UtilizaJoinParaFinalizarThreads);
            }
            catch { }

            try
            {
                if (ProtocoloRecebimento != null)
                    ProtocoloRecebimento.PararTratamento(MgvIni.GW_UtilizaAbortParaFinalizarThreads, MgvIni.GW_UtilizaJoinParaFinalizarThreads);
            }
            catch { }

            if (MsgController != null)
                MsgController.Encerra(MgvIni.GW_UtilizaAbortParaFinalizarThreads, MgvIni.GW_UtilizaJoinParaFinalizarThreads);
        }

    }
}
