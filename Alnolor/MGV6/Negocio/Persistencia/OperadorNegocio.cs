/*
 * Maps TBOPERADOR rows to OperadorTO and back. AtualizaDados and SelecionaTOs both build objects
 * through Operador. ObtemParametros turns the current Entidade into column parameters, so
 * LimpaCampos or AtualizaDados must set Entidade first, or it throws NullReferenceException.
 */
using System;
using System.Data;
using System.Data.SqlClient;
using Alnolor.MGV6.Comuns.Enums;
using Alnolor.MGV6.Comuns.TOs;
using System.Collections.Generic;

namespace Alnolor.MGV6.Negocio.Persistencia
{
    /// <summary>Operadores das balanças (TBOPERADOR); Localiza por OPE_OPERADOR ou OPE_BALANCA.</summary>
    public class OperadorNegocio : AbstractNegocio
    {
        public OperadorTO Entidade { get; private set; }

        public OperadorNegocio(int codigoLoja) : base(codigoLoja)
        {
            Tabela = "TBOPERADOR";
            ChavePrimaria = "OPE_OPERADOR";
        }

        public void LimpaBalancasOperadores()
        {
            // Every operator gets OPE_BALANCA set to the text '0', the same text form
            // ObtemParametros writes from Balanca.
            Executa("UPDATE TBOPERADOR SET OPE_BALANCA = '0'");
        }

        public override void LimpaCampos()
        {
            Entidade = new OperadorTO();
        }

        public override void AtualizaDados(DataSet dados)
        {
            Entidade = Operador(dados.Tables[0].Rows[0]);
        }

        private static OperadorTO Operador(DataRow r)
        {
            // Codigo and Operador both take OPE_OPERADOR. OPE_BALANCA is converted to int, so it
            // must hold digits. The integer flags become true for any nonzero value.
            return new OperadorTO
            {
                Codigo = Convert.ToString(r["OPE_OPERADOR"]),
                Operador = Convert.ToString(r["OPE_OPERADOR"]),
                Senha = Convert.ToString(r["OPE_SENHA"]),
                Estado = (EstadoOperador)Convert.ToInt32(r["OPE_ESTADO"]),
                Balanca = Convert.ToInt32(r["OPE_BALANCA"]),
                Bloqueado = Convert.ToInt32(r["OPE_BLOQUEADO"]) != 0,
                TipoUsuario = Convert.ToInt32(r["OPE_TIPOUSUARIO"]),
                Logoff = Convert.ToInt32(r["OPE_LOGOFF"]) != 0,
                TempoLogoff = Convert.ToInt32(r["OPE_TEMPOLOGOFF"])
            };
        }

        protected override SqlParameter[] ObtemParametros()
        {
            // Booleans go back as 1 or 0 and Balanca goes back as text, mirroring how Operador
            // reads them.
            return new[]
            {
                new SqlParameter("@OPE_OPERADOR", Entidade.Operador),
                new SqlParameter("@OPE_SENHA", Entidade.Senha),
                new SqlParameter("@OPE_ESTADO", (int)Entidade.Estado),
                new SqlParameter("@OPE_BALANCA", Entidade.Balanca.ToString()),
                new SqlParameter("@OPE_BLOQUEADO", Entidade.Bloqueado ? 1 : 0),
                new SqlParameter("@OPE_TIPOUSUARIO", Entidade.TipoUsuario),
                new SqlParameter("@OPE_LOGOFF", Entidade.Logoff ? 1 : 0),
                new SqlParameter("@OPE_TEMPOLOGOFF", Entidade.TempoLogoff)
            };
        }

        /// <summary>
        /// Leaves Tabela and ChavePrimaria unset.
        /// </summary>
        public OperadorNegocio()
        {
        }

        public List<AbstractTO> SelecionaTOs()
        {
            List<AbstractTO> lista = new List<AbstractTO>();
            // Uses the same mapping as AtualizaDados, for every operator, ordered by OPE_OPERADOR.
            foreach (DataRow r in Consulta("SELECT * FROM TBOPERADOR ORDER BY OPE_OPERADOR").Tables[0].Rows)
                lista.Add(Operador(r));
            return lista;
        }
    }
}
