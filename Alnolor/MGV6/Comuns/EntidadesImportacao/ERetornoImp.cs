/*
 * Data-contract result with three serialized members: the Importado flag, a numeric Codigo and a
 * Msg text.
 */
using System.Runtime.Serialization;

namespace Alnolor.MGV6.Comuns.EntidadesImportacao
{
    [DataContract]
    public class ERetornoImp
    {
        [DataMember]
        public bool Importado { get; set; }

        [DataMember]
        public int Codigo { get; set; }

        [DataMember]
        public string Msg { get; set; }
    }
}
