/*
 * Tests whether a host can be reached, using the platform Ping class, and keeps a text record of
 * each run. Load fills the host box with the address for the selected user, or with the default
 * VNG address when no user is selected. Start pings that host synchronously on the UI thread and
 * repaints the result box after each reply. It then adds the statistics and writes the full text
 * to a maintenance log file whose name is derived from the current time. An empty host and a host
 * name that cannot be resolved both end in the same host-not-found message.
 */
using System;
using System.Collections.Generic;
using System.Net.NetworkInformation;
using System.Text;
using System.Windows.Forms;

namespace vApp2
{
    /// <summary>
    /// Pings the VNG host a fixed number of times, shows each reply and the round-trip statistics,
    /// and writes the text to the maintenance log.
    /// </summary>
    public class frmVappCommunicationTesterWindow : Form
    {
        /// <summary>
        /// There are four pings of up to 3000 ms each, so a host that never answers keeps the
        /// window busy for up to about twelve seconds.
        /// </summary>
        private const int PING_COUNT = 4;
        private const int PING_TIMEOUT = 3000;

        private System.ComponentModel.IContainer components = null;
        private System.Windows.Forms.Label lblHost;
        private System.Windows.Forms.TextBox txtHost;
        private System.Windows.Forms.Button btnStart;
        private System.Windows.Forms.TextBox txtResult;

        public frmVappCommunicationTesterWindow()
        {
            InitializeComponent();
        }

        private void frmVappCommunicationTesterWindow_Load(object sender, EventArgs e)
        {
            clsVappUtils.setWindowLocation(this, clsVappUserPreferences.GetInstance.CommunicationTesterWindowLocation);

            string userID = clsVappUtils.getSelectedUserID();
            // A null user ID falls back to the default VNG address; any other ID is mapped to an
            // address through addressForDomain.
            txtHost.Text = (userID == null) ? clsVappHostsReader.defaultVNGAddress : clsVappHostsReader.addressForDomain(userID);
        }

        private void btnStart_Click(object sender, EventArgs e)
        {
            string host = txtHost.Text.Trim();
            // The start is logged before the empty check, so an empty host is logged too, with an
            // empty host value.
            clsAppLog.GetInstance.saveOpeLog("Communication Test Start", host);
            txtResult.Text = "";
            if (host.Length == 0)
            {
                frmVappAlertWindow.showErrorMessage(Properties.Resources.Msg_FailedHostNotFound);
                return;
            }

            // The ping loop runs on the UI thread. The finally block restores the cursor even when
            // an exception other than the two caught ones escapes.
            Cursor = Cursors.WaitCursor;
            string result;
            try
            {
                result = pingHost(host);
            }
            catch (Exception ex) when (ex is PingException || ex is System.Net.Sockets.SocketException)
            {
                // A null result stands for a host that could not be resolved, and it leads to the
                // same message as an empty host.
                result = null;
            }
            finally
            {
                Cursor = Cursors.Default;
            }
            if (result == null)
            {
                frmVappAlertWindow.showErrorMessage(Properties.Resources.Msg_FailedHostNotFound);
                return;
            }
            txtResult.Text = result;

            clsVappLogStore store = new clsVappLogStore();
            store.filePath = clsVappUtils.pathMainteLog + clsVappUtils.mainteLogFileNameWithDate(DateTime.Now);
            store.content = result;
            store.execute();
            // A failed save only shows a message; the ping result stays in the text box.
            if (store.result != EnumVappLogStoreResult.Success)
            {
                frmVappAlertWindow.showErrorMessage(Properties.Resources.Msg_FailedSaveLog);
            }
        }

        /// <summary>
        /// Throws PingException or SocketException when the host name cannot be resolved.
        /// </summary>
        private string pingHost(string host)
        {
            StringBuilder sb = new StringBuilder();
            List<int> times = new List<int>();
            sb.AppendLine(string.Format("Ping {0} ({1})", host, clsVappLog.getNowDate()));
            using (Ping ping = new Ping())
            {
                for (int i = 0; i < PING_COUNT; i++)
                {
                    // A reply that is not Success, such as a timeout, is written as its status
                    // name and adds no time. An exception leaves the loop at once.
                    PingReply reply = ping.Send(host, PING_TIMEOUT);
                    if (reply.Status == IPStatus.Success)
                    {
                        // RoundtripTime is a long and is narrowed to int for the array helpers.
                        times.Add((int)reply.RoundtripTime);
                        sb.AppendLine(string.Format("Reply from {0}: time={1}ms", reply.Address, reply.RoundtripTime));
                    }
                    else
                    {
                        sb.AppendLine(reply.Status.ToString());
                    }
                    txtResult.Text = sb.ToString();
                    // Update repaints the box immediately; otherwise the blocked UI thread would
                    // show nothing until the loop ends.
                    txtResult.Update();
                }
            }
            // With replies of 10 ms and 14 ms and two timeouts, this line reads Sent = 4, Received
            // = 2, Lost = 2, and the next line gives Minimum = 10ms, Maximum = 14ms.
            sb.AppendLine(string.Format("Sent = {0}, Received = {1}, Lost = {2}", PING_COUNT, times.Count, PING_COUNT - times.Count));
            // The statistics line is left out when no reply arrived, so the helpers never receive
            // an empty array.
            if (times.Count > 0)
            {
                int[] array = times.ToArray();
                sb.AppendLine(string.Format("Minimum = {0}ms, Maximum = {1}ms, Average = {2}ms, Deviation = {3}ms",
                    clsVappUtils.getMinFromArray(array), clsVappUtils.getMaxFromArray(array),
                    clsVappUtils.getAveFromArray(array), clsVappUtils.getStddevFromArray(array)));
            }
            return sb.ToString();
        }

        private void frmVappCommunicationTesterWindow_FormClosing(object sender, FormClosingEventArgs e)
        {
            clsVappUserPreferences.GetInstance.CommunicationTesterWindowLocation = clsVappUtils.getWindowLocation(this);
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(frmVappCommunicationTesterWindow));
            this.lblHost = new System.Windows.Forms.Label();
            this.txtHost = new System.Windows.Forms.TextBox();
            this.btnStart = new System.Windows.Forms.Button();
            this.txtResult = new System.Windows.Forms.TextBox();
            this.SuspendLayout();
            // 
            // lblHost
            // 
            resources.ApplyResources(this.lblHost, "lblHost");
            this.lblHost.Name = "lblHost";
            // 
            // txtHost
            // 
            resources.ApplyResources(this.txtHost, "txtHost");
            this.txtHost.Name = "txtHost";
            // 
            // btnStart
            // 
            resources.ApplyResources(this.btnStart, "btnStart");
            this.btnStart.Name = "btnStart";
            this.btnStart.UseVisualStyleBackColor = true;
            this.btnStart.Click += new System.EventHandler(this.btnStart_Click);
            // 
            // txtResult
            // 
            this.txtResult.BackColor = System.Drawing.Color.White;
            resources.ApplyResources(this.txtResult, "txtResult");
            this.txtResult.Multiline = true;
            this.txtResult.Name = "txtResult";
            this.txtResult.ReadOnly = true;
            this.txtResult.ScrollBars = System.Windows.Forms.ScrollBars.Vertical;
            // 
            // frmVappCommunicationTesterWindow
            // 
            this.AcceptButton = this.btnStart;
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.txtResult);
            this.Controls.Add(this.btnStart);
            this.Controls.Add(this.txtHost);
            this.Controls.Add(this.lblHost);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedSingle;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "frmVappCommunicationTesterWindow";
            this.ShowIcon = false;
            this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.frmVappCommunicationTesterWindow_FormClosing);
            this.Load += new System.EventHandler(this.frmVappCommunicationTesterWindow_Load);
            this.ResumeLayout(false);
            this.PerformLayout();
        }
    }
}
