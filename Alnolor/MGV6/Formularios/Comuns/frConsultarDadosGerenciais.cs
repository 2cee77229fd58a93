/*
 * Exports the scheduled accumulated-data reports for the logged-in store without a screen. It
 * reads the store's current application configuration and writes a file only when report 1 is
 * scheduled: one CSV line per row of the per-item totals. Dispose does nothing, so the using
 * around this class only marks a scope.
 */
using System;
using System.Data;
using System.IO;
using System.Linq;
using Alnolor.Componentes;
using Alnolor.MGV6.Comuns.TOs;
using Alnolor.MGV6.Comuns.Utils;
using Alnolor.MGV6.Negocio.Persistencia;

namespace Alnolor.MGV6.Formularios.Comuns
{
    /// <summary>
    /// Consulta dos dados gerenciais acumulados da loja logada. Na carga remota roda sem tela: ExportaRelatorios grava
    /// os relatórios agendados na pasta de exportação (relatório 1: totais por item, RELATORIO_1_yyyyMMdd.CSV,
    /// linhas "item;transações;vendidas").
    /// </summary>
    public class frConsultarDadosGerenciais : IDisposable
    {
        public const int RelatorioTotaisPorItem = 1;

        public void ExportaRelatorios()
        {
            int loja = InformacoesMGV.LojaLogada.CodigoInt;
            OpcoesAgendamentoExportacaoAcumuladosTO opcoes;
            using (ConfiguracaoAplicacaoNegocio configuracao = new ConfiguracaoAplicacaoNegocio(loja))
            {
                configuracao.CarregaConfiguracaoAtual();
                opcoes = configuracao.FConfiguracaoAplicacaoTO.OpcoesAgendamentoExportacaoAcumulados;
            }
            // Other scheduled report codes are ignored here. Without report 1, nothing is created,
            // not even the folder.
            if (!opcoes.ListaRelatorios.Contains(RelatorioTotaisPorItem))
                return;
            using (TransacaoBalancaNegocio transacoes = new TransacaoBalancaNegocio(loja))
            {
                // CreateDirectory does nothing when the folder already exists. It runs first so
                // WriteAllLines cannot fail on a missing folder.
                Directory.CreateDirectory(opcoes.PastaExportacao);
                // Columns 0, 1 and 2 are taken by position, not by name. A second run on the same
                // day replaces that day's file.
                File.WriteAllLines(opcoes.PastaExportacao.CompositeFullPath(string.Format("RELATORIO_{0}_{1:yyyyMMdd}.CSV", RelatorioTotaisPorItem, DateTime.Now)),
                    transacoes.SelecionaTotaisPorItem().Rows.Cast<DataRow>().Select(l => string.Join(";", l[0], l[1], l[2])));
            }
        }

        public void Dispose()
        {
        }
    }
}
