using System;
using System.Collections.Generic;
using System.Data;
using System.Reflection;
using Alnolor.Componentes.Logger;
using Alnolor.MGV6.Comuns;
using Alnolor.MGV6.Comuns.EntidadesImportacao;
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
            try
            {
                using (ImportacaoWSNegocio negocio = new ImportacaoWSNegocio(InformacoesMGV.CodigoLojaTabelasGerenciamento()))
                {
                    return new ERetornoImp { Importado = true, Codigo = negocio.Inicia(loja, total, tipo) };
                }
            }
            catch (Exception ex)
            {
                LoggerApp.GeraLog(CategoriaLogAplicacao.SincronizacaoControleSync, ex, GetType().ToString(), MethodBase.GetCurrentMethod().Name);
                return new ERetornoImp { Importado = false, Msg = ex.Message };
            }
        }

        /// <summary>As transações brutas da loja da importação vão para TBTRANSACAOBALANCARAW do banco de gerenciamento.</summary>
        public void ImportaTransacoesLoja(int numeroImportacao, byte[][] transacoes)
        {
            int loja = LojaDaImportacao(numeroImportacao);
            using (TransacoesBalRawNegocio negocio = new TransacoesBalRawNegocio(InformacoesMGV.CodigoLojaTabelasGerenciamento()))
            {
                negocio.ImportaTransacoes(loja, transacoes ?? new byte[0][]);
            }
        }

        public void FinalizaImportacao(int numeroImportacao)
        {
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
            using (BalancaNegocio negocio = new BalancaNegocio(loja))
            {
                int codigo = negocio.SelecionaCodigoPorIP(balancaIP);
                if (codigo == 0)
                    return numCarga;
                negocio.MarcaNumeroCargaBalanca(codigo, numCarga);
                return negocio.SelecionaNumeroCargaProgramaPorBalanca(codigo);
            }
        }

        /// <summary>Loja para a qual a importação aberta por IniciaImportacao foi pedida.</summary>
        private static int LojaDaImportacao(int numeroImportacao)
        {
            using (ImportacaoWSNegocio negocio = new ImportacaoWSNegocio(InformacoesMGV.CodigoLojaTabelasGerenciamento()))
            {
                return negocio.LojaDaImportacao(numeroImportacao);
            }
        }

        public void ExportaBalanca(string palavraChave, int lojaOrigem, out IEnumerable<BalancaTO> dados)
        {
            throw new NotImplementedException();
        }

        public void ExportaCampoExtra1(string palavraChave, int lojaOrigem, out IEnumerable<CampoExtra1TO> dados)
        {
            throw new NotImplementedException();
        }

        public void ExportaCampoExtra2(string palavraChave, int lojaOrigem, out IEnumerable<CampoExtra2TO> dados)
        {
            throw new NotImplementedException();
        }

        public void ExportaCampoExtra3(string palavraChave, int lojaOrigem, out IEnumerable<CampoExtra3TO> dados)
        {
            throw new NotImplementedException();
        }

        public void ExportaCampoExtra4(string palavraChave, int lojaOrigem, out IEnumerable<CampoExtra4TO> dados)
        {
            throw new NotImplementedException();
        }

        public void ExportaConservacao(string palavraChave, int lojaOrigem, out IEnumerable<ConservacaoTO> dados)
        {
            throw new NotImplementedException();
        }

        public void ExportaDepartamento(string palavraChave, int lojaOrigem, out IEnumerable<DepartamentoTO> dados)
        {
            throw new NotImplementedException();
        }

        public void ExportaFornecedor(string palavraChave, int lojaOrigem, out IEnumerable<FornecedorTO> dados)
        {
            throw new NotImplementedException();
        }

        public void ExportaFracionador(string palavraChave, int lojaOrigem, out IEnumerable<FracionadorTO> dados)
        {
            throw new NotImplementedException();
        }

        public void ExportaImagem(string palavraChave, int lojaOrigem, out IEnumerable<ImagemTO> dados)
        {
            throw new NotImplementedException();
        }

        public void ExportaInformacaoExtra(string palavraChave, int lojaOrigem, out IEnumerable<InformacaoExtraTO> dados)
        {
            throw new NotImplementedException();
        }

        public void ExportaInformacaoNutricional(string palavraChave, int lojaOrigem, out IEnumerable<InformacaoNutricionalTO> dados)
        {
            throw new NotImplementedException();
        }

        public void ExportaItem(string palavraChave, int lojaOrigem, out IEnumerable<ItemTO> dados)
        {
            throw new NotImplementedException();
        }

        public void ExportaMensagensPromocionais(string palavraChave, int lojaOrigem, out IEnumerable<MensagemPublicitariaTO> dados)
        {
            throw new NotImplementedException();
        }

        public void ExportaOperadores(string palavraChave, int lojaOrigem, out IEnumerable<OperadorTO> dados)
        {
            throw new NotImplementedException();
        }

        public void ExportaParametrosBalanca(string palavraChave, int lojaOrigem, out IEnumerable<ParametroBalancaTO> dados)
        {
            throw new NotImplementedException();
        }

        public void ExportaPercentualGlaciamento(string palavraChave, int lojaOrigem, out IEnumerable<PercentualGlaciamentoTO> dados)
        {
            throw new NotImplementedException();
        }

        public void ExportaTaraPre(string palavraChave, int lojaOrigem, out IEnumerable<TaraTO> dados)
        {
            throw new NotImplementedException();
        }

        public void ExportaTeclado(string palavraChave, int lojaOrigem, out IEnumerable<TecladoTO> dados)
        {
            throw new NotImplementedException();
        }

        public void ExportaTextoGenerico(string palavraChave, int lojaOrigem, out IEnumerable<TextoGenericoTO> dados)
        {
            throw new NotImplementedException();
        }

        public void ExportaMidias(string palavraChave, int lojaOrigem, out IEnumerable<int> midias)
        {
            throw new NotImplementedException();
        }

        public ERetornoExp ExportaMidia(string palavraChave, int lojaOrigem, int codMidia, out MidiaTO midia)
        {
            throw new NotImplementedException();
        }

        public void ExportaConfiguracaoMGV(string palavraChave, int lojaOrigem, out DataSet dados)
        {
            throw new NotImplementedException();
        }

        public void ExportaConfiguracoesWizard(string palavraChave, int lojaOrigem, out string base64)
        {
            throw new NotImplementedException();
        }

        public ERetornoImp[] ImportaBalanca(int numeroImportacao, IEnumerable<BalancaTO> dados)
        {
            throw new NotImplementedException();
        }

        public ERetornoImp[] ImportaCampoExtra1(int numeroImportacao, IEnumerable<CampoExtra1TO> dados)
        {
            throw new NotImplementedException();
        }

        public ERetornoImp[] ImportaCampoExtra2(int numeroImportacao, IEnumerable<CampoExtra2TO> dados)
        {
            throw new NotImplementedException();
        }

        public ERetornoImp[] ImportaCampoExtra3(int numeroImportacao, IEnumerable<CampoExtra3TO> dados)
        {
            throw new NotImplementedException();
        }

        public ERetornoImp[] ImportaCampoExtra4(int numeroImportacao, IEnumerable<CampoExtra4TO> dados)
        {
            throw new NotImplementedException();
        }

        public ERetornoImp[] ImportaConservacao(int numeroImportacao, IEnumerable<ConservacaoTO> dados)
        {
            throw new NotImplementedException();
        }

        public ERetornoImp[] ImportaDepartamento(int numeroImportacao, IEnumerable<DepartamentoTO> dados)
        {
            throw new NotImplementedException();
        }

        public ERetornoImp[] ImportaFornecedor(int numeroImportacao, IEnumerable<FornecedorTO> dados)
        {
            throw new NotImplementedException();
        }

        public ERetornoImp[] ImportaFracionador(int numeroImportacao, IEnumerable<FracionadorTO> dados)
        {
            throw new NotImplementedException();
        }

        public ERetornoImp[] ImportaImagem(int numeroImportacao, IEnumerable<ImagemTO> dados)
        {
            throw new NotImplementedException();
        }

        public ERetornoImp[] ImportaInformacaoExtra(int numeroImportacao, IEnumerable<InformacaoExtraTO> dados)
        {
            throw new NotImplementedException();
        }

        public ERetornoImp[] ImportaInformacaoNutricional(int numeroImportacao, IEnumerable<InformacaoNutricionalTO> dados)
        {
            throw new NotImplementedException();
        }

        public ERetornoImp[] ImportaItem(int numeroImportacao, IEnumerable<ItemTO> dados)
        {
            throw new NotImplementedException();
        }

        public ERetornoImp[] ImportaMensagensPromocionais(int numeroImportacao, IEnumerable<MensagemPublicitariaTO> dados)
        {
            throw new NotImplementedException();
        }

        public ERetornoImp[] ImportaOperador(int numeroImportacao, IEnumerable<OperadorTO> dados)
        {
            throw new NotImplementedException();
        }

        public ERetornoImp[] ImportaParametrosBalanca(int numeroImportacao, IEnumerable<ParametroBalancaTO> dados)
        {
            throw new NotImplementedException();
        }

        public ERetornoImp[] ImportaPercentualGlaciamento(int numeroImportacao, IEnumerable<PercentualGlaciamentoTO> dados)
        {
            throw new NotImplementedException();
        }

        public ERetornoImp[] ImportaTaraPre(int numeroImportacao, IEnumerable<TaraTO> dados)
        {
            throw new NotImplementedException();
        }

        public ERetornoImp[] ImportaTeclado(int numeroImportacao, IEnumerable<TecladoTO> dados)
        {
            throw new NotImplementedException();
        }

        public ERetornoImp[] ImportaTextoGenerico(int numeroImportacao, IEnumerable<TextoGenericoTO> dados)
        {
            throw new NotImplementedException();
        }

        public ERetornoImp[] ImportaMidia(int numeroImportacao, MidiaTO midia)
        {
            throw new NotImplementedException();
        }

        public ERetornoImp[] ImportaConfiguracaoMGV(int numeroImportacao, DataSet dados)
        {
            throw new NotImplementedException();
        }

        public ERetornoImp[] ImportaWizardGlobal(int numeroImportacao, string base64)
        {
            throw new NotImplementedException();
        }

        public void Dispose()
        {
        }
    }
}
