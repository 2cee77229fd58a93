/*
 * Security policy settings: the encryption algorithm, per-department audit mode, the locations of
 * the encryption key and update file, and whether TCP remote load is on.
 */
using Alnolor.MGV6.Comuns.Enums;

namespace Alnolor.MGV6.Comuns.TOs
{
    public class PoliticaSegurancaTO
    {
        public TipoCriptografiaEnum AlgoritimoCriptografia { get; set; }
        public bool AtivaModoAuditoriaPorDepartamento { get; set; }

        public string LocalChaveCriptografia { get; set; }

        public string LocalArquivoAtualizacao { get; set; }

        public bool AtivaCargaRemotaTCP { get; set; }
    }
}
