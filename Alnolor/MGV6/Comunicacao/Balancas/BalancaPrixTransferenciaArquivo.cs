using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Alnolor.MGV6.Comuns.Enums;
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

        public DadosRedeFast DadosFast { get; set; }

        public event EventHandler OnTrataRecepcaoBalancaTransferencia;

        protected override int Transmite(AtualizacaoComunicacao atualizacao)
        {
            string pasta = DadosFast.PastaParaSalvarArquivosFTP;
            Directory.CreateDirectory(pasta);
            List<KeyValuePair<TipoDadoEnum, OpcoesComunicacaoEnum>> opcoes = ConfiguracaoComunicacao.ListaOpcoesComunicacao.ToList();
            for (int i = 0; i < opcoes.Count; i++)
            {
                if (opcoes[i].Value != OpcoesComunicacaoEnum.NaoTransmite)
                    DadosFast.Pede(opcoes[i].Key, new PedidoMessage { Balanca = Codigo, OpcaoComunicacao = opcoes[i].Value, ObjBalanca = this });
                InformaAndamento(atualizacao, 10 + 60 * (i + 1) / opcoes.Count);
            }
            DateTime inicio = DateTime.Now.AddSeconds(-1);
            DadosFast.Exporta(EntidadeExportacaoEnum.Item, DadosExportacao.TipoExportacaoEnum.INCLUSAO, DadosFast.ItensBalanca);
            DadosFast.Exporta(EntidadeExportacaoEnum.Item, DadosExportacao.TipoExportacaoEnum.ALTERACAO, DadosFast.PrecosItensBalanca);
            DadosFast.Exporta(EntidadeExportacaoEnum.Item, DadosExportacao.TipoExportacaoEnum.EXCLUSAO, DadosFast.ItensExcluidosBalanca);
            string arquivoCarga = Path.Combine(pasta, Comuns.ConstantesComuns.ArquivoImportacaoNCARGA);
            DadosFast.NCargaBalanca = File.Exists(arquivoCarga) ? Convert.ToInt32(File.ReadAllText(arquivoCarga).Trim()) + 1 : 1;
            DadosFast.ExportaNumeroCarga();
            InformaAndamento(atualizacao, 90);
            OnTrataRecepcaoBalancaTransferencia?.Invoke(this, EventArgs.Empty);
            return new DirectoryInfo(pasta).GetFiles().Where(f => f.LastWriteTime >= inicio).Sum(f => (int)f.Length);
        }
    }
}
