namespace Alnolor.Componentes.ControleConexoesBancos
{
    public static class Objeto
    {
        /// <summary>
        /// Pedido dos programas para que a falta de um banco controlado gere exceção.
        /// </summary>
        public static bool GerarExcecaoSeFaltarBancoControlado { get; set; }
    }
}
