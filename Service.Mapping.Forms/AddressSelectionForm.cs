using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace Service.Mapping.Forms
{
	/// <summary>
	/// A form for selecting an address from the geocode results list.
	/// </summary>
	[Description("A form for selecting an address from the geocode results list.")]
	public class AddressSelectionForm : Form
	{
		#region Private Constants

		private const int LineMargin = 1;
		private const int LinePadding = 1;

		#endregion Private Constants


		#region Private Fields

		private readonly string InstructionsText;
		private IContainer components;
		private ListBox lstAddresses;
		private Button btnOK;
		private Label lblInstructions;
		private Button btnSkip;

		#endregion Private Fields


		#region Public Constructors

		/// <summary>
		/// Initializes a new instance of the address selection form.
		/// </summary>
		[Description("Initializes a new instance of the address selection form.")]
		public AddressSelectionForm()
		{
			InitializeComponent();
			// The label's designer text is a format template: {0} is the source address and {1} is
			// the button caption. ShowDialog overwrites the label, so the template is kept here
			// for later calls. This must follow InitializeComponent.
			InstructionsText = lblInstructions.Text;
		}

		#endregion Public Constructors

		#region Event Handling support methods

		private void HandleAddressDoubleClick(object sender, EventArgs e)
		{
			DialogResult = DialogResult.OK;
		}

		/// <summary>
		/// The second line starts below the first by the first line's measured height plus padding
		/// and margin. For an item at top 0 with a 13 pixel line, it is drawn at 1+1+1+13+1 = 17.
		/// </summary>
		private void HandleAddressDrawItem(object sender, DrawItemEventArgs e)
		{
			// An empty list still draws its focus with index -1, which has no item to draw
			if (e.Index < 0)
			{
				return;
			}

			// Get information about the item to display
			StreetAddress address = ((ListBox)sender).Items[e.Index] as StreetAddress;

			// Define the brush to draw the text with
			Brush brushText = new SolidBrush(e.ForeColor);

			// Define the location to draw the first line of text
			PointF pointLine1 = new PointF(e.Bounds.Left + LineMargin, e.Bounds.Top + LineMargin);

			// Define the location to draw the second line of text
			PointF pointLine2 = new PointF(
				pointLine1.X,
				pointLine1.Y + LinePadding + LineMargin + e.Graphics.MeasureString(address.FormattedLine1, e.Font).Height + LinePadding);

			// Draw the background
			e.DrawBackground();

			// Set the clip region
			e.Graphics.SetClip(e.Bounds);

			// Draw the text lines
			e.Graphics.DrawString(address.FormattedLine1, e.Font, brushText, pointLine1);
			e.Graphics.DrawString(address.FormattedLine2, e.Font, brushText, pointLine2);
			brushText.Dispose();

			// Draw the focus rectangle
			e.DrawFocusRectangle();
		}

		private void HandleAddressMeasureItem(object sender, MeasureItemEventArgs e)
		{
			// Get information about the item to measure
			ListBox listBox = (ListBox)sender;
			// Every item must be a StreetAddress, and ShowDialog adds only those.
			StreetAddress address = listBox.Items[e.Index] as StreetAddress;

			// Measure the two lines of text
			SizeF size1 = e.Graphics.MeasureString(address.FormattedLine1, listBox.Font);
			SizeF size2 = e.Graphics.MeasureString(address.FormattedLine2, listBox.Font);

			// Set the item width
			e.ItemWidth = (int)(LineMargin + Math.Max(size1.Width, size2.Width) + LineMargin);

			// Set the item height
			e.ItemHeight = (int)(LineMargin + size1.Height + LinePadding + LinePadding + LineMargin + size2.Height + LineMargin + 10);
		}

		#endregion Event Handling support methods

		#region Protected Methods

		/// <summary>
		/// The guidance message appears once, and then the setting is cleared. OpenForms[0] is the
		/// first form opened, not necessarily the active one.
		/// </summary>
		protected override void OnShown(EventArgs e)
		{
			// Is the currently active window the main form?
			if (Application.OpenForms[0] is MainForm)
			{
				// Get a reference to the form
				MainForm form = Application.OpenForms[0] as MainForm;

				// Display guidance?
				if (form.SettingsProvider.ShowGuidanceForNonGeocodedLabels == true)
				{
					MessageBox.Show(
						$"If you choose to skip geocoding for an address, the address label{Environment.NewLine}will be placed at the top right corner of the map for manual{Environment.NewLine}positioning.",
						"Guidance",
						MessageBoxButtons.OK,
						MessageBoxIcon.Information);

					// Display guidance next time?
					form.SettingsProvider.ShowGuidanceForNonGeocodedLabels = false;
				}
			}

			// Call base method
			base.OnShown(e);
		}

		#endregion Protected Methods


		#region Properties

		/// <summary>
		/// The index of the currently selected address.
		/// </summary>
		[Description("The index of the currently selected address.")]
		public int SelectedAddressIndex => lstAddresses.SelectedIndex;

		#endregion Properties

		#region Public methods

		/// <summary>
		/// Shows the form as a modal dialog box with the currently active window set as its owner.
		/// </summary>
		/// <param name="source">The source address.</param>
		/// <param name="addresses">The address results.</param>
		/// <returns>One of the System.Windows.Forms.DialogResult values.</returns>
		[Description("Shows the form as a modal dialog box with the currently active window set as its owner.")]
		public DialogResult ShowDialog(StreetAddress source, StreetAddress[] addresses)
		{
			// Is the currently active window the main form?
			if (Application.OpenForms[0] is MainForm)
			{
				// Update the user interface controls
				if ((Application.OpenForms[0] as MainForm).SettingsProvider.ScrubAddresses)
				{
					btnOK.Text = "&Replace";
					// With scrubbing on, OK tells the caller to replace the original address with
					// the selection.
					btnOK.DialogResult = DialogResult.OK;
				}
				else
				{
					btnOK.Text = "&OK";
					// Without scrubbing, the button returns Ignore instead of OK, so the caller
					// knows the chosen address is only used and does not replace the original. The
					// button is the accept button, so Enter returns the same value.
					btnOK.DialogResult = DialogResult.Ignore;
				}
			}

			// Update the instruction text
			lblInstructions.Text = string.Format(InstructionsText, source.FormattedFullAddress, btnOK.Text);

			// Clear the existing address choice list
			lstAddresses.Items.Clear();

			// Iterate the address results
			foreach (StreetAddress address in addresses)
			{
				// Add the address to the address choice list
				lstAddresses.Items.Add(address);
			}

			// Should the first item be selected?
			if (lstAddresses.Items.Count > 0)
			{
				// Select the first item
				lstAddresses.SelectedIndex = 0;
			}

			// Display the form
			return base.ShowDialog();
		}

		#endregion Public methods


		#region Protected methods

		/// <summary>
		/// Releases unmanaged resources and optionally releases managed resources.
		/// </summary>
		/// <param name="disposing">
		/// true to release both managed and unmanaged resources; false to release
		/// only unmanaged resources.
		/// </param>
		protected override void Dispose(bool disposing)
		{
			// Should the managed objects be disposed?
			if (disposing && (components != null))
			{
				// Dispose of the managed objects
				components.Dispose();
			}

			// Call base implementation
			base.Dispose(disposing);
		}

		#endregion Protected methods


		#region Private methods

		private void InitializeComponent()
		{
			this.lstAddresses = new System.Windows.Forms.ListBox();
			this.btnOK = new System.Windows.Forms.Button();
			this.lblInstructions = new System.Windows.Forms.Label();
			this.btnSkip = new System.Windows.Forms.Button();
			this.SuspendLayout();
			// 
			// lstAddresses
			// 
			this.lstAddresses.DrawMode = System.Windows.Forms.DrawMode.OwnerDrawVariable;
			this.lstAddresses.ItemHeight = 25;
			this.lstAddresses.Location = new System.Drawing.Point(12, 99);
			this.lstAddresses.Name = "lstAddresses";
			this.lstAddresses.Size = new System.Drawing.Size(318, 179);
			this.lstAddresses.TabIndex = 2;
			this.lstAddresses.DrawItem += new System.Windows.Forms.DrawItemEventHandler(this.HandleAddressDrawItem);
			this.lstAddresses.MeasureItem += new System.Windows.Forms.MeasureItemEventHandler(this.HandleAddressMeasureItem);
			this.lstAddresses.DoubleClick += new System.EventHandler(this.HandleAddressDoubleClick);
			// 
			// btnOK
			// 
			this.btnOK.DialogResult = System.Windows.Forms.DialogResult.OK;
			this.btnOK.Location = new System.Drawing.Point(164, 284);
			this.btnOK.Name = "btnOK";
			this.btnOK.Size = new System.Drawing.Size(75, 23);
			this.btnOK.TabIndex = 4;
			this.btnOK.Text = "&Replace";
			this.btnOK.UseVisualStyleBackColor = true;
			// 
			// lblInstructions
			// 
			this.lblInstructions.Location = new System.Drawing.Point(12, 9);
			this.lblInstructions.Name = "lblInstructions";
			this.lblInstructions.Size = new System.Drawing.Size(318, 87);
			this.lblInstructions.TabIndex = 1;
			this.lblInstructions.Text = "The geocode server was unable to locate the address:\r\n\r\n{0}\r\n\r\n" +
    "&Please select the closest matching address and click {1}.";
			// 
			// btnSkip
			// 
			this.btnSkip.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.btnSkip.Location = new System.Drawing.Point(245, 284);
			this.btnSkip.Name = "btnSkip";
			this.btnSkip.Size = new System.Drawing.Size(85, 23);
			this.btnSkip.TabIndex = 5;
			this.btnSkip.Text = "&Skip Geocode";
			this.btnSkip.UseVisualStyleBackColor = true;
			// 
			// AddressSelectionForm
			// 
			this.AcceptButton = this.btnOK;
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.CancelButton = this.btnSkip;
			this.ClientSize = new System.Drawing.Size(342, 317);
			this.Controls.Add(this.btnSkip);
			this.Controls.Add(this.lblInstructions);
			this.Controls.Add(this.btnOK);
			this.Controls.Add(this.lstAddresses);
			this.DoubleBuffered = true;
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "AddressSelectionForm";
			this.ShowInTaskbar = false;
			this.SizeGripStyle = System.Windows.Forms.SizeGripStyle.Hide;
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
			this.Text = "Select Address";
			this.ResumeLayout(false);

		}


		#endregion
	}
}
