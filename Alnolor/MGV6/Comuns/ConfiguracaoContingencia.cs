using System.IO;
using Alnolor.Componentes;

namespace Alnolor.MGV6.Comuns
{
    /// <summary>
    /// Arquivo CONTINGENCIA.CFG da pasta de dados comum: primeira linha "1" quando este servidor está em contingência
    /// (o outro servidor atende as lojas).
    /// </summary>
    public class ConfiguracaoContingencia
    {
        public const string Arquivo = "CONTINGENCIA.CFG";
        private readonly bool emContingencia;

        public ConfiguracaoContingencia(string pastaDadosComum)
        {
            string caminho = Metodos.CompositeFullPath(pastaDadosComum, Arquivo);
            emContingencia = File.Exists(caminho) && File.ReadAllText(caminho).Trim().StartsWith("1");
        }

        public bool ServidorEmContingencia()
        {
            return emContingencia;
        }
    }
}
