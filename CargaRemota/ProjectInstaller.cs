/*
 * Registers the service installers built by the designer and switches on delayed automatic start
 * for srvCargaRemota.
 */
using System.ServiceProcess;
using System.ComponentModel;
using System.Configuration.Install;

namespace CargaRemota
{
    [RunInstaller(true)]
    public partial class ProjectInstaller : Installer
    {
        public ProjectInstaller()
        {
            InitializeComponent();
            serviceInstaller.DelayedAutoStart = true;
        }
    }
}
