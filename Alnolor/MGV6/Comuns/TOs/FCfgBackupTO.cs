using System;

namespace Alnolor.MGV6.Comuns.TOs
{
    public class FCfgBackupTO
    {
        public string ComputadorResponsavelBackup { get; set; }

        public bool Ativo { get; set; }

        public DateTime DataUltimoBkp { get; set; }

        public DateTime HorarioBackup { get; set; }

        /// <summary>Pasta onde os arquivos de backup são gravados.</summary>
        public string Pasta { get; set; }
    }
}
