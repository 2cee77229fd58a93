/*
 * States of communication with one scale, listed alphabetically and numbered implicitly from 0
 * (AguardandoProximaTentativa) to 20 (Sincronizada). Inserting a name shifts the value of every
 * name after it.
 */
namespace Alnolor.MGV6.Comuns.Enums
{
    public enum EstadoComunicacaoBalancaEnum
    {
        AguardandoProximaTentativa,
        BalancaInativa,
        CancelandoPorTeclado,
        EmAndamento,
        EmAndamentoComTentativa,
        EmEspera,
        Erro,
        ExportandoDatOffLine,
        Finalizada,
        ImportandoEstadoOffLine,
        IniciaEmAndamento,
        Inicio,
        NaoSincronizada,
        Pendente,
        ProblemaComunicacaoDll,
        ProblemaComunicacaoDllT1,
        ProblemaComunicacaoDllT3,
        ProblemaComunicacaoPrix,
        ProblemaComunicacaoPrixT1,
        ProblemaComunicacaoPrixT3,
        Sincronizada
    }
}
