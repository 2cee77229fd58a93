// Stands in for a scale (balança) as a client of the Gerenciador Web (006): it sends one request with the PTOL
// framing and the CriptografiaMGV6 cipher of our own code and returns the answer.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Sockets;
using System.Runtime.InteropServices;
using System.Text;
using System.Threading;
using Alnolor.Componentes;
using Alnolor.MGV6.Comuns.Criptografia;
using Alnolor.MGV6.Negocio.GerenciadorWeb;
using Alnolor.MGV6.Negocio.GerenciadorWeb.Estrutura;
using Msc1302;

namespace Balanca
{
    public static class ClienteGerenciadorWeb
    {
        private const int SolicitaStatus = 58;
        private static readonly int[] RespostasCifradas = { 51, 52, 53, 55, 56, 57 };

        /// <summary>
        /// Envia o pedido e devolve "opcode:resposta" (decifrada), ou "sem resposta" quando nada chega no tempo.
        /// Pedidos: carga BB NNNN | transacao BB OPERADOR ITEM DESCRICAO PESO_G PRECO_C SEQ [outro] | pesagem ... LOTE |
        /// login OPERADOR SENHA BB | logoff BB | estado login|logoff OPERADOR BB | teste MODELO BBBB | comanda BB |
        /// fecha BB NUMERO | cancela BB NUMERO | iot JSON SEQ
        /// </summary>
        public static string Envia(string servidor, int porta, string[] pedido, int esperaMs = 10000)
        {
            using (TcpClient cliente = new TcpClient(servidor, porta))
                return Envia(cliente, pedido, esperaMs);
        }

        /// <summary>Envia o pedido pela conexão já aberta da balança (que segue aberta).</summary>
        public static string Envia(TcpClient cliente, string[] pedido, int esperaMs = 10000)
        {
            int opcode;
            string dados = MontaPedido(pedido, out opcode);
            string servidor = ((System.Net.IPEndPoint)cliente.Client.RemoteEndPoint).Address.ToString();
            using (PTOL protocolo = new PTOL { OpCode = opcode.ToString("00") })
            {
                List<DadosProntosPTOLEventArgs> respostas = new List<DadosProntosPTOLEventArgs>();
                protocolo.OnMensagemPTOLValida += (s, e) => { lock (respostas) respostas.Add(e); };
                byte[] pacote;
                int tamanho = protocolo.GeraMensagem(Metodos.ConvertStringToByteList(dados), out pacote);
                NetworkStream fluxo = cliente.GetStream();
                fluxo.Write(pacote, 0, tamanho);
                cliente.ReceiveTimeout = 500;
                byte[] buffer = new byte[4096];
                DateTime limite = DateTime.Now.AddMilliseconds(esperaMs);
                while (DateTime.Now < limite)
                {
                    lock (respostas)
                    {
                        DadosProntosPTOLEventArgs resposta = respostas.FirstOrDefault(r => r.Opcode != SolicitaStatus);
                        if (resposta != null)
                        {
                            string texto = Metodos.ConvertByteListToString(resposta.DadoPronto.ToArray());
                            return resposta.Opcode + ":" + (RespostasCifradas.Contains(resposta.Opcode) ? CriptografiaMGV6.RetiraCriptografiaOperador(texto) : texto);
                        }
                    }
                    try
                    {
                        int lidos = fluxo.Read(buffer, 0, buffer.Length);
                        if (lidos == 0)
                            break;
                        protocolo.TrataDados(buffer.Take(lidos).ToArray(), servidor);
                    }
                    catch (System.IO.IOException)
                    {
                        Thread.Sleep(10);
                    }
                }
                return "sem resposta";
            }
        }

        private static string MontaPedido(string[] p, out int opcode)
        {
            switch (p[0])
            {
                case "carga":
                    opcode = 10;
                    return p[1] + p[2];
                case "transacao":
                    opcode = p.Length > 8 ? 12 : 11;
                    return CriptografiaMGV6.ColocaCriptografiaOperador(Texto(Transacao(p)));
                case "pesagem":
                    opcode = 13;
                    return CriptografiaMGV6.ColocaCriptografiaOperador(Texto(new EstruturasGW.InfoPesagemBalancaVersao201501
                    {
                        InfoPesagemBalancaComLote = new EstruturasGW.InfoPesagemBalancaComLote
                        {
                            InfoPesagemBalanca = new EstruturasGW.InfoPesagemBalanca { InfoTransacao = Transacao(p) },
                            Lote = Campo(p[8], 10)
                        }
                    }));
                case "login":
                    opcode = 14;
                    return CriptografiaMGV6.ColocaCriptografiaOperador(Texto(new EstruturasGW.InfoLogin { Operador = Campo(p[1], 10), Senha = Campo(p[2], 32), Balanca = Campo(p[3], 2) }));
                case "logoff":
                    opcode = 15;
                    return CriptografiaMGV6.ColocaCriptografiaOperador(p[1] + "\0\0");
                case "estado":
                    opcode = 16;
                    return CriptografiaMGV6.ColocaCriptografiaOperador(Texto(new EstruturasGW.InfoEstadoBal { Situacao = (byte)(p[1] == "login" ? 48 : 49), Operador = Campo(p[2], 10), Balanca = Campo(p[3], 2) }));
                case "teste":
                    opcode = 17;
                    return p[1] + p[2];
                case "comanda":
                    opcode = 18;
                    return CriptografiaMGV6.ColocaCriptografiaOperador(p[1]);
                case "fecha":
                case "cancela":
                    opcode = p[0] == "fecha" ? 19 : 20;
                    return CriptografiaMGV6.ColocaCriptografiaOperador(p[1] + p[2]);
                case "iot":
                    opcode = 21;
                    byte[] json = Encoding.ASCII.GetBytes(p[1]);
                    byte[] comprimido = new byte[json.Length + 64];
                    int tamanho = (int)new Msc().Compress(json, (ulong)json.Length, comprimido);
                    return tamanho.ToString("00000") + p[2].PadLeft(4, '0') + CriptografiaMGV6.ColocaCriptografiaOperador(Metodos.ConvertByteListToString(comprimido.Take(tamanho).ToArray()));
                default:
                    throw new ArgumentException("Pedido desconhecido: " + p[0]);
            }
        }

        private static EstruturasGW.InfoTransacao Transacao(string[] p)
        {
            return new EstruturasGW.InfoTransacao
            {
                Balanca = Campo(p[1], 2),
                Operador = Campo(p[2], 10),
                Item = Campo(p[3].PadLeft(6, '0'), 6),
                Descritivo = Campo(p[4], 25),
                Peso = Campo(p[5].PadLeft(7, '0'), 7),
                Preco = Campo(p[6].PadLeft(7, '0'), 7),
                Total = Campo((long.Parse(p[5]) * long.Parse(p[6]) / 1000).ToString("0000000"), 7),
                Tara = Campo("000000", 6),
                Quantidade = Campo("0001", 4),
                Sequencial = Campo(p[7].PadLeft(7, '0'), 7),
                DataHora = Campo(DateTime.Now.ToString("yyyyMMddHHmmss"), 14),
                Validade = Campo(DateTime.Today.AddDays(5).ToString("yyyyMMdd"), 8)
            };
        }

        private static byte[] Campo(string texto, int tamanho)
        {
            byte[] campo = new byte[tamanho];
            byte[] bytes = Metodos.ConvertStringToByteList(texto);
            Array.Copy(bytes, campo, Math.Min(bytes.Length, tamanho));
            return campo;
        }

        private static string Texto(object estrutura)
        {
            byte[] bytes = new byte[Marshal.SizeOf(estrutura)];
            GCHandle fixado = GCHandle.Alloc(bytes, GCHandleType.Pinned);
            try
            {
                Marshal.StructureToPtr(estrutura, fixado.AddrOfPinnedObject(), false);
            }
            finally
            {
                fixado.Free();
            }
            return Metodos.ConvertByteListToString(bytes);
        }
    }
}
