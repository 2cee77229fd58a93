using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using Alnolor.Componentes;
using Alnolor.MGV6.Comuns.Enums;
using Alnolor.MGV6.Comuns.Exceptions;
using Alnolor.MGV6.Comuns.TOs;
using Alnolor.MGV6.Negocio.Persistencia;

namespace Alnolor.MGV6.Negocio.Importacao
{
    /// <summary>
    /// Importação dos arquivos da carga remota para o banco da loja. Arquivos (";" separa os campos):
    /// ITENS.TXT "codigo;descricao;preco" (preço com ponto); PDV_VALIDADE_*.TXT "codigo da transação;dd/MM/yyyy" (venda no PDV);
    /// chaves de criptografia CHAVE_PRIVADA.TXT, CHAVE_PUBLICA.TXT, CHAVE_SSL.TXT e ATUALIZACAO.ECR (conteúdo guardado inteiro).
    /// O arquivo de sinalização SINALIZACAO.TXT diz que a pasta está pronta; depois da importação vira SINALIZACAO.IMP.
    /// </summary>
    public class ImportarArquivo
    {
        public const string ArquivoSinalizacao = "SINALIZACAO.TXT";

        private static readonly Dictionary<TipoDadoEnum, string> ArquivosPorTipo = new Dictionary<TipoDadoEnum, string>
        {
            { TipoDadoEnum.Arquivos, "ITENS.TXT" },
            { TipoDadoEnum.PadraoArquivoCRPrivate, "CHAVE_PRIVADA.TXT" },
            { TipoDadoEnum.PadraoArquivoCRPublic, "CHAVE_PUBLICA.TXT" },
            { TipoDadoEnum.PadraoArquivoCRSSL, "CHAVE_SSL.TXT" },
            { TipoDadoEnum.PadraoArquivoECr, "ATUALIZACAO.ECR" }
        };

        public int NumeroUnidadeNegocio { get; set; }

        /// <summary>padraoExito: a pasta é de chaves; um sinal vale para todas as chaves que nela houver.</summary>
        public bool VerificaArquivoSinalizacao(string pasta, bool padraoExito)
        {
            return !string.IsNullOrEmpty(pasta) && File.Exists(pasta.CompositeFullPath(ArquivoSinalizacao));
        }

        /// <summary>Na pasta de chaves (padraoExito) o sinal só vira .IMP quando nenhuma chave resta a importar.</summary>
        public void RenomeiaArquivoSinalizacao(string pasta, bool padraoExito)
        {
            string sinal = pasta.CompositeFullPath(ArquivoSinalizacao);
            if (!File.Exists(sinal) || (padraoExito && new[] { TipoDadoEnum.PadraoArquivoCRPrivate, TipoDadoEnum.PadraoArquivoCRPublic, TipoDadoEnum.PadraoArquivoCRSSL }.Any(t => File.Exists(pasta.CompositeFullPath(ArquivosPorTipo[t])))))
                return;
            string importado = Path.ChangeExtension(sinal, ".IMP");
            if (File.Exists(importado))
                File.Delete(importado);
            File.Move(sinal, importado);
        }

        /// <summary>Copia os arquivos para HISTORICO\ na pasta deles, com data e hora no nome.</summary>
        public void SalvaArqHist(string[] arquivos, int codigoLoja)
        {
            foreach (string arquivo in arquivos)
            {
                string historico = Path.GetDirectoryName(arquivo).CompositeFullPath("HISTORICO");
                Directory.CreateDirectory(historico);
                File.Copy(arquivo, historico.CompositeFullPath(DateTime.Now.ToString("yyyyMMddHHmmss_") + Path.GetFileName(arquivo)), true);
            }
        }

        /// <summary>
        /// Importa o arquivo do tipo tipoPasta que houver na pasta e o apaga; falso quando não havia arquivo.
        /// </summary>
        public bool RealizaImportacaoDeArquivos(string pasta, bool copiaHistorico, LojaTO loja, bool cargaRemota, bool manual, out bool importouReqAcumulados, TipoDadoEnum tipoPasta)
        {
            importouReqAcumulados = false;
            string arquivo = pasta.CompositeFullPath(ArquivosPorTipo[tipoPasta]);
            if (!File.Exists(arquivo))
                return false;
            if (copiaHistorico)
                SalvaArqHist(new[] { arquivo }, loja.CodigoInt);
            if (tipoPasta == TipoDadoEnum.Arquivos)
            {
                using (ItemNegocio negocio = new ItemNegocio(NumeroUnidadeNegocio))
                {
                    var existentes = negocio.SelecionaDicionarioTOs(true);
                    foreach (string[] campos in File.ReadAllLines(arquivo).Where(l => l.Trim() != "").Select(l => l.Split(';')))
                    {
                        negocio.AtualizaDados(new ItemTO { Codigo = campos[0].Trim(), Descricao = campos[1].Trim(), Preco = decimal.Parse(campos[2], CultureInfo.InvariantCulture) });
                        negocio.NovoRegistro = !existentes.ContainsKey(campos[0].Trim());
                        negocio.Salva();
                    }
                }
            }
            else
            {
                using (ArquivoSegurancaNegocio negocio = new ArquivoSegurancaNegocio(NumeroUnidadeNegocio))
                    negocio.Grava(tipoPasta, File.ReadAllText(arquivo));
            }
            File.Delete(arquivo);
            return true;
        }

        /// <summary>
        /// Transações rastreáveis vendidas no PDV: marca cada transação do arquivo como vendida. Linhas inválidas
        /// vão para arquivo.LOG e levantam LogArquivoException.
        /// </summary>
        public void RealizaImportacao(EntidadeImportacaoEnum entidade, string arquivo, int numeroImportacao, EstadoImportacaoNegocio estado, bool cargaRemota)
        {
            List<string> rejeitadas = new List<string>();
            using (TransacaoBalancaNegocio negocio = new TransacaoBalancaNegocio(NumeroUnidadeNegocio))
            {
                foreach (string linha in File.ReadAllLines(arquivo).Where(l => l.Trim() != ""))
                {
                    string[] campos = linha.Split(';');
                    long codigo;
                    DateTime data;
                    if (campos.Length < 2 || !long.TryParse(campos[0], out codigo) || !DateTime.TryParseExact(campos[1].Trim(), "dd/MM/yyyy", CultureInfo.InvariantCulture, DateTimeStyles.None, out data))
                    {
                        rejeitadas.Add(linha);
                        continue;
                    }
                    negocio.MarcaVendida(codigo, data);
                }
            }
            if (rejeitadas.Count > 0)
            {
                File.WriteAllLines(arquivo + ".LOG", rejeitadas);
                throw new LogArquivoException("Linhas inválidas no arquivo", arquivo + ".LOG");
            }
        }
    }
}
