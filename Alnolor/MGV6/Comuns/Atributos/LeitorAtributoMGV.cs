using System;

namespace Alnolor.MGV6.Comuns.Atributos
{
    public static class LeitorAtributoMGV
    {
        public static T ObtemAtributoPeloTipo<T>(object valor) where T : class
        {
            throw new NotImplementedException();
        }
    }
}
