/*
 * Installer picked up by installation tools; builds the designer-configured service installers.
 */
using System.ComponentModel;
using System.Configuration.Install;
using System.ServiceProcess;

namespace GerenciadorWeb
{
    [RunInstaller(true)]
    public partial class GerencWEBInstaller : Installer
    {
        private ServiceInstaller serviceInstaller;
        private ServiceProcessInstaller serviceProcessInstaller;

        public GerencWEBInstaller()
        {
            InitializeComponent();
            // Set after InitializeComponent, since the service installer object exists only then.
            this.serviceInstaller.DelayedAutoStart = true;
        }
    }
}
