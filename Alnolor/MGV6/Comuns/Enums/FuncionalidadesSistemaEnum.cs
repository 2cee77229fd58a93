namespace Alnolor.MGV6.Comuns.Enums
{
    public enum FuncionalidadesSistemaEnum
    {
        FUNCIONALIDADE_THSAFE_MESSAGEBUS_MQTT,
        SolicitacaoAutomaticaDireta_Inativo,
        VerificaValidade
    }
}
