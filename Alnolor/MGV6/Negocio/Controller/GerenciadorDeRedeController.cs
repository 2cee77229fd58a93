using System;
using Alnolor.MGV6.Comunicacao;

namespace Alnolor.MGV6.Negocio.Controller
{
    public static class GerenciadorDeRedeController
    {
        public static bool Testa(GerenciadorRede gerenciador, int portaSerial, int codigoCfg)
        {
            throw new NotImplementedException();
        }
    }
}
