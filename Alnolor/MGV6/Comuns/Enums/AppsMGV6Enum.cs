/*
 * MGV6 is 0 and GlobalSQL 1; after GERENCIADORWEB = 6, MGVControle is 7 and CargaRemota is 8.
 */
namespace Alnolor.MGV6.Comuns.Enums
{
    public enum AppsMGV6Enum
    {
        MGV6,
        GlobalSQL,
        GERENCIADORWEB = 6,
        MGVControle,
        CargaRemota
    }
}
