/*
 * Loads one advertising message and its numbered text lines. AtualizaDados takes the message row
 * already read into a DataSet, then queries TBMENSAGEMLINHA for that code. The lines are exposed
 * both inside the message TO and through ListaLinha.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using Alnolor.MGV6.Comuns.Enums;
using Alnolor.MGV6.Comuns.TOs;

namespace Alnolor.MGV6.Negocio.Persistencia
{
    public class MensagemPublicitariaNegocio : AbstractNegocio
    {
        /// <summary>
        /// Leaves Tabela and ChavePrimaria unset; only the store constructor fills them.
        /// </summary>
        public MensagemPublicitariaNegocio()
        {
        }

        public MensagemPublicitariaNegocio(int codigoLoja)
            : base(codigoLoja)
        {
            Tabela = "TBMENSAGEMPUBLICITARIA";
            ChavePrimaria = "MPU_CODIGO";
        }

        public int Codigo { get; set; }

        public MensagemPublicitariaTO MensagemPublicitaria { get; set; }

        public IEnumerable<MensagemLinhaTO> ListaLinha { get; set; }

        public override void LimpaCampos()
        {
        }

        /// <summary>A mensagem localizada e as suas linhas (TBMENSAGEMLINHA), em ordem.</summary>
        public override void AtualizaDados(DataSet dados)
        {
            // Only the first row of the first table is read, so an empty result throws
            // IndexOutOfRangeException.
            DataRow linha = dados.Tables[0].Rows[0];
            Codigo = Convert.ToInt32(linha["MPU_CODIGO"]);
            MensagemPublicitaria = new MensagemPublicitariaTO { Codigo = Codigo, Data = Convert.ToDateTime(linha["MPU_DATA"]) };
            List<MensagemLinhaTO> linhas = new List<MensagemLinhaTO>();
            // Lines are read by position in SELECT order, MLI_LINHA then MLI_TEXTO, and are sorted
            // by line number.
            foreach (DataRow l in Consulta("SELECT MLI_LINHA, MLI_TEXTO FROM TBMENSAGEMLINHA WHERE MPU_CODIGO = @MPU_CODIGO ORDER BY MLI_LINHA", new SqlParameter("@MPU_CODIGO", Codigo)).Tables[0].Rows)
                linhas.Add(new MensagemLinhaTO { Linha = Convert.ToInt32(l[0]), Texto = Convert.ToString(l[1]) });
            MensagemPublicitaria.ListaMensagemLinha = linhas;
            // ListaLinha and ListaMensagemLinha refer to the same list object, so a change made
            // through one shows in the other.
            ListaLinha = linhas;
        }

        protected override SqlParameter[] ObtemParametros()
        {
            return new SqlParameter[0];
        }
    }
}
