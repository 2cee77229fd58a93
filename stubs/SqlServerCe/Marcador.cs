// Stand-in for the namespace of Microsoft SQL Server Compact (System.Data.SqlServerCe), which
// LojaController.PedidosTecladoMidias.cs imports and uses nothing from.
namespace System.Data.SqlServerCe
{
    internal static class Marcador
    {
    }
}
