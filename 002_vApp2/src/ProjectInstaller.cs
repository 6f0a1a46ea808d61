/*
 * Registers the service at install time, then in Commit edits its security descriptor through sc:
 * it reads the descriptor text with sdshow and, unless the text already contains AU), writes it
 * back with sdset after inserting an allow entry for authenticated users at the head of the DACL.
 * A failing step shows a message box and Commit returns without throwing.
 */
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Resources;
using System.ServiceProcess;
using System.Windows.Forms;

namespace vApp2
{
    [RunInstaller(true)]
    public partial class ProjectInstaller : System.Configuration.Install.Installer
    {
        public ProjectInstaller()
        {
            InitializeComponent();
        }

        public override void Commit(IDictionary savedState)
        {
            base.Commit(savedState);

            // Add Start Permission for "NT AUTHORITY\Authenticated Users"
            // to call from .Net Framework POST command.

            var ctx = new shellCmdContext("sc", "sdshow vApp2Service");
            clsInstaller.runShellCommand(ctx);
            if (ctx.exitCode != 0)
            {
                MessageBox.Show("Error sdshow vApp2Service(code=911)");
                return;
            }

            if (!ctx.standardOutput.Contains("AU)"))
            {
                // Text after the first D: is kept, so D:X becomes D:(A;;RPWPCR;;;AU)X.
                var newPattern = "D:(A;;RPWPCR;;;AU)" + ctx.standardOutput.Substring(ctx.standardOutput.IndexOf("D:") + 2);
                var setCtx = new shellCmdContext("sc", "sdset vApp2Service " + newPattern);
                clsInstaller.runShellCommand(setCtx);
                if (setCtx.exitCode != 0)
                {
                    MessageBox.Show("Error sdset vApp2Service(code=911)");
                    return;
                }
            }

        }
    }
}
