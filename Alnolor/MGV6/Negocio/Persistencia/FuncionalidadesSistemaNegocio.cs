using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using Alnolor.MGV6.Comuns.Enums;
using Alnolor.MGV6.Comuns.Utils;

namespace Alnolor.MGV6.Negocio.Persistencia
{
    /// <summary>
    /// Stand-in das permissões da licença do produto (as funcionalidades adquiridas): a licença não pode ser obtida aqui,
    /// então toda funcionalidade responde "não permitida". Só a chamada de um teste (Permite) libera uma, no processo do teste.
    /// </summary>
    public class FuncionalidadesSistemaNegocio : AbstractNegocio
    {
        private static readonly HashSet<FuncionalidadesSistemaEnum> permitidasPorTeste = new HashSet<FuncionalidadesSistemaEnum>();

        public FuncionalidadesSistemaNegocio(int codigoLoja) : base(codigoLoja)
        {
        }

        /// <summary>Só para os testes: libera (ou volta a negar) a funcionalidade neste processo.</summary>
        internal static void Permite(FuncionalidadesSistemaEnum funcionalidade, bool permitida = true)
        {
            lock (typeof(FuncionalidadesSistemaNegocio))
            {
                if (permitida)
                    permitidasPorTeste.Add(funcionalidade);
                else
                    permitidasPorTeste.Remove(funcionalidade);
            }
        }

        public static bool FuncionalidadeAtiva(FuncionalidadesSistemaEnum funcionalidade)
        {
            using (FuncionalidadesSistemaNegocio negocio = new FuncionalidadesSistemaNegocio(InformacoesMGV.CodigoLojaTabelasGerenciamento()))
                return negocio.FuncionalidadeAtivaThsafe(funcionalidade);
        }

        public bool FuncionalidadeAtivaThsafe(FuncionalidadesSistemaEnum funcionalidade)
        {
            lock (typeof(FuncionalidadesSistemaNegocio))
            {
                return permitidasPorTeste.Contains(funcionalidade);
            }
        }

        public override void LimpaCampos()
        {
        }

        public override void AtualizaDados(DataSet dados)
        {
        }

        protected override SqlParameter[] ObtemParametros()
        {
            return new SqlParameter[0];
        }
    }
}
