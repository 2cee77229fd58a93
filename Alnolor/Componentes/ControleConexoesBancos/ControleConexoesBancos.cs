using Alnolor.MGV6.Negocio.Persistencia;

namespace Alnolor.Componentes.ControleConexoesBancos
{
    /// <summary>
    /// Strings de conexão das lojas (arquivo de lojas); a matriz é a central, código -1.
    /// </summary>
    public class ControleConexoesBancos
    {
        public static ControleConexoesBancos Objeto = new ControleConexoesBancos();

        public bool GerarExcecaoSeFaltarBancoControlado { get; set; }

        public string ObtemConexaoUN(int unidade)
        {
            return LojaNegocio.RetornaLoja(unidade)?.StringConexaoSenhaDesmascarada;
        }

        public string StringConexaoMatriz
        {
            get { return ObtemConexaoUN(-1); }
        }
    }
}
