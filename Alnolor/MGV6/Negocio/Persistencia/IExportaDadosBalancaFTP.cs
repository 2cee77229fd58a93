using System;
using System.Collections.Generic;
using Alnolor.MGV6.Comuns.TOs;

namespace Alnolor.MGV6.Negocio.Persistencia
{
    /// <summary>Negócio que exporta os seus registros para a pasta FTP de uma balança.</summary>
    public interface IExportaDadosBalancaFTP
    {
        void ExportaParaBalancaFTP(ExportaArquivoTO exportacao, List<AbstractTO> lista);
    }
}
