namespace Alnolor.Componentes
{
    /// <summary>Equipamento ligado ao sistema (as balanças).</summary>
    public class Periferico
    {
    }
}
