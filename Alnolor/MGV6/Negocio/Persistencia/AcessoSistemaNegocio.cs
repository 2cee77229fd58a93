using System;
using System.Data;
using System.Data.SqlClient;
using Alnolor.MGV6.Comuns.TOs;
using Alnolor.MGV6.Comuns.Utils;

namespace Alnolor.MGV6.Negocio.Persistencia
{
    /// <summary>
    /// Controle de acesso ao sistema: a tabela CONTROLE_ACESSO (ATIVO = 0 desativa) e a senha dos usuários.
    /// </summary>
    public class AcessoSistemaNegocio : AbstractNegocio
    {
        public AcessoSistemaNegocio(int codigoLoja) : base(codigoLoja)
        {
            Tabela = "CONTROLE_ACESSO";
        }

        public bool ControleAcessoDesativado()
        {
            return Convert.ToInt32(Consulta("SELECT COUNT(*) FROM CONTROLE_ACESSO WHERE ATIVO = 0").Tables[0].Rows[0][0]) > 0;
        }

        /// <summary>
        /// A senha é gravada como o usuário a digita.
        /// </summary>
        public bool VerificaSenha(string login, string senha, UsuarioTO usuario)
        {
            return usuario != null && usuario.Login == login && usuario.Senha == senha;
        }

        /// <summary>
        /// Torna o usuário do login o usuário corrente do programa.
        /// </summary>
        public void DefiniAcessoUsuario(string login)
        {
            using (UsuarioNegocio usuarioNegocio = new UsuarioNegocio(NumeroUnidadeNegocio))
            {
                InformacoesMGV.CodigoUsuarioCorrente = usuarioNegocio.ConsultaUsuarioPorLogin(login).Codigo;
                InformacoesMGV.UsuarioLogin = login;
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
