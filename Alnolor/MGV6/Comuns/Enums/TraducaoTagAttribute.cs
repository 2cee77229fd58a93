using System;

namespace Alnolor.MGV6.Comuns.Enums
{
    /// <summary>
    /// Tag de tradução do texto de um valor de enum.
    /// </summary>
    [AttributeUsage(AttributeTargets.Field)]
    public class TraducaoTagAttribute : Attribute
    {
        public TraducaoTagAttribute(int tag)
        {
            Tag = tag;
        }

        public int Tag { get; private set; }
    }
}
