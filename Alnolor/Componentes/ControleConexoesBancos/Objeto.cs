namespace Alnolor.Componentes.ControleConexoesBancos
{
    public static class Objeto
    {
        /// <summary>Quando ligado, a falta de um banco controlado gera exceção em vez de ser ignorada.</summary>
        public static bool GerarExcecaoSeFaltarBancoControlado { get; set; }
    }
}
