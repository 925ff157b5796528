/*
 * A modal choice dialog for a map image already in the report. Once shown, it loads the image
 * stored under mapImageIdToLoad into a preview. Delete clears that image and its attachment and
 * closes. Edit closes with DialogResult.OK, and Escape simply closes. All toolkit calls run under
 * the toolkit mutex, and any error shows a message and closes the dialog.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using System.IO;
using System.ComponentModel;

using Branevik.Lib.Tra.TraOleNet;
using Branevik.Lib.Util;

using Service.Mapping.Branevik.Properties;


namespace Service.Mapping.Branevik
{
  public class EditOrDeleteForm : System.Windows.Forms.Form
  {
    #region Fields

    private readonly TraToolkit traTool;
    private readonly string activeReport;
    private readonly BranevikSettingsProvider settings;
    private readonly string mapImageIdToLoad;

    private PictureBox mapPictureBox;

    private System.ComponentModel.IContainer components;
    #endregion Fields

    #region Constructors

    /// <summary>
    /// Chains to this() so the controls exist before the title and icon are set.
    /// </summary>
    public EditOrDeleteForm(TraToolkit traTool, string activeReport,
                            BranevikSettingsProvider settings, string mapImageIdToLoad)
      : this()
    {
      this.traTool = traTool;
      this.activeReport = activeReport;
      this.settings = settings;
      this.mapImageIdToLoad = mapImageIdToLoad;
      this.Text = settings.ApplicationName;
      Icon = global::Service.Mapping.Branevik.Properties.Resources.traIcon;
    }

    protected EditOrDeleteForm()
    {
      InitializeComponent();
    }

    #endregion Constructors

    #region Protected methods

    /// <summary>
    /// InitializeComponent never creates a components container, so the null check skips that
    /// disposal.
    /// </summary>
    protected override void Dispose(bool disposing)
    {
      // The picture box does not dispose its image; disposing it releases the image file.
      if (disposing && mapPictureBox.Image != null)
      {
        mapPictureBox.Image.Dispose();
      }
      if (disposing && components != null)
      {
        components.Dispose();
      }
      base.Dispose(disposing);
    }

    #endregion Protected methods

    #region Private methods

    /// <summary>
    /// KeyPreview lets the form see Escape before a focused button does, and AcceptButton makes
    /// Enter choose Edit.
    /// </summary>
    private void InitializeComponent()
    {
      this.mapPictureBox = new System.Windows.Forms.PictureBox();
      System.Windows.Forms.Label editOrDeleteLabel = new System.Windows.Forms.Label();
      System.Windows.Forms.Button deleteMapButton = new System.Windows.Forms.Button();
      System.Windows.Forms.Button editMapButton = new System.Windows.Forms.Button();
      ((System.ComponentModel.ISupportInitialize)(this.mapPictureBox)).BeginInit();
      this.SuspendLayout();
      // 
      // editOrDeleteLabel
      // 
      editOrDeleteLabel.Anchor = ((AnchorStyles)(System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right));
      editOrDeleteLabel.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
      editOrDeleteLabel.Location = new System.Drawing.Point(120, 12);
      editOrDeleteLabel.Name = "editOrDeleteLabel";
      editOrDeleteLabel.Size = new System.Drawing.Size(215, 118);
      editOrDeleteLabel.TabIndex = 0;
      editOrDeleteLabel.Text = "Do you want to edit the selected map image or delete it from your report?";
      editOrDeleteLabel.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
      // 
      // deleteMapButton
      // 
      deleteMapButton.Anchor = ((AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
      deleteMapButton.Location = new System.Drawing.Point(179, 133);
      deleteMapButton.Name = "deleteMapButton";
      deleteMapButton.Size = new System.Drawing.Size(75, 23);
      deleteMapButton.TabIndex = 1;
      deleteMapButton.Text = "&Delete Map";
      deleteMapButton.UseVisualStyleBackColor = true;
      deleteMapButton.Click += new System.EventHandler(this.deleteMapButton_Click);
      // 
      // editMapButton
      // 
      editMapButton.Anchor = ((AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
      editMapButton.Location = new System.Drawing.Point(260, 133);
      editMapButton.Name = "editMapButton";
      editMapButton.Size = new System.Drawing.Size(75, 23);
      editMapButton.TabIndex = 0;
      editMapButton.Text = "&Edit Map";
      editMapButton.UseVisualStyleBackColor = true;
      editMapButton.Click += new System.EventHandler(this.editMapButton_Click);
      // 
      // mapPictureBox
      // 
      this.mapPictureBox.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
      this.mapPictureBox.Location = new System.Drawing.Point(12, 12);
      this.mapPictureBox.Name = "mapPictureBox";
      this.mapPictureBox.Size = new System.Drawing.Size(94, 144);
      this.mapPictureBox.SizeMode = System.Windows.Forms.PictureBoxSizeMode.Zoom;
      this.mapPictureBox.TabIndex = 1;
      this.mapPictureBox.TabStop = false;
      // 
      // EditOrDeleteForm
      // 
      this.AcceptButton = editMapButton;
      this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
      this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
      this.ClientSize = new System.Drawing.Size(347, 168);
      this.Controls.Add(editMapButton);
      this.Controls.Add(deleteMapButton);
      this.Controls.Add(this.mapPictureBox);
      this.Controls.Add(editOrDeleteLabel);
      this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
      this.KeyPreview = true;
      this.MaximizeBox = false;
      this.MinimizeBox = false;
      this.Name = "EditOrDeleteForm";
      this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
      this.Shown += new System.EventHandler(this.EditOrDeleteForm_Shown);
      this.KeyDown += new System.Windows.Forms.KeyEventHandler(this.EditOrDeleteForm_KeyDown);
      ((System.ComponentModel.ISupportInitialize)(this.mapPictureBox)).EndInit();
      this.ResumeLayout(false);

    }

    #endregion Private methods

    #region Event handlers

    private void EditOrDeleteForm_KeyDown(object sender, KeyEventArgs e)
    {
      // The default action we want to perform
      if (e.KeyCode == Keys.Escape)
        this.Close();
    }

    /// <summary>
    /// Loading happens after the dialog is visible. The mutex is released in finally, and any
    /// failure goes to HandleException, which closes the dialog.
    /// </summary>
    private void EditOrDeleteForm_Shown(object sender, EventArgs e)
    {
      try
      {
        traTool.WaitMutex();
        try
        {
          string imageFile = traTool.GetImage(this.mapImageIdToLoad);
          // Ensure the file exists, since the return does not differentiate between this and an attached empty file.
          if (File.Exists(imageFile))
          {
            // Image.FromFile keeps the file open while the image is alive, so the file stays
            // locked until the dialog is disposed.
            Image image = Image.FromFile(imageFile);
            this.mapPictureBox.Image = image;
          }
        }
        finally
        {
          traTool.ReleaseMutex();
        }
      }
      catch (Exception exception)
      {
        this.HandleException(exception);
      }
    }

    /// <summary>
    /// An empty path clears the picture, and ClearAttachment removes the XML stored under the same
    /// id. Close is called before the mutex is released, and DialogResult is not set to OK, so only
    /// the Edit button signals OK.
    /// </summary>
    private void deleteMapButton_Click(object sender, EventArgs e)
    {
      try
      {
        traTool.WaitMutex();
        try
        {
          traTool.SetImage(this.mapImageIdToLoad, "");
          traTool.ClearAttachment(this.mapImageIdToLoad);
          Close();
        }
        finally
        {
          traTool.ReleaseMutex();
        }
      }
      catch (Exception ex)
      {
        HandleException(ex);
      }
    }

    /// <summary>
    /// Setting DialogResult to OK is what tells a ShowDialog caller that the user chose to edit.
    /// </summary>
    private void editMapButton_Click(object sender, EventArgs e)
    {
      try
      {
        this.DialogResult = DialogResult.OK;
        Close();
      }
      catch (Exception ex)
      {
        HandleException(ex);
      }
    }

    #endregion Event handlers

    #region Helper methods
    /// <summary>
    /// Every handled error shows the message with this dialog as owner and then ends the dialog.
    /// </summary>
    private void HandleException(Exception e)
    {
      string msg = e.Message;
      GuiUtility.ShowErrorDialog(this, msg);
      Close();
    }

    #endregion Helper methods
  }
}
