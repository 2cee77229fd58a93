using System;
using System.Collections.Generic;
using System.IO;
using Alnolor.Componentes;
using Alnolor.MGV6.Comuns.TOs;

namespace Alnolor.MGV6.Negocio.Persistencia
{
    /// <summary>
    /// Lojas do arquivo Lojas.txt: uma linha por loja, "codigo|nome|string de conexão"; a central tem o código -1.
    /// </summary>
    public class LojaNegocio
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
                    string[] campos = linha.Split(new char[] { '|' }, 3);
                    if (campos.Length < 3)
                        continue;
                    lidas.Add(new LojaTO { Codigo = campos[0].Trim(), Nome = campos[1].Trim(), StringConexaoSenhaDesmascarada = campos[2].Trim() });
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

        /// <summary>
        /// Hora da última gravação do arquivo de lojas (DateTime.MinValue sem arquivo).
        /// </summary>
        public static DateTime DataHoraUltimaAtualizacaoArqLojas()
        {
            string arquivo = Metodos.CompositeFullPath(InfoProduto.AreaSalvacaoDadosComum(), ArquivoLojas);
            return File.Exists(arquivo) ? File.GetLastWriteTime(arquivo) : DateTime.MinValue;
        }
    }
}
