using System;
using System.ComponentModel;
using System.Reflection;
using Alnolor.MGV6.Comuns.Enums;

namespace Alnolor.MGV6.Comuns.Utils
{
    public static class Enumerador
    {
        /// <summary>Tag de tradução do valor (atributo TraducaoTag), ou null.</summary>
        public static int? RecuperaTraducaoTagAttribute(this Enum valor)
        {
            TraducaoTagAttribute atributo = Atributo<TraducaoTagAttribute>(valor);
            return atributo == null ? (int?)null : atributo.Tag;
        }

        /// <summary>Texto do atributo Description do valor, ou o nome do valor.</summary>
        public static string RecuperaDescricao(this Enum valor)
        {
            DescriptionAttribute atributo = Atributo<DescriptionAttribute>(valor);
            return atributo == null ? valor.ToString() : atributo.Description;
        }

        private static T Atributo<T>(Enum valor) where T : Attribute
        {
            FieldInfo campo = valor.GetType().GetField(valor.ToString());
            return campo == null ? null : campo.GetCustomAttribute<T>();
        }
    }
}
