using System;
using System.IO;
using Alnolor.Componentes;
using Alnolor.Componentes.Logger;

namespace Alnolor.MGV6.Comuns
{
    /// <summary>
    /// Log dos programas: uma linha por registro em LOG/&lt;NomeAplicacao&gt;.log na pasta de dados comum.
    /// </summary>
    public static class LoggerApp
    {
        public static void GeraLog(CategoriaLogAplicacao categoria, Exception erro, string classe, string metodo, int? codigoUsuario, string informacoesAdicionaisErro)
        {
            GeraLog(categoria, erro, classe, metodo, codigoUsuario, informacoesAdicionaisErro, false, false);
        }

        /// <summary>
        /// apenasArquivoTxt: aqui o log é sempre só o arquivo texto.
        /// </summary>
        public static void GeraLog(CategoriaLogAplicacao categoria, Exception erro, string classe, string metodo, int? codigoUsuario, string informacoesAdicionaisErro, bool showMessageBox, bool apenasArquivoTxt)
        {
            string pasta = Path.Combine(InfoProduto.AreaSalvacaoDadosComum(), "LOG");
            Directory.CreateDirectory(pasta);
            File.AppendAllText(Path.Combine(pasta, (Logger.NomeAplicacao ?? "MGV6") + ".log"), string.Format("{0} {1} {2}.{3} usuário {4}: {5} {6}{7}", DateTime.Now, categoria, classe, metodo, codigoUsuario, erro, informacoesAdicionaisErro, Environment.NewLine));
            if (showMessageBox)
                Mensagem.Erro(null, erro.Message);
        }
    }
}
