using System;
using System.IO;

namespace Alnolor.Componentes
{
    public static class InfoProduto
    {
        /// <summary>
        /// Pasta de dados comum a todos os programas; a variável de ambiente ALNOLOR_DADOS_COMUM aponta outra (ou o dado de
        /// mesmo nome do AppDomain, quando um processo roda mais de um programa, cada um no seu AppDomain).
        /// </summary>
        public static string AreaSalvacaoDadosComum()
        {
            string pasta = AppDomain.CurrentDomain.GetData("ALNOLOR_DADOS_COMUM") as string ?? Environment.GetEnvironmentVariable("ALNOLOR_DADOS_COMUM");
            if (string.IsNullOrEmpty(pasta))
                pasta = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), "Alnolor", "MGV6");
            return pasta;
        }
    }
}
