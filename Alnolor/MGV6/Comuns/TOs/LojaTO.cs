/*
 * A store record with name, connection string, web service URL, port, protocol, keyword, IP
 * address and device id. It also holds display text, a tag and a nullable principal flag.
 */
using System;

namespace Alnolor.MGV6.Comuns.TOs
{
    public class LojaTO : AbstractTO
    {
        /// <summary>
        /// Reads the inherited Codigo through Convert.ToInt32. If Codigo holds text, that text must
        /// be numeric or the call throws.
        /// </summary>
        public int CodigoInt
        {
            get { return Convert.ToInt32(Codigo); }
        }

        public string Nome { get; set; }

        public string StringConexaoSenhaDesmascarada { get; set; }

        public string UrlDoWebService { get; set; }

        public int Porta { get; set; }

        public int Protocolo { get; set; }

        public string PalavraChave { get; set; }

        /// <summary>
        /// Starts as an empty string rather than null.
        /// </summary>
        public string EnderecoIP { get; set; } = string.Empty;
        public string DeviceId { get; set; }

        /// <summary>
        /// Texto da loja nas listas: "código - nome"; as entradas especiais (código negativo) só o nome.
        /// </summary>
        public string DescricaoTO
        {
            // A code of 0 also shows only the name. For example, code 12 named Centro gives "12 -
            // Centro".
            get { return CodigoInt > 0 ? Codigo + " - " + Nome : Nome; }
        }

        public object Tag { get; set; }
        public bool? EstaMarcadaComoPrincipal { get; set; }
    }
}
