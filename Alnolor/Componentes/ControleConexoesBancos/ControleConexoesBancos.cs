using System;
using Alnolor.MGV6.Comuns.TOs;
using Alnolor.MGV6.Negocio.Persistencia;

namespace Alnolor.Componentes.ControleConexoesBancos
{
    /// <summary>
    /// Strings de conexão das lojas (arquivo de lojas); a matriz é a central, código -1. Com
    /// GerarExcecaoSeFaltarBancoControlado, pedir a de uma loja que não está no arquivo gera exceção.
    /// </summary>
    public class ControleConexoesBancos
    {
        public static ControleConexoesBancos Objeto = new ControleConexoesBancos();

        public bool GerarExcecaoSeFaltarBancoControlado { get; set; }

        public string ObtemConexaoUN(int unidade)
        {
            LojaTO loja = LojaNegocio.RetornaLoja(unidade);
            if (loja == null && GerarExcecaoSeFaltarBancoControlado)
                throw new InvalidOperationException("Banco da loja " + unidade + " não está no arquivo de lojas.");
            return loja?.StringConexaoSenhaDesmascarada;
        }

        public string StringConexaoMatriz
        {
            get { return ObtemConexaoUN(-1); }
        }
    }
}
