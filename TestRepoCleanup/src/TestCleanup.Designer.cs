namespace TestRepoCleanup {
	using System.Drawing;
	using System.Windows.Forms;

	public partial class TestCleanup {
		/// <summary>
		/// Required method for Designer support
		/// </summary>
		private void InitializeComponent() {
			this.label1 = new System.Windows.Forms.Label();
			this.tbCleanupPath = new System.Windows.Forms.TextBox();
			this.cbLog = new System.Windows.Forms.CheckBox();
			this.butStart = new System.Windows.Forms.Button();
			this.butStop = new System.Windows.Forms.Button();
			this.labInfo = new System.Windows.Forms.Label();
			this.SuspendLayout();
			// 
			// label1
			// 
			this.label1.Location = new System.Drawing.Point(8, 12);
			this.label1.Size = new System.Drawing.Size(80, 20);
			this.label1.Text = "Config file";
			// 
			// tbCleanupPath
			// 
			this.tbCleanupPath.Location = new System.Drawing.Point(88, 10);
			this.tbCleanupPath.Size = new System.Drawing.Size(384, 20);
			// 
			// cbLog
			// 
			this.cbLog.Location = new System.Drawing.Point(88, 38);
			this.cbLog.Size = new System.Drawing.Size(200, 20);
			this.cbLog.Text = "Log";
			// 
			// butStart
			// 
			this.butStart.Location = new System.Drawing.Point(88, 66);
			this.butStart.Size = new System.Drawing.Size(80, 24);
			this.butStart.Text = "Start";
			this.butStart.Click += new System.EventHandler(this.onStart);
			// 
			// butStop
			// 
			this.butStop.Location = new System.Drawing.Point(176, 66);
			this.butStop.Size = new System.Drawing.Size(80, 24);
			this.butStop.Text = "Stop";
			this.butStop.Click += new System.EventHandler(this.onStop);
			// 
			// labInfo
			// 
			this.labInfo.Location = new System.Drawing.Point(8, 100);
			this.labInfo.Size = new System.Drawing.Size(464, 36);
			this.labInfo.Text = "Start calls Retry.Cleanup of each repository in the config file, then every 30 minutes; failures go to the event log.";
			// 
			// TestCleanup
			// 
			this.ClientSize = new System.Drawing.Size(480, 144);
			this.Controls.AddRange(new System.Windows.Forms.Control[] {
				this.label1, this.tbCleanupPath, this.cbLog, this.butStart, this.butStop, this.labInfo});
			this.Text = "TestRepoCleanup";
			this.ResumeLayout(false);
		}
	}
}
