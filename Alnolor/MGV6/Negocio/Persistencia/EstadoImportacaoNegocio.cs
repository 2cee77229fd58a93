using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using Alnolor.MGV6.Comuns.Enums;
using Alnolor.MGV6.Comuns.TOs;

namespace Alnolor.MGV6.Negocio.Persistencia
{
    public class EstadoImportacaoNegocio : AbstractNegocio
    {
        public EstadoImportacaoNegocio(int codigoLoja)
            : base(codigoLoja)
        {
            Tabela = "TBESTADOIMPORTACAO";
        }

        /// <summary>Apaga os estados de importação com mais de 30 dias.</summary>
        public void LimpaRegistros()
        {
            ApagaAnteriores("EIM_DATA", 30);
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

        /// <summary>Começa o estado de uma importação (um registro novo).</summary>
        public void MarcaInicioImportacao(int totalArquivos)
        {
            Executa("INSERT INTO TBESTADOIMPORTACAO (EIM_DATA, EIM_TOTALARQUIVOS, EIM_ARQUIVOSPROCESSADOS) VALUES (CURRENT_TIMESTAMP, @TOTAL, 0)", new SqlParameter("@TOTAL", totalArquivos));
        }

        /// <summary>Um arquivo a mais processado na última importação; cancelado = a importação parou aqui.</summary>
        public void FimArquivo(bool cancelado)
        {
            Executa((cancelado ? "UPDATE TBESTADOIMPORTACAO SET EIM_ARQUIVOSPROCESSADOS = EIM_TOTALARQUIVOS" : "UPDATE TBESTADOIMPORTACAO SET EIM_ARQUIVOSPROCESSADOS = EIM_ARQUIVOSPROCESSADOS + 1")
                + " WHERE EIM_CODIGO = (SELECT MAX(EIM_CODIGO) FROM TBESTADOIMPORTACAO)");
        }
    }
}
