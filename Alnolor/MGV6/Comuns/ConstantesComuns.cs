/*
 * Holds fixed file names, all upper case with a .TXT extension, as public static string fields
 * that callers read by name. Eleven base names (CE1 to CE4, CONS, FRN, FRAC, IE, IN, ITENS,
 * MIDIAS) each come in three forms: the plain name, one with the ALT prefix and one with the EXC
 * prefix. NCARGA, TARA, TECLADO and TRANSFERENCIAIMAGEM have only one form.
 */
namespace Alnolor.MGV6.Comuns
{
    /// <summary>Nomes dos arquivos exportados para as balanças por FTP.</summary>
    public static class ConstantesComuns
    {
        /// <summary>
        /// The eleven ALT-prefixed names, in alphabetical order of field name, run from here down
        /// to ArquivoImportacaoAltMidias.
        /// </summary>
        public static string ArquivoImportacaoAltCE1 = "ALTCE1.TXT";

        public static string ArquivoImportacaoAltCE2 = "ALTCE2.TXT";

        public static string ArquivoImportacaoAltCE3 = "ALTCE3.TXT";

        public static string ArquivoImportacaoAltCE4 = "ALTCE4.TXT";

        public static string ArquivoImportacaoAltCons = "ALTCONS.TXT";

        public static string ArquivoImportacaoAltFRN = "ALTFRN.TXT";

        public static string ArquivoImportacaoAltFrac = "ALTFRAC.TXT";

        public static string ArquivoImportacaoAltIE = "ALTIE.TXT";

        public static string ArquivoImportacaoAltIN = "ALTIN.TXT";

        public static string ArquivoImportacaoAltItens = "ALTITENS.TXT";

        public static string ArquivoImportacaoAltMidias = "ALTMIDIAS.TXT";

        /// <summary>
        /// Plain names of CE1 to CE4 and CONS; the remaining plain names come after the EXC group
        /// because the fields are sorted by name.
        /// </summary>
        public static string ArquivoImportacaoCE1 = "CE1.TXT";

        public static string ArquivoImportacaoCE2 = "CE2.TXT";

        public static string ArquivoImportacaoCE3 = "CE3.TXT";

        public static string ArquivoImportacaoCE4 = "CE4.TXT";

        public static string ArquivoImportacaoCons = "CONS.TXT";

        public static string ArquivoImportacaoExcCE1 = "EXCCE1.TXT";

        public static string ArquivoImportacaoExcCE2 = "EXCCE2.TXT";

        public static string ArquivoImportacaoExcCE3 = "EXCCE3.TXT";

        public static string ArquivoImportacaoExcCE4 = "EXCCE4.TXT";

        public static string ArquivoImportacaoExcCons = "EXCCONS.TXT";

        public static string ArquivoImportacaoExcFRN = "EXCFRN.TXT";

        public static string ArquivoImportacaoExcFrac = "EXCFRAC.TXT";

        public static string ArquivoImportacaoExcIE = "EXCIE.TXT";

        public static string ArquivoImportacaoExcIN = "EXCIN.TXT";

        public static string ArquivoImportacaoExcItens = "EXCITENS.TXT";

        public static string ArquivoImportacaoExcMidias = "EXCMIDIAS.TXT";

        /// <summary>
        /// The rest of the plain names, continuing the set that begins at CE1.
        /// </summary>
        public static string ArquivoImportacaoFRN = "FRN.TXT";

        public static string ArquivoImportacaoFrac = "FRAC.TXT";

        public static string ArquivoImportacaoIE = "IE.TXT";

        public static string ArquivoImportacaoIN = "IN.TXT";

        public static string ArquivoImportacaoItens = "ITENS.TXT";

        public static string ArquivoImportacaoMidias = "MIDIAS.TXT";

        /// <summary>
        /// From here down, no name has an ALT or EXC counterpart.
        /// </summary>
        public static string ArquivoImportacaoNCARGA = "NCARGA.TXT";

        public static string ArquivoImportacaoTara = "TARA.TXT";

        public static string ArquivoImportacaoTeclado = "TECLADO.TXT";

        /// <summary>
        /// The only field whose name starts with ArquivoTransferencia rather than
        /// ArquivoImportacao.
        /// </summary>
        public static string ArquivoTransferenciaImagem = "TRANSFERENCIAIMAGEM.TXT";
    }
}
