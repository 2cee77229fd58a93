using System.Data;
using System.Data.SqlClient;
using Alnolor.MGV6.Comuns.Enums;

namespace Alnolor.MGV6.Negocio.Persistencia
{
    /// <summary>
    /// Chaves de criptografia e arquivo de atualização importados (tabela TBARQUIVOSEGURANCA: TIPO = nome do tipo, CONTEUDO).
    /// </summary>
    public class ArquivoSegurancaNegocio : AbstractNegocio
    {
        public ArquivoSegurancaNegocio(int codigoLoja) : base(codigoLoja)
        {
        }

        /// <summary>Substitui o conteúdo guardado do tipo.</summary>
        public void Grava(TipoDadoEnum tipo, string conteudo)
        {
            Executa("DELETE FROM TBARQUIVOSEGURANCA WHERE TIPO = @TIPO", new SqlParameter("@TIPO", tipo.ToString()));
            Executa("INSERT INTO TBARQUIVOSEGURANCA (TIPO, CONTEUDO, DATA) VALUES (@TIPO, @CONTEUDO, CURRENT_TIMESTAMP)", new SqlParameter("@TIPO", tipo.ToString()), new SqlParameter("@CONTEUDO", conteudo));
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
