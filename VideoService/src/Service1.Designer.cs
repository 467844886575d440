namespace VideoService
{
    partial class Service1
    {
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Component Designer generated code

        private void InitializeComponent()
        {
            this.backgroundWorkerScan = new System.ComponentModel.BackgroundWorker();
            this.backgroundWorkerApp = new System.ComponentModel.BackgroundWorker();
            // 
            // Service1
            // 
            this.ServiceName = "NXPowerLite Video";
        }

        #endregion

        private System.ComponentModel.BackgroundWorker backgroundWorkerScan;
        private System.ComponentModel.BackgroundWorker backgroundWorkerApp;
    }
}
