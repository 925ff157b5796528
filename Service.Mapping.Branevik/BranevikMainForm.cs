/*
 * Pushes the current map, its title and its XML state into a report through TraToolkit, extending
 * the shared mapping main form with a form picker, a title box and a zoom track bar. The
 * constructor fills the picker from the addendum items and restores the window size. Clicking
 * Transfer disables input and starts a 2000 ms timer, and its first tick runs DoTransfer.
 * DoTransfer holds the toolkit mutex while it writes the image, the title cell, the XML
 * attachment, optional proximities and geocodes. Label ids from the map are resolved back to
 * report comps through the shared ReportAddressManager.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Drawing;
using System.Windows.Forms;
using System.ComponentModel;

using Branevik.Lib.Tra;
using Branevik.Lib.Tra.TraOleNet;
using Branevik.Lib.Util;

using Service.Mapping.Branevik.Properties;
using Service.Mapping.Lib.Serialization;

namespace Service.Mapping.Branevik
{
  public class BranevikMainForm : Service.Mapping.Forms.MainForm
  {
    #region Fields

    /// <summary>
    /// Every report write in DoTransfer sits between WaitMutex and ReleaseMutex on this toolkit.
    /// </summary>
    private readonly TraToolkit traTool;
    private readonly BranevikSettingsProvider branevikSettings;
    /// <summary>
    /// Turns label ids, taken from map label FormIds and from the address table's ID column, back
    /// into a comparable type, a comp index and a street.
    /// </summary>
    private readonly ReportAddressManager addressManager;

    private System.Windows.Forms.Timer transferTimer;
    private ComboBox formComboBox;
    private Button transferButton;
    private TextBox titleTextBox;

    private System.ComponentModel.IContainer components;

    private TrackBar tckZoom;
    #endregion Fields

    #region Constructors

    /// <summary>
    /// The items list is copied into an array for AddRange, so the combo holds the same item
    /// objects the caller passed. With zero items nothing is selected, the title stays empty and
    /// DoTransfer returns early.
    /// </summary>
    public BranevikMainForm(BranevikSettingsProvider branevikSettings, string applicationUrl,
                         string applicationId, string mapState, TraToolkit traTool,
                         IList<TraMapAddendumData> items, ReportAddressManager addressManager)
      : base(branevikSettings, applicationUrl, applicationId, mapState)
    {
      this.branevikSettings = branevikSettings;
      this.traTool = traTool;
      this.addressManager = addressManager;

      int count = items.Count;
      TraMapAddendumData[] itemArray = new TraMapAddendumData[count];
      items.CopyTo(itemArray, 0);
      this.formComboBox.Items.AddRange(itemArray);
      this.formComboBox.DisplayMember = "Name";

      // select the form specified by the addendum
      if (count > 0)
      {
        // The first item flagged IsSelected wins, and items[0] is the fallback when none is
        // flagged.
        TraMapAddendumData selectedItem = null;
        foreach (TraMapAddendumData item in items)
        {
          if (item.IsSelected)
          {
            selectedItem = item;
            break;
          }
        }
        if (selectedItem == null)
          selectedItem = items[0];
        this.formComboBox.SelectedItem = selectedItem;
        this.titleTextBox.Text = selectedItem.Title;
      }

      this.RestoreFormSizeAndLocation();
    }

    #endregion Constructors

    #region Properties

    /// <summary>
    /// Fixed label-scale values this form supplies through the base form's overridable properties.
    /// </summary>
    protected override double LabelScaleBase
    {
      get { return 0.4; }
    }

    protected override double LabelScaleTick
    {
      get { return 0.2; }
    }

    /// <summary>
    /// Null when nothing is selected or when the selection is not a TraMapAddendumData.
    /// </summary>
    private TraMapAddendumData SelectedItem
    {
      get { return this.formComboBox.SelectedItem as TraMapAddendumData; }
    }

    #endregion Properties

    #region Event handlers

    /// <summary>
    /// Address synchronization runs before the null check, so it happens even when no form is
    /// selected.
    /// </summary>
    private void DoTransfer()
    {
      this.SynchronizeAddressesWithMapState();
      TraMapAddendumData selectedItem = this.SelectedItem;
      if (selectedItem == null)
        return;

      string formId = selectedItem.FormId;
      string mapImageId = selectedItem.ImageId;
      string mapImageTitle = selectedItem.Title;

      // The XML and the image are produced before the mutex is taken, so the locked section covers
      // only report writes.
      string mapXml = this.GetMapXml();

      using (Image mapImage = this.GetMapImage())
      {

        // write the map to the report
        this.traTool.WaitMutex();
        // The finally block releases the mutex even when a write throws, and the exception then
        // reaches transferTimer_Tick's handler.
        try
        {
          // The JPEG goes to a new unique path under the configured private directory, and
          // SetImage is then given that path for the selected image id.
          string imageFilePath = IOUtility.CreateUniqueFilePath(
              branevikSettings.Config.PrivateDir + "\\", "jpg");
          IOUtility.SaveJpeg(imageFilePath, mapImage, 85);
          this.traTool.SetImage(mapImageId, imageFilePath);

          string cellId = branevikSettings.MapTitleCellId;
          this.traTool.SetCellText(formId, cellId, mapImageTitle);

          // The XML is stored as an attachment under the same image id as the picture, and
          // EditOrDeleteForm clears both through that one id.
          byte[] xmlData = StringUtility.UnicodeStringToByteArray(mapXml);

          this.traTool.WriteAttachment(mapImageId, xmlData);

          // Write out the proximity info for the left and right comps
          if (this.settings.TransferProximities)
          {
            List<SerializableLabelManagerState> labelManagerStates = this.GetMapLocationData();
            if (labelManagerStates != null)
            {
              foreach (SerializableLabelManagerState labelState in labelManagerStates)
              {
                int labelId;
                TraComparableType traAddressType;
                int compIndex;
                string street;
                // Labels are skipped when FormId is not an integer, when no street is registered
                // for the id, when the type decodes to NA, or when the proximity is empty. For
                // example, id 203 decodes as RES_CONDO, comp 3.
                if (int.TryParse(labelState.FormId, out labelId))
                {
                  if (this.addressManager.Get(labelId, out traAddressType, out compIndex, out street))
                  {
                    if (traAddressType != TraComparableType.NA)
                    {
                      string proximity = labelState.Proximity;
                      if (proximity.Length > 0)
                      {
                        this.traTool.SetCompGridData(traAddressType, compIndex,
                                                     TraCompGridItem.Proximity, proximity);
                      }
                    }
                  }
                }
              }
            }
          }

          // A row is geocoded only when its ID, Longitude and Latitude all parse, its id has a
          // registered street and that street is non-empty. double.TryParse uses the current
          // culture.
          TraGeocodeManager geoManager = new TraGeocodeManager(this.traTool);
          foreach (DataRow row in this.AddressesTable.Rows)
          {
            Object colID = row["ID"],
                 colLongitude = row["Longitude"],
                 colLatitude = row["Latitude"];
            string id = colID.ToString(),
                   longitudeString = colLongitude.ToString(),
                   latitudeString = colLatitude.ToString();

            int labelId;
            double longitude,
                   latitude;
            TraComparableType traAddressType;
            int compIndex;
            string street;
            if (int.TryParse(id, out labelId)
                && double.TryParse(longitudeString, out longitude)
                && double.TryParse(latitudeString, out latitude)
                && this.addressManager.Get(labelId, out traAddressType, out compIndex, out street))
            {
              if (street.Length != 0)
                geoManager.Update(street, longitude, latitude);
            }
            // Save runs once for every row of the table, including rows the checks above skipped.
            geoManager.Save();
          }
        }
        finally
        {
          this.traTool.ReleaseMutex();
        }
      }
    }

    /// <summary>
    /// Copies the newly selected item's Title into the text box.
    /// </summary>
    private void formComboBox_SelectedIndexChanged(object sender, EventArgs e)
    {
      try
      {
        TraMapAddendumData item = this.SelectedItem;
        if (item != null)
        {
          string title = item.Title;
          this.titleTextBox.Text = title;
        }
      }
      catch (Exception exception)
      {
        this.HandleException(exception);
      }
    }

    /// <summary>
    /// Writes the trimmed text back to the selected item, so each item keeps its own title across
    /// switches, and DoTransfer reads that title.
    /// </summary>
    private void titleTextBox_TextChanged(object sender, EventArgs e)
    {
      try
      {
        TraMapAddendumData item = this.SelectedItem;
        if (item != null)
        {
          string title = this.titleTextBox.Text.Trim();
          item.Title = title;
        }
      }
      catch (Exception exception)
      {
        this.HandleException(exception);
      }
    }

    /// <summary>
    /// The transfer itself does not run here. The busy text is shown, input is disabled and the
    /// timer's first Tick does the work. Input is turned back on here only if this setup throws.
    /// </summary>
    private void transferButton_Click(object sender, EventArgs e)
    {
      try
      {
        this.busyLabel.Text = "Transferring data to the report.  Please wait.";
        this.UserInputEnabled = false;
        this.transferTimer.Start();
      }
      catch (Exception ex)
      {
        HandleException(ex);
        this.UserInputEnabled = true;
      }
    }

    /// <summary>
    /// The timer stops first, so the transfer runs once per click. The finally block re-enables
    /// input whether the transfer succeeded or failed.
    /// </summary>
    private void transferTimer_Tick(object sender, EventArgs e)
    {
      try
      {
        this.transferTimer.Stop();
        this.DoTransfer();
      }
      catch (Exception ex)
      {
        this.HandleException(ex);
      }
      finally
      {
        UserInputEnabled = true;
      }
    }

    /// <summary>
    /// Map zoom is rounded up and then clamped to the track bar range of 1 to 20. For example, 3.2
    /// becomes 4, 25 becomes 20 and 0.5 becomes 1.
    /// </summary>
    private void HandleZoomChanged(object sender, Service.Mapping.Lib.ZoomChangedEventArgs e)
    {
      try
      {
        int z = (int)Math.Ceiling(e.Zoom);
        z = Math.Min(z, this.tckZoom.Maximum);
        z = Math.Max(z, this.tckZoom.Minimum);
        this.tckZoom.Value = z;
      }
      catch (Exception ex)
      {
        HandleException(ex);
      }
    }

    /// <summary>
    /// The track bar's integer value is passed to the map as a double zoom.
    /// </summary>
    private void HandleZoomScroll(object sender, EventArgs e)
    {
      try
      {
        TrackBar t = sender as TrackBar;
        if (t != null)
        {
          double z = t.Value;
          this.mapLayout.SetZoom(z);
        }
      }
      catch (Exception ex)
      {
        HandleException(ex);
      }
    }

    #endregion Event handlers

    #region Protected methods

    /// <summary>
    /// Layout stays suspended while both the base controls and this form's controls are built.
    /// </summary>
    protected override void InitializeComponents()
    {
      SuspendLayout();
      try
      {
        base.InitializeComponents();
        InitializeComponent();
      }
      finally
      {
        ResumeLayout(false);
      }
    }

    #endregion Protected methods

    #region Private methods

    /// <summary>
    /// Any stored width or height below zero is treated as 0. If both are 0, the window opens
    /// maximized. Otherwise the size is applied and the position comes from LastWindowX and
    /// LastWindowY, also floored at 0. For example, a width of 800 and a height of -5 give a normal
    /// window 800 wide, with the height then subject to MinimumSize.
    /// </summary>
    private void RestoreFormSizeAndLocation()
    {
      if (branevikSettings.LastWindowMaximized)
        WindowState = FormWindowState.Maximized;
      else
      {
        int oldWindowWidth = branevikSettings.LastWindowWidth;
        int oldWindowHeight = branevikSettings.LastWindowHeight;

        if (oldWindowWidth < 0)
          oldWindowWidth = 0;
        if (oldWindowHeight < 0)
          oldWindowHeight = 0;

        // if neither width nor height is set then default to maximized window
        if (oldWindowWidth > 0 || oldWindowHeight > 0)
        {
          WindowState = FormWindowState.Normal;
          Width = oldWindowWidth;
          Height = oldWindowHeight;

          // Set window location only if width and height set
          int oldX = settings.LastWindowX;
          if (oldX < 0)
            oldX = 0;

          int oldY = settings.LastWindowY;
          if (oldY < 0)
            oldY = 0;

          StartPosition = FormStartPosition.Manual;
          Point newPoint = new Point(oldX, oldY);
          Location = newPoint;
        }
        else
          WindowState = FormWindowState.Maximized;
      }
    }

    private void BranevikMainForm_Load(object sender, EventArgs e)
    {
      try
      {
        Activate();
      }
      catch (Exception ex)
      {
        HandleException(ex);
      }
    }

    /// <summary>
    /// Only the maximized flag is saved here. Any state other than Normal, including Minimized, is
    /// stored as maximized.
    /// </summary>
    private void BranevikMainForm_FormClosing(object sender, FormClosingEventArgs e)
    {
      try
      {
        bool isMaximized = (WindowState != FormWindowState.Normal);
        this.branevikSettings.LastWindowMaximized = isMaximized;
      }
      catch (Exception ex)
      {
        HandleException(ex);
      }
    }

    #endregion Private methods

    #region Dispose, Initialize

    /// <summary>
    /// Builds the form without the toolkit, the settings or the address manager, so those readonly
    /// fields stay null.
    /// </summary>
    protected BranevikMainForm()
      : base()
    {
    }

    #region Dispose

    protected override void Dispose(bool disposing)
    {
      if (disposing && components != null)
      {
        components.Dispose();
      }
      base.Dispose(disposing);
    }
    #endregion Dispose

    #region Component Designer generated code

    /// <summary>
    /// Places this form's controls inside the base panels, hides the geocode options group, sets
    /// the timer interval to 2000 ms, and wires the zoom, timer, picker, title, load and closing
    /// events.
    /// </summary>
    private void InitializeComponent()
    {
      this.components = new System.ComponentModel.Container();
      this.transferTimer = new System.Windows.Forms.Timer(this.components);
      this.titleTextBox = new System.Windows.Forms.TextBox();
      this.transferButton = new System.Windows.Forms.Button();
      this.formComboBox = new System.Windows.Forms.ComboBox();
      this.tckZoom = new System.Windows.Forms.TrackBar();


      System.Windows.Forms.Label titleLabel = new System.Windows.Forms.Label();
      System.Windows.Forms.Label formLabel = new System.Windows.Forms.Label();
      System.Windows.Forms.Label zoomLabel = new System.Windows.Forms.Label();

      System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(BranevikMainForm));


      this.pnlRight.SuspendLayout();
      this.tabPreferences.SuspendLayout();
      this.pnlTransfer.SuspendLayout();
      this.grpGeocodeOptions.SuspendLayout();
      this.pnlMapControls.SuspendLayout();
      ((System.ComponentModel.ISupportInitialize)(this.tckZoom)).BeginInit();


      this.SuspendLayout();
      // 
      // pnlRight
      // 
      this.pnlRight.Size = new System.Drawing.Size(160, 395);

      this.pnlRight.Controls.SetChildIndex(this.pnlTransfer, 0);
      this.mapLayout.Size = new System.Drawing.Size(610, 350);
      this.mapLayout.ZoomChanged += new EventHandler<Service.Mapping.Lib.ZoomChangedEventArgs>(this.HandleZoomChanged);

      this.tabPreferences.Controls.SetChildIndex(this.grpGeocodeOptions, 0);
      this.tabPreferences.Controls.SetChildIndex(this.grpTransferOptions, 0);
      this.grpTransferOptions.Location = new System.Drawing.Point(283, 201);
      // 
      // pnlTransfer
      // 
      this.pnlTransfer.Controls.Add(this.formComboBox);
      this.pnlTransfer.Controls.Add(titleLabel);
      this.pnlTransfer.Controls.Add(this.transferButton);
      this.pnlTransfer.Controls.Add(this.titleTextBox);
      this.pnlTransfer.Controls.Add(formLabel);
      this.pnlTransfer.Size = new System.Drawing.Size(160, 207);
      this.pnlTransfer.Controls.SetChildIndex(formLabel, 0);
      this.pnlTransfer.Controls.SetChildIndex(this.titleTextBox, 0);
      this.pnlTransfer.Controls.SetChildIndex(this.transferButton, 0);
      this.pnlTransfer.Controls.SetChildIndex(this.btnSave, 0);
      this.pnlTransfer.Controls.SetChildIndex(titleLabel, 0);
      this.pnlTransfer.Controls.SetChildIndex(this.btnCopy, 0);
      this.pnlTransfer.Controls.SetChildIndex(this.formComboBox, 0);


      this.btnSave.Location = new System.Drawing.Point(10, 162);
      this.btnSave.Size = new System.Drawing.Size(147, 42);
      this.btnCopy.Location = new System.Drawing.Point(10, 114);
      this.btnCopy.Size = new System.Drawing.Size(147, 42);

      // Hide Geocode options
      this.grpGeocodeOptions.Location = new System.Drawing.Point(283, 261);
      this.grpGeocodeOptions.Size = new System.Drawing.Size(319, 57);
      this.grpGeocodeOptions.Visible = false;

      this.pnlMapControls.Controls.Add(this.tckZoom);
      this.pnlMapControls.Controls.Add(zoomLabel);
      this.pnlMapControls.Controls.SetChildIndex(zoomLabel, 0);
      this.pnlMapControls.Controls.SetChildIndex(this.tckZoom, 0);
      // 
      // titleLabel
      // 
      titleLabel.AutoSize = true;
      titleLabel.Location = new System.Drawing.Point(7, 43);
      titleLabel.Name = "titleLabel";
      titleLabel.Size = new System.Drawing.Size(27, 13);
      titleLabel.TabIndex = 8;
      titleLabel.Text = "Title";
      // 
      // formLabel
      // 
      formLabel.AutoSize = true;
      formLabel.Location = new System.Drawing.Point(7, 14);
      formLabel.Name = "formLabel";
      formLabel.Size = new System.Drawing.Size(30, 13);
      formLabel.TabIndex = 6;
      formLabel.Text = "Form";

      zoomLabel.Anchor = ((AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
      zoomLabel.AutoSize = true;
      zoomLabel.Location = new System.Drawing.Point(290, 8);
      zoomLabel.Margin = new System.Windows.Forms.Padding(0, 3, 0, 3);
      zoomLabel.Name = "lblZoom";
      zoomLabel.Size = new System.Drawing.Size(34, 13);
      zoomLabel.TabIndex = 3;
      zoomLabel.Text = "&Zoom";
      // 
      // transferTimer
      // 
      this.transferTimer.Interval = 2000;
      this.transferTimer.Tick += new System.EventHandler(this.transferTimer_Tick);
      // 
      // titleTextBox
      // 
      this.titleTextBox.Anchor = ((AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right)));
      this.titleTextBox.Location = new System.Drawing.Point(45, 40);
      this.titleTextBox.Name = "titleTextBox";
      this.titleTextBox.Size = new System.Drawing.Size(112, 20);
      this.titleTextBox.TabIndex = 9;
      this.titleTextBox.TextChanged += new System.EventHandler(this.titleTextBox_TextChanged);
      // 
      // transferButton
      // 
      this.transferButton.Anchor = ((AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right)));
      this.transferButton.Location = new System.Drawing.Point(10, 66);
      this.transferButton.Name = "transferButton";
      this.transferButton.Size = new System.Drawing.Size(147, 42);
      this.transferButton.TabIndex = 10;
      this.transferButton.Text = "&Transfer Map and Proximities";
      this.transferButton.UseVisualStyleBackColor = true;
      this.transferButton.Click += new System.EventHandler(this.transferButton_Click);
      // 
      // formComboBox
      // 
      this.formComboBox.Anchor = ((AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right)));
      this.formComboBox.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
      this.formComboBox.FormattingEnabled = true;
      this.formComboBox.Location = new System.Drawing.Point(45, 11);
      this.formComboBox.Name = "formComboBox";
      this.formComboBox.Size = new System.Drawing.Size(112, 21);
      this.formComboBox.TabIndex = 7;
      this.formComboBox.SelectedIndexChanged += new System.EventHandler(this.formComboBox_SelectedIndexChanged);
      // 
      // tckZoom
      // 
      this.tckZoom.Anchor = ((AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
      this.tckZoom.BackColor = System.Drawing.Color.White;
      this.tckZoom.Location = new System.Drawing.Point(324, 4);
      this.tckZoom.Margin = new System.Windows.Forms.Padding(0, 3, 0, 3);
      this.tckZoom.Maximum = 20;
      this.tckZoom.Minimum = 1;
      this.tckZoom.Name = "tckZoom";
      this.tckZoom.Size = new System.Drawing.Size(190, 45);
      this.tckZoom.TabIndex = 4;
      this.tckZoom.TickStyle = System.Windows.Forms.TickStyle.None;
      this.tckZoom.Value = 1;
      this.tckZoom.Scroll += new System.EventHandler(this.HandleZoomScroll);
      // 
      // BranevikMainForm
      // 
      this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
      this.ClientSize = new System.Drawing.Size(784, 461);
      this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
      this.MinimumSize = new System.Drawing.Size(749, 500);
      this.Name = "BranevikMainForm";
      this.ShowInTaskbar = true;
      this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.BranevikMainForm_FormClosing);
      this.Load += new System.EventHandler(this.BranevikMainForm_Load);
      this.pnlRight.ResumeLayout(false);
      this.pnlRight.PerformLayout();
      this.tabPreferences.ResumeLayout(false);
      this.pnlTransfer.ResumeLayout(false);
      this.pnlTransfer.PerformLayout();
      this.grpGeocodeOptions.ResumeLayout(false);
      this.grpGeocodeOptions.PerformLayout();
      this.pnlMapControls.ResumeLayout(false);
      this.pnlMapControls.PerformLayout();
      ((System.ComponentModel.ISupportInitialize)(this.tckZoom)).EndInit();
      this.ResumeLayout(false);

    }

    #endregion Component Designer generated code
    #endregion Dispose, Initialize
  }
}
