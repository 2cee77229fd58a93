/*
 * Imports items and future prices from text files in the store's import folder.
 * ExisteArquivosParaImportar checks whether any of the three files is present.
 * InicializaImportacao then reads them all into memory, and ObtemDadosImportacao parses one
 * entity's lines into TOs. ImportaItens and ImportaTarifas save those TOs through ItemNegocio and
 * PrecoFuturoNegocio, and GeraHistoricoImportacao moves the files into a history folder.
 * ObtemDadosImportacao throws KeyNotFoundException for an entity that InicializaImportacao has not
 * loaded.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.Globalization;
using System.IO;
using System.Linq;
using Alnolor.Componentes;
using Alnolor.MGV6.Comuns.Enums;
using Alnolor.MGV6.Comuns.TOs;

namespace Alnolor.MGV6.Negocio.Persistencia
{
    /// <summary>
    /// Integração "Dia Supermercado": arquivos de itens e tarifas na pasta de importação da loja
    /// (ITENS_DIA.TXT "codigo;descricao;preco", TARIFAS_CENTRAL.TXT e TARIFAS_GRUPO_VENDA.TXT "item;preco;dd/MM/yyyy").
    /// </summary>
    public class IntegracaoDiaSupermercadoNegocio : AbstractNegocio
    {
        /// <summary>
        /// Maps each importable entity to its file name; the existence check, the loading and the
        /// history move all iterate over this map. ObtemDadosImportacao parses any entity other
        /// than Item as a price line.
        /// </summary>
        private static readonly Dictionary<EntidadeImportacaoEnum, string> Arquivos = new Dictionary<EntidadeImportacaoEnum, string>
        {
            { EntidadeImportacaoEnum.Item, "ITENS_DIA.TXT" },
            { EntidadeImportacaoEnum.TarifasCentral, "TARIFAS_CENTRAL.TXT" },
            { EntidadeImportacaoEnum.TarifasGrupoVenda, "TARIFAS_GRUPO_VENDA.TXT" }
        };

        /// <summary>
        /// Holds the lines read per entity by InicializaImportacao. A missing file is stored as an
        /// empty array, so parsing it yields an empty list.
        /// </summary>
        private readonly Dictionary<EntidadeImportacaoEnum, string[]> linhas = new Dictionary<EntidadeImportacaoEnum, string[]>();
        private string pasta;

        public IntegracaoDiaSupermercadoNegocio(int codigoLoja) : base(codigoLoja)
        {
        }

        /// <summary>
        /// Read from configuration row 1 once and cached for this instance's lifetime. The value is
        /// trimmed, and an empty folder makes ExisteArquivosParaImportar return false.
        /// </summary>
        private string Pasta
        {
            get
            {
                if (pasta == null)
                    pasta = Convert.ToString(ConsultaLinha("SELECT CAP_PASTAIMPORTACAOARQUIVOS FROM TBCONFIGURACAOAPLICACAO WHERE CAP_CODIGO = 1")[0]).Trim();
                return pasta;
            }
        }

        public bool ExisteArquivosParaImportar()
        {
            return Pasta != "" && Arquivos.Values.Any(a => File.Exists(Pasta.CompositeFullPath(a)));
        }

        public void InicializaImportacao()
        {
            foreach (var arquivo in Arquivos)
                linhas[arquivo.Key] = File.Exists(Pasta.CompositeFullPath(arquivo.Value)) ? File.ReadAllLines(Pasta.CompositeFullPath(arquivo.Value)) : new string[0];
        }

        /// <summary>Move os arquivos lidos para HISTORICO\ na pasta, com a data e hora no nome.</summary>
        public void GeraHistoricoImportacao()
        {
            string historico = Pasta.CompositeFullPath("HISTORICO");
            Directory.CreateDirectory(historico);
            // The timestamp is taken separately for each file, so files moved across a second
            // boundary get different prefixes. File.Move throws if a file with the target name
            // already exists in HISTORICO.
            foreach (string arquivo in Arquivos.Values.Where(a => File.Exists(Pasta.CompositeFullPath(a))))
                File.Move(Pasta.CompositeFullPath(arquivo), historico.CompositeFullPath(DateTime.Now.ToString("yyyyMMddHHmmss_") + arquivo));
        }

        public List<AbstractTO> ObtemDadosImportacao(EntidadeImportacaoEnum entidade)
        {
            CultureInfo cultura = CultureInfo.InvariantCulture;
            // Blank lines are skipped, and numbers and dates are parsed with the invariant
            // culture, so the decimal separator is a dot. A line with too few fields throws
            // IndexOutOfRangeException, and a malformed number or date throws FormatException,
            // which aborts the whole list.
            return linhas[entidade].Where(l => l.Trim() != "").Select(l => l.Split(';')).Select(c => entidade == EntidadeImportacaoEnum.Item
                ? (AbstractTO)new ItemTO { Codigo = c[0].Trim(), Descricao = c[1].Trim(), Preco = decimal.Parse(c[2], cultura) }
                : new PrecoFuturoTO { CodigoItem = int.Parse(c[0]), Preco = decimal.Parse(c[1], cultura), Data = DateTime.ParseExact(c[2].Trim(), "dd/MM/yyyy", cultura) }).ToList();
        }

        /// <summary>Inclui os itens novos e atualiza os existentes.</summary>
        public void ImportaItens(List<AbstractTO> itens)
        {
            using (ItemNegocio negocio = new ItemNegocio(NumeroUnidadeNegocio))
            {
                var existentes = negocio.SelecionaDicionarioTOs(true);
                foreach (ItemTO item in itens)
                {
                    negocio.AtualizaDados(item);
                    // Insert versus update is decided from the codes loaded before the loop, so a
                    // code repeated in the file counts as new both times.
                    negocio.NovoRegistro = !existentes.ContainsKey(item.Codigo);
                    negocio.Salva();
                }
            }
        }

        /// <summary>As tarifas entram como preços futuros da loja.</summary>
        public void ImportaTarifas(List<AbstractTO> tarifas, List<AbstractTO> tarifasVigencia)
        {
            using (PrecoFuturoNegocio negocio = new PrecoFuturoNegocio(NumeroUnidadeNegocio))
            {
                // Central and sales-group tariffs go through the same path, with Novo called
                // before each assignment, so each tariff is saved as a separate record.
                foreach (PrecoFuturoTO tarifa in tarifas.Concat(tarifasVigencia))
                {
                    negocio.Novo();
                    negocio.Entidade = tarifa;
                    negocio.Salva();
                }
            }
        }

        public override void LimpaCampos()
        {
        }

        public override void AtualizaDados(DataSet dados)
        {
        }

        protected override SqlParameter[] ObtemParametros()
        {
            return new SqlParameter[0];
        }
    }
}
