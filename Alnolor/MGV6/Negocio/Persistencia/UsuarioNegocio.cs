/*
 * Finds a store user by login: the base class's Localiza reports a match, and
 * ConsultaUsuarioPorLogin returns the usuario object that AtualizaDados built from the loaded row.
 */
using System;
using System.Data;
using System.Data.SqlClient;
using Alnolor.MGV6.Comuns.TOs;

namespace Alnolor.MGV6.Negocio.Persistencia
{
    /// <summary>
    /// Usuários da tabela USUARIO do banco da loja.
    /// </summary>
    public class UsuarioNegocio : AbstractNegocio
    {
        /// <summary>
        /// Replaced by a new object on each load and each LimpaCampos, so a reference already
        /// returned is not changed by later lookups.
        /// </summary>
        private UsuarioTO usuario;

        public UsuarioNegocio(int codigoLoja) : base(codigoLoja)
        {
            Tabela = "USUARIO";
            ChavePrimaria = "CODIGO";
        }

        /// <summary>
        /// O usuário do login dado, ou null.
        /// </summary>
        public UsuarioTO ConsultaUsuarioPorLogin(string login)
        {
            return Localiza("LOGIN", login) ? usuario : null;
        }

        public override void LimpaCampos()
        {
            usuario = new UsuarioTO();
        }

        public override void AtualizaDados(DataSet dados)
        {
            DataRow linha = dados.Tables[0].Rows[0];
            usuario = new UsuarioTO { Codigo = Convert.ToInt32(linha["CODIGO"]), Login = linha["LOGIN"].ToString(), Senha = linha["SENHA"].ToString() };
        }

        protected override SqlParameter[] ObtemParametros()
        {
            // Reads usuario, so LimpaCampos or a load must have set it first.
            return new SqlParameter[] { new SqlParameter("@CODIGO", usuario.Codigo), new SqlParameter("@LOGIN", usuario.Login), new SqlParameter("@SENHA", usuario.Senha) };
        }
    }
}
