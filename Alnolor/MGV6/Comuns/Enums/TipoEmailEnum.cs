namespace Alnolor.MGV6.Comuns.Enums
{
    /// <summary>
    /// Tipo de e-mail de alerta (CEA_TIPOEMAILALERTA). Os de comunicação são os mesmos valores das falhas de carga
    /// que o corpo do e-mail lista: erro = falha de DLL, crítico = falha de socket, erro ou crítico = as duas.
    /// </summary>
    public enum TipoEmailEnum
    {
        CargaFalhaDLL = 1,
        CargaFalhaDLLSocket,
        CargaFalhaOffLine,
        CargaFalhaSocket,
        ComunicacaoEInstalacaoComAlertaCritico,
        ComunicacaoEInstalacaoComAlertaErroCritico,
        ComunicacaoEInstalacaoComAlertaErroOuCritico,
        ConfComunicacaoComAlertaErroOuCritico = CargaFalhaDLLSocket,
        ConfComunicacaoSomenteComAlertaCritico = CargaFalhaSocket,
        ConfComunicacaoSomenteComAlertaErro = CargaFalhaDLL
    }
}
