/*
 * Static shortcut that writes the missing-bank exception flag straight into the shared
 * ControleConexoesBancos.Objeto instance.
 */
namespace Alnolor.Componentes.ControleConexoesBancos
{
    public static class Objeto
    {
        /// <summary>
        /// O mesmo pedido que ControleConexoesBancos.Objeto.GerarExcecaoSeFaltarBancoControlado.
        /// </summary>
        public static bool GerarExcecaoSeFaltarBancoControlado
        {
            // Write-only, so the current value can be read only through the shared instance
            // itself.
            set { ControleConexoesBancos.Objeto.GerarExcecaoSeFaltarBancoControlado = value; }
        }
    }
}
