namespace Alnolor.MGV6.Comuns.Enums
{
    public enum TipoEmailEnum
    {
        CargaFalhaDLL = 1,
        CargaFalhaDLLSocket,
        CargaFalhaOffLine,
        CargaFalhaSocket,
        ComunicacaoEInstalacaoComAlertaCritico,
        ComunicacaoEInstalacaoComAlertaErroCritico,
        ComunicacaoEInstalacaoComAlertaErroOuCritico,
        ConfComunicacaoComAlertaErroOuCritico,
        ConfComunicacaoSomenteComAlertaCritico,
        ConfComunicacaoSomenteComAlertaErro
    }
}
