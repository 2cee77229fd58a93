using System;
using System.Collections.Generic;
using System.IO;
using Alnolor.Componentes;
using Alnolor.MGV6.Comuns.TOs;
using Alnolor.MGV6.Comuns.Utils;

namespace Alnolor.MGV6.Negocio.Persistencia
{
    /// <summary>
    /// Lojas do arquivo Lojas.txt: uma linha por loja, "codigo|nome|string de conexão[|P]"; a central tem o código -1 e P marca a loja principal.
    /// </summary>
    public class LojaNegocio : IDisposable
    {
        public const string ArquivoLojas = "Lojas.txt";

        private static List<LojaTO> lojas = new List<LojaTO>();

        public static void ObtemLojasConfiguradas(string pasta = "")
        {
            if (string.IsNullOrEmpty(pasta))
                pasta = InfoProduto.AreaSalvacaoDadosComum();
            List<LojaTO> lidas = new List<LojaTO>();
            string arquivo = Metodos.CompositeFullPath(pasta, ArquivoLojas);
            if (File.Exists(arquivo))
            {
                foreach (string linha in File.ReadAllLines(arquivo))
                {
                    string[] campos = linha.Split(new char[] { '|' }, 4);
                    if (campos.Length < 3)
                        continue;
                    lidas.Add(new LojaTO { Codigo = campos[0].Trim(), Nome = campos[1].Trim(), StringConexaoSenhaDesmascarada = campos[2].Trim(), EstaMarcadaComoPrincipal = campos.Length > 3 && campos[3].Trim() == "P" });
                }
            }
            lojas = lidas;
        }

        public static List<LojaTO> RetornaListaLojas(string pasta = "")
        {
            ObtemLojasConfiguradas(pasta);
            return new List<LojaTO>(lojas);
        }

        public static List<LojaTO> RetornaListaSomenteLojas(string pasta = "")
        {
            return RetornaListaLojas(pasta).FindAll(l => l.CodigoInt > 0);
        }

        /// <summary>
        /// A loja de código dado entre as lidas do arquivo (lido agora se ainda não foi).
        /// </summary>
        public static LojaTO RetornaLoja(int codigo)
        {
            if (lojas.Count == 0)
                ObtemLojasConfiguradas();
            return lojas.Find(l => l.CodigoInt == codigo);
        }

        public static DateTime DataHoraUltimaAtualizacaoArqLojas()
        {
            return File.GetLastWriteTime(Metodos.CompositeFullPath(InfoProduto.AreaSalvacaoDadosComum(), ArquivoLojas));
        }

        /// <summary>
        /// Lojas do arquivo cujo banco responde (todas com incluiInacessiveis), com a central quando pedida.
        /// </summary>
        public IEnumerable<LojaTO> SelecionaLojasNoBD(bool incluiCentral, bool incluiInacessiveis)
        {
            return RetornaListaLojas().FindAll(l => (l.CodigoInt > 0 || (incluiCentral && l.CodigoInt == -1))
                && (incluiInacessiveis || Validador.ValidaConexao(false, l.StringConexaoSenhaDesmascarada)));
        }

        public void Dispose()
        {
        }
    }
}
