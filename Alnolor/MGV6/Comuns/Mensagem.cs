/*
 * Shows a modal error box over the given owner, with the fixed caption "MGV 6" and only an OK
 * button.
 */
using System.Windows.Forms;

namespace Alnolor.MGV6.Comuns
{
    public static class Mensagem
    {
        public static void Erro(IWin32Window owner, string msg)
        {
            MessageBox.Show(owner, msg, "MGV 6", MessageBoxButtons.OK, MessageBoxIcon.Error);
        }
    }
}
