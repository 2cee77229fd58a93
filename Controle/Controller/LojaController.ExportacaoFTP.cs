/*
 * Supports exporting scale data to files and records the data the scales report back. Export
 * helpers resolve a scale's parameter set, write the load number and code lists to text files,
 * pick the import file path for each entity and change type, and pass a list of transfer objects
 * to a business class built by reflection. Event handlers save zero captures, printed label
 * counts, transactions and accumulated sales per scale. The image request handler fills the
 * sender's ImagensBalanca list with one entry per image and label pair. The database-writing
 * handlers catch and log exceptions instead of rethrowing them.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Data.SqlClient;
using System.IO;
using Alnolor.Componentes;
using Alnolor.MGV6.Comuns;
using Alnolor.MGV6.Comuns.Utils;
using Alnolor.MGV6.Comunicacao;
using Alnolor.MGV6.Comunicacao.Model;
using Alnolor.MGV6.Comunicacao.RedeFast;
using Alnolor.MGV6.Comunicacao.Handlers;
using static Alnolor.MGV6.Comunicacao.Handlers.DadosExportacao;
using Alnolor.MGV6.Comuns.TOs;
using Alnolor.MGV6.Comuns.Enums;
using Alnolor.MGV6.Negocio.Persistencia;
using Alnolor.MGV6.Negocio;
using Alnolor.MGV6.Negocio.Persistencia.ProcessoDados;
using Alnolor.Componentes.Logger;
using System.Reflection;



namespace Controle.Controller
{
    internal partial class LojaController
    {

        /// <summary>
        /// Takes two lookups: first the scale by code to read its CodParametro, then the parameter
        /// set with that code. Any exception, including a null scale whose CodParametro is then
        /// read, is logged and turns into a null return, so callers must check for null. The
        /// finally block sets the progress bar bypass back to false on every path, success
        /// included.
        /// </summary>
        private ParametroBalancaTO ObtemParametrosBalanca(int codigoBalanca)
        {
            try
            {
                int codigoParametroBalanca = 0;
                ParametroBalancaTO parametroBalancaTO = new ParametroBalancaTO();

                // The using block disposes the scale business object before the parameter query
                // starts, so only one of the two is open at a time.
                using (BalancaNegocio balancaNegocio = new BalancaNegocio(this.CodigoLojaInt))
                {
                    BalancaTO balancaTO = balancaNegocio.SelecionaPorCodigo(codigoBalanca, true);
                    codigoParametroBalanca = balancaTO.CodParametro;
                }

                using (ParametroBalancaNegocio parametroBalanca = new ParametroBalancaNegocio(this.CodigoLojaInt))
                {
                    parametroBalancaTO = parametroBalanca.SelecionaPorCodigo(codigoParametroBalanca);
                }

                return parametroBalancaTO;
            }
            catch (Exception e)
            {
                LoggerApp.GeraLog(CategoriaLogAplicacao.EXCECAO, e, this.GetType().ToString(), MethodBase.GetCurrentMethod().Name, false, true);
                return null;
            }
            finally
            {
                BarraProgresso.SetByPassBarraProgresso(false);
            }
        }

        /// <summary>
        /// The "0000" format pads to at least four digits: 7 becomes "0007", while 12345 stays
        /// "12345" and is not cut. AppendLine ends the line with a newline, and WriteAllText
        /// replaces any existing file rather than appending.
        /// </summary>
        private void ExportaNumeroCarga(string caminhoParaExportar, int numeroCarga)
        {
            StringBuilder sb = new StringBuilder();
            sb.AppendLine(string.Format("{0:0000}", numeroCarga));
            File.WriteAllText(Metodos.CompositeFullPath(caminhoParaExportar, ConstantesComuns.ArquivoImportacaoNCARGA), sb.ToString());
        }

        /// <summary>
        /// Writes one code per line in list order; an empty list produces an empty file. Any
        /// existing file is overwritten.
        /// </summary>
        private void ExportaCodigoListaTOs(List<AbstractTO> lista, string nomeArquivo)
        {
            StringBuilder sb = new StringBuilder();
            foreach (var item in lista)
            {
                sb.AppendLine(item.Codigo.ToString());
            }
            File.WriteAllText(nomeArquivo, sb.ToString());
        }

        /// <summary>
        /// T is created by its full name from its own assembly, so it needs a public parameterless
        /// constructor and must also implement IExportaDadosBalancaFTP. A wrong type, a non-numeric
        /// _CodigoLoja in int.Parse, or a failure inside the export is only logged, and the caller
        /// gets no sign of it.
        /// </summary>
        private void ExportaNegocioParaFTP<T>(ExportaArquivoTO exportaArquivo, List<AbstractTO> listaVO) where T : AbstractNegocio
        {
            try
            {
                Type type = typeof(T);
                object serviceInstance = type.Assembly.CreateInstance(type.FullName);
                ((AbstractNegocio)serviceInstance).NumeroUnidadeNegocio = int.Parse(_CodigoLoja);
                ((IExportaDadosBalancaFTP)serviceInstance).ExportaParaBalancaFTP(exportaArquivo, listaVO);
            }
            catch (Exception e)
            {
                LoggerApp.GeraLog(CategoriaLogAplicacao.EXCECAO, e, this.GetType().ToString(), MethodBase.GetCurrentMethod().Name, false, true);
            }
        }

        /// <summary>
        /// Maps an entity and change type to a full path inside the export folder, e.g. TABELA_PLU
        /// with ALTERACAO joins the folder with ArquivoImportacaoAltItens. Most entities have a
        /// file for each of inclusion, alteration and exclusion; tare, keyboard and images have one
        /// for inclusion only.
        /// </summary>
        private string RecuperaArquivoExportarFTP(string pastaParaExportar, TipoExportacaoEnum tipo, EntidadeExportacaoEnum entidadeExportacao)
        {
            // Stays empty when the entity has no file for the requested type, e.g. TABELA_TARA
            // with EXCLUSAO, so callers must handle an empty path.
            string nomeArquivo = string.Empty;

            switch (entidadeExportacao)
            {
                case EntidadeExportacaoEnum.TABELA_PLU:
                    {
                        if (tipo == TipoExportacaoEnum.INCLUSAO)
                            nomeArquivo = Metodos.CompositeFullPath(pastaParaExportar, ConstantesComuns.ArquivoImportacaoItens);
                        else if (tipo == TipoExportacaoEnum.ALTERACAO)
                            nomeArquivo = Metodos.CompositeFullPath(pastaParaExportar, ConstantesComuns.ArquivoImportacaoAltItens);
                        else if (tipo == TipoExportacaoEnum.EXCLUSAO)
                            nomeArquivo = Metodos.CompositeFullPath(pastaParaExportar, ConstantesComuns.ArquivoImportacaoExcItens);
                        break;
                    }
                case EntidadeExportacaoEnum.TABELA_ITENS_ETIQUETA:
                    {
                        if (tipo == TipoExportacaoEnum.INCLUSAO)
                            nomeArquivo = Metodos.CompositeFullPath(pastaParaExportar, ConstantesComuns.ArquivoImportacaoIE);
                        else if (tipo == TipoExportacaoEnum.ALTERACAO)
                            nomeArquivo = Metodos.CompositeFullPath(pastaParaExportar, ConstantesComuns.ArquivoImportacaoAltIE);
                        else if (tipo == TipoExportacaoEnum.EXCLUSAO)
                            nomeArquivo = Metodos.CompositeFullPath(pastaParaExportar, ConstantesComuns.ArquivoImportacaoExcIE);
                        break;
                    }
                case EntidadeExportacaoEnum.TABELA_CONF_ETIQUETA_1:
                    {
                        if (tipo == TipoExportacaoEnum.INCLUSAO)
                            nomeArquivo = Metodos.CompositeFullPath(pastaParaExportar, ConstantesComuns.ArquivoImportacaoCE1);
                        else if (tipo == TipoExportacaoEnum.ALTERACAO)
                            nomeArquivo = Metodos.CompositeFullPath(pastaParaExportar, ConstantesComuns.ArquivoImportacaoAltCE1);
                        else if (tipo == TipoExportacaoEnum.EXCLUSAO)
                            nomeArquivo = Metodos.CompositeFullPath(pastaParaExportar, ConstantesComuns.ArquivoImportacaoExcCE1);
                        break;
                    }
                case EntidadeExportacaoEnum.TABELA_CONF_ETIQUETA_2:
                    {
                        if (tipo == TipoExportacaoEnum.INCLUSAO)
                            nomeArquivo = Metodos.CompositeFullPath(pastaParaExportar, ConstantesComuns.ArquivoImportacaoCE2);
                        else if (tipo == TipoExportacaoEnum.ALTERACAO)
                            nomeArquivo = Metodos.CompositeFullPath(pastaParaExportar, ConstantesComuns.ArquivoImportacaoAltCE2);
                        else if (tipo == TipoExportacaoEnum.EXCLUSAO)
                            nomeArquivo = Metodos.CompositeFullPath(pastaParaExportar, ConstantesComuns.ArquivoImportacaoExcCE2);
                        break;
                    }
                case EntidadeExportacaoEnum.TABELA_CONF_ETIQUETA_3:
                    {
                        if (tipo == TipoExportacaoEnum.INCLUSAO)
                            nomeArquivo = Metodos.CompositeFullPath(pastaParaExportar, ConstantesComuns.ArquivoImportacaoCE3);
                        else if (tipo == TipoExportacaoEnum.ALTERACAO)
                            nomeArquivo = Metodos.CompositeFullPath(pastaParaExportar, ConstantesComuns.ArquivoImportacaoAltCE3);
                        else if (tipo == TipoExportacaoEnum.EXCLUSAO)
                            nomeArquivo = Metodos.CompositeFullPath(pastaParaExportar, ConstantesComuns.ArquivoImportacaoExcCE3);
                        break;
                    }
                case EntidadeExportacaoEnum.TABELA_CONF_ETIQUETA_4:
                    {
                        if (tipo == TipoExportacaoEnum.INCLUSAO)
                            nomeArquivo = Metodos.CompositeFullPath(pastaParaExportar, ConstantesComuns.ArquivoImportacaoCE4);
                        else if (tipo == TipoExportacaoEnum.ALTERACAO)
                            nomeArquivo = Metodos.CompositeFullPath(pastaParaExportar, ConstantesComuns.ArquivoImportacaoAltCE4);
                        else if (tipo == TipoExportacaoEnum.EXCLUSAO)
                            nomeArquivo = Metodos.CompositeFullPath(pastaParaExportar, ConstantesComuns.ArquivoImportacaoExcCE4);
                        break;
                    }
                case EntidadeExportacaoEnum.TABELA_FORMACAO_NOME:
                    {
                        if (tipo == TipoExportacaoEnum.INCLUSAO)
                            nomeArquivo = Metodos.CompositeFullPath(pastaParaExportar, ConstantesComuns.ArquivoImportacaoFRN);
                        else if (tipo == TipoExportacaoEnum.ALTERACAO)
                            nomeArquivo = Metodos.CompositeFullPath(pastaParaExportar, ConstantesComuns.ArquivoImportacaoAltFRN);
                        else if (tipo == TipoExportacaoEnum.EXCLUSAO)
                            nomeArquivo = Metodos.CompositeFullPath(pastaParaExportar, ConstantesComuns.ArquivoImportacaoExcFRN);
                        break;
                    }
                case EntidadeExportacaoEnum.TABELA_FRACAO:
                    {
                        if (tipo == TipoExportacaoEnum.INCLUSAO)
                            nomeArquivo = Metodos.CompositeFullPath(pastaParaExportar, ConstantesComuns.ArquivoImportacaoFrac);
                        else if (tipo == TipoExportacaoEnum.ALTERACAO)
                            nomeArquivo = Metodos.CompositeFullPath(pastaParaExportar, ConstantesComuns.ArquivoImportacaoAltFrac);
                        else if (tipo == TipoExportacaoEnum.EXCLUSAO)
                            nomeArquivo = Metodos.CompositeFullPath(pastaParaExportar, ConstantesComuns.ArquivoImportacaoExcFrac);
                        break;
                    }
                case EntidadeExportacaoEnum.TABELA_INFORMACAO_NUTRICIONAL:
                    {
                        if (tipo == TipoExportacaoEnum.INCLUSAO)
                            nomeArquivo = Metodos.CompositeFullPath(pastaParaExportar, ConstantesComuns.ArquivoImportacaoIN);
                        else if (tipo == TipoExportacaoEnum.ALTERACAO)
                            nomeArquivo = Metodos.CompositeFullPath(pastaParaExportar, ConstantesComuns.ArquivoImportacaoAltIN);
                        else if (tipo == TipoExportacaoEnum.EXCLUSAO)
                            nomeArquivo = Metodos.CompositeFullPath(pastaParaExportar, ConstantesComuns.ArquivoImportacaoExcIN);
                        break;
                    }
                case EntidadeExportacaoEnum.TABELA_CONSERVACAO:
                    {
                        if (tipo == TipoExportacaoEnum.INCLUSAO)
                            nomeArquivo = Metodos.CompositeFullPath(pastaParaExportar, ConstantesComuns.ArquivoImportacaoCons);
                        else if (tipo == TipoExportacaoEnum.ALTERACAO)
                            nomeArquivo = Metodos.CompositeFullPath(pastaParaExportar, ConstantesComuns.ArquivoImportacaoAltCons);
                        else if (tipo == TipoExportacaoEnum.EXCLUSAO)
                            nomeArquivo = Metodos.CompositeFullPath(pastaParaExportar, ConstantesComuns.ArquivoImportacaoExcCons);
                        break;
                    }
                // Only inclusion has a file here; alteration or exclusion returns the empty
                // string.
                case EntidadeExportacaoEnum.TABELA_TARA:
                    {
                        if (tipo == TipoExportacaoEnum.INCLUSAO)
                            nomeArquivo = Metodos.CompositeFullPath(pastaParaExportar, ConstantesComuns.ArquivoImportacaoTara);
                        break;
                    }
                case EntidadeExportacaoEnum.TABELA_TECLADO:
                    {
                        if (tipo == TipoExportacaoEnum.INCLUSAO)
                            nomeArquivo = Metodos.CompositeFullPath(pastaParaExportar, ConstantesComuns.ArquivoImportacaoTeclado);
                        break;
                    }
                case EntidadeExportacaoEnum.TABELA_MIDIAS:
                    {
                        if (tipo == TipoExportacaoEnum.INCLUSAO)
                            nomeArquivo = Metodos.CompositeFullPath(pastaParaExportar, ConstantesComuns.ArquivoImportacaoMidias);
                        else if (tipo == TipoExportacaoEnum.ALTERACAO)
                            nomeArquivo = Metodos.CompositeFullPath(pastaParaExportar, ConstantesComuns.ArquivoImportacaoAltMidias);
                        else if (tipo == TipoExportacaoEnum.EXCLUSAO)
                            nomeArquivo = Metodos.CompositeFullPath(pastaParaExportar, ConstantesComuns.ArquivoImportacaoExcMidias);
                        break;
                    }
                // Images use the transfer file constant rather than one of the import file names
                // used by the other entities.
                case EntidadeExportacaoEnum.TABELA_IMAGENS:
                    {
                        if (tipo == TipoExportacaoEnum.INCLUSAO)
                            nomeArquivo = Metodos.CompositeFullPath(pastaParaExportar, ConstantesComuns.ArquivoTransferenciaImagem);
                        break;
                    }
                default:
                    // An entity with no case throws instead of returning empty, so a new enum
                    // value needs its own case here before it can be exported.
                    throw new Exception("Arquivo não informado para o tipo: " + entidadeExportacao.ToString());
            }

            return nomeArquivo;
        }

        /// <summary>
        /// Returns at once unless debug logging is switched on in MgvIni.
        /// </summary>
        private void OnDebugMsg(object sender, DebugMessage e)
        {
            if (!MgvIni.Controle_GeraLogDebug) return;

            // Only the time of day is logged, zero padded: 9:05:03.007 becomes "Data 09:05:03:007;
            // Mensagem - ..." and the date is dropped.
            string mensagem = string.Format("Data {0:00}:{1:00}:{2:00}:{3:000}; Mensagem - {4}", e.DataMensagem.Hour, e.DataMensagem.Minute, e.DataMensagem.Second, e.DataMensagem.Millisecond, e.Mensagem);
            LoggerApp.GeraLog(mensagem, CategoriaLogAplicacao.DEBUG, false, false);
        }

        /// <summary>
        /// Keeps one tolerance record per scale for each day and captured value: the current record
        /// for the scale is reused when it is from today and its value matches, otherwise a new one
        /// is started. decimal.Round uses banker's rounding, so 0.005 becomes 0.00 and 0.015
        /// becomes 0.02; a stored 0.00 and a capture of 0.004 match, and the existing record just
        /// gets a new time.
        /// </summary>
        private void LojaController_OnCapturaZeroBalanca(object sender, CapturaZeroBalanca e)
        {
            try
            {
                using (ToleranciaNegocio oToleranciaNegocio = new ToleranciaNegocio(CodigoLojaInt))
                {

                    // The filter limits the lookup to records of the scale that raised the event.
                    oToleranciaNegocio.Filtro = string.Format("{0} = {1}", "BAL_CODIGO", e.Balanca);

                    oToleranciaNegocio.Ultimo(null);

                    // If the current record does not belong to this scale, a new record is started
                    // instead of overwriting another scale's data.
                    if (oToleranciaNegocio.CodBalanca == e.Balanca)
                    {
                        if ((oToleranciaNegocio.Data.Date != DateTime.Now.Date) || (decimal.Round(oToleranciaNegocio.Valor, 2) != decimal.Round(e.ValorCaptura, 2)))
                            oToleranciaNegocio.Novo();
                    }
                    else
                    {
                        oToleranciaNegocio.Novo();
                    }

                    // These fields are written whether the record is new or reused. Valor is
                    // stored already rounded to two places so the next comparison uses the same
                    // precision.
                    oToleranciaNegocio.CodBalanca = e.Balanca;
                    oToleranciaNegocio.Data = DateTime.Now;
                    oToleranciaNegocio.Valor = decimal.Round(e.ValorCaptura, 2);
                    oToleranciaNegocio.Salva();

                    // The e-mail check runs after saving and gets the stored scale code and
                    // rounded value.
                    VerificaSeEnviaEMailTolerancia(oToleranciaNegocio.CodBalanca, oToleranciaNegocio.Valor);
                }

            }
            catch (Exception ex)
            {
                LoggerApp.GeraLog(CategoriaLogAplicacao.EXCECAO, ex, this.GetType().ToString(), MethodBase.GetCurrentMethod().Name, false, true);
            }
		}

		/// <summary>
		/// Keeps one printed-label row per scale and date. A zero count is ignored, so any existing
		/// row stays as it is.
		/// </summary>
		private void LojaController_OnEtiquetasBalanca(object sender, EtiquetaBalanca e)
		{
			try
			{

				using (EtqsImpressasNegocio oNegocio = new EtqsImpressasNegocio(CodigoLojaInt))
				{
					oNegocio.DefineFiltroData(e.Data);
					if (e.EtiquetasImpressas != 0)
					{
						// The date filter set above limits this lookup, so a row found for this
						// scale is from the event's date; if none is found a new row is started.
						if (!oNegocio.Localiza("BAL_CODIGO", e.Balanca.ToString(), null))
							oNegocio.Novo();


						oNegocio.CodBalanca = e.Balanca;
						oNegocio.Data = e.Data;
						// The count replaces the stored one rather than adding to it, so repeated
						// events for the same scale and date keep the last reported value.
						oNegocio.Valor = e.EtiquetasImpressas;
						oNegocio.Salva();
					}
				}

			}
			catch (Exception ex)
			{
				LoggerApp.GeraLog(CategoriaLogAplicacao.EXCECAO, ex, GetType().ToString(), MethodBase.GetCurrentMethod().Name, false, true);
			}

		}

		/// <summary>
		/// Same pattern as the label handler, but rows are keyed by scale, date and hour. A zero
		/// transaction count is ignored, and a nonzero one overwrites the stored count.
		/// </summary>
		private void LojaController_OnTransacaoBalanca(object sender, TransacaoBalanca e)
		{
			try
			{

				using (TransacoesNegocio oNegocio = new TransacoesNegocio(CodigoLojaInt))
				{
					oNegocio.DefineFiltroDataHora(e.Data, e.Hora);
					if (e.Transacao != 0)
					{
						if (!oNegocio.Localiza("BAL_CODIGO", e.Balanca.ToString(), null))
							oNegocio.Novo();

						oNegocio.CodBalanca = e.Balanca;
						oNegocio.Data = e.Data;
						oNegocio.Transacoes = e.Transacao;
						oNegocio.Hora = e.Hora;
						oNegocio.Salva();
					}
				}

			}
			catch (Exception ex)
			{
				LoggerApp.GeraLog(CategoriaLogAplicacao.EXCECAO, ex, this.GetType().ToString(), MethodBase.GetCurrentMethod().Name, false, true);
			}
		}

		/// <summary>
		/// Adds a scale's accumulated sale to the row for that item, scale and current day. Events
		/// for item codes not found in the item table are dropped without logging.
		/// </summary>
		private void LojaController_OnItemAcumuladoBalanca(object sender, ItemAcumuladoBalanca e)
		{
			try
			{

				using (ItemNegocio oItemNegocio = new ItemNegocio(this.CodigoLojaInt))
				{

					if (oItemNegocio.Localiza("ITN_CODIGO", (Convert.ToInt32(e.Acumulado.Item.Codigo).ToString()), null))
					{

						using (AcumuladosNegocio oNegocio = new AcumuladosNegocio(this.CodigoLojaInt))
						{
							// The day comes from the database server's GETDATE, both sides
							// formatted with style 103 (dd/mm/yyyy), not from the event, so sales
							// are booked on the server's current date.
							oNegocio.Filtro = string.Format("convert (varchar(20),GETDATE(),103) = convert (varchar(20),ACM_DATA,103) AND BAL_CODIGO = {0}", e.Balanca);
							if (!oNegocio.Localiza("ITN_CODIGO", (Convert.ToInt32(e.Acumulado.Item.Codigo).ToString()), null))
								oNegocio.Novo();

							oNegocio.CodBalanca = e.Balanca;
							oNegocio.CodItem = Convert.ToInt32(e.Acumulado.Item.Codigo);
							// Values are added to what the row already holds, e.g. a stored price
							// of 10.50 plus 2.30 gives 12.80; a new row starts from its defaults.
							oNegocio.Preco += e.Acumulado.Preco;
							// Unit, unit combo and packaged-unit items accumulate quantity; every
							// other sale type accumulates weight, so only one of the two fields
							// grows per event.
							if ((oItemNegocio.TipoVenda == TipoVendaEnum.UNIDADE) || (oItemNegocio.TipoVenda == TipoVendaEnum.COMBOUNIDADE) || (oItemNegocio.TipoVenda == TipoVendaEnum.UNIDADEEMBALADA))
							{
								oNegocio.Quantidade += e.Acumulado.Quantidade;
							}
							else
							{
								oNegocio.Peso += e.Acumulado.Peso;
							}



							// Transaction counts add up the same way, so each event is meant to be
							// booked once; booking it twice doubles the day's totals.
							oNegocio.Transacoes += e.Acumulado.Transacoes;
							oNegocio.Salva();
						}
					}
				}
			}
			catch (Exception ex)
			{
				LoggerApp.GeraLog(CategoriaLogAplicacao.EXCECAO, ex, this.GetType().ToString(), MethodBase.GetCurrentMethod().Name, false, true);
			}
		}

		/// <summary>
		/// Answers an image request only when the scale exists and the option is PEDEDEIMAGENS;
		/// otherwise the sender's list is left untouched. Any failure sets ImagensBalanca to null,
		/// so the sender can tell a failed load from an empty list.
		/// </summary>
		private void DadosFast_OnPedidoImagem(object sender, PedidoMessage e)
		{
			try
			{
				using (BalancaNegocio oBalanca = new BalancaNegocio(CodigoLojaInt))
				{

					if (oBalanca.Localiza(e.Balanca))
					{

						using (ImagemNegocio oNegocio = new ImagemNegocio(CodigoLojaInt))
						{


							if (e.OpcaoComunicacao == OpcoesComunicacaoEnum.PEDEDEIMAGENS)
							{

								List<AbstractTO> imagensAssociadasBalanca = oNegocio.ConsultaImagensAssociadasBalanca(e.Balanca, "selecionarImagensAssociadasTX");
								// Item images use only the first label in this list, so an empty
								// list throws on [0] and ends in the catch, which clears the
								// sender's images.
								List<AbstractTO> listaEtiquetasTO = SelecionaEtiquetas(oBalanca.CodEtiqueta, true);

								//carrega as imagens da Balança
								(sender as DadosRedeFast).ImagensBalanca = new List<AbstractTO>();

								using (ImagemEtiquetaNegocio oEtiquetaNegocio = new ImagemEtiquetaNegocio(this.CodigoLojaInt))
								{

									// Width and height are out values overwritten by each
									// EditaImagemParaTransmissao call and passed on at once, so
									// one image's size never leaks into the next.
									int larguraImagem = 0;
									int alturaImagem = 0;
									foreach (ImagemTO item in imagensAssociadasBalanca)
									{
										if (item.Posicionamento == PosicionamentoImagemEnum.ITEM)
										{
											// Item-positioned images are built once, against the
											// first label only.
											List<byte[]> imagemEtiqueta = oEtiquetaNegocio.EditaImagemParaTransmissao(item, (EtiquetaTO)listaEtiquetasTO[0], out larguraImagem, out alturaImagem);
											PassaInformacoesEtiqueta(sender as DadosRedeFast, item, (EtiquetaTO)listaEtiquetasTO[0], imagemEtiqueta, larguraImagem, alturaImagem);
										}
										else
										{

											//carrega os códigos das etiquetas associadas a balança
											foreach (EtiquetaTO oEtiqueta in listaEtiquetasTO)
											{
												//carrega as imagens de cada etiqueta
												List<byte[]> imagemEtiqueta = oEtiquetaNegocio.EditaImagemParaTransmissao(item, oEtiqueta, out larguraImagem, out alturaImagem);
												// Header and footer images are built once per label,
												// because their position comes from each label's own
												// layout.
												PassaInformacoesEtiqueta(sender as DadosRedeFast, item, oEtiqueta, imagemEtiqueta, larguraImagem, alturaImagem);
											}
										}
									}
								}
							}
						}
					}
				}
			}
			catch
			{
				(sender as DadosRedeFast).ImagensBalanca = null;
			}
		}
		/// <summary>
		/// Builds one image entry for a label and appends it to the sender's list. Position and
		/// ImagemCodigo depend on where the image sits: header uses 243 plus the label number,
		/// footer 240 plus the label number, and item uses the image's own code. With label number
		/// 2, a header gets 245 and a footer 242. A failure is logged and skips only this entry, so
		/// the other images still go out.
		/// </summary>
		private void PassaInformacoesEtiqueta(DadosRedeFast dadosRedeFast, ImagemTO img, EtiquetaTO etqTO, List<byte[]> imagemEditada, int larguraImagem, int alturaImagem)
		{
			try

			{
				ImagemEtiquetaTO etqImgTO = new ImagemEtiquetaTO();
				etqImgTO.Largura = larguraImagem;
				etqImgTO.Altura = alturaImagem;
				etqImgTO.TipoImagem = img.Posicionamento;
				etqImgTO.CodigoDaImagemNaTabelaImagem = Convert.ToInt32(img.Codigo);

				// A position other than these three leaves PosX, PosY and ImagemCodigo at their
				// defaults.
				switch (etqImgTO.TipoImagem)
				{
					case PosicionamentoImagemEnum.CABECALHO:
						etqImgTO.PosX = etqTO.XImgCabecalho;
						etqImgTO.PosY = etqTO.YImgCabecalho;
						etqImgTO.ImagemCodigo = 243 + etqTO.NumeroEtiqueta;
						break;
					case PosicionamentoImagemEnum.ITEM:
						etqImgTO.PosX = etqTO.XImgItem;
						etqImgTO.PosY = etqTO.YImgItem;
						etqImgTO.ImagemCodigo = Convert.ToInt32(img.Codigo);
						break;
					case PosicionamentoImagemEnum.RODAPE:
						etqImgTO.PosX = etqTO.XImgRodape;
						etqImgTO.PosY = etqTO.YImgRodape;
						etqImgTO.ImagemCodigo = 240 + etqTO.NumeroEtiqueta;
						break;
				}

				etqImgTO.EtiquetaCodigo = Convert.ToInt32(etqTO.Codigo);
				etqImgTO.DadosTransmissao.AddRange(imagemEditada);

				// The list must already exist, as the image request handler creates it first; if
				// it is null the exception is caught and logged here.
				dadosRedeFast.ImagensBalanca.Add(etqImgTO);
			}
			catch (Exception e)
			{
				LoggerApp.GeraLog(CategoriaLogAplicacao.EXCECAO, e, this.GetType().ToString(), MethodBase.GetCurrentMethod().Name, false, true);
			}

		}

		/// <summary>
		/// getEvento maps the communication option and data type to a log event; when no event
		/// matches, nothing is logged. Exceptions are not caught here and reach the caller, and the
		/// log business object is disposed when the using block ends.
		/// </summary>
		private void GeraLogProcesso11(OpcoesComunicacaoEnum opcoesComunicacao, TipoDadoEnum tipoDado, RetornoMsgLogEnum retornoMsgLogEnum, LogAlnolorMessageNegocio.SituacaoEnum situacao, int codBalanca)
		{
			using (LogAlnolorMessageNegocio oLogAlnolorMessageNegocio = LogAlnolorMessageNegocio.ObtemInstancia(CodigoLojaInt))
			{
				EventosLogEnumP11 evento;
				if (getEvento(opcoesComunicacao, tipoDado, out evento))
				{
					oLogAlnolorMessageNegocio.GeraLogProcesso11(evento, retornoMsgLogEnum, situacao, codBalanca);
				}
			}
		}
	}
}
