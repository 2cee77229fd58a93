/*
 * Stores and forwards raw scale transactions kept in TBTRANSACAOBALANCARAW. ImportaTransacoes
 * writes payloads received from a store with the sent flag already set.
 * SelecionaTransacaosPendentesDeEnvio reads the rows whose TBR_ENVIADA is 0, in code order.
 * MarcaTransacoesComoEnviadas sets the flag row by row, so a row stays pending until it is marked,
 * and LimpaTransacaoesBalancaRaw then removes sent rows by age.
 */
using Alnolor.Componentes;
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.Linq;
using Alnolor.MGV6.Comuns.Enums;
using Alnolor.MGV6.Comuns.TOs;

namespace Alnolor.MGV6.Negocio.Persistencia
{
    public class TransacoesBalRawNegocio : AbstractNegocio
    {
        public TransacoesBalRawNegocio(int codigoLoja)
            : base(codigoLoja)
        {
            Tabela = "TBTRANSACAOBALANCARAW";
        }

        /// <summary>Apaga as transações brutas já enviadas com mais de 7 dias.</summary>
        public void LimpaTransacaoesBalancaRaw()
        {
            ApagaAnteriores("TBR_DATA", 7, "TBR_ENVIADA = 1");
        }

        /// <summary>
        /// Empty: no row is kept in fields here, and every read and write below uses explicit SQL.
        /// </summary>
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

        public List<TransacaoBalancaRawTO> SelecionaTransacaosPendentesDeEnvio()
        {
            // Codigo comes back as text and DadoOriginal as the stored string.
            return Consulta("SELECT TBR_CODIGO, TBR_DADOS FROM TBTRANSACAOBALANCARAW WHERE TBR_ENVIADA = 0 ORDER BY TBR_CODIGO").Tables[0].Rows.Cast<DataRow>()
                .Select(l => new TransacaoBalancaRawTO { Codigo = Texto(l, "TBR_CODIGO"), DadoOriginal = Convert.ToString(l["TBR_DADOS"]) }).ToList();
        }

        public void MarcaTransacoesComoEnviadas(List<TransacaoBalancaRawTO> transacoes)
        {
            // One UPDATE per item, and each Codigo must parse as an int; if one fails, the items
            // before it are already marked.
            foreach (TransacaoBalancaRawTO transacao in transacoes)
                Executa("UPDATE TBTRANSACAOBALANCARAW SET TBR_ENVIADA = 1 WHERE TBR_CODIGO = @CODIGO", new SqlParameter("@CODIGO", int.Parse(transacao.Codigo)));
        }

        /// <summary>Guarda as transações brutas que uma loja enviou ao serviço web, como chegaram (já enviadas).</summary>
        public void ImportaTransacoes(int loja, byte[][] transacoes)
        {
            // TBR_ENVIADA = 1 keeps imported rows out of the pending list. Each byte array becomes
            // one row stamped with the server's current time.
            foreach (byte[] transacao in transacoes)
                Executa("INSERT INTO TBTRANSACAOBALANCARAW (TBR_DADOS, TBR_DATA, TBR_ENVIADA, TBR_LOJA) VALUES (@DADOS, CURRENT_TIMESTAMP, 1, @LOJA)",
                    new SqlParameter("@DADOS", Metodos.ConvertByteListToString(transacao)), new SqlParameter("@LOJA", loja));
        }
    }
}
