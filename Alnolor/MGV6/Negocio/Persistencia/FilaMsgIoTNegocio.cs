/*
 * Works on the IoT message queue in TBMENSAGEMIOT with direct SQL. MensagensNaoEnviadas returns
 * the code, device and text of the unsent rows in code order, MarcaEnviada flags one row as sent,
 * and LimpaMensagensVelhas asks the base class to delete rows by MIO_DATA age.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using Alnolor.MGV6.Comuns.Enums;
using Alnolor.MGV6.Comuns.TOs;

namespace Alnolor.MGV6.Negocio.Persistencia
{
    /// <summary>Fila das mensagens IoT das balanças (TBMENSAGEMIOT; MIO_ENVIADA = 1 depois de enviada à nuvem).</summary>
    public class FilaMsgIoTNegocio : AbstractNegocio
    {
        public FilaMsgIoTNegocio(int codigoLoja)
            : base(codigoLoja)
        {
            Tabela = "TBMENSAGEMIOT";
        }

        /// <summary>Apaga as mensagens IoT com mais de 7 dias.</summary>
        public void LimpaMensagensVelhas()
        {
            ApagaAnteriores("MIO_DATA", 7);
        }

        public DataTable MensagensNaoEnviadas()
        {
            // The DataTable is returned as is, so callers read MIO_CODIGO, MIO_DEVICEID and
            // MIO_MENSAGEM by column name.
            return Consulta("SELECT MIO_CODIGO, MIO_DEVICEID, MIO_MENSAGEM FROM TBMENSAGEMIOT WHERE MIO_ENVIADA = 0 ORDER BY MIO_CODIGO").Tables[0];
        }

        public void MarcaEnviada(int codigo)
        {
            Executa("UPDATE TBMENSAGEMIOT SET MIO_ENVIADA = 1 WHERE MIO_CODIGO = @codigo", new SqlParameter("@codigo", codigo));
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
