/*
 * A user record: its code, login and password.
 */
namespace Alnolor.MGV6.Comuns.TOs
{
    public class UsuarioTO
    {
        public int Codigo { get; set; }

        public string Login { get; set; }

        public string Senha { get; set; }
    }
}
