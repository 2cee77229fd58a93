using System.IO;
using Alnolor.Componentes;

namespace Alnolor.MGV6.Comuns
{
    /// <summary>
    /// Chaves do arquivo MGV.ini da pasta de dados comum, uma "CHAVE=valor" por linha.
    /// </summary>
    public static class MgvIni
    {
        private static string Valor(string chave)
        {
            string arquivo = Metodos.CompositeFullPath(InfoProduto.AreaSalvacaoDadosComum(), "MGV.ini");
            if (File.Exists(arquivo))
            {
                foreach (string linha in File.ReadAllLines(arquivo))
                {
                    string[] partes = linha.Split(new char[] { '=' }, 2);
                    if (partes.Length == 2 && partes[0].Trim().ToUpper() == chave.ToUpper())
                        return partes[1].Trim();
                }
            }
            return string.Empty;
        }

        /// <summary>Com 1, um segundo Painel de Controle não abre (padrão 0).</summary>
        public static bool PainelControle_ApenasUmaInstanciaRodando
        {
            get { return Valor("PainelControle_ApenasUmaInstanciaRodando") == "1"; }
        }
    }
}
