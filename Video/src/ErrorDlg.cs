/*
 * Shows an error dialog whose title, header, description, button caption and icon all come from
 * the caller; the single button closes the form.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using SharedCS;

namespace Video
{
  public partial class ErrorDlg : NXForm
  {
    public ErrorDlg(string errorDlgTitle, string errorDlgHeader, string errorDlgErrorDescription, string buttonText, Bitmap bitmap, IResourceAccessor accessor)
      : base(accessor)
    {
      // Runs first so the caller's texts and image replace the defaults that the resource file
      // applies to each control.
      InitializeComponent();
      this.Text = errorDlgTitle;
      this.labelControlError.Text = errorDlgHeader;
      this.memoEditErrorDescription.Text = errorDlgErrorDescription;
      this.button1.Text = buttonText;
      this.pictureEditErrorIcon.Image = bitmap;
    }

    private void button1_Click(object sender, EventArgs e)
    {
      this.Close();
    }
  }
}
