using System;
using System.Reflection;
using Alnolor.MGV6.Comuns.Enums;

namespace Alnolor.MGV6.Comuns.Utils
{
    public static class Enumerador
    {
        /// <summary>
        /// A tag de tradução do valor (atributo TraducaoTag), ou null quando não tem.
        /// </summary>
        public static int? RecuperaTraducaoTagAttribute(Enum valor)
        {
            FieldInfo campo = valor.GetType().GetField(valor.ToString());
            TraducaoTagAttribute atributo = campo == null ? null : campo.GetCustomAttribute<TraducaoTagAttribute>();
            return atributo == null ? (int?)null : atributo.Tag;
        }
    }
}
