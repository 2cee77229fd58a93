/*
 * An operator record: name, password, state, assigned scale, blocked flag and user type. It also
 * records whether logoff happens and after how long.
 */
using Alnolor.MGV6.Comuns.Enums;

namespace Alnolor.MGV6.Comuns.TOs
{
    public class OperadorTO : AbstractTO
    {
        public string Operador { get; set; }

        public string Senha { get; set; }

        public EstadoOperador Estado { get; set; }

        public int Balanca { get; set; }

        public bool Bloqueado { get; set; }

        public int TipoUsuario { get; set; }

        public bool Logoff { get; set; }

        public int TempoLogoff { get; set; }
    }
}
