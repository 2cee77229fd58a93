using System;
using Alnolor.MGV6.Comuns.TOs;

namespace Alnolor.MGV6.Negocio.GerenciadorWeb
{
    /// <summary>Loja e balança de um remetente; vigencia é quando foram determinadas.</summary>
    public class DadosLojaEBalanca
    {
        public LojaTO loja;
        public int codigoBalanca;
        public string balancaIP;
        public int numeroCargaPrograma;
        public int CodigoTipoBalanca;
        public DateTime vigencia;
    }
}
