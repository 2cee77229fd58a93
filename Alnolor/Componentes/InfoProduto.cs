using System;
using System.IO;

namespace Alnolor.Componentes
{
    public static class InfoProduto
    {
        /// <summary>
        /// Pasta de dados comum a todos os programas; a variável de ambiente ALNOLOR_DADOS_COMUM aponta outra.
        /// </summary>
        public static string AreaSalvacaoDadosComum()
        {
            string pasta = Environment.GetEnvironmentVariable("ALNOLOR_DADOS_COMUM");
            if (string.IsNullOrEmpty(pasta))
                pasta = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), "Alnolor", "MGV6");
            return pasta;
        }
    }
}
