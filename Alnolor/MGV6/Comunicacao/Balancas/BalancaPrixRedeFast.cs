/*
 * Talks to a network scale over one TCP connection. It sends ESTADO and hands each reply line to
 * TrataRelatorio until FIM or the end of the stream. Then, if any data types are configured and
 * the scale is authorized, it requests the data, sends the load and reads the confirmation.
 * Progress reads 10 after the status, climbs to 70 while data is requested, and 90 once the load
 * is sent.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Sockets;
using System.Text;
using Alnolor.MGV6.Comuns.Enums;
using Alnolor.MGV6.Comunicacao.Handlers;
using Alnolor.MGV6.Comunicacao.RedeFast;

namespace Alnolor.MGV6.Comunicacao.Balancas
{
    /// <summary>
    /// Balança na rede TCP/IP (EnderecoIP:Porta). Protocolo em linhas de texto UTF-8: "ESTADO", a que a balança
    /// responde com o estado e os relatórios (BalancaPrix.TrataRelatorio) e "FIM"; depois, havendo dados pedidos e estando
    /// a balança autorizada, "CARGA|balança", os dados (DadosRedeFast.Linhas) e "FIM", a que a balança responde "OK|número da carga".
    /// </summary>
    public class BalancaPrixRedeFast : BalancaPrix
    {
        /// <summary>
        /// Must be set before a run; it receives the load number and requests, and produces the
        /// load lines.
        /// </summary>
        public DadosRedeFast DadosFast { get; set; }

        protected override int Transmite(AtualizacaoComunicacao atualizacao)
        {
            using (TcpClient cliente = new TcpClient())
            {
                // Applies to both reads and writes; a timeout surfaces as an IOException wrapping
                // a SocketException, which Executa classifies as ProblemaComunicacaoPrix.
                cliente.ReceiveTimeout = cliente.SendTimeout = CONSTANTES.TIMEOUT_COMUNICACAO > 0 ? CONSTANTES.TIMEOUT_COMUNICACAO : 30000;
                cliente.Connect(EnderecoIP, Porta);
                NetworkStream fluxo = cliente.GetStream();
                StreamReader leitor = new StreamReader(fluxo, Encoding.UTF8);
                int bytes = Envia(fluxo, new List<string> { "ESTADO" });
                string linha;
                // A closed connection ends the loop the same way FIM does.
                while ((linha = leitor.ReadLine()) != null && linha != "FIM")
                    TrataRelatorio(linha);
                if (InformacoesBalanca != null)
                    DadosFast.NCargaBalanca = InformacoesBalanca.NumeroCargaBalanca;
                InformaAndamento(atualizacao, 10);
                // With no data types configured, the run only reads status and returns the bytes
                // of "ESTADO\n", which is 7.
                if (ConfiguracaoComunicacao.ListaOpcoesComunicacao.Count == 0)
                    return bytes;
                // Permission is asked only when the scale reported its state; without an ESTADO
                // line the load is sent without asking.
                if (InformacoesBalanca != null && !AutorizadaParaComunicar())
                    throw new IOException("Balança " + Codigo + " não autorizada: guarda dados DMP de outra loja");
                bytes += EnviaCarga(atualizacao, fluxo);
                string resposta = leitor.ReadLine() ?? string.Empty;
                // Anything but "OK|n" fails the run, including a closed connection, which reads as
                // empty; "OK|58" stores 58 as the new load number.
                if (!resposta.StartsWith("OK|"))
                    throw new IOException("Balança " + Codigo + " recusou a carga: " + resposta);
                DadosFast.NCargaBalanca = Convert.ToInt32(resposta.Substring(3));
                InformaDadosDMPLimpos();
                return bytes;
            }
        }

        private static int Envia(NetworkStream fluxo, List<string> linhas)
        {
            // Lines are joined with '\n' plus a trailing newline; the returned UTF-8 byte count
            // can exceed the character count for accented text.
            byte[] dados = Encoding.UTF8.GetBytes(string.Join("\n", linhas) + "\n");
            fluxo.Write(dados, 0, dados.Length);
            return dados.Length;
        }

        private int EnviaCarga(AtualizacaoComunicacao atualizacao, NetworkStream fluxo)
        {
            List<KeyValuePair<TipoDadoEnum, OpcoesComunicacaoEnum>> opcoes = ConfiguracaoComunicacao.ListaOpcoesComunicacao.ToList();
            for (int i = 0; i < opcoes.Count; i++)
            {
                // NaoTransmite entries request nothing but still count toward progress.
                if (opcoes[i].Value != OpcoesComunicacaoEnum.NaoTransmite)
                    DadosFast.Pede(opcoes[i].Key, new PedidoMessage { Balanca = Codigo, OpcaoComunicacao = opcoes[i].Value, ObjBalanca = this });
                // With 3 options this reports 30, 50 and 70: 10 plus 60*(i+1)/3 in integer
                // division. The list is never empty here, because an empty one returned earlier.
                InformaAndamento(atualizacao, 10 + 60 * (i + 1) / opcoes.Count);
            }
            List<string> linhas = new List<string> { "CARGA|" + Codigo };
            linhas.AddRange(DadosFast.Linhas());
            linhas.Add("FIM");
            int bytes = Envia(fluxo, linhas);
            InformaAndamento(atualizacao, 90);
            return bytes;
        }
    }
}
