namespace Alnolor.MGV6.Comuns.Enums
{
    public enum FuncionalidadesSistemaEnum
    {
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
