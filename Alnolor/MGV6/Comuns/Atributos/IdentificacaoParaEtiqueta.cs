using System;

namespace Alnolor.MGV6.Comuns.Atributos
{
    /// <summary>Identificação de um tipo de dado na ordem dos campos da etiqueta.</summary>
    [AttributeUsage(AttributeTargets.Field)]
    public class IdentificacaoParaEtiqueta : Attribute
    {
        public string Identificacao { get; set; }
    }
}
