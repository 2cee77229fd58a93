using System;
using System.IO;
using Alnolor.Componentes;

namespace Alnolor.MGV6.Comuns
{
    /// <summary>
    /// Arquivo Contingencia.txt da pasta de dados comum: o servidor está em contingência quando ele tem a linha "EmContingencia=1".
    /// </summary>
    public class ConfiguracaoContingencia
    {
        public const string Arquivo = "Contingencia.txt";

        private readonly bool emContingencia;

        public ConfiguracaoContingencia(string pastaDadosComum)
        {
            string arquivo = Metodos.CompositeFullPath(pastaDadosComum, Arquivo);
            emContingencia = File.Exists(arquivo) && Array.Exists(File.ReadAllLines(arquivo), l => l.Replace(" ", "") == "EmContingencia=1");
        }

        public bool ServidorEmContingencia()
        {
            return emContingencia;
        }
    }
}
