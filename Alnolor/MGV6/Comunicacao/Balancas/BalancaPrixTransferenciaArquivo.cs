/*
 * Delivers a load to a scale through files in its folder. Transmite first requests each configured
 * data type from DadosFast. It then writes items, prices and deleted items, then each optional
 * data type according to its option, then taras, keys and images. Next it derives the next load
 * number from the NCARGA file and writes it. Finally it lets a subscriber handle what the scale
 * left in the folder, and returns the size of the files written there during the run.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Alnolor.MGV6.Comuns.Enums;
using Alnolor.MGV6.Comuns.TOs;
using Alnolor.MGV6.Comunicacao.Handlers;
using Alnolor.MGV6.Comunicacao.RedeFast;

namespace Alnolor.MGV6.Comunicacao.Balancas
{
    /// <summary>
    /// Balança que lê a carga de arquivos numa pasta (a pasta FTP da balança, DadosFast.PastaParaSalvarArquivosFTP):
    /// os dados pedidos são exportados para ela, com o número da carga em NCARGA; depois os arquivos recebidos
    /// da balança na pasta são lidos.
    /// </summary>
    public class BalancaPrixTransferenciaArquivo : BalancaPrix
    {
        public bool AcumuladosFormatoZip { get; set; }

        /// <summary>
        /// Supplies the folder, the requested data lists and the load number; Transmite
        /// dereferences it at once, so it must be set before a run.
        /// </summary>
        public DadosRedeFast DadosFast { get; set; }

        /// <summary>
        /// Raised with empty arguments after the load number is written and progress reads 90.
        /// </summary>
        public event EventHandler OnTrataRecepcaoBalancaTransferencia;

        protected override int Transmite(AtualizacaoComunicacao atualizacao)
        {
            string pasta = DadosFast.PastaParaSalvarArquivosFTP;
            // Creates the folder when it is missing and does nothing when it exists.
            Directory.CreateDirectory(pasta);
            List<KeyValuePair<TipoDadoEnum, OpcoesComunicacaoEnum>> opcoes = ConfiguracaoComunicacao.ListaOpcoesComunicacao.ToList();
            for (int i = 0; i < opcoes.Count; i++)
            {
                if (opcoes[i].Value != OpcoesComunicacaoEnum.NaoTransmite)
                    DadosFast.Pede(opcoes[i].Key, new PedidoMessage { Balanca = Codigo, OpcaoComunicacao = opcoes[i].Value, ObjBalanca = this });
                // With 4 options this reports 25, 40, 55 and 70: 10 plus 60*(i+1)/4 in integer
                // division.
                InformaAndamento(atualizacao, 10 + 60 * (i + 1) / opcoes.Count);
            }
            // Lower bound for the returned byte count: any file in the folder written from one
            // second before now onward is counted, whatever wrote it.
            DateTime inicio = DateTime.Now.AddSeconds(-1);
            // Items, prices and deleted items are exported unconditionally, whatever the
            // configured options, as inclusion, alteration and exclusion respectively.
            DadosFast.Exporta(EntidadeExportacaoEnum.Item, DadosExportacao.TipoExportacaoEnum.INCLUSAO, DadosFast.ItensBalanca);
            DadosFast.Exporta(EntidadeExportacaoEnum.Item, DadosExportacao.TipoExportacaoEnum.ALTERACAO, DadosFast.PrecosItensBalanca);
            DadosFast.Exporta(EntidadeExportacaoEnum.Item, DadosExportacao.TipoExportacaoEnum.EXCLUSAO, DadosFast.ItensExcluidosBalanca);
            // These go through the private Exporta, so each type is written only when its
            // configured option is not NaoTransmite.
            Exporta(TipoDadoEnum.CampoExtra1, EntidadeExportacaoEnum.CampoExtra1, DadosFast.CamposExtra1Balanca, DadosFast.CamposExtra1ExcluidosBalanca);
            Exporta(TipoDadoEnum.CampoExtra2, EntidadeExportacaoEnum.CampoExtra2, DadosFast.CamposExtra2Balanca, DadosFast.CamposExtra2ExcluidosBalanca);
            Exporta(TipoDadoEnum.CampoExtra3, EntidadeExportacaoEnum.CampoExtra3, DadosFast.CamposExtra3Balanca, DadosFast.CamposExtra3ExcluidosBalanca);
            Exporta(TipoDadoEnum.CampoExtra4, EntidadeExportacaoEnum.CampoExtra4, DadosFast.CamposExtra4Balanca, DadosFast.CamposExtra4ExcluidosBalanca);
            Exporta(TipoDadoEnum.Fornecedor, EntidadeExportacaoEnum.Fornecedor, DadosFast.FornecedoresBalanca, DadosFast.FornecedoresExcluidosBalanca);
            Exporta(TipoDadoEnum.Fracionador, EntidadeExportacaoEnum.Fracionador, DadosFast.FracionadoresBalanca, DadosFast.FracionadoresExcluidosBalanca);
            Exporta(TipoDadoEnum.Conservacao, EntidadeExportacaoEnum.Conservacao, DadosFast.ConservacoesBalanca, DadosFast.ConservacoesExcluidasBalanca);
            Exporta(TipoDadoEnum.InformacaoExtra, EntidadeExportacaoEnum.InformacaoExtra, DadosFast.InformacoesExtrasBalanca, DadosFast.InformacoesExtrasExcluidasBalanca);
            Exporta(TipoDadoEnum.InformacaoNutricional, EntidadeExportacaoEnum.InformacaoNutricional, DadosFast.InformacoesNutricionaisBalanca, DadosFast.InformacoesNutricionaisExcluidasBalanca);
            Exporta(TipoDadoEnum.Midias, EntidadeExportacaoEnum.Midia, DadosFast.MidiasBalanca, DadosFast.MidiasExcluidasBalanca);
            // Taras, keys and images are likewise exported unconditionally, and only as inclusion.
            DadosFast.Exporta(EntidadeExportacaoEnum.Tara, DadosExportacao.TipoExportacaoEnum.INCLUSAO, DadosFast.TarasBalanca);
            DadosFast.Exporta(EntidadeExportacaoEnum.Teclado, DadosExportacao.TipoExportacaoEnum.INCLUSAO, DadosFast.TeclasBalanca);
            DadosFast.Exporta(EntidadeExportacaoEnum.Imagem, DadosExportacao.TipoExportacaoEnum.INCLUSAO, DadosFast.ImagensBalanca);
            string arquivoCarga = Path.Combine(pasta, Comuns.ConstantesComuns.ArquivoImportacaoNCARGA);
            // Adds one to the number read from NCARGA, so a file holding " 41 " gives 42, and with
            // no file the count starts at 1. A non-numeric or empty file throws FormatException
            // and fails the run.
            DadosFast.NCargaBalanca = File.Exists(arquivoCarga) ? Convert.ToInt32(File.ReadAllText(arquivoCarga).Trim()) + 1 : 1;
            DadosFast.ExportaNumeroCarga();
            InformaAndamento(atualizacao, 90);
            // Raised synchronously before the byte count, so files a handler writes to the folder
            // are included in the total.
            OnTrataRecepcaoBalancaTransferencia?.Invoke(this, EventArgs.Empty);
            // Only top-level files are counted; subfolders are not searched.
            return new DirectoryInfo(pasta).GetFiles().Where(f => f.LastWriteTime >= inicio).Sum(f => (int)f.Length);
        }

        /// <summary>
        /// Exporta os registros de um tipo de dado: na carga completa como inclusão, na de alterados como alteração,
        /// com os excluídos como exclusão.
        /// </summary>
        private void Exporta(TipoDadoEnum tipo, EntidadeExportacaoEnum entidade, List<AbstractTO> registros, List<AbstractTO> excluidos)
        {
            OpcoesComunicacaoEnum opcao;
            // A type missing from the configuration counts as NaoTransmite: nothing is exported
            // for it, not even deletions.
            if (!ConfiguracaoComunicacao.ListaOpcoesComunicacao.TryGetValue(tipo, out opcao) || opcao == OpcoesComunicacaoEnum.NaoTransmite)
                return;
            // Full exports as inclusion; every other transmitting option exports as alteration.
            DadosFast.Exporta(entidade, opcao == OpcoesComunicacaoEnum.Full ? DadosExportacao.TipoExportacaoEnum.INCLUSAO : DadosExportacao.TipoExportacaoEnum.ALTERACAO, registros);
            // Deletions are exported under any transmitting option, Full included.
            DadosFast.Exporta(entidade, DadosExportacao.TipoExportacaoEnum.EXCLUSAO, excluidos);
        }
    }
}
