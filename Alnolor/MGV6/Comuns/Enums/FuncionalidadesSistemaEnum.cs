namespace Alnolor.MGV6.Comuns.Enums
{
    /// <summary>
    /// Funcionalidade adquirida; o valor é FUN_CODIGO em TBFUNCIONALIDADE.
    /// </summary>
    public enum FuncionalidadesSistemaEnum
    {
        ConsultarValidade = 1,
        EncerrarMonitor = 2
    }
}
