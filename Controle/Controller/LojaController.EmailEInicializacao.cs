using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.Reflection;
using System.Text;
using System.Threading;
using Alnolor.Componentes;
using Alnolor.Componentes.Logger;
using Alnolor.Componentes.Mail;
using Alnolor.MGV6.Comuns;
using Alnolor.MGV6.Comuns.Enums;
using Alnolor.MGV6.Comuns.Utils;
using Alnolor.MGV6.Comuns.TOs;
using Alnolor.MGV6.Comunicacao;
using Alnolor.MGV6.Negocio;
using Alnolor.MGV6.Comunicacao.Balancas;
using Alnolor.MGV6.Negocio.Enums;
using Alnolor.MGV6.Negocio.Persistencia;
using Alnolor.MGV6.Negocio.TOs;

namespace Controle.Controller
{
    partial class LojaController
    {
        public struct CONSTANTES
        {
            public const int TAG_ASSUNTO_EMAIL_VALIDADE_SUPERVISOR = 2002023;
            public const int TAG_ASSUNTO_EMAIL_PRODUTOS_PARA_VENCER = 2002033;
            public const int TAG_LOJA = 2002024;
            public const int TAG_ITEM = 2002026;
            public const int TAG_DESCRICAO = 2002027;
            public const int TAG_SEQUENCIAL = 2002028;
            public const int TAG_BALANCA = 2002029;
            public const int TAG_DEPTO = 2002030;
            public const int TAG_DT_VENCIMENTO = 2002031;
            public const int TAG_SITUACAO = 2002032;
            public const int TAG_EMAIL_ITENS = 2002043;
            public const int TAG_TOTAL_ITENS = 2002044;
            public const int TAG_EMAIL_ITENS_VENCIDOS = 2002045;
            public const int MAX_LAYERS_TECLADO = 20;

            public const string PORTA_COM = "COM{0}";
        }

        #region Variaveis
        // NET: Lista de Balancas para ser Percorrida no Loop
        List<BalancaPrix> balancasPrix = new List<BalancaPrix>();
        List<BalancaPrix> resultadoBalancasPrix = new List<BalancaPrix>();

        // NET  - Validade
        // Validação da lista de codigo das balanças para verificar os balanças virtuais, só é atualizado caso sejá reprocessado os dados com o NomeProduto/Parametrização (No caso virtual)
        List<int> codigoBalancasPrix = new List<int>();

        // Flag principal do Loop de Aplicação
        bool threadAtiva = false;

        bool _AtualizouPortaSQL = false;

        // NET: Verifica Estado das Balancas a cada xx Segundos
        DateTime ultimaVerificacaoEstado = DateTime.Now;

        // Data e Hora que a função VerificarEstadoDaBalanca foi executada
        DateTime dataHoraUltimaVezExecutadoVerificaEstadoBalancas = DateTime.Now;

        string ultimaPastaMonitoradaPeloMit = string.Empty;

        Stopwatch swValidade = new Stopwatch();

        int intervaloEmMinutosValidade = 0;

        bool limitaThreadsComunicacao = false;

        bool mantemCargaDeAlterados = false;

        Stopwatch swUltimoTesteCargaCancelada = new Stopwatch();

        Dictionary<int, DateTime> htAtualizaPbBalanca = new Dictionary<int, DateTime>();

        int IntervaloVerificacaoCA = 30;
        long TempoUltimaVerificacaoCA = 0;

        long TempoUltimaVerificacaoAgendamento = 0;
        Hashtable listaAgendamentosExecutados = new Hashtable();

        string PastaSalvarArqMIT = InfoProduto.AreaSalvacaoDadosComum();

        // Variavel usada para dar DELAY nos testes que verificam itens que estão com IP igual na configuração de balanças
        DateTime dataUltimoTesteDeBalancasComIpsIguais = DateTime.MinValue;
        #endregion Variaveis

        #region Métodos

        /// <summary>
        /// Metodo responsavel pela criacao do corpo dos emails de alerta.
        /// Verifica qual o tipo de email para gerar o corpo do email, listando as balancas com problema de comunicacao
        /// de acordo com o tipo, com a mensagem traduzida para o idioma configurado
        /// Acrescenta os dados da configuracao da ultima comunicacao
        /// </summary>
        /// <param name="emailAlerta">ConfiguracaoEmailAlertaNegocio</param>
        /// <param name="configuracao">ConfiguracaoComunicacaoTO</param>
        /// <returns>corpoEmail</returns>
        private string MontaCorpoEmail(ConfiguracaoEmailAlertaNegocio emailAlerta, ConfiguracaoComunicacaoTO configuracao)
        {
            // The map is rebuilt on every call, so a change of language takes effect in the next
            // e-mail.
            Dictionary<EstadoComunicacaoBalancaEnum, string> mensagensEnumEstado = new Dictionary<EstadoComunicacaoBalancaEnum, string>();
            mensagensEnumEstado.Add(EstadoComunicacaoBalancaEnum.ProblemaComunicacaoDll, TraducaoAlnolor.ObtemInstancia().PegaMensagem(2002017));
            mensagensEnumEstado.Add(EstadoComunicacaoBalancaEnum.ProblemaComunicacaoDllT1, TraducaoAlnolor.ObtemInstancia().PegaMensagem(2002038));
            mensagensEnumEstado.Add(EstadoComunicacaoBalancaEnum.ProblemaComunicacaoDllT3, TraducaoAlnolor.ObtemInstancia().PegaMensagem(2002040));
            mensagensEnumEstado.Add(EstadoComunicacaoBalancaEnum.ProblemaComunicacaoPrix, TraducaoAlnolor.ObtemInstancia().PegaMensagem(2002018));
            mensagensEnumEstado.Add(EstadoComunicacaoBalancaEnum.ProblemaComunicacaoPrixT1, TraducaoAlnolor.ObtemInstancia().PegaMensagem(2002039));
            mensagensEnumEstado.Add(EstadoComunicacaoBalancaEnum.ProblemaComunicacaoPrixT3, TraducaoAlnolor.ObtemInstancia().PegaMensagem(2002041));
            mensagensEnumEstado.Add(EstadoComunicacaoBalancaEnum.ExportandoDatOffLine, TraducaoAlnolor.ObtemInstancia().PegaMensagem(2002020));
            mensagensEnumEstado.Add(EstadoComunicacaoBalancaEnum.ImportandoEstadoOffLine, TraducaoAlnolor.ObtemInstancia().PegaMensagem(2002021));

            //Monta email de acordo com o tipo de envio
            string corpoEmail = emailAlerta.Entidade.Mensagem + "<br>";
            //Lista de balanças com problema apenas se o tipo do email não for de ultima carga. (Ultima carga nao precisa listar nenhuma balança, somente emitir a mensagem no inicio do email.)
            foreach (BalancaPrix b in resultadoBalancasPrix)
            {
                bool montarDados = false;
                // TipoEmailAlerta is cast straight to TipoEmailEnum. Any type not listed leaves
                // montarDados false, so the body holds only the configured message and the
                // communication data.
                switch ((TipoEmailEnum)emailAlerta.Entidade.TipoEmailAlerta)
                {
                    case TipoEmailEnum.CargaFalhaDLL:
                        montarDados = b.EstadoBalanca == EstadoComunicacaoBalancaEnum.ProblemaComunicacaoDll || b.EstadoBalanca == EstadoComunicacaoBalancaEnum.ProblemaComunicacaoDllT1 || b.EstadoBalanca == EstadoComunicacaoBalancaEnum.ProblemaComunicacaoDllT3;
                        break;
                    case TipoEmailEnum.CargaFalhaSocket:
                        montarDados = b.EstadoBalanca == EstadoComunicacaoBalancaEnum.ProblemaComunicacaoPrix || b.EstadoBalanca == EstadoComunicacaoBalancaEnum.ProblemaComunicacaoPrixT3 || b.EstadoBalanca == EstadoComunicacaoBalancaEnum.ProblemaComunicacaoPrixT1;
                        break;
                    // Both of these types list every scale whose state has a translated message,
                    // whatever the kind of failure.
                    case TipoEmailEnum.CargaFalhaDLLSocket:
                    case TipoEmailEnum.CargaFalhaOffLine:
                        montarDados = true;
                        break;
                }
                if (montarDados) 
                {
                    // A state without a translated message is skipped silently. That also covers
                    // the failure types whose filter matches any state.
                    if (mensagensEnumEstado.ContainsKey(b.EstadoBalanca))
                        corpoEmail += String.Format(mensagensEnumEstado[b.EstadoBalanca], b.Codigo) + "<br>";
                }
            }
            //Passar os dados da comunicação
            corpoEmail += "<br><br>" + TraducaoAlnolor.TraduzTagCache(2002046) + TraducaoAlnolor.TraduzTagCache(2002049) + configuracao.Codigo + "<br>" + TraducaoAlnolor.TraduzTagCache(2002050) + configuracao.Data.ToString() + "<br>" + TraducaoAlnolor.TraduzTagCache(2002055) + configuracao.Solicitante + "<br>" + TraducaoAlnolor.TraduzTagCache(2002056) + configuracao.Programa;
            return corpoEmail;
        }

        /// <summary>
        /// Monta o corpo do email com os produtos a vencer
        /// </summary>
        /// <param name="listaTransacoes"></param>
        /// <returns></returns>
        private string MontaCorpoEmailValidade(List<TransacaoBalancaTO> listaTransacoes)
        {
            string tagItem = TraducaoAlnolor.ObtemInstancia().TraduzTag(CONSTANTES.TAG_ITEM);
            // The second column header is TAG_SEQUENCIAL, over SequenciaBalanca, while the
            // description text itself sits in the first cell beside the item.
            string tagSequencial = TraducaoAlnolor.ObtemInstancia().TraduzTag(CONSTANTES.TAG_SEQUENCIAL);
            string tagBalanca = TraducaoAlnolor.ObtemInstancia().TraduzTag(CONSTANTES.TAG_BALANCA);
            string tagDepto = TraducaoAlnolor.ObtemInstancia().TraduzTag(CONSTANTES.TAG_DEPTO);
            string tagVencimento = TraducaoAlnolor.ObtemInstancia().TraduzTag(CONSTANTES.TAG_DT_VENCIMENTO);
            string tagSituacao = TraducaoAlnolor.ObtemInstancia().TraduzTag(CONSTANTES.TAG_SITUACAO);

            StringBuilder sb = new StringBuilder();
            int cont = 0;

            foreach (TransacaoBalancaTO transacaoTO in listaTransacoes)
            {
                // The header row is written only before the first item. An empty list therefore
                // gives an empty string, with no table at all.
                if (cont == 0)
                    sb.AppendLine("<table border='1' bordercolor='black'><tr align='center'><td>" + tagItem.Replace(":", "") + "</td><td>" + tagSequencial.Replace(":", "") + "</td><td>" + tagBalanca.Replace(":", "") + "</td><td>" + tagDepto.Replace(":", "") + "</td><td>" + tagVencimento.Replace(":", "") + "</td><td>" + tagSituacao.Replace(":", "") + "</td></tr>");

                // Item is padded to five digits and SequenciaBalanca to seven, so 42 prints as
                // "00042" and 1234 as "0001234". SequenciaBalanca and DataValidade are read
                // through .Value, so a transaction where either is null throws here and no body is
                // returned.
                sb.AppendLine("<tr align='center'><td>" + transacaoTO.Item.ToString("00000") + " - " +  transacaoTO.Descritivo + "</td><td>" + transacaoTO.SequenciaBalanca.Value.ToString("0000000") + "</td><td>" + transacaoTO.Balanca.ToString("00") + "</td><td>" + transacaoTO.CodigoDeptoItem.ToString() + " - " + transacaoTO.DescricaoDeptoItem + "</td><td>" + transacaoTO.DataValidade.Value.ToString("dd/MM/yyyy - HH:mm") + "</td><td>" + transacaoTO.SituacaoTransacaoTraduzida + "</td></tr>");
                
                cont++;
            }

            // The table is closed only when it was opened, so the tags stay balanced for both
            // empty and non-empty lists.
            if (cont > 0)
                sb.AppendLine("</table>");

            return sb.ToString();
        }

        /// <summary>
        /// Metodo responsavel pelo envio do email.
        /// </summary>
        /// <param name="codigoEmail">int</param>
        /// <param name="assunto">string</param>
        /// <param name="corpoEmail">string</param>
        private void FazEnvioEmail(int codigoEmail, string assunto, string corpoEmail)
        {

            try
            {
                using (ContaEmailNegocio contaEmail = new ContaEmailNegocio(CodigoLojaInt))
                {
                    // If the account code is not found, nothing is queued and nothing is logged.
                    if (contaEmail.Localiza(codigoEmail))
                    {
                        using (FilaMailNegocio filaMail = new FilaMailNegocio(CodigoLojaInt))
                        {
                            // Novo must run before the fields are filled so that Entidade is a
                            // fresh record; Salva then stores it in the queue instead of sending
                            // it.
                            filaMail.Novo();
                            //passa para a fila de mail preenchida
                            filaMail.Entidade.SmtpServer = contaEmail.ServidorEmail;
                            filaMail.Entidade.SmtpServerPort = contaEmail.PortaSMTP;
                            filaMail.Entidade.SmtpServerUser = contaEmail.ContaUsuario;
                            // The account password is copied into the queued record, so the queue
                            // table holds it too.
                            filaMail.Entidade.SmtpServerPassword = contaEmail.SenhaUsuario;
                            filaMail.Entidade.SmtpServerDomain = contaEmail.Dominio;
                            filaMail.Entidade.SmtpAuthentication = contaEmail.Autenticacao;
                            filaMail.Entidade.SmtpSsl = contaEmail.SSL;
                            filaMail.Entidade.SmtpUserDefaultCredentials = contaEmail.CredenciaisUsuario;
                            filaMail.Entidade.From = contaEmail.EmailRemetente;
                            filaMail.Entidade.To = contaEmail.EmailDestinatario;
                            filaMail.Entidade.NotificaEntrega = contaEmail.NotificaEntrega;
                            filaMail.Entidade.Subject = assunto;
                            filaMail.Entidade.Body = corpoEmail;
                            //salva na base
                            filaMail.Salva();
                        }
                    }
                }
            }
            catch (Exception exc)
            {
                LoggerApp.GeraLog(CategoriaLogAplicacao.Erro, exc, this.GetType().ToString(), MethodBase.GetCurrentMethod().Name);
            }
        }

        /// <summary>
        /// Metodo responsavel por realizar o envio do email
        /// </summary>
        /// <param name="emailAlerta"></param>
        /// <param name="corpoEmail"></param>
        private void FazEnvioEmail(EmailAlertaTO emailAlerta, string corpoEmail)
        {
            // A TipoEmailAlerta of zero means no alert type, and nothing is queued.
            if (emailAlerta.TipoEmailAlerta != 0)
                FazEnvioEmail(emailAlerta.CodContaEmail, emailAlerta.Assunto, corpoEmail);
        }

        /// <summary>
        /// Metodo responsavel por inicializar uma nova thread de comunicacao.
        /// Seta os valores da string de conexao, codigo da loja, quantidade de lojas
        /// Seta para comunicacao loja rodando estado true.
        /// Seta para thread ativa estado true
        /// Chama o método da thread 'ControleLoja' cria a thread
        /// Registra no banco de dados informacao q a loja foi inicializada
        /// </summary>
        /// <param name="codigoLoja"></param>
        /// <param name="stringConexao"></param>
        /// <param name="qtdLojas"></param>
        public void Inicializa(string codigoLoja, string stringConexao, int qtdLojas, string stringConexaoBase)
        {
            try
            {
                _StringConexao = stringConexao;
                _StringConexaoBase = stringConexaoBase;
                _CodigoLoja = codigoLoja;
                _QuantidadeLojas = qtdLojas;

                // NET Flag para Saber que a Thread está rodando - Alteração da Verificação do Encerramento
                LojaRodando = true;

                threadAtiva = true;
                // NET Criacao da Thread
                this.threadLoja = new Thread(ControleLoja);
                // The name pads the store code to four digits, so store 7 becomes
                // "threadLoja_0007". This depends on how CodigoLoja formats with {0:0000}.
                this.threadLoja.Name = String.Format("threadLoja_{0:0000}", CodigoLoja);
                // As a background thread it will not keep the process alive once the service
                // stops.
                this.threadLoja.IsBackground = true;

                // NET Inicializa a Thread
                this.threadLoja.Start();

                // The SoftwareOn notice is written only after Start returns. If creating or
                // starting the thread throws, no notice is written but the flags stay true.
                using (AutoManagerMessageNegocio _AutoManagerMessage = new AutoManagerMessageNegocio(CodigoLojaInt))
                {
                    _AutoManagerMessage.RegistraInformativaSoftware(InformativaEnum.SoftwareOn, AppsMGV6Enum.MGVControle, CodigoLojaInt, "");
                }
            }
            catch (Exception exc)
            {
                LoggerApp.GeraLog(CategoriaLogAplicacao.Erro, exc, this.GetType().ToString(), MethodBase.GetCurrentMethod().Name);
            }
        }

        /// <summary>
        /// Verifica mudanca de stringConexao
        /// </summary>
        /// <param name="novaStringConexao"></param>
        /// <returns></returns>
        public Boolean ConexaoMudou(string novaStringConexao)
        {
            // This is plain string comparison, so a difference in spacing or letter case counts as
            // a change.
            return _StringConexao != novaStringConexao;
        }

        /// <summary>
        /// Metodo responsavel por encerrar a thread, o gerenciador de rede e zerar a variavel referente a thread.
        /// Registra informativa de fechamento do software Controle no banco de dados
        /// </summary>
        public void Encerra()
        {
            try
            {
                if (gerenciadorRede != null)
                {
                    // The network manager is closed before the loop is flagged to stop, and the
                    // reference is cleared so a second call to Encerra skips it.
                    gerenciadorRede.Fecha();
                    gerenciadorRede = null;
                }

                NotificaEncerramento();

                // The thread is not joined. Clearing the reference does not wait for ControleLoja
                // to finish its current pass.
                threadLoja = null;

                GC.Collect();

            }
            catch (Exception exc)
            {
                LoggerApp.GeraLog(CategoriaLogAplicacao.Erro, exc, this.GetType().ToString(), MethodBase.GetCurrentMethod().Name);
            }
            finally
            {
                // The SoftwareOff notice is in finally, so it is written even when closing the
                // network manager fails.
                using (AutoManagerMessageNegocio _AutoManagerMessage = new AutoManagerMessageNegocio(CodigoLojaInt))
                {
                    _AutoManagerMessage.RegistraInformativaSoftware(InformativaEnum.SoftwareOff, AppsMGV6Enum.MGVControle, CodigoLojaInt, "");
                }
            }
        }

        /// <summary>
        /// Metodo de encerramento da thread
        /// </summary>
        public void NotificaEncerramento()
        {
            // NET Flag para Saber que a Thread está desligada - Alteração da Verificação do Encerramento
            LojaRodando = false;
            // Clearing these flags only asks the loop to stop. The thread ends whenever
            // ControleLoja next checks them.
            threadAtiva = false;
        }
        #endregion Métodos
    }

}
