/*
 * Serves both directions of store-to-store synchronisation. The Exporta methods read one group's
 * table from the source store and convert every row to a TO, trimming text and turning 0/1 columns
 * into bools. The Importa methods write TOs into the store that owns an open import. That store is
 * found through the import record in the management database: IniciaImportacao creates it, every
 * group call resolves it again through LojaDaImportacao, and FinalizaImportacao hands the number
 * to Finaliza. All group imports run through Importa, which uses one SincronizacaoDadosNegocio per
 * call, writes record by record through a lambda and returns the distinct error messages.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.Linq;
using System.Text;
using System.Reflection;
using Alnolor.Componentes.Logger;
using Alnolor.MGV6.Comuns;
using Alnolor.MGV6.Comuns.EntidadesImportacao;
using Alnolor.MGV6.Comuns.Enums;
using Alnolor.MGV6.Comuns.TOs;
using Alnolor.MGV6.Comuns.Utils;
using Alnolor.MGV6.Negocio.Persistencia;

namespace Alnolor.MGV6.WCF
{
    /// <summary>
    /// Serviço web do MGV 6 (exportação e importação de dados entre lojas e com o MGV 6 Global), hospedado pela
    /// carga remota. Os membros são os que o código chama; o que fazem é o próximo passo da carga remota.
    /// </summary>
    public class MGVService : IMGVService, IDisposable
    {
        /// <summary>
        /// Abre uma importação para a loja (um registro em TBIMPORTACAOWS do banco de gerenciamento); Codigo do
        /// retorno é o número da importação. A palavra-chave não é conferida pelo serviço.
        /// </summary>
        public ERetornoImp IniciaImportacao(int loja, string palavraChave, int total, int tipo)
        {
            // Any failure, including one opening the management database, is logged and returned
            // as Importado = false with the exception message instead of reaching the caller as a
            // fault.
            try
            {
                // The import record goes to the management database, whose store code
                // InformacoesMGV provides, not to the store being imported into.
                using (ImportacaoWSNegocio negocio = new ImportacaoWSNegocio(InformacoesMGV.CodigoLojaTabelasGerenciamento()))
                {
                    return new ERetornoImp { Importado = true, Codigo = negocio.Inicia(loja, total, tipo) };
                }
            }
            catch (Exception ex)
            {
                // Logged under the synchronisation category with this class and method name.
                LoggerApp.GeraLog(CategoriaLogAplicacao.SincronizacaoControleSync, ex, GetType().ToString(), MethodBase.GetCurrentMethod().Name);
                return new ERetornoImp { Importado = false, Msg = ex.Message };
            }
        }

        /// <summary>As transações brutas da loja da importação vão para TBTRANSACAOBALANCARAW do banco de gerenciamento.</summary>
        public void ImportaTransacoesLoja(int numeroImportacao, byte[][] transacoes)
        {
            // No try/catch here: an unknown import number or a database error reaches the caller
            // as a fault. LojaDaImportacao runs first, so if it throws, nothing is inserted.
            int loja = LojaDaImportacao(numeroImportacao);
            using (TransacoesBalRawNegocio negocio = new TransacoesBalRawNegocio(InformacoesMGV.CodigoLojaTabelasGerenciamento()))
            {
                // A null array is treated as empty and inserts nothing.
                negocio.ImportaTransacoes(loja, transacoes ?? new byte[0][]);
            }
        }

        public void FinalizaImportacao(int numeroImportacao)
        {
            // As in ImportaTransacoesLoja, failures here are not caught.
            using (ImportacaoWSNegocio negocio = new ImportacaoWSNegocio(InformacoesMGV.CodigoLojaTabelasGerenciamento()))
            {
                negocio.Finaliza(numeroImportacao);
            }
        }

        /// <summary>
        /// Carga automática pedida por uma balança da loja: guarda o número de carga que a balança informou e devolve o
        /// número de carga do programa para ela; uma balança sem cadastro na loja fica com o número que informou.
        /// </summary>
        public int VerificaCargaAutomatica(int loja, string palavraChave, string balancaIP, int numCarga)
        {
            // The store comes straight from the caller, not from an import record.
            using (BalancaNegocio negocio = new BalancaNegocio(loja))
            {
                int codigo = negocio.SelecionaCodigoPorIP(balancaIP);
                // Example: a request from an IP with no scale record and numCarga 12 returns 12
                // and writes nothing.
                if (codigo == 0)
                    return numCarga;
                // The reported number is stored before the program's number is read, and that
                // second number is what the scale gets back.
                negocio.MarcaNumeroCargaBalanca(codigo, numCarga);
                return negocio.SelecionaNumeroCargaProgramaPorBalanca(codigo);
            }
        }

        /// <summary>Loja para a qual a importação aberta por IniciaImportacao foi pedida.</summary>
        private static int LojaDaImportacao(int numeroImportacao)
        {
            // Opens the management database for each lookup; Importa calls this once per group
            // call.
            using (ImportacaoWSNegocio negocio = new ImportacaoWSNegocio(InformacoesMGV.CodigoLojaTabelasGerenciamento()))
            {
                return negocio.LojaDaImportacao(numeroImportacao);
            }
        }

        #region exportação e importação dos grupos de dados

        private static SqlParameter P(string coluna, object valor)
        {
            return new SqlParameter("@" + coluna, valor ?? string.Empty);
        }

        private static DataTable Tabela(int loja, string tabela)
        {
            // The business object is disposed right after Seleciona; the returned DataTable is
            // used after that.
            using (SincronizacaoDadosNegocio negocio = new SincronizacaoDadosNegocio(loja))
            {
                return negocio.Seleciona(tabela);
            }
        }

        /// <summary>Os registros da tabela da loja de origem convertidos em TOs.</summary>
        private static IEnumerable<T> Exporta<T>(int lojaOrigem, string tabela, Func<DataRow, T> converte)
        {
            // ToList runs every conversion now, so a bad value in any row throws here rather than
            // when the caller enumerates.
            return Tabela(lojaOrigem, tabela).Rows.Cast<DataRow>().Select(converte).ToList();
        }

        /// <summary>
        /// Grava cada registro na loja da importação; devolve um retorno por erro diferente (vazio: tudo importado).
        /// Um registro que falha não impede os outros.
        /// </summary>
        private ERetornoImp[] Importa<T>(int numeroImportacao, IEnumerable<T> dados, Action<SincronizacaoDadosNegocio, T> grava)
        {
            List<ERetornoImp> erros = new List<ERetornoImp>();
            try
            {
                // LojaDaImportacao runs inside the outer try, so an unknown import number becomes
                // one error entry instead of a fault.
                using (SincronizacaoDadosNegocio negocio = new SincronizacaoDadosNegocio(LojaDaImportacao(numeroImportacao)))
                {
                    // A null dados is treated as empty and yields an empty array, the same result
                    // as full success.
                    foreach (T dado in dados ?? new T[0])
                    {
                        try
                        {
                            grava(negocio, dado);
                        }
                        catch (Exception ex)
                        {
                            // Errors are kept once per message: 100 records failing with the same
                            // message give one entry, and three different messages give three.
                            // Codigo carries the import number, not the record's code.
                            if (!erros.Any(e => e.Msg == ex.Message))
                                erros.Add(new ERetornoImp { Importado = false, Codigo = numeroImportacao, Msg = ex.Message });
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // A failure outside the record loop, such as the store lookup, opening the
                // business object or enumerating dados, adds one more entry after any record
                // errors.
                erros.Add(new ERetornoImp { Importado = false, Codigo = numeroImportacao, Msg = ex.Message });
            }
            foreach (ERetornoImp erro in erros)
                LoggerApp.GeraLog("Importação " + numeroImportacao + " (" + typeof(T).Name + "): " + erro.Msg, CategoriaLogAplicacao.SincronizacaoControleSync);
            return erros.ToArray();
        }

        private static string Texto(DataRow linha, string coluna)
        {
            // DBNull becomes an empty string and every other value is trimmed; for example, " 12 "
            // becomes "12".
            return linha[coluna] == DBNull.Value ? string.Empty : Convert.ToString(linha[coluna]).Trim();
        }

        /// <summary>Grupos de um texto por código (tabela com as colunas prefixo_CODIGO e prefixo_TEXTO).</summary>
        private ERetornoImp[] ImportaTexto<T>(int numeroImportacao, IEnumerable<T> dados, string tabela, string prefixo) where T : CampoExtraTO
        {
            // Column names are the prefix plus _CODIGO and _TEXTO; for example, prefix CE1 gives
            // @CE1_CODIGO and @CE1_TEXTO. Codigo must be numeric text, and a record that fails
            // int.Parse is reported through Importa and skipped.
            return Importa(numeroImportacao, dados, (n, d) => n.Grava(tabela, 1, P(prefixo + "_CODIGO", int.Parse(d.Codigo)), P(prefixo + "_TEXTO", d.Texto)));
        }

        public void ExportaBalanca(string palavraChave, int lojaOrigem, out IEnumerable<BalancaTO> dados)
        {
            // Only ETL_CODIGO is checked for NULL and kept as a null int; the other numeric
            // columns go through Convert and must hold values. BAL_ATIVA is true for any non-zero
            // value.
            dados = Exporta(lojaOrigem, "TBBALANCA", l => new BalancaTO
            {
                Codigo = Texto(l, "BAL_CODIGO"),
                EnderecoIP = Texto(l, "BAL_ENDERECOIP"),
                CodTipoBalanca = Convert.ToInt32(l["TBA_CODIGO"]),
                CodEtiquetLoja = l["ETL_CODIGO"] == DBNull.Value ? (int?)null : Convert.ToInt32(l["ETL_CODIGO"]),
                Ativa = Convert.ToInt32(l["BAL_ATIVA"]) != 0,
                Observacao = Texto(l, "BAL_OBSERVACAO"),
                DeviceId = Texto(l, "BAL_DEVICEID"),
                SharedKey = Texto(l, "BAL_SHAREDKEY")
            });
        }

        public void ExportaCampoExtra1(string palavraChave, int lojaOrigem, out IEnumerable<CampoExtra1TO> dados)
        {
            // Codigo stays text on export; ImportaCampoExtra1 parses it back to int.
            dados = Exporta(lojaOrigem, "TBCAMPOEXTRA1", l => new CampoExtra1TO { Codigo = Texto(l, "CE1_CODIGO"), Texto = Texto(l, "CE1_TEXTO") });
        }

        public void ExportaCampoExtra2(string palavraChave, int lojaOrigem, out IEnumerable<CampoExtra2TO> dados)
        {
            dados = Exporta(lojaOrigem, "TBCAMPOEXTRA2", l => new CampoExtra2TO { Codigo = Texto(l, "CE2_CODIGO"), Texto = Texto(l, "CE2_TEXTO") });
        }

        public void ExportaCampoExtra3(string palavraChave, int lojaOrigem, out IEnumerable<CampoExtra3TO> dados)
        {
            dados = Exporta(lojaOrigem, "TBCAMPOEXTRA3", l => new CampoExtra3TO { Codigo = Texto(l, "CE3_CODIGO"), Texto = Texto(l, "CE3_TEXTO") });
        }

        public void ExportaCampoExtra4(string palavraChave, int lojaOrigem, out IEnumerable<CampoExtra4TO> dados)
        {
            dados = Exporta(lojaOrigem, "TBCAMPOEXTRA4", l => new CampoExtra4TO { Codigo = Texto(l, "CE4_CODIGO"), Texto = Texto(l, "CE4_TEXTO") });
        }

        public void ExportaConservacao(string palavraChave, int lojaOrigem, out IEnumerable<ConservacaoTO> dados)
        {
            dados = Exporta(lojaOrigem, "TBCONSERVACAO", l => new ConservacaoTO { Codigo = Texto(l, "CON_CODIGO"), Texto = Texto(l, "CON_TEXTO") });
        }

        public void ExportaDepartamento(string palavraChave, int lojaOrigem, out IEnumerable<DepartamentoTO> dados)
        {
            // Any non-zero DEP_ATIVAMODOAUDITORIA reads as true; the import writes it back as 1 or
            // 0.
            dados = Exporta(lojaOrigem, "TBDEPARTAMENTO", l => new DepartamentoTO { Codigo = Texto(l, "DEP_CODIGO"), Descricao = Texto(l, "DEP_DESCRICAO"), AtivaModoAuditoria = Convert.ToInt32(l["DEP_ATIVAMODOAUDITORIA"]) != 0 });
        }

        public void ExportaFornecedor(string palavraChave, int lojaOrigem, out IEnumerable<FornecedorTO> dados)
        {
            dados = Exporta(lojaOrigem, "TBFORNECEDOR", l => new FornecedorTO { Codigo = Texto(l, "FOR_CODIGO"), Texto = Texto(l, "FOR_TEXTO") });
        }

        public void ExportaFracionador(string palavraChave, int lojaOrigem, out IEnumerable<FracionadorTO> dados)
        {
            dados = Exporta(lojaOrigem, "TBFRACIONADOR", l => new FracionadorTO { Codigo = Texto(l, "FRA_CODIGO"), Texto = Texto(l, "FRA_TEXTO") });
        }

        public void ExportaImagem(string palavraChave, int lojaOrigem, out IEnumerable<ImagemTO> dados)
        {
            // The stored int is cast to PosicionamentoImagemEnum; ImportaImagem casts it back to
            // int.
            dados = Exporta(lojaOrigem, "TBIMAGEM", l => new ImagemTO
            {
                Codigo = Texto(l, "IMG_CODIGO"),
                Descricao = Texto(l, "IMG_DESCRICAO"),
                Posicionamento = (PosicionamentoImagemEnum)Convert.ToInt32(l["IMG_POSICIONAMENTO"]),
                Arquivo = Texto(l, "IMG_ARQUIVO")
            });
        }

        public void ExportaInformacaoExtra(string palavraChave, int lojaOrigem, out IEnumerable<InformacaoExtraTO> dados)
        {
            dados = Exporta(lojaOrigem, "TBINFOEXTRA", l => new InformacaoExtraTO { Codigo = Texto(l, "IE_CODIGO"), Texto = Texto(l, "IE_TEXTO") });
        }

        public void ExportaInformacaoNutricional(string palavraChave, int lojaOrigem, out IEnumerable<InformacaoNutricionalTO> dados)
        {
            dados = Exporta(lojaOrigem, "TBSUPERVISAOINFONUTRI", l => new InformacaoNutricionalTO
            {
                Codigo = Texto(l, "IN_CODIGO"),
                Descricao = Texto(l, "IN_DESCRICAO"),
                Porcao = Texto(l, "IN_PORCAO"),
                ValorEnergetico = Convert.ToDecimal(l["IN_VALORENERGETICO"])
            });
        }

        public void ExportaItem(string palavraChave, int lojaOrigem, out IEnumerable<ItemTO> dados)
        {
            // Descricao comes from ITN_DESCRITIVO; prices go through Convert.ToDecimal, and
            // CodDepartamento links the item to a department code.
            dados = Exporta(lojaOrigem, "TBSUPERVISAOITENS", l => new ItemTO { Codigo = Texto(l, "ITN_CODIGO"), Descricao = Texto(l, "ITN_DESCRITIVO"), Preco = Convert.ToDecimal(l["ITN_PRECO"]),
                PrecoPromocional = Convert.ToDecimal(l["ITN_PRECOPROMOCIONAL"]), CodDepartamento = Convert.ToInt32(l["DEP_CODIGO"]) });
        }

        public void ExportaMensagensPromocionais(string palavraChave, int lojaOrigem, out IEnumerable<MensagemPublicitariaTO> dados)
        {
            // The lines table is read once, and each message then scans all of it for rows with
            // the same MPU_CODIGO, so m messages and n lines cost m × n comparisons.
            DataTable linhas = Tabela(lojaOrigem, "TBMENSAGEMLINHA");
            dados = Exporta(lojaOrigem, "TBMENSAGEMPUBLICITARIA", l => new MensagemPublicitariaTO
            {
                Codigo = Convert.ToInt32(l["MPU_CODIGO"]),
                Data = Convert.ToDateTime(l["MPU_DATA"]),
                ListaMensagemLinha = linhas.Rows.Cast<DataRow>().Where(m => Convert.ToInt32(m["MPU_CODIGO"]) == Convert.ToInt32(l["MPU_CODIGO"]))
                    .Select(m => new MensagemLinhaTO { Linha = Convert.ToInt32(m["MLI_LINHA"]), Texto = Texto(m, "MLI_TEXTO") }).ToList()
            });
        }

        public void ExportaOperadores(string palavraChave, int lojaOrigem, out IEnumerable<OperadorTO> dados)
        {
            // Operators carry no Codigo; OPE_OPERADOR is taken as text and written back as text.
            dados = Exporta(lojaOrigem, "TBOPERADOR", l => new OperadorTO
            {
                Operador = Texto(l, "OPE_OPERADOR"),
                Senha = Texto(l, "OPE_SENHA"),
                Bloqueado = Convert.ToInt32(l["OPE_BLOQUEADO"]) != 0,
                TipoUsuario = Convert.ToInt32(l["OPE_TIPOUSUARIO"]),
                Logoff = Convert.ToInt32(l["OPE_LOGOFF"]) != 0,
                TempoLogoff = Convert.ToInt32(l["OPE_TEMPOLOGOFF"])
            });
        }

        public void ExportaParametrosBalanca(string palavraChave, int lojaOrigem, out IEnumerable<ParametroBalancaTO> dados)
        {
            dados = Exporta(lojaOrigem, "TBPARAMETROBALANCA", l => new ParametroBalancaTO { Codigo = Texto(l, "PBA_CODIGO"), Descricao = Texto(l, "PBA_DESCRICAO") });
        }

        public void ExportaPercentualGlaciamento(string palavraChave, int lojaOrigem, out IEnumerable<PercentualGlaciamentoTO> dados)
        {
            dados = Exporta(lojaOrigem, "TBPERCENTUALGLACIAMENTO", l => new PercentualGlaciamentoTO { Codigo = Texto(l, "PGL_CODIGO"), Percentual = Convert.ToDecimal(l["PGL_PERCENTUAL"]) });
        }

        public void ExportaTaraPre(string palavraChave, int lojaOrigem, out IEnumerable<TaraTO> dados)
        {
            dados = Exporta(lojaOrigem, "TBTARA", l => new TaraTO { Codigo = Texto(l, "TAR_CODIGO"), Descricao = Texto(l, "TAR_DESCRICAO"), Peso = Convert.ToDecimal(l["TAR_PESO"]) });
        }

        public void ExportaTeclado(string palavraChave, int lojaOrigem, out IEnumerable<TecladoTO> dados)
        {
            // Keys and layers are each read once and matched to a keyboard by trimmed TEC_CODIGO
            // text, so "5" and " 5" match.
            DataTable teclas = Tabela(lojaOrigem, "TBTECLA"), camadas = Tabela(lojaOrigem, "TBINFLAYERTECLADO");
            dados = Exporta(lojaOrigem, "TBTECLADO", l => new TecladoTO
            {
                Codigo = Texto(l, "TEC_CODIGO"),
                Descricao = Texto(l, "TEC_DESCRICAO"),
                Teclas = teclas.Rows.Cast<DataRow>().Where(t => Texto(t, "TEC_CODIGO") == Texto(l, "TEC_CODIGO"))
                    .Select(t => new TeclaTO { Layer = Convert.ToInt32(t["TCL_LAYER"]), Posicao = Convert.ToInt32(t["TCL_POSICAO"]), CodItem = Convert.ToInt32(t["ITN_CODIGO"]) }).ToList(),
                Camadas = camadas.Rows.Cast<DataRow>().Where(c => Texto(c, "TEC_CODIGO") == Texto(l, "TEC_CODIGO"))
                    .Select(c => new InfLayerTecladoTO { Layer = Convert.ToInt32(c["ILT_LAYER"]), Descricao = Texto(c, "ILT_DESCRICAO"), MaisVendido = Convert.ToInt32(c["ILT_MAISVENDIDO"]) != 0 }).ToList()
            });
        }

        public void ExportaTextoGenerico(string palavraChave, int lojaOrigem, out IEnumerable<TextoGenericoTO> dados)
        {
            // Unlike most groups, Codigo is an int here, so the import writes it without parsing.
            dados = Exporta(lojaOrigem, "TBTEXTOGENERICO", l => new TextoGenericoTO { Codigo = Convert.ToInt32(l["TXG_CODIGO"]), Data = Convert.ToDateTime(l["TXG_DATA"]), TextoGenerico = Texto(l, "TXG_TEXTO") });
        }

        /// <summary>Os códigos das mídias da loja.</summary>
        public void ExportaMidias(string palavraChave, int lojaOrigem, out IEnumerable<int> midias)
        {
            // Only MID_CODIGO is read into the list; ExportaMidia fetches one media by such a
            // code.
            midias = Exporta(lojaOrigem, "TBMIDIA", l => Convert.ToInt32(l["MID_CODIGO"]));
        }

        /// <summary>Uma mídia da loja; sem ela, o retorno diz qual falta.</summary>
        public ERetornoExp ExportaMidia(string palavraChave, int lojaOrigem, int codMidia, out MidiaTO midia)
        {
            // Reads every media of the store, then compares the trimmed code text with
            // codMidia.ToString(): 7 matches "7" but not "007". A match sets midia and returns
            // null; no match leaves midia null and returns the message.
            midia = Exporta(lojaOrigem, "TBMIDIA", l => new MidiaTO { Codigo = Texto(l, "MID_CODIGO"), Descricao = Texto(l, "MID_DESCRICAO"), Arquivo = Texto(l, "MID_ARQUIVO") })
                .FirstOrDefault(m => m.Codigo == codMidia.ToString());
            return midia == null ? new ERetornoExp { Msg = "Mídia " + codMidia + " não encontrada na loja " + lojaOrigem } : null;
        }

        /// <summary>Tabelas técnicas do MGV: tipos de balança e limites de dados por tipo.</summary>
        private static readonly string[] TabelasConfiguracaoMGV = { "TBTIPOBALANCA", "TBLIMITEDADOS" };

        public void ExportaConfiguracaoMGV(string palavraChave, int lojaOrigem, out DataSet dados)
        {
            // A new DataSet is built on each call, with one table per entry of
            // TabelasConfiguracaoMGV, in that order.
            dados = new DataSet();
            // ImportaConfiguracaoMGV keeps only tables whose TableName is in
            // TabelasConfiguracaoMGV, so the names these tables carry decide whether they are
            // imported.
            foreach (string tabela in TabelasConfiguracaoMGV)
                dados.Tables.Add(Tabela(lojaOrigem, tabela));
        }

        /// <summary>As configurações do assistente do painel (base64 do texto UTF-8).</summary>
        public void ExportaConfiguracoesWizard(string palavraChave, int lojaOrigem, out string base64)
        {
            // Only the first row with TIPO_APP equal to TipoAppEnum.Painel is used; with none,
            // base64 is an empty string.
            DataRow painel = Tabela(lojaOrigem, "CONFIGURACAO_WIZARD").Rows.Cast<DataRow>().FirstOrDefault(l => Convert.ToInt32(l["TIPO_APP"]) == (int)TipoAppEnum.Painel);
            // Texto trims the settings text before it is encoded.
            base64 = painel == null ? string.Empty : Convert.ToBase64String(Encoding.UTF8.GetBytes(Texto(painel, "CONFIGURACOES")));
        }

        public ERetornoImp[] ImportaBalanca(int numeroImportacao, IEnumerable<BalancaTO> dados)
        {
            // @ETL_CODIGO is typed as Int and set to DBNull for a null CodEtiquetLoja, since P
            // would send an empty string; bools are written as 1 or 0.
            return Importa(numeroImportacao, dados, (n, d) => n.Grava("TBBALANCA", 1, P("BAL_CODIGO", int.Parse(d.Codigo)), P("BAL_ENDERECOIP", d.EnderecoIP),
                P("TBA_CODIGO", d.CodTipoBalanca), new SqlParameter("@ETL_CODIGO", SqlDbType.Int) { Value = (object)d.CodEtiquetLoja ?? DBNull.Value },
                P("BAL_ATIVA", d.Ativa ? 1 : 0), P("BAL_OBSERVACAO", d.Observacao), P("BAL_DEVICEID", d.DeviceId), P("BAL_SHAREDKEY", d.SharedKey)));
        }

        public ERetornoImp[] ImportaCampoExtra1(int numeroImportacao, IEnumerable<CampoExtra1TO> dados)
        {
            // Delegates to ImportaTexto with the table and column prefix for this group; the other
            // text groups below do the same.
            return ImportaTexto(numeroImportacao, dados, "TBCAMPOEXTRA1", "CE1");
        }

        public ERetornoImp[] ImportaCampoExtra2(int numeroImportacao, IEnumerable<CampoExtra2TO> dados)
        {
            return ImportaTexto(numeroImportacao, dados, "TBCAMPOEXTRA2", "CE2");
        }

        public ERetornoImp[] ImportaCampoExtra3(int numeroImportacao, IEnumerable<CampoExtra3TO> dados)
        {
            return ImportaTexto(numeroImportacao, dados, "TBCAMPOEXTRA3", "CE3");
        }

        public ERetornoImp[] ImportaCampoExtra4(int numeroImportacao, IEnumerable<CampoExtra4TO> dados)
        {
            return ImportaTexto(numeroImportacao, dados, "TBCAMPOEXTRA4", "CE4");
        }

        public ERetornoImp[] ImportaConservacao(int numeroImportacao, IEnumerable<ConservacaoTO> dados)
        {
            return ImportaTexto(numeroImportacao, dados, "TBCONSERVACAO", "CON");
        }

        public ERetornoImp[] ImportaDepartamento(int numeroImportacao, IEnumerable<DepartamentoTO> dados)
        {
            // Department codes are parsed to int, and the audit flag is stored as 1 or 0.
            return Importa(numeroImportacao, dados, (n, d) => n.Grava("TBDEPARTAMENTO", 1, P("DEP_CODIGO", int.Parse(d.Codigo)), P("DEP_DESCRICAO", d.Descricao),
                P("DEP_ATIVAMODOAUDITORIA", d.AtivaModoAuditoria ? 1 : 0)));
        }

        public ERetornoImp[] ImportaFornecedor(int numeroImportacao, IEnumerable<FornecedorTO> dados)
        {
            return ImportaTexto(numeroImportacao, dados, "TBFORNECEDOR", "FOR");
        }

        public ERetornoImp[] ImportaFracionador(int numeroImportacao, IEnumerable<FracionadorTO> dados)
        {
            return ImportaTexto(numeroImportacao, dados, "TBFRACIONADOR", "FRA");
        }

        public ERetornoImp[] ImportaImagem(int numeroImportacao, IEnumerable<ImagemTO> dados)
        {
            // Posicionamento is written back as its underlying int.
            return Importa(numeroImportacao, dados, (n, d) => n.Grava("TBIMAGEM", 1, P("IMG_CODIGO", int.Parse(d.Codigo)), P("IMG_DESCRICAO", d.Descricao),
                P("IMG_POSICIONAMENTO", (int)d.Posicionamento), P("IMG_ARQUIVO", d.Arquivo)));
        }

        public ERetornoImp[] ImportaInformacaoExtra(int numeroImportacao, IEnumerable<InformacaoExtraTO> dados)
        {
            return ImportaTexto(numeroImportacao, dados, "TBINFOEXTRA", "IE");
        }

        public ERetornoImp[] ImportaInformacaoNutricional(int numeroImportacao, IEnumerable<InformacaoNutricionalTO> dados)
        {
            // ValorEnergetico is passed as a decimal; Descricao and Porcao go through P, so null
            // becomes ''.
            return Importa(numeroImportacao, dados, (n, d) => n.Grava("TBSUPERVISAOINFONUTRI", 1, P("IN_CODIGO", int.Parse(d.Codigo)), P("IN_DESCRICAO", d.Descricao),
                P("IN_PORCAO", d.Porcao), P("IN_VALORENERGETICO", d.ValorEnergetico)));
        }

        public ERetornoImp[] ImportaItem(int numeroImportacao, IEnumerable<ItemTO> dados)
        {
            // Codigo is parsed to int; the price, promotional price and department are passed as
            // they are.
            return Importa(numeroImportacao, dados, (n, d) => n.Grava("TBSUPERVISAOITENS", 1, P("ITN_CODIGO", int.Parse(d.Codigo)), P("ITN_DESCRITIVO", d.Descricao), P("ITN_PRECO", d.Preco),
                P("ITN_PRECOPROMOCIONAL", d.PrecoPromocional), P("DEP_CODIGO", d.CodDepartamento)));
        }

        /// <summary>Cada mensagem com suas linhas (as linhas antigas da mensagem saem).</summary>
        public ERetornoImp[] ImportaMensagensPromocionais(int numeroImportacao, IEnumerable<MensagemPublicitariaTO> dados)
        {
            return Importa(numeroImportacao, dados, (n, d) =>
            {
                // Order per message: save the header, delete all its stored lines, then insert the
                // lines sent. A null ListaMensagemLinha leaves the message with no lines. If one
                // line fails, the lines after it are not written and the message is reported once
                // through Importa.
                n.Grava("TBMENSAGEMPUBLICITARIA", 1, P("MPU_CODIGO", d.Codigo), P("MPU_DATA", d.Data));
                n.Apaga("TBMENSAGEMLINHA", P("MPU_CODIGO", d.Codigo));
                foreach (MensagemLinhaTO linha in d.ListaMensagemLinha ?? new List<MensagemLinhaTO>())
                    n.Grava("TBMENSAGEMLINHA", 2, P("MPU_CODIGO", d.Codigo), P("MLI_LINHA", linha.Linha), P("MLI_TEXTO", linha.Texto));
            });
        }

        public ERetornoImp[] ImportaOperador(int numeroImportacao, IEnumerable<OperadorTO> dados)
        {
            // OPE_OPERADOR is passed as text, without int.Parse, matching the export.
            return Importa(numeroImportacao, dados, (n, d) => n.Grava("TBOPERADOR", 1, P("OPE_OPERADOR", d.Operador), P("OPE_SENHA", d.Senha), P("OPE_BLOQUEADO", d.Bloqueado ? 1 : 0),
                P("OPE_TIPOUSUARIO", d.TipoUsuario), P("OPE_LOGOFF", d.Logoff ? 1 : 0), P("OPE_TEMPOLOGOFF", d.TempoLogoff)));
        }

        public ERetornoImp[] ImportaParametrosBalanca(int numeroImportacao, IEnumerable<ParametroBalancaTO> dados)
        {
            return Importa(numeroImportacao, dados, (n, d) => n.Grava("TBPARAMETROBALANCA", 1, P("PBA_CODIGO", int.Parse(d.Codigo)), P("PBA_DESCRICAO", d.Descricao)));
        }

        public ERetornoImp[] ImportaPercentualGlaciamento(int numeroImportacao, IEnumerable<PercentualGlaciamentoTO> dados)
        {
            return Importa(numeroImportacao, dados, (n, d) => n.Grava("TBPERCENTUALGLACIAMENTO", 1, P("PGL_CODIGO", int.Parse(d.Codigo)), P("PGL_PERCENTUAL", d.Percentual)));
        }

        public ERetornoImp[] ImportaTaraPre(int numeroImportacao, IEnumerable<TaraTO> dados)
        {
            return Importa(numeroImportacao, dados, (n, d) => n.Grava("TBTARA", 1, P("TAR_CODIGO", int.Parse(d.Codigo)), P("TAR_DESCRICAO", d.Descricao), P("TAR_PESO", d.Peso)));
        }

        /// <summary>Cada teclado com suas teclas e camadas (as antigas do teclado saem).</summary>
        public ERetornoImp[] ImportaTeclado(int numeroImportacao, IEnumerable<TecladoTO> dados)
        {
            return Importa(numeroImportacao, dados, (n, d) =>
            {
                // Parsed once before any write, so a non-numeric code fails the keyboard with
                // nothing written for it.
                int codigo = int.Parse(d.Codigo);
                n.Grava("TBTECLADO", 1, P("TEC_CODIGO", codigo), P("TEC_DESCRICAO", d.Descricao));
                // Keys and layers are each replaced by deleting the keyboard's rows before
                // inserting the ones sent, and a null list leaves none. A failing insert stops the
                // rest of this keyboard.
                n.Apaga("TBTECLA", P("TEC_CODIGO", codigo));
                foreach (TeclaTO tecla in d.Teclas ?? new List<TeclaTO>())
                    n.Grava("TBTECLA", 3, P("TEC_CODIGO", codigo), P("TCL_LAYER", tecla.Layer), P("TCL_POSICAO", tecla.Posicao), P("ITN_CODIGO", tecla.CodItem));
                n.Apaga("TBINFLAYERTECLADO", P("TEC_CODIGO", codigo));
                foreach (InfLayerTecladoTO camada in d.Camadas ?? new List<InfLayerTecladoTO>())
                    n.Grava("TBINFLAYERTECLADO", 2, P("TEC_CODIGO", codigo), P("ILT_LAYER", camada.Layer), P("ILT_DESCRICAO", camada.Descricao), P("ILT_MAISVENDIDO", camada.MaisVendido ? 1 : 0));
            });
        }

        public ERetornoImp[] ImportaTextoGenerico(int numeroImportacao, IEnumerable<TextoGenericoTO> dados)
        {
            // Codigo and Data go in as they are, since TextoGenericoTO already holds them as int
            // and DateTime.
            return Importa(numeroImportacao, dados, (n, d) => n.Grava("TBTEXTOGENERICO", 1, P("TXG_CODIGO", d.Codigo), P("TXG_DATA", d.Data), P("TXG_TEXTO", d.TextoGenerico)));
        }

        public ERetornoImp[] ImportaMidia(int numeroImportacao, MidiaTO midia)
        {
            // The single media is wrapped in an array so Importa handles it; a null midia fails at
            // d.Codigo and comes back as one error entry.
            return Importa(numeroImportacao, new[] { midia }, (n, d) => n.Grava("TBMIDIA", 1, P("MID_CODIGO", int.Parse(d.Codigo)), P("MID_DESCRICAO", d.Descricao), P("MID_ARQUIVO", d.Arquivo)));
        }

        /// <summary>As tabelas técnicas da loja da importação passam a ser as do DataSet.</summary>
        public ERetornoImp[] ImportaConfiguracaoMGV(int numeroImportacao, DataSet dados)
        {
            // dados.Tables is read before Importa's try, so a null DataSet reaches the caller as a
            // fault. Each matching table goes to Substitui whole, and the others are ignored.
            return Importa(numeroImportacao, dados.Tables.Cast<DataTable>().Where(t => TabelasConfiguracaoMGV.Contains(t.TableName)), (n, d) => n.Substitui(d));
        }

        public ERetornoImp[] ImportaWizardGlobal(int numeroImportacao, string base64)
        {
            // The base64 is decoded inside the lambda, so invalid or null text comes back as one
            // error entry. A valid value is stored as the Painel row's CONFIGURACOES, mirroring
            // ExportaConfiguracoesWizard.
            return Importa(numeroImportacao, new[] { base64 }, (n, d) => n.Grava("CONFIGURACAO_WIZARD", 1, P("TIPO_APP", (int)TipoAppEnum.Painel), P("CONFIGURACOES", Encoding.UTF8.GetString(Convert.FromBase64String(d)))));
        }

        #endregion

        /// <summary>
        /// Nothing to release: each method opens and disposes its own business objects.
        /// </summary>
        public void Dispose()
        {
        }
    }
}
