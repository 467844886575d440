namespace Video
{
  partial class ErrorDlg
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

    #region Windows Form Designer generated code

    /// <summary>
    /// Required method for Designer support - do not modify
    /// the contents of this method with the code editor.
    /// </summary>
    private void InitializeComponent()
    {
      System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(ErrorDlg));
      this.pictureEditErrorIcon = new DevExpress.XtraEditors.PictureEdit();
      this.memoEditErrorDescription = new DevExpress.XtraEditors.MemoEdit();
      this.button1 = new System.Windows.Forms.Button();
      this.labelControlError = new DevExpress.XtraEditors.LabelControl();
      ((System.ComponentModel.ISupportInitialize)(this.pictureEditErrorIcon.Properties)).BeginInit();
      ((System.ComponentModel.ISupportInitialize)(this.memoEditErrorDescription.Properties)).BeginInit();
      this.SuspendLayout();
      // 
      // pictureEditErrorIcon
      // 
      resources.ApplyResources(this.pictureEditErrorIcon, "pictureEditErrorIcon");
      this.pictureEditErrorIcon.Name = "pictureEditErrorIcon";
      this.pictureEditErrorIcon.Properties.Appearance.BackColor = ((System.Drawing.Color)(resources.GetObject("pictureEditErrorIcon.Properties.Appearance.BackColor")));
      this.pictureEditErrorIcon.Properties.Appearance.Options.UseBackColor = true;
      this.pictureEditErrorIcon.Properties.BorderStyle = DevExpress.XtraEditors.Controls.BorderStyles.NoBorder;
      // 
      // memoEditErrorDescription
      // 
      resources.ApplyResources(this.memoEditErrorDescription, "memoEditErrorDescription");
      this.memoEditErrorDescription.Name = "memoEditErrorDescription";
      this.memoEditErrorDescription.Properties.AllowFocused = false;
      this.memoEditErrorDescription.Properties.Appearance.BackColor = ((System.Drawing.Color)(resources.GetObject("memoEditErrorDescription.Properties.Appearance.BackColor")));
      this.memoEditErrorDescription.Properties.Appearance.Options.UseBackColor = true;
      this.memoEditErrorDescription.TabStop = false;
      // 
      // button1
      // 
      resources.ApplyResources(this.button1, "button1");
      this.button1.Name = "button1";
      this.button1.UseVisualStyleBackColor = true;
      this.button1.Click += new System.EventHandler(this.button1_Click);
      // 
      // labelControlError
      // 
      this.labelControlError.Appearance.Font = ((System.Drawing.Font)(resources.GetObject("labelControlError.Appearance.Font")));
      this.labelControlError.Appearance.TextOptions.VAlignment = DevExpress.Utils.VertAlignment.Top;
      this.labelControlError.Appearance.TextOptions.WordWrap = DevExpress.Utils.WordWrap.Wrap;
      resources.ApplyResources(this.labelControlError, "labelControlError");
      this.labelControlError.Name = "labelControlError";
      // 
      // ErrorDlg
      // 
      resources.ApplyResources(this, "$this");
      this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
      this.Controls.Add(this.memoEditErrorDescription);
      this.Controls.Add(this.labelControlError);
      this.Controls.Add(this.button1);
      this.Controls.Add(this.pictureEditErrorIcon);
      this.Name = "ErrorDlg";
      ((System.ComponentModel.ISupportInitialize)(this.pictureEditErrorIcon.Properties)).EndInit();
      ((System.ComponentModel.ISupportInitialize)(this.memoEditErrorDescription.Properties)).EndInit();
      this.ResumeLayout(false);

    }

    #endregion

    private DevExpress.XtraEditors.PictureEdit pictureEditErrorIcon;
    private DevExpress.XtraEditors.MemoEdit memoEditErrorDescription;
    private System.Windows.Forms.Button button1;
    private DevExpress.XtraEditors.LabelControl labelControlError;
  }
}
