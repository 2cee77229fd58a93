/*
 * Static wrapper that passes an owner window and error text to Mensagem.Erro.
 */
using System.Windows.Forms;
using Alnolor.MGV6.Comuns;

namespace Alnolor.MGV6.Formularios.Controles
{
    public static class CustomMessageBox
    {
        public static void Erro(IWin32Window owner, string msg)
        {
            Mensagem.Erro(owner, msg);
        }
    }
}
