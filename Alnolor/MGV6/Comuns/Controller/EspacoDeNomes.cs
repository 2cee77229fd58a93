namespace Alnolor.MGV6.Comuns.Controller
{
    /// <summary>Nenhum tipo do código importa daqui; existe para que o "using" dos arquivos que o importam compile.</summary>
    public static class EspacoDeNomes
    {
    }
}
