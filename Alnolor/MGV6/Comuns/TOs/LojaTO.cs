using System;

namespace Alnolor.MGV6.Comuns.TOs
{
    public class LojaTO
    {
        public string Codigo { get; set; }

        public int CodigoInt
        {
            get { return Convert.ToInt32(Codigo); }
        }

        public string Nome { get; set; }

        public string StringConexaoSenhaDesmascarada { get; set; }

        public string DeviceId { get; set; }
    }
}
