/*
 * Feature numbers fall in two runs: 1 to 5 and 60 to 71.
 */
namespace Alnolor.MGV6.Comuns.Enums
{
    /// <summary>
    /// Funcionalidade adquirida (permissão da licença do produto, que FuncionalidadesSistemaNegocio responde).
    /// </summary>
    public enum FuncionalidadesSistemaEnum
    {
        ConsultarValidade = 1,
        EncerrarMonitor = 2,
        FUNCIONALIDADE_THSAFE_MESSAGEBUS_MQTT,
        SolicitacaoAutomaticaDireta_Inativo,
        VerificaValidade,
        IoT = 60,
        IntegracaoCheckoutExpert = 61,
        /// <summary>
        /// Numbered on from 61, so CargaRemota is 62 and SincronizacoesGlobais is 71; inserting a
        /// name here renumbers every name after it.
        /// </summary>
        CargaRemota,
        ContingenciaDeRede,
        EspelhoLojaPrincipal,
        IntegracaoValidadeProduto,
        LoggerAlnolor,
        LoggerAutoManager,
        PrecoFuturo,
        RastreabilidadeProdutoVencido,
        ServicoWindows,
        SincronizacoesGlobais
    }
}
