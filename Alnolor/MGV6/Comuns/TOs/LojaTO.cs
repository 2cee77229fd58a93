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

        /// <summary>Loja principal: a que recebe a integração e é espelhada nas demais.</summary>
        public bool? EstaMarcadaComoPrincipal { get; set; }
    }
}
