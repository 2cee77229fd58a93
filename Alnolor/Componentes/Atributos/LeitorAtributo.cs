using System;
using Alnolor.MGV6.Comuns.Enums;

namespace Alnolor.Componentes.Atributos
{
    public static class LeitorAtributo
    {
        public static int? RecuperaTraducaoTagAttribute(TipoDadoEnum tipoDado)
        {
            throw new NotImplementedException();
        }
    }
}
