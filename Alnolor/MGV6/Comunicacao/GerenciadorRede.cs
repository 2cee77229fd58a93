using System;
using System.Collections;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.IO.Ports;
using System.Text;
using System.Threading;
using Alnolor.Componentes;
using Alnolor.Componentes.Logger;
using Alnolor.MGV6.Comunicacao.Handlers;

namespace Alnolor.MGV6.Comunicacao
{
    /// <summary>
    /// Gerenciador de rede serial das balanças. Quadros de texto ASCII, um por linha ("\n"); cada pedido tem uma resposta:
    /// "VERSAO" -> "VERSAO|versão"; "ALTERADAS" -> "ALTERADAS|1,3" (balanças com dados alterados, lista vazia quando não há);
    /// "CARGA|1=5;2=7" (balança=número da carga) -> "OK"; "ENCERRA" -> "OK".
    /// Porta: "COM&lt;n&gt;" no Windows; nos demais sistemas o arquivo "COM&lt;n&gt;" da pasta de dados comum, um link
    /// para o terminal (ex.: ln -s /dev/ttyS0 COM1). Um pseudo-terminal, que não tem os sinais de modem que a SerialPort do
    /// Mono liga, é aberto como arquivo (um fluxo para ler e outro para escrever).
    /// </summary>
    public class GerenciadorRede
    {
        private const int TEMPO_RESPOSTA = 3000;

        public bool GeraLogDebug { get; set; }

        public event DebugHandler OnDebugMsg;

        public event LogComunicacaoHandler OnLogComunicacao;

        private SerialPort porta;
        private Stream canal;
        private Stream entrada;
        private readonly BlockingCollection<string> respostas = new BlockingCollection<string>();
        private readonly object bloqueio = new object();

        public void Inicializa(bool utiliza, int portaSerial)
        {
            if (!utiliza)
                return;
            string nome = Path.DirectorySeparatorChar == '\\' ? "COM" + portaSerial : Path.Combine(InfoProduto.AreaSalvacaoDadosComum(), "COM" + portaSerial);
            try
            {
                try
                {
                    porta = new SerialPort(nome, 9600, Parity.None, 8, StopBits.One);
                    porta.Open();
                    canal = porta.BaseStream;
                    entrada = canal;
                }
                catch (IOException)
                {
                    if (Path.DirectorySeparatorChar == '\\')
                        throw;
                    porta = null;
                    entrada = new FileStream(nome, FileMode.Open, FileAccess.Read, FileShare.ReadWrite, 1);
                    canal = new FileStream(nome, FileMode.Open, FileAccess.Write, FileShare.ReadWrite, 1);
                }
                Thread leitura = new Thread(Le);
                leitura.IsBackground = true;
                leitura.Name = "GerenciadorRede_" + nome;
                leitura.Start(entrada);
            }
            catch (Exception e)
            {
                canal = null;
                Registra(e, "Porta " + nome);
            }
        }

        private void Le(object fluxo)
        {
            StringBuilder linha = new StringBuilder();
            byte[] buffer = new byte[256];
            try
            {
                int lidos;
                while ((lidos = ((Stream)fluxo).Read(buffer, 0, buffer.Length)) > 0)
                {
                    for (int i = 0; i < lidos; i++)
                    {
                        if (buffer[i] == '\n')
                        {
                            respostas.Add(linha.ToString().TrimEnd('\r'));
                            linha.Clear();
                        }
                        else
                            linha.Append((char)buffer[i]);
                    }
                }
            }
            catch (Exception)
            {
                // Porta fechada: a leitura termina.
            }
        }

        /// <summary>Envia um quadro e devolve a resposta; null sem porta ou sem resposta no tempo.</summary>
        private string Pede(string quadro)
        {
            lock (bloqueio)
            {
                if (canal == null)
                    return null;
                try
                {
                    string antiga;
                    while (respostas.TryTake(out antiga))
                    {
                    }
                    Debug("TX " + quadro);
                    byte[] dados = Encoding.ASCII.GetBytes(quadro + "\n");
                    canal.Write(dados, 0, dados.Length);
                    canal.Flush();
                    string resposta;
                    if (respostas.TryTake(out resposta, TEMPO_RESPOSTA))
                    {
                        Debug("RX " + resposta);
                        return resposta;
                    }
                    Debug("RX sem resposta");
                }
                catch (Exception e)
                {
                    Registra(e, quadro);
                }
                return null;
            }
        }

        /// <summary>Versão do gerenciador; vazia quando ele não responde.</summary>
        public string SolicitaVersao()
        {
            string resposta = Pede("VERSAO");
            if (resposta == null || !resposta.StartsWith("VERSAO|"))
                return string.Empty;
            return resposta.Substring(7);
        }

        /// <summary>Avisa o gerenciador que o Controle deixa de atendê-lo e fecha a porta.</summary>
        public void Encerra()
        {
            Pede("ENCERRA");
            Fecha();
        }

        public void Fecha()
        {
            lock (bloqueio)
            {
                try
                {
                    if (porta != null)
                        porta.Close();
                    else if (canal != null)
                    {
                        canal.Close();
                        entrada.Close();
                    }
                }
                catch (Exception e)
                {
                    Registra(e, "Fecha");
                }
                porta = null;
                canal = null;
                entrada = null;
            }
        }

        /// <summary>Balanças que o gerenciador viu mudar; nenhuma quando ele não responde.</summary>
        public List<int> ObtemBalancasParaAtualizar()
        {
            List<int> balancas = new List<int>();
            string resposta = Pede("ALTERADAS");
            if (resposta != null && resposta.StartsWith("ALTERADAS|"))
            {
                foreach (string codigo in resposta.Substring(10).Split(new[] { ',' }, StringSplitOptions.RemoveEmptyEntries))
                    balancas.Add(Convert.ToInt32(codigo));
            }
            return balancas;
        }

        /// <summary>Informa ao gerenciador o número da carga de cada balança (código -> número); nada sem porta aberta.</summary>
        public void AtualizaNumeroCarga(Hashtable numerosCarga)
        {
            if (canal == null)
                return;
            List<int> codigos = new List<int>();
            foreach (object codigo in numerosCarga.Keys)
                codigos.Add(Convert.ToInt32(codigo));
            codigos.Sort();
            List<string> pares = codigos.ConvertAll(c => c + "=" + numerosCarga[c]);
            if (Pede("CARGA|" + string.Join(";", pares)) != "OK")
                Registra(null, "Números de carga não confirmados pelo gerenciador");
        }

        private void Debug(string mensagem)
        {
            if (GeraLogDebug && OnDebugMsg != null)
                OnDebugMsg(this, new DebugMessage { DataMensagem = DateTime.Now, Mensagem = "Gerenciador de rede: " + mensagem });
        }

        private void Registra(Exception erro, string mensagem)
        {
            if (OnLogComunicacao != null)
                OnLogComunicacao(this, new LogComunicacao { Categoria = CategoriaLogAplicacao.ERROS, Classe = GetType().ToString(), Erro = erro, MensagemErro = "Gerenciador de rede: " + mensagem, InformacoesAdicionaisErro = mensagem, Metodo = "GerenciadorRede", ParametrosMsgTraduzida = new object[0] });
        }
    }
}
