using System;
using Alnolor.MGV6.Comuns.Enums;

namespace Alnolor.Componentes.Atributos
{
    public static class LeitorAtributo
    {
        /// <summary>Tag de Traducao.XML com o nome do tipo de dado: 300000 + o código do tipo.</summary>
        public static int RecuperaTraducaoTagAttribute(TipoDadoEnum tipoDado)
        {
            return 300000 + (int)tipoDado;
        }
    }
}
