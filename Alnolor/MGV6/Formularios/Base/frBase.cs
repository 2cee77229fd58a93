using System.Windows.Forms;

namespace Alnolor.MGV6.Formularios.Base
{
    /// <summary>
    /// Base dos formulários do MGV 6.
    /// </summary>
    public class frBase : Form
    {
        /// <summary>Formulário principal do programa (o que encerra a aplicação ao fechar).</summary>
        public bool FormularioPrincipal { get; set; }
    }
}
