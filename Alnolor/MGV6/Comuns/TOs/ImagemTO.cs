namespace Alnolor.MGV6.Comuns.TOs
{
    public class ImagemTO : AbstractTO
    {
    }
}
