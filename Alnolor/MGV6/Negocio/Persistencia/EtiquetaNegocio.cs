/*
 * Reads TBETIQUETA label layouts and turns each row into an EtiquetaTO through one shared mapper,
 * Etiqueta. Two queries use it directly: one lists the secondary labels of a principal label, the
 * other picks a label by number, and both can be limited to active labels. AtualizaDados uses the
 * same mapper for the record loaded by key. Nothing is written back, because ObtemParametros
 * returns no parameters.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using Alnolor.MGV6.Comuns.Enums;
using Alnolor.MGV6.Comuns.TOs;

namespace Alnolor.MGV6.Negocio.Persistencia
{
    public class EtiquetaNegocio : AbstractNegocio
    {
        public EtiquetaNegocio()
        {
        }

        public EtiquetaNegocio(int codigoLoja)
            : base(codigoLoja)
        {
            Tabela = "TBETIQUETA";
            ChavePrimaria = "ETQ_CODIGO";
        }

        public EtiquetaTO etiquetaTO { get; set; }

        public IEnumerable<AbstractTO> SelecionaEtiquetasSecundarias(int codigoEtiqueta, bool ativas)
        {
            // As secundárias de uma etiqueta são as que a têm como principal.
            List<AbstractTO> lista = new List<AbstractTO>();
            // Only the fixed ETQ_ATIVA text is concatenated into the SQL; the label code goes in a
            // parameter. Rows come in code order, so the list order is the same on every call.
            foreach (DataRow linha in Consulta("SELECT * FROM TBETIQUETA WHERE ETQ_PRINCIPAL = @ETQ_PRINCIPAL" + (ativas ? " AND ETQ_ATIVA = 1" : "") + " ORDER BY ETQ_CODIGO",
                new SqlParameter("@ETQ_PRINCIPAL", codigoEtiqueta)).Tables[0].Rows)
                lista.Add(Etiqueta(linha));
            return lista;
        }

        public AbstractTO SelecionaEtqPorNumero(int numero, bool ativas)
        {
            DataTable linhas = Consulta("SELECT * FROM TBETIQUETA WHERE ETQ_NUMERO = @ETQ_NUMERO" + (ativas ? " AND ETQ_ATIVA = 1" : "") + " ORDER BY ETQ_CODIGO",
                new SqlParameter("@ETQ_NUMERO", numero)).Tables[0];
            // When several labels share one number, the lowest code wins; when none is found, the
            // result is null.
            return linhas.Rows.Count == 0 ? null : Etiqueta(linhas.Rows[0]);
        }

        public override void LimpaCampos()
        {
        }

        public override void AtualizaDados(DataSet dados)
        {
            etiquetaTO = Etiqueta(dados.Tables[0].Rows[0]);
        }

        private static EtiquetaTO Etiqueta(DataRow linha)
        {
            // Numero and NumeroEtiqueta both take ETQ_NUMERO. Every coordinate column must hold a
            // number, because Convert.ToInt32 throws on DBNull.
            return new EtiquetaTO
            {
                Codigo = Convert.ToString(linha["ETQ_CODIGO"]),
                Numero = Convert.ToInt32(linha["ETQ_NUMERO"]),
                NumeroEtiqueta = Convert.ToInt32(linha["ETQ_NUMERO"]),
                Tipo = Convert.ToInt32(linha["ETQ_TIPO"]),
                XImgCabecalho = Convert.ToInt32(linha["ETQ_XIMGCABECALHO"]),
                YImgCabecalho = Convert.ToInt32(linha["ETQ_YIMGCABECALHO"]),
                XImgItem = Convert.ToInt32(linha["ETQ_XIMGITEM"]),
                YImgItem = Convert.ToInt32(linha["ETQ_YIMGITEM"]),
                XImgRodape = Convert.ToInt32(linha["ETQ_XIMGRODAPE"]),
                YImgRodape = Convert.ToInt32(linha["ETQ_YIMGRODAPE"])
            };
        }

        protected override SqlParameter[] ObtemParametros()
        {
            return new SqlParameter[0];
        }
    }
}
