namespace Alnolor.MGV6.Comuns.Enums
{
    public enum FuncionalidadesSistemaEnum
    {
        IoT = 60,
        IntegracaoCheckoutExpert = 61,
        FUNCIONALIDADE_THSAFE_MESSAGEBUS_MQTT,
        SolicitacaoAutomaticaDireta_Inativo,
        VerificaValidade,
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
