/*
 * Runs pending store communications and answers the events raised by scale communication objects.
 * ExecutaComunicacaoPendente clears earlier failures for a queued item and loads its
 * configuration. It then starts the communication when the program is active, or cancels it
 * otherwise. TemPendenciasExecucao checks every scale in balancasPrix, starts threads for scales
 * still at Inicio, and runs the idle tasks only when no scale is pending: load-number refresh,
 * then the MIT folder sync, then an automatic sync request. The MIT sync writes ITENS.MIT and
 * BALANCAS.MIT, then ITENS.OK, into the monitored folder whenever ITENS.GERA is present. The
 * fields cfgComunicacao and itemFilaComunicacao are shared across these methods, and
 * CancelaComunicacaoPorAtivacao is the only method here that assigns them.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using Alnolor.MGV6.Comunicacao;
using Alnolor.MGV6.Negocio.Persistencia;
using System.Collections;
using System.Reflection;
using Alnolor.MGV6.Comuns;
using Alnolor.MGV6.Comunicacao.Balancas;
using Alnolor.MGV6.Comuns.Utils;
using Alnolor.MGV6.Negocio.Controller;
using Alnolor.MGV6.Comunicacao.RedeFast;
using Alnolor.MGV6.Comunicacao.Handlers;
using Alnolor.MGV6.Comunicacao.RedeFMTasks;
using System.IO.Compression;
using Alnolor.MGV6.Comuns.TOs;
using Alnolor.MGV6.Comuns.Enums;

namespace Controle.Controller
{
    /// <summary>
    /// Classe de controle da aplicação
    /// </summary>
    partial class LojaController
    {

        #region Funções do Express no controle
        #region Executa Comunicação Pendente
        /// <summary>
        /// Faz Execução da comunicação
        /// </summary>
        private void ExecutaComunicacaoPendente(FilaComunicacaoNegocio filaComunicacao, FilaComunicacaoTO comunicacaoEmAndamento)
        {
            // Any exception is logged and swallowed, so the caller never sees a failure and the
            // queue item keeps whatever state it reached.
            try
            {
                // Failures recorded for the item's date are cleared first, before the
                // configuration is even loaded.
                filaComunicacao.LimpaFalhasComunicacao(comunicacaoEmAndamento.Data);
                using (ConfiguracaoComunicacaoNegocio neg = new ConfiguracaoComunicacaoNegocio(CodigoLojaInt))
                {
                    // The configuration is looked up by the code stored on the queued item, not by
                    // the controller's current cfgComunicacao.
                    ConfiguracaoComunicacaoTO configuracao = neg.SelecionaPorCodigo(comunicacaoEmAndamento.CodigoConfComunicacao);

                    //verifica se o programa ainda esta Ativo
                    if (InformacoesMGV.ProgramaAtivo(_StringConexaoBase))
                    {
                        // The queue item is marked IniciaEmAndamento before ExecutaComunicacao
                        // runs, so the queue shows the start even if the communication later
                        // fails.
                        SalvaEstadoNaFilaComunicacao(comunicacaoEmAndamento, EstadoComunicacaoEnum.IniciaEmAndamento);
                        ExecutaComunicacao(configuracao, comunicacaoEmAndamento);
                    }
                    else
                        CancelaComunicacaoPorAtivacao(configuracao, comunicacaoEmAndamento);
                }
            }
            catch (Exception erro)
            {
                // The error is logged under APLICACAO_LOJA_ERRO with this type and method name.
                LoggerApp.GeraLog(Alnolor.Componentes.Logger.CategoriaLogAplicacao.APLICACAO_LOJA_ERRO, erro, GetType().ToString(),
                    MethodBase.GetCurrentMethod().Name, false, true);
            }
        }
        #endregion

        #region Informa Execução OK
        /// <summary>
        /// Informar que não tem pendências na comunicação, usado para informar ao monitor.
        /// </summary>
        private bool TemPendenciasExecucao()
        {
            // Starts false and turns true as soon as any scale is busy or still at Inicio; a scale
            // in any other state leaves it unchanged.
            bool temPendencias = false;
            try
            {
                // Counts scales that are busy or were started in this pass; when Simultaneidade is
                // off, a count above zero blocks new starts.
                int qtdeComeco = 0;
                foreach (BalancaPrix balanca in balancasPrix)
                {
                    switch (balanca.EstadoBalanca)
                    {
                        // These four states count as work in progress, and they also block later
                        // Inicio scales when simultaneity is off.
                        case EstadoComunicacaoBalancaEnum.IniciaEmAndamento:
                        case EstadoComunicacaoBalancaEnum.EmAndamento:
                        case EstadoComunicacaoBalancaEnum.EmAndamentoComTentativa:
                        case EstadoComunicacaoBalancaEnum.EmEspera:
                            {
                                qtdeComeco++;
                                temPendencias = true;
                                break;
                            }
                        case EstadoComunicacaoBalancaEnum.Inicio:
                            {
                                // Example: with Simultaneidade false and scales [EmAndamento,
                                // Inicio], the first sets qtdeComeco to 1, so the second is not
                                // started in this pass. With [Inicio, Inicio] only the first
                                // starts. With [Inicio, EmAndamento] the Inicio scale starts,
                                // because list order decides. With Simultaneidade true, every
                                // Inicio scale starts.
                                if (cfgComunicacao.Simultaneidade || qtdeComeco == 0)
                                {
                                    //SQLServer aparentemente nao siporta muitas threads de uma vez só, 
                                    //sofre algum tipo de bloqueio nas tabelas e exclui o arquivo de destino
                                    balanca.IniciaThread(CodigoLojaInt, limitaThreadsComunicacao);
                                    qtdeComeco++;
                                }
                                // An Inicio scale counts as pending whether or not its thread was
                                // started in this pass.
                                temPendencias = true;
                                break;
                            }
                        default:
                            {
                                if (!temPendencias)
                                    temPendencias = false;
                                break;
                            }
                    }
                }
                //Verificar pendências de solicitação
                if (!temPendencias)
                {
                    //MIT 
                    VerificaAtualizacaoNumeroDeCarga();
                    // The idle tasks run in this order only when no scale is pending. An exception
                    // in one of them skips the rest and is caught below.
                    FazSincronizacaoMitManager();
                    FazPedidoDeSincronizacaoGlobal();
                }
            }
            catch (Exception erro)
            {
                // After any exception the method reports no pending work, even if pending scales
                // were found before the failure.
                temPendencias = false;
                LoggerApp.GeraLog(Alnolor.Componentes.Logger.CategoriaLogAplicacao.SISTEMA, erro, GetType().ToString(),
                    MethodBase.GetCurrentMethod().Name, false, true);
            }
            return temPendencias;
        }
        #endregion

        /// <summary>
        /// Requests an automatic item sync only when the SolicitacaoAutomaticaDireta_Inativo
        /// functionality is active, the communication type is FtpSaida or RedeLan, and the program
        /// runs in central mode.
        /// </summary>
        private void FazPedidoDeSincronizacaoGlobal()
        {
            if (FuncionalidadesSistemaNegocio.FuncionalidadeAtiva(FuncionalidadesSistemaEnum.SolicitacaoAutomaticaDireta_Inativo))
            {
                if (cfgComunicacao.Tipo == TipoConfiguracaoComunicacaoEnum.FtpSaida || cfgComunicacao.Tipo == TipoConfiguracaoComunicacaoEnum.RedeLan)
                {
                    if (InformacoesMGV.ModoCentral)
                    {
                        LojaTO loja = LojaNegocio.RetornaLoja(this.CodigoLojaInt);
                        using (PedidoDeSincronizacaoController controle = new PedidoDeSincronizacaoController())
                        {
                            String msg = string.Empty;
                            //Sincroniza itens, não gera número de carga
                            //a regra que define o uso (ou não) do número de carga fica na DLL que faz a sincronização
                            bool gerouSincronizacao = controle.FazPedidoDeSincronizacaoCargaBalanca(loja, TipoDeSincronizacaoEnum.Itens, ref msg, TipoDePedidoEnum.Automatico);
                            // msg is filled by reference. When no sync was generated it becomes
                            // the exception text, which TemPendenciasExecucao catches and logs.
                            if (!gerouSincronizacao)
                                throw new Exception(msg);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Does nothing unless the type is FtpSaida or RedeLan and CarregaDadosCFG returns true.
        /// The folder comes from PastaSalvarArqMIT.
        /// </summary>
        private void FazSincronizacaoMitManager()
        {
            if (cfgComunicacao.Tipo == TipoConfiguracaoComunicacaoEnum.FtpSaida || cfgComunicacao.Tipo == TipoConfiguracaoComunicacaoEnum.RedeLan)
            {
                //Carrega os dados da configuração que importa configuração
                if (CarregaDadosCFG())
                {
                    using (LojaNegocio lojaNeg = new LojaNegocio())
                    {
                        // The number of stores decides whether a per-store subfolder is used; with
                        // a single store, the base folder is used as is.
                        List<AbstractTO> listLoja = lojaNeg.SelecionaTOs();
                        string pastaSalvar = PastaSalvarArqMIT;

                        //Se existem outras lojas, adiciona o código da loja atual no nome da pasta
                        if (listLoja.Count > 1)
                        {
                            // Example: with CodigoLojaInt 7 the suffix is "\0007", so a folder
                            // "C:\MIT" becomes "C:\MIT\0007". A folder that already ends in
                            // "\0007" is left as it is.
                            string codStr = string.Format(@"\{0:0000}", CodigoLojaInt);
                            //Somente aplica o "formato" no caso de ainda não aplicado ao diretorio atual
                            //para evitar desta forma diretorios criados com o formato \\0001\\0001, e assim por diante
                            if (!pastaSalvar.EndsWith(codStr))
                                pastaSalvar += string.Format(@"\{0:0000}", CodigoLojaInt);
                        }

                        // ultimaPastaMonitoradaPeloMit keeps its value between calls, so the
                        // folder is logged only when it changes, not on every idle pass.
                        if (pastaSalvar != ultimaPastaMonitoradaPeloMit)
                        {
                            ultimaPastaMonitoradaPeloMit = pastaSalvar;

                            // The message text is fetched by translation tag 2002054, with the
                            // given text as its fallback form.
                            string msg = string.Format(TraducaoAlnolor.TraduzTagCache(2002054, "Pasta MIT monitorada: {0}"), pastaSalvar);
                            LoggerApp.GeraLog(msg, Alnolor.Componentes.Logger.CategoriaLogAplicacao.APLICACAO_ARQUIVOS, true, true);
                        }

                        // ITENS.GERA acts as the request marker: the files are generated on each
                        // idle pass while it exists. This method does not remove it.
                        string arqItensSolicitados = pastaSalvar + @"\ITENS.GERA";

                        if (File.Exists(arqItensSolicitados))
                            GeraArquivoSincronizacaoMitManager(pastaSalvar);
                    }
                }
            }
        }

        /// <summary>
        /// Items are written first, then scales, then ITENS.OK, each file closed before the next
        /// starts. If an earlier step throws, ITENS.OK is not created.
        /// </summary>
        private void GeraArquivoSincronizacaoMitManager(string caminho)
        {
            GeraArquivoItensDepto(caminho);

            GeraArquivoBalanca(caminho);

            GeraArquivoItemOK(caminho);
        }

        private void GeraArquivoItemOK(string caminho)
        {
            FileStream arqItensOK = null;
            try
            {
                // OpenOrCreate creates an empty file, or opens an existing one without truncating
                // it. Nothing is written, and the stream is closed at once.
                arqItensOK = new FileStream(caminho + @"\ITENS.OK", FileMode.OpenOrCreate);
            }
            finally
            {
                if (arqItensOK != null)
                    arqItensOK.Close();
            }
        }

        private void GeraArquivoBalanca(string caminho)
        {
            StreamWriter sw = null;
            try
            {
                // Encoding.Default is only a starting value; it is replaced by the encoding from
                // the store's application configuration.
                Encoding encoding = Encoding.Default;
                using (ConfiguracaoAplicacaoNegocio negConfigEnc = new ConfiguracaoAplicacaoNegocio(CodigoLojaInt))
                {
                    encoding = negConfigEnc.CarregaDadosEncoding(null).EncodingAlnolor;
                }

                // append is false, so any previous BALANCAS.MIT is overwritten.
                sw = new StreamWriter(caminho + @"\BALANCAS.MIT", false, encoding);

                using (BalancaNegocio balancaNeg = new BalancaNegocio(CodigoLojaInt))
                {
                    // Scales are read from the tbSupervisaoBalanca table instead of the object's
                    // default table.
                    balancaNeg.Tabela = "tbSupervisaoBalanca";
                    //Seleciona somente as balança que comunicam via TCP/IP, as balanças 
                    //por RS232 não são as que comunicam diretamente e também possuem  comunicação compartilhada entre ITR
                    //portanto, vamos enviar somente para o agente um arquivo apenas com os IPs das mesmas
                    List<AbstractTO> listBalancas = balancaNeg.SelecionaTOs(true);
                    foreach (BalancaTO balanca in listBalancas)
                    {
                        // Scales using SERIAL232Balanca are skipped, so the file lists only scales
                        // reached by network address.
                        if (balanca.MeioComunicacao != (int)MeioComunicacaoBalancaEnum.SERIAL232Balanca)
                        {
                            string item = string.Empty;
                            item += balanca.Codigo + "|";
                            item += balanca.CodDepartamento + "|";
                            item += balanca.EnderecoIP + "|";
                            // Each line is Codigo|CodDepartamento|EnderecoIP|Observacao. Line
                            // breaks are stripped from the note and it is trimmed, so each scale
                            // stays on one line.
                            item += balanca.Observacao.Replace(Environment.NewLine, "").Trim();
                            sw.WriteLine(item);
                        }
                    }
                }
            }
            finally
            {
                // Closing in finally flushes and releases the file even when a query or write
                // throws partway, leaving a partial file.
                if (sw != null)
                    sw.Close();
            }
        }


        private void GeraArquivoItensDepto(string caminho)
        {
            StreamWriter sw = null;
            try
            {
                Encoding encoding = Encoding.Default;
                // Starts as NaoUsa, so the promotion flag stays 0 unless the MIT integration
                // configuration sets another mode.
                PrecoPromocionalEnum precoPromocional = PrecoPromocionalEnum.NaoUsa;

                using (ConfiguracaoAplicacaoNegocio negConfigEnc = new ConfiguracaoAplicacaoNegocio(CodigoLojaInt))
                {
                    // One configuration read supplies both the file encoding and the promotional
                    // price mode.
                    ConfiguracaoAplicacaoTO config = negConfigEnc.CarregaDadosIntegracaoMIT(null);
                    encoding = config.EncodingAlnolor;
                    precoPromocional = config.PrecoPromocional;
                }
                // ITENS.MIT is overwritten on each generation, not appended.
                sw = new StreamWriter(caminho + @"\ITENS.MIT", false, encoding);

                //Cria uma tabela para armazenar os códigos dos departamentos
                Hashtable htDeptos = CriaTabelaDepartamentos();

                using (ItemNegocio itemNeg = new ItemNegocio(CodigoLojaInt))
                {
                    // Items are read from tbSupervisaoItens instead of the object's default table.
                    itemNeg.Tabela = "tbSupervisaoItens";
                    List<AbstractTO> listItens = itemNeg.SelecionaTOs();
                    foreach (ItemTO item in listItens)
                    {
                        string[] tok = { "$#$" };
                        // The description is split on "$#$", and only the first segment, the
                        // product text, is written. Split always returns at least one element.
                        string[] partes = item.Descricao.Split(tok, StringSplitOptions.None);

                        string linha = string.Empty;
                        linha += item.Codigo + "|";
                        // A department missing from htDeptos yields null, and Convert.ToString of
                        // null gives an empty string, so that field is written empty.
                        linha += item.CodDepartamento + "|";

                        //Tenta localizar o valor e se não localizar seta vazio
                        linha += Convert.ToString(htDeptos[item.CodDepartamento]).TrimEnd(new char[] { '\r', '\n' }) + "|";

                        //Dados PRODUTO $#$
                        if (partes.Length >= 1)
                            linha += partes[0].TrimEnd(new char[] { '\r', '\n' }) + "|";
                        else 
                            linha += "" + "|";

                        // Prices are multiplied by 100, so 12.34 becomes 1234 before the value is
                        // turned into text.
                        linha += item.Preco*100 + "|";
                        linha += item.PrecoPromocional*100 + "|";

                        // The last field is 1 only when the promotional price is above zero and
                        // the mode is Deptos or Itens. Example: promo 5.00 with mode NaoUsa writes
                        // 0.
                        if (item.PrecoPromocional > 0 && (precoPromocional == PrecoPromocionalEnum.Deptos || precoPromocional == PrecoPromocionalEnum.Itens ))
                        {
                            linha += "1";
                        }
                        else
                        {
                            linha += "0";
                        }

                        // Full line: Codigo|CodDepartamento|department description|product
                        // text|price×100|promotional price×100|flag.
                        sw.WriteLine(linha);
                    }
                }
            }
            finally
            {
                if (sw != null)
                    sw.Close();
            }
        }

        /// <summary>
        /// Cria a tabela de departamento para verificar o código de descrição do item
        /// </summary>
        private Hashtable CriaTabelaDepartamentos()
        {
            //adiciona o código de cada departamento e adiciona na tabela conforme o seu código
            Hashtable htDeptos = new Hashtable();

            // Maps the department code, as an int, to its description for the item file.
            using (DepartamentoNegocio deptoNeg = new DepartamentoNegocio(CodigoLojaInt))
            {
                List<AbstractTO> listDeptos = deptoNeg.SelecionaTOs();
                foreach (DepartamentoTO depto in listDeptos)
                {
                    // If a department code repeats, the first description found is kept and later
                    // duplicates are ignored.
                    if (!htDeptos.ContainsKey(Convert.ToInt32(depto.Codigo)))
                        htDeptos.Add(Convert.ToInt32(depto.Codigo), depto.Descricao);
                }
            }

            return htDeptos;
        }

        /// <summary>
        /// Only acts when gerenciadorRede exists and the type is RedeLan or RedeSemFio; every other
        /// type does nothing.
        /// </summary>
        private void VerificaAtualizacaoNumeroDeCarga()
        {
            if (gerenciadorRede != null)
            {
                switch (cfgComunicacao.Tipo)
                {
                    case TipoConfiguracaoComunicacaoEnum.RedeLan:
                    case TipoConfiguracaoComunicacaoEnum.RedeSemFio:
                        {
                            Hashtable htBalancas = new Hashtable();
                            using (BalancaNegocio neg = new BalancaNegocio(CodigoLojaInt))
                            {
                                // Uses the selecionarTodosSupervisao query and builds a map from
                                // scale code to NumeroCargaPrograma.
                                List<AbstractTO> listBalancas = neg.SelecionaTOs("selecionarTodosSupervisao", true);
                                foreach (BalancaTO balanca in listBalancas)
                                {
                                    // If a scale code repeats, the first load number is kept.
                                    if (!htBalancas.Contains(Convert.ToInt32(balanca.Codigo)))
                                        htBalancas.Add(Convert.ToInt32(balanca.Codigo), balanca.NumeroCargaPrograma);
                                }
                            }

                            // The whole map is handed to the network manager in a single call.
                            gerenciadorRede.AtualizaNumeroCarga(htBalancas);
                        }
                        break;
                }
            }
        }

        /// <summary>
        /// Runs when the program is not active. It saves the item and configuration into the shared
        /// fields, marks the queue item ComunicacaoCancelada, then reports a final state for each
        /// scale linked to the configuration.
        /// </summary>
        private void CancelaComunicacaoPorAtivacao(ConfiguracaoComunicacaoTO configuracao, FilaComunicacaoTO comunicacaoEmAndamento)
        {
            try
            {
                //trata as informações necessárias
                itemFilaComunicacao = comunicacaoEmAndamento;
                // cfgComunicacao must be assigned before the query below, which reads it rather
                // than the parameter.
                cfgComunicacao = configuracao;

                //atualiza os estados da informação na fila de comunicação
                SalvaEstadoNaFilaComunicacao(comunicacaoEmAndamento, EstadoComunicacaoEnum.ComunicacaoCancelada);

                using (ConfComunicacaoBalancaNegocio neg = new ConfComunicacaoBalancaNegocio(CodigoLojaInt))
                {
                    //Prepara comunicação com as balanças que estão na fila
                    List<ConfComunicacaoBalancaNegocio> list = neg.ConsultaConfComunicacaoBalanca(cfgComunicacao);

                    foreach (ConfComunicacaoBalancaNegocio item in list)
                    {
                        // A new BalancaNegocio is created for each scale. Scales that Localiza
                        // cannot find get no state report.
                        using (BalancaNegocio balancaNeg = new BalancaNegocio(CodigoLojaInt))
                        {
                            if (balancaNeg.Localiza(item.CodigoBalanca))
                            {
                                /*UTILIZADO PARA ENVIAR AS INFORMAÇÕES DE BALANCA ATIVA ,PROBLEMAS DE NÃO
                                 * COMUNICAÇÃO DEVIDO A BALANCA ESTAR INATIVA | NOVO!!!*/
                                if (balancaNeg.Ativa)
                                    InformaEstadoBalanca(item.CodigoBalanca, item.Codigo, EstadoComunicacaoBalancaEnum.Finalizada);
                                else
                                    InformaEstadoBalanca(item.CodigoBalanca, item.Codigo, EstadoComunicacaoBalancaEnum.BalancaInativa);
                            }
                        }
                    }

                }
            }
            catch (Exception erro)
            {
                // Errors are logged under SISTEMA; scales not yet reported when the error occurred
                // keep their previous state.
                LoggerApp.GeraLog(Alnolor.Componentes.Logger.CategoriaLogAplicacao.SISTEMA, erro, GetType().ToString(),
                    MethodBase.GetCurrentMethod().Name, false, true);
            }

        }

        /// <summary>
        /// The sender is expected to be a BalancaPrix, and its ComunicacaoCancelada flag is
        /// refreshed from the database on each call.
        /// </summary>
        private void Balanca_OnVerificaComunicacaoCancelada(object sender, EventArgs e)
        {
            //verifica se teve a comunicação foi cancelada, atualiza o estado
            (sender as BalancaPrix).ComunicacaoCancelada = TestaComunicacaoCancelada();
        }

        /// <summary>
        /// A communication counts as cancelled when a CancelaCarga record exists whose code matches
        /// the current queue item. This depends on itemFilaComunicacao already being set.
        /// </summary>
        private bool TestaComunicacaoCancelada()
        {
            //testa se a comunicação foi cancelada
            using (CancelaCargaNegocio neg = new CancelaCargaNegocio(CodigoLojaInt))
            {
                // The queue item's code is converted to int for the lookup; a missing record
                // returns null, which means not cancelled.
                CancelaCargaTO cancel = neg.SelecionaPorCodigo(Convert.ToInt32(itemFilaComunicacao.Codigo));
                if (cancel != null)
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// e.Arg1 carries the scale code. The scale's DMP flag and data are reset, then the record
        /// is updated and saved, in that order.
        /// </summary>
        private void balanca_onLimpaDadosDMP(object sender, Alnolor.Componentes.Eventos.EventoPadrao e)
        {
            try
            {
                using (BalancaNegocio neg = new BalancaNegocio(CodigoLojaInt))
                {
                    int codBalanca = Convert.ToInt32(e.Arg1);

                    BalancaTO balanca = neg.SelecionaPorCodigo(codBalanca, true);

                    // An unknown scale code is ignored silently.
                    if (balanca != null)
                    {
                        balanca.PossuiDadosDMP = false;
                        balanca.InformacoesDMP = new InformacoesDMPTO();
                        neg.AtualizaDados(balanca);
                        neg.Salva();
                    }
                }
            }
            catch (Exception erro)
            {
                LoggerApp.GeraLog(Alnolor.Componentes.Logger.CategoriaLogAplicacao.SISTEMA, erro, GetType().ToString(),
                    MethodBase.GetCurrentMethod().Name, false, true);
            }
        }

        /// <summary>
        /// The answer goes back to the scale through e.Arg5. If an exception occurs, Arg5 keeps its
        /// previous value and the error is logged.
        /// </summary>
        private void balanca_onAutorizaComunicacao(object sender, Alnolor.Componentes.Eventos.EventoPadrao e)
        {
            try
            {
                Alnolor.MGV6.Comunicacao.Handlers.EstadoBalanca estado = (sender as BalancaPrix).InformacoesBalanca;

                // The authorization check uses the DMP content and DMP information from the
                // scale's state, with _CodigoLoja converted to Int16.
                e.Arg5 = BalancaNegocio.VerificaSeBalancaEstaAutorizadaParaComunicar(
                    estado.ConteudoDMP, estado.InformacoesDMP, Convert.ToInt16(_CodigoLoja));
            }
            catch (Exception erro)
            {
                LoggerApp.GeraLog(Alnolor.Componentes.Logger.CategoriaLogAplicacao.APLICACAO_LOJA_ERRO, erro, GetType().ToString(),
                    MethodBase.GetCurrentMethod().Name, false, true);
            }
        }



        /// <summary>
        /// Returns, through e.Arg4, the secondary labels for the code in e.Arg1. On error Arg4 is
        /// left unchanged.
        /// </summary>
        private void DadosFast_onSelecionaEtiquetaParaBalancaFTP(object sender, Alnolor.Componentes.Eventos.EventoPadrao e)
        {
            try
            {
                List<AbstractTO> listaEtiquetas = SelecionaEtiquetasSecundarias(Convert.ToInt32(e.Arg1), true);
                e.Arg4 = listaEtiquetas;
            }
            catch (Exception erro)
            {
                LoggerApp.GeraLog(Alnolor.Componentes.Logger.CategoriaLogAplicacao.APLICACAO_LOJA_ERRO, erro, GetType().ToString(),
                    MethodBase.GetCurrentMethod().Name, false, true);
            }
        }

        /// <summary>
        /// The sender is expected to be a BalancaPrixTransferenciaArquivo. Its code, FTP folder and
        /// zip flag are handed to TransacaoBalancaNegocio, which processes the received data.
        /// </summary>
        private void LojaController_OnTrataRecepcaoBalancaTransferencia(object sender, EventArgs e)
        {
            try
            {
                using (TransacaoBalancaNegocio negTrans = new TransacaoBalancaNegocio(Convert.ToInt16(_CodigoLoja)))
                {
                    Alnolor.MGV6.Comunicacao.Balancas.BalancaPrixTransferenciaArquivo bal = sender as Alnolor.MGV6.Comunicacao.Balancas.BalancaPrixTransferenciaArquivo;
                    string pasta = bal.DadosFast.PastaParaSalvarArquivosFTP;

                    negTrans.TrataRecepcaoDadosBalancasFTP(bal.Codigo, pasta, bal.AcumuladosFormatoZip);
                }
            }
            catch (Exception erro)
            {
                LoggerApp.GeraLog(Alnolor.Componentes.Logger.CategoriaLogAplicacao.APLICACAO_LOJA_ERRO, erro, GetType().ToString(),
                    MethodBase.GetCurrentMethod().Name, false, true);
            }
        }

        /// <summary>
        /// The inner catch logs any export failure. The outer finally always clears the
        /// progress-bar bypass, even when the export throws.
        /// </summary>
        private void DadosFast_OnPedidoExportacaoNCarga(object sender, DadosExportacao e)
        {
            try
            {
                try
                {
                    ExportaNumeroCarga(e.PastaParaExportar, e.NumeroCarga);
                }
                catch (Exception erro)
                {
                    LoggerApp.GeraLog(Alnolor.Componentes.Logger.CategoriaLogAplicacao.APLICACAO_LOJA_ERRO, erro, GetType().ToString(),
                        MethodBase.GetCurrentMethod().Name, false, true);
                }
            }
            finally
            {
                BarraProgresso.SetByPassBarraProgresso(false);
            }
        }

        /// <summary>
        /// Builds a final state report with Porcentagem fixed at 100 and Tentativa at 1, and passes
        /// a new BalancaPrix as the sender.
        /// </summary>
        private void InformaEstadoBalanca(int balanca, string configuracaoBalanca, EstadoComunicacaoBalancaEnum estado)
        {
            //informa o estado da balança atual
            AtualizacaoComunicacao atualizacao = new AtualizacaoComunicacao();
            atualizacao.Balanca = balanca;
            atualizacao.ConfiguracaoBalanca = configuracaoBalanca;
            atualizacao.Estado = estado;
            atualizacao.Porcentagem = 100;
            atualizacao.Tentativa = 1;
            AtualizaEstadoComunicacao(new BalancaPrix(), atualizacao);
        }

        /// <summary>
        /// Keeps the highest overload per scale and per day. A value of zero is ignored.
        /// </summary>
        private void LojaController_OnSobrecargaBalanca(object sender, SobrecargaBalanca e)
        {

            try
            {
                bool alterado = false;

                using (SobrecargaNegocio neg = new SobrecargaNegocio(CodigoLojaInt))
                {
                    // The date filter must be set before Localiza, so the search by BAL_CODIGO
                    // only finds the record for that day.
                    neg.DefineFiltroDataBalanca(e.Data);

                    if (e.ValorSobrecarga != 0)
                    {
                        // With no record for that day, a new one is created. Otherwise the save
                        // happens only when the new value is larger. Example: stored 30, event 25
                        // does nothing; event 40 saves 40.
                        if (!neg.Localiza("BAL_CODIGO", e.Balanca.ToString(), null))
                        {
                            neg.Novo();
                            alterado = true;
                        }
                        else
                            alterado = e.ValorSobrecarga > neg.Peso;
                        if (alterado)
                        {
                            neg.CodBalanca = e.Balanca;
                            neg.Data = e.Data;
                            neg.Peso = e.ValorSobrecarga;
                            neg.Salva();
                            // The e-mail check runs only after a save, with the value just stored.
                            VerificaSeEnviaEMailSobrecarga(neg.CodBalanca, neg.Peso);
                        }
                    }
                }
            }
            catch (Exception erro)
            {
                LoggerApp.GeraLog(Alnolor.Componentes.Logger.CategoriaLogAplicacao.APLICACAO_LOJA_ERRO, erro, GetType().ToString(),
                    MethodBase.GetCurrentMethod().Name, false, true);
            }
        }



        /// <summary>
        /// Evento de pedido de exportação
        /// </summary>
        /// <param name="sender">objeto que requesitou</param>
        /// <param name="e">parametros necessários quanto ao envio da informação</param>
        private void DadosFast_onPedidoExportacao(object sender, Alnolor.MGV6.Comunicacao.Handlers.DadosExportacao e)
        {
            try
            {
                // An empty ListaVO returns at once and nothing is written; a null list throws and
                // is logged below.
                try
                {
                    //Se a lista souber estiver vazia, ele n passa pelo OnPedimgExportação e vzse pra onGravaExportação
                    if (e.ListaVO.Count == 0)
                        return;

                    // A code list goes to the entity's deletion file, the one that holds codes only.
                    string caminhoRedeComArqExportar = RecuperaArquivoExportarFTP(e.PastaParaExportar, e.TipoExportacao == Alnolor.MGV6.Comunicacao.Handlers.DadosExportacao.TipoExportacaoEnum.CodigoListaAlnolor ? Alnolor.MGV6.Comunicacao.Handlers.DadosExportacao.TipoExportacaoEnum.EXCLUSAO : e.TipoExportacao, e.EntidadeExportacao);

                    if (e.TipoExportacao == Alnolor.MGV6.Comunicacao.Handlers.DadosExportacao.TipoExportacaoEnum.CodigoListaAlnolor)
                    {
                        // A code list is written straight to the combined folder and file path,
                        // and the method returns without the entity switch.
                        ExportaCodigoListaTOs(e.ListaVO, Alnolor.Componentes.Metodos.CompositeFullPath(e.PastaParaExportar, caminhoRedeComArqExportar));
                        return;
                    }


                    // Every other export type goes through ExportaArquivoTO with encryption
                    // skipped and the scale object taken from the sender.
                    ExportaArquivoTO exportaArq = new ExportaArquivoTO();
                    exportaArq.IgnorarCriprografia = true;
                    exportaArq.CaminhoArquivo = caminhoRedeComArqExportar;
                    exportaArq.Balanca = (sender as DadosRedeFast).ObjetoBalanca;
                    // The bypass is set just before exporting; the outer finally clears it on
                    // every path, early returns included.
                    BarraProgresso.SetByPassBarraProgresso(true);
                    switch (e.EntidadeExportacao)
                    {
                        case EntidadeExportacaoEnum.Item:
                            // Only items also receive the scale parameters, looked up by the
                            // sender's scale code.
                            exportaArq.ParametrosBalanca = ObtemParametrosBalanca(Convert.ToInt32((sender as DadosRedeFast).Balanca));
                            ExportaNegocioParaFTP<ItemNegocio>(exportaArq, e.ListaVO);
                            break;
                        case EntidadeExportacaoEnum.InformacaoExtra:
                            ExportaNegocioParaFTP<InformacaoExtraNegocio>(exportaArq, e.ListaVO);
                            break;
                        case EntidadeExportacaoEnum.CampoExtra1:
                            ExportaNegocioParaFTP<CampoExtra1Negocio>(exportaArq, e.ListaVO);
                            break;
                        case EntidadeExportacaoEnum.CampoExtra2:
                            ExportaNegocioParaFTP<CampoExtra2Negocio>(exportaArq, e.ListaVO);
                            break;
                        case EntidadeExportacaoEnum.CampoExtra3:
                            ExportaNegocioParaFTP<CampoExtra3Negocio>(exportaArq, e.ListaVO);
                            break;
                        case EntidadeExportacaoEnum.CampoExtra4:
                            ExportaNegocioParaFTP<CampoExtra4Negocio>(exportaArq, e.ListaVO);
                            break;
                        case EntidadeExportacaoEnum.Fornecedor:
                            ExportaNegocioParaFTP<FornecedorNegocio>(exportaArq, e.ListaVO);
                            break;
                        case EntidadeExportacaoEnum.Fracionador:
                            ExportaNegocioParaFTP<FracionadorNegocio>(exportaArq, e.ListaVO);
                            break;
                        case EntidadeExportacaoEnum.InformacaoNutricional:
                            ExportaNegocioParaFTP<InformacaoNutricionalNegocio>(exportaArq, e.ListaVO);
                            break;
                        case EntidadeExportacaoEnum.Conservacao:
                            ExportaNegocioParaFTP<ConservacaoNegocio>(exportaArq, e.ListaVO);
                            break;
                        case EntidadeExportacaoEnum.Tara:
                            ExportaNegocioParaFTP<TaraNegocio>(exportaArq, e.ListaVO);
                            break;
                        case EntidadeExportacaoEnum.Teclado:
                            ExportaNegocioParaFTP<TecladoNegocio>(exportaArq, e.ListaVO);
                            break;
                        case EntidadeExportacaoEnum.Midia:
                            ExportaNegocioParaFTP<MidiaNegocio>(exportaArq, e.ListaVO);
                            break;
                        case EntidadeExportacaoEnum.Imagem:
                            ExportaNegocioParaFTP<ImagemNegocio>(exportaArq, e.ListaVO);
                            break;
                        // No export is done here for these entities, even though the file path was
                        // already resolved above.
                        case EntidadeExportacaoEnum.Etiqueta:
                        case EntidadeExportacaoEnum.Departamento:
                        case EntidadeExportacaoEnum.ValidadeDepto:
                        case EntidadeExportacaoEnum.ValidadeProduto:
                        case EntidadeExportacaoEnum.Configuracoes:
                        case EntidadeExportacaoEnum.ArquivosGerais:
                        case EntidadeExportacaoEnum.NumeroCarga:
                        case EntidadeExportacaoEnum.ModeloPecas:
                        case EntidadeExportacaoEnum.LojaCfg:
                        case EntidadeExportacaoEnum.ConfiguracaoBalanca:
                            // Não é passado por este método de exportacao
                            break;
                    }
                }
                catch (Exception erro)
                {
                    LoggerApp.GeraLog(Alnolor.Componentes.Logger.CategoriaLogAplicacao.APLICACAO_LOJA_ERRO, erro, GetType().ToString(),
                        MethodBase.GetCurrentMethod().Name, false, true);
                }
            }
            finally
            {
                BarraProgresso.SetByPassBarraProgresso(false);
            }
        }

        /// <summary>
        /// Obtem o código da etiqueta
        /// </summary>
        private int ObtemEtiquetaBalanca(int codigoBalanca)
        {
            // Returns the Numero of the first label linked to the scale's CodEtiquetLoja, or 0
            // when no label is found. Any error, including an unknown scale, also returns 0.
            try
            {
                int codigoEtiqueta = 0;
                using (BalancaNegocio neg = new BalancaNegocio(CodigoLojaInt))
                {
                    BalancaTO balanca = neg.SelecionaPorCodigo(codigoBalanca, true);
                    List<AbstractTO> lista = SelecionaEtiquetas(balanca.CodEtiquetLoja, false);
                    if (lista.Count > 0)
                    {
                        EtiquetaTO etiqueta = (EtiquetaTO)lista[0];
                        codigoEtiqueta = etiqueta.Numero;
                    }
                }

                return codigoEtiqueta;
            }
            catch (Exception erro)
            {
                LoggerApp.GeraLog(Alnolor.Componentes.Logger.CategoriaLogAplicacao.APLICACAO_LOJA_ERRO, erro, GetType().ToString(),
                    MethodBase.GetCurrentMethod().Name, false, true);

                return 0;
            }
            finally
            {
                // The progress-bar bypass is cleared on every exit, although this method never
                // sets it.
                BarraProgresso.SetByPassBarraProgresso(false);
            }
        }

        #endregion

    }
}
