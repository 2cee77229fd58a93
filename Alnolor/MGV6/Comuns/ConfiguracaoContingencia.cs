using System.IO;
using Alnolor.Componentes;

namespace Alnolor.MGV6.Comuns
{
    /// <summary>
    /// O servidor está em contingência enquanto existir o arquivo CONTINGENCIA.TXT na pasta de dados comum.
    /// </summary>
    public class ConfiguracaoContingencia
    {
        private readonly string pastaDadosComum;

        public ConfiguracaoContingencia(string pastaDadosComum)
        {
            this.pastaDadosComum = pastaDadosComum;
        }

        public bool ServidorEmContingencia()
        {
            return File.Exists(Metodos.CompositeFullPath(pastaDadosComum, "CONTINGENCIA.TXT"));
        }
    }
}
