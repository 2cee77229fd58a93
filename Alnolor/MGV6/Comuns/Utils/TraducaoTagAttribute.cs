using System;

namespace Alnolor.MGV6.Comuns.Utils
{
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
