using System;

namespace Alnolor.MGV6.Comuns.Atributos
{
    public static class LeitorAtributoMGV
    {
        /// <summary>O atributo T do membro de enumeração dado; null quando não o tem.</summary>
        public static T ObtemAtributoPeloTipo<T>(object valor) where T : class
        {
            System.Reflection.FieldInfo campo = valor.GetType().GetField(valor.ToString());
            return campo == null ? null : Attribute.GetCustomAttribute(campo, typeof(T)) as T;
        }
    }
}
