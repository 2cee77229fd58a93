/*
 * Builds and parses PTOL frames. GeraMensagem wraps a payload with STX, OpCode, a five-digit
 * length, the XOR checksum and ETX. TrataDados appends each chunk to a buffer under a lock and
 * calls ExtraiQuadro until more bytes are needed. One chunk may therefore yield several frames,
 * and one frame may span chunks. A bad header drops one byte; a bad ETX or checksum drops the
 * whole frame; a good frame raises OnMensagemPTOLValida with its payload. Every event is raised on
 * the caller's thread while the lock is held.
 */
using System;
using System.Collections.Generic;
using System.Text;

namespace Alnolor.MGV6.Negocio.GerenciadorWeb
{
    /// <summary>
    /// Quadro das mensagens entre as balanças e o Gerenciador Web:
    /// STX (0x02), opcode (NumBytesOpCode dígitos ASCII), tamanho dos dados (5 dígitos ASCII), dados,
    /// checksum (XOR de opcode, tamanho e dados, em 2 dígitos hexadecimais) e ETX (0x03).
    /// TrataDados junta os pedaços recebidos e avisa cada quadro completo por OnMensagemPTOLValida.
    /// </summary>
    public class PTOL : Protocolo, IDisposable
    {
        private const byte STX = 0x02;
        private const byte ETX = 0x03;
        private const int TamanhoCampoTamanho = 5;
        /// <summary>
        /// Holds the bytes not yet consumed, and is also the lock object for TrataDados and
        /// PararTratamento.
        /// </summary>
        private readonly List<byte> recebidos = new List<byte>();

        public string Chave { get; set; }

        public bool ComCriptografia { get; set; }

        /// <summary>
        /// ExtraiQuadro reads this many opcode digits; GeraMensagem instead writes OpCode as it
        /// stands, so OpCode's length must equal this value for the peer to parse.
        /// </summary>
        public int NumBytesOpCode { get; set; } = 2;

        public bool PossuiDadosBinarios { get; set; }

        public bool FinalizaThreadQuandoFilaZerar { get; set; }

        public int HandleRemetente { get; set; }

        /// <summary>
        /// Written verbatim into each outgoing frame, with no padding.
        /// </summary>
        public string OpCode { get; set; }

        public event EventHandler<DadosProntosPTOLEventArgs> OnMensagemPTOLValida;

        public event EventHandler<ErroCheckSumEventArgs> OnErroCheckSum;

        public event EventHandler<EventArgs> OnErroTratamentoProtocolo;

        public int GeraMensagem(byte[] dados, out byte[] pacote)
        {
            // The length is formatted as "00000", so a 12-byte payload gives "00012".
            byte[] cabecalho = Encoding.ASCII.GetBytes(OpCode + dados.Length.ToString(new string('0', TamanhoCampoTamanho)));
            // The four extra bytes are STX, the two checksum characters and ETX.
            pacote = new byte[dados.Length + cabecalho.Length + 4];
            pacote[0] = STX;
            Array.Copy(cabecalho, 0, pacote, 1, cabecalho.Length);
            Array.Copy(dados, 0, pacote, 1 + cabecalho.Length, dados.Length);
            // The XOR skips STX and covers the header and payload; bytes 0x41 and 0x43 give 0x02,
            // written "02".
            byte[] checksum = Encoding.ASCII.GetBytes(Checksum(pacote, 1, cabecalho.Length + dados.Length).ToString("X2"));
            // The checksum characters sit just before ETX, at Length-3 and Length-2.
            Array.Copy(checksum, 0, pacote, pacote.Length - 3, 2);
            pacote[pacote.Length - 1] = ETX;
            return pacote.Length;
        }

        public void TrataDados(byte[] dados, string remetente)
        {
            lock (recebidos)
            {
                // The buffer is not kept per sender, so bytes from different senders passed to one
                // instance are joined.
                Remetente = remetente;
                recebidos.AddRange(dados);
                // Stops when ExtraiQuadro reports that it needs more bytes or that it found no
                // STX.
                while (ExtraiQuadro(remetente))
                {
                }
            }
        }

        /// <summary>Trata o primeiro quadro completo do buffer; falso quando falta chegar o resto.</summary>
        private bool ExtraiQuadro(string remetente)
        {
            // Bytes before the first STX are dropped; if there is no STX at all, the buffer is
            // emptied.
            int inicio = recebidos.IndexOf(STX);
            if (inicio < 0)
            {
                recebidos.Clear();
                return false;
            }
            recebidos.RemoveRange(0, inicio);
            // With NumBytesOpCode 2 the header is 8 bytes: STX, 2 opcode digits and 5 length
            // digits.
            int cabecalho = 1 + NumBytesOpCode + TamanhoCampoTamanho;
            if (recebidos.Count < cabecalho)
                return false;
            int opcode, tamanho;
            // A non-numeric opcode or length drops only the STX, so the search resumes at the next
            // STX inside the bad bytes.
            if (!int.TryParse(Texto(1, NumBytesOpCode), out opcode) || !int.TryParse(Texto(1 + NumBytesOpCode, TamanhoCampoTamanho), out tamanho))
            {
                recebidos.RemoveAt(0);
                OnErroTratamentoProtocolo?.Invoke(this, EventArgs.Empty);
                return true;
            }
            // Header plus payload, two checksum characters and ETX; a header of 8 with length 5
            // gives 16.
            int total = cabecalho + tamanho + 3;
            if (recebidos.Count < total)
                return false;
            byte[] quadro = recebidos.GetRange(0, total).ToArray();
            // The frame leaves the buffer before it is checked, so a bad frame is never tried
            // again.
            recebidos.RemoveRange(0, total);
            // The recomputed sum is compared as uppercase hex, so a sender using lowercase digits
            // fails this test.
            if (quadro[total - 1] != ETX || Texto(quadro, total - 3, 2) != Checksum(quadro, 1, cabecalho - 1 + tamanho).ToString("X2"))
            {
                OnErroCheckSum?.Invoke(this, new ErroCheckSumEventArgs());
                return true;
            }
            byte[] pronto = new byte[tamanho];
            Array.Copy(quadro, cabecalho, pronto, 0, tamanho);
            // Raised inside the lock, so a slow handler delays other threads feeding this
            // instance.
            OnMensagemPTOLValida?.Invoke(this, new DadosProntosPTOLEventArgs
            {
                DadoOriginal = quadro,
                DadoPronto = pronto,
                EnderecoRemetente = remetente,
                HandleRemetente = HandleRemetente,
                Opcode = opcode,
                QtdBytes = tamanho
            });
            return true;
        }

        private string Texto(int inicio, int tamanho)
        {
            // Offsets are relative to the buffer's start, which after the RemoveRange above is the
            // STX.
            return Texto(recebidos.GetRange(inicio, tamanho).ToArray(), 0, tamanho);
        }

        private static string Texto(byte[] bytes, int inicio, int tamanho)
        {
            return Encoding.ASCII.GetString(bytes, inicio, tamanho);
        }

        private static byte Checksum(byte[] bytes, int inicio, int tamanho)
        {
            // The XOR does not depend on byte order; an empty range gives 0.
            byte soma = 0;
            for (int i = inicio; i < inicio + tamanho; i++)
                soma ^= bytes[i];
            return soma;
        }

        /// <summary>Descarta o que estava incompleto; não há thread própria para abortar ou aguardar.</summary>
        public void PararTratamento(bool abort, bool join)
        {
            lock (recebidos)
                recebidos.Clear();
        }

        public void Dispose()
        {
            // Only the buffer is cleared; event subscriptions stay in place.
            PararTratamento(false, false);
        }
    }
}
