/*
 * Plain holder of a scale code, a store code and an operator text.
 */
namespace Alnolor.MGV6.Negocio.GerenciadorWeb
{
    public class DadosOperadorBalanca
    {
        public int CodBalaca { get; set; }

        public int CodLoja { get; set; }

        public string Operador { get; set; }
    }
}
