/*
 * Shows a modal dialog with an original street address as fixed text above editable fields for a
 * new address, and asks whether the new one should replace it. ShowDialog copies the new address
 * into four text boxes, clears their Modified flags, waits for Yes or No, then writes the boxes
 * back into that same object. The write-back happens whichever button closes the dialog, so
 * callers must check the returned DialogResult before using the edits.
 */
using System.ComponentModel;
using System.Windows.Forms;

namespace Service.Mapping.Forms
{
    [Description("A form for editing a StreetAddress.")]
    public class AddressEditForm : Form
    {
        #region Form designer generated methods

        /// <summary> 
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components;

        private System.Windows.Forms.Button btnNo;
        private System.Windows.Forms.Button btnYes;
        private System.Windows.Forms.GroupBox grpNewAddress;
        private System.Windows.Forms.Label lblPostalCode;
        private System.Windows.Forms.Label lblAdminDistrict;
        private System.Windows.Forms.Label lblLocality;
        private System.Windows.Forms.Label lblAddress;
        /// <summary>
        /// The four text boxes map one to one onto Street, Locality, AdminDistrict and PostalCode
        /// in both LoadAddress and SaveAddress.
        /// </summary>
        private System.Windows.Forms.TextBox txtPostalCode;
        private System.Windows.Forms.TextBox txtAdminDistrict;
        private System.Windows.Forms.TextBox txtLocality;
        private System.Windows.Forms.TextBox txtAddress;
        private System.Windows.Forms.GroupBox grpOriginalAddress;
        private System.Windows.Forms.Label lblOriginalAddress;
        private System.Windows.Forms.Label lblReplacePrompt;

        [Description("Initializes a new instance of the AddressEditForm.")]
        public AddressEditForm()
        {
            InitializeComponent();
        }

        [Description("Loads an address from a StreetAddess into the form.")]
        protected virtual void LoadAddress(StreetAddress address)
        {
            txtAddress.Text = address.Street;
            txtLocality.Text = address.Locality;
            txtAdminDistrict.Text = address.AdminDistrict;
            txtPostalCode.Text = address.PostalCode;
        }
        [Description("Shows the form as a modal dialog box with the currently active window set as its owner.")]
        public DialogResult ShowDialog(StreetAddress originalAddress, StreetAddress newAddress)
        {
            // Replaces the "{0}" text that InitializeComponent gives this label.
            lblOriginalAddress.Text = originalAddress.FormattedFullAddress;
            // Setting Text in LoadAddress does not reset each box's Modified flag on every
            // runtime, so the flags are reset here and only edits typed during this dialog count
            // toward clearing Confidence.
            LoadAddress(newAddress);
            txtAddress.Modified = txtLocality.Modified = txtAdminDistrict.Modified = txtPostalCode.Modified = false;
            // Blocks until a button closes the form: Yes or Enter gives OK, and No or Escape gives
            // Cancel.
            this.ShowDialog();
            // Runs even after Cancel, so newAddress holds the box contents either way.
            SaveAddress(newAddress);
            return this.DialogResult;
        }

        [Description("Saves the address entered in the form to a StreetAddress.")]
        protected virtual void SaveAddress(StreetAddress address)
        {
            address.Street = txtAddress.Text;
            address.Locality = txtLocality.Text;
            address.AdminDistrict = txtAdminDistrict.Text;
            address.PostalCode = txtPostalCode.Text;

            // An edit to any field changes the address, so its geocode confidence no longer holds
            // and is cleared.
            if (txtAddress.Modified || txtLocality.Modified || txtAdminDistrict.Modified || txtPostalCode.Modified)
            {
                address.Confidence = string.Empty;
            }
        }

        /// <summary> 
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            // Owned components are released only on an explicit Dispose, not from a finalizer.
            if (disposing)
            {
                if (components != null)
                {
                    components.Dispose();
                }
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Docks the group boxes in a top panel and the prompt and buttons in a bottom panel;
        /// ControlBox false removes the title-bar close box.
        /// </summary>
        private void InitializeComponent()
        {
            this.btnNo = new System.Windows.Forms.Button();
            this.btnYes = new System.Windows.Forms.Button();
            this.lblReplacePrompt = new System.Windows.Forms.Label();
            System.Windows.Forms.Panel bottomPanel = new System.Windows.Forms.Panel();
            this.grpOriginalAddress = new System.Windows.Forms.GroupBox();
            this.lblOriginalAddress = new System.Windows.Forms.Label();
            this.grpNewAddress = new System.Windows.Forms.GroupBox();
            this.lblPostalCode = new System.Windows.Forms.Label();
            this.lblAdminDistrict = new System.Windows.Forms.Label();
            this.lblLocality = new System.Windows.Forms.Label();
            this.lblAddress = new System.Windows.Forms.Label();
            this.txtPostalCode = new System.Windows.Forms.TextBox();
            this.txtAdminDistrict = new System.Windows.Forms.TextBox();
            this.txtLocality = new System.Windows.Forms.TextBox();
            this.txtAddress = new System.Windows.Forms.TextBox();
            System.Windows.Forms.Panel topPanel = new System.Windows.Forms.Panel();
            bottomPanel.SuspendLayout();
            this.grpOriginalAddress.SuspendLayout();
            this.grpNewAddress.SuspendLayout();
            topPanel.SuspendLayout();
            this.SuspendLayout();
            // 
            // bottomPanel
            // 
            bottomPanel.Controls.Add(this.btnNo);
            bottomPanel.Controls.Add(this.btnYes);
            bottomPanel.Controls.Add(this.lblReplacePrompt);
            bottomPanel.Dock = System.Windows.Forms.DockStyle.Bottom;
            bottomPanel.Location = new System.Drawing.Point(0, 238);
            bottomPanel.Name = "bottomPanel";
            bottomPanel.Size = new System.Drawing.Size(346, 76);
            bottomPanel.TabIndex = 5;
            // 
            // btnNo
            // 
            this.btnNo.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.btnNo.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.btnNo.Location = new System.Drawing.Point(262, 44);
            this.btnNo.Name = "btnNo";
            this.btnNo.Size = new System.Drawing.Size(75, 23);
            this.btnNo.TabIndex = 4;
            this.btnNo.Text = "&No";
            this.btnNo.UseVisualStyleBackColor = true;
            // 
            // btnYes
            // 
            this.btnYes.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.btnYes.DialogResult = System.Windows.Forms.DialogResult.OK;
            this.btnYes.Location = new System.Drawing.Point(181, 44);
            this.btnYes.Name = "btnYes";
            this.btnYes.Size = new System.Drawing.Size(75, 23);
            this.btnYes.TabIndex = 3;
            this.btnYes.Text = "&Yes";
            this.btnYes.UseVisualStyleBackColor = true;
            // 
            // lblReplacePrompt
            // 
            this.lblReplacePrompt.Location = new System.Drawing.Point(12, 3);
            this.lblReplacePrompt.Name = "lblReplacePrompt";
            this.lblReplacePrompt.Size = new System.Drawing.Size(322, 32);
            this.lblReplacePrompt.TabIndex = 2;
            this.lblReplacePrompt.Text = "Do you want to Replace the Original address with the new one in the report?";
            // 
            // grpOriginalAddress
            // 
            this.grpOriginalAddress.Controls.Add(this.lblOriginalAddress);
            this.grpOriginalAddress.Location = new System.Drawing.Point(12, 12);
            this.grpOriginalAddress.Name = "grpOriginalAddress";
            this.grpOriginalAddress.Size = new System.Drawing.Size(322, 71);
            this.grpOriginalAddress.TabIndex = 0;
            this.grpOriginalAddress.TabStop = false;
            this.grpOriginalAddress.Text = "&Original Address";
            // 
            // lblOriginalAddress
            // 
            this.lblOriginalAddress.Location = new System.Drawing.Point(22, 25);
            this.lblOriginalAddress.Name = "lblOriginalAddress";
            this.lblOriginalAddress.Size = new System.Drawing.Size(282, 35);
            this.lblOriginalAddress.TabIndex = 0;
            this.lblOriginalAddress.Text = "{0}";
            // 
            // grpNewAddress
            // 
            this.grpNewAddress.Controls.Add(this.lblPostalCode);
            this.grpNewAddress.Controls.Add(this.lblAdminDistrict);
            this.grpNewAddress.Controls.Add(this.lblLocality);
            this.grpNewAddress.Controls.Add(this.lblAddress);
            this.grpNewAddress.Controls.Add(this.txtPostalCode);
            this.grpNewAddress.Controls.Add(this.txtAdminDistrict);
            this.grpNewAddress.Controls.Add(this.txtLocality);
            this.grpNewAddress.Controls.Add(this.txtAddress);
            this.grpNewAddress.Location = new System.Drawing.Point(12, 89);
            this.grpNewAddress.Name = "grpNewAddress";
            this.grpNewAddress.Size = new System.Drawing.Size(322, 130);
            this.grpNewAddress.TabIndex = 1;
            this.grpNewAddress.TabStop = false;
            this.grpNewAddress.Text = "&New Address";
            // 
            // lblPostalCode
            // 
            this.lblPostalCode.AutoSize = true;
            this.lblPostalCode.Location = new System.Drawing.Point(22, 100);
            this.lblPostalCode.Name = "lblPostalCode";
            this.lblPostalCode.Size = new System.Drawing.Size(25, 13);
            this.lblPostalCode.TabIndex = 7;
            this.lblPostalCode.Text = "&Zip:";
            // 
            // lblAdminDistrict
            // 
            this.lblAdminDistrict.AutoSize = true;
            this.lblAdminDistrict.Location = new System.Drawing.Point(22, 74);
            this.lblAdminDistrict.Name = "lblAdminDistrict";
            this.lblAdminDistrict.Size = new System.Drawing.Size(35, 13);
            this.lblAdminDistrict.TabIndex = 5;
            this.lblAdminDistrict.Text = "&State:";
            // 
            // lblLocality
            // 
            this.lblLocality.AutoSize = true;
            this.lblLocality.Location = new System.Drawing.Point(22, 48);
            this.lblLocality.Name = "lblLocality";
            this.lblLocality.Size = new System.Drawing.Size(27, 13);
            this.lblLocality.TabIndex = 3;
            this.lblLocality.Text = "&City:";
            // 
            // lblAddress
            // 
            this.lblAddress.AutoSize = true;
            this.lblAddress.Location = new System.Drawing.Point(22, 22);
            this.lblAddress.Name = "lblAddress";
            this.lblAddress.Size = new System.Drawing.Size(48, 13);
            this.lblAddress.TabIndex = 1;
            this.lblAddress.Text = "&Address:";
            // 
            // txtPostalCode
            // 
            this.txtPostalCode.Location = new System.Drawing.Point(89, 97);
            this.txtPostalCode.Name = "txtPostalCode";
            this.txtPostalCode.Size = new System.Drawing.Size(215, 20);
            this.txtPostalCode.TabIndex = 8;
            // 
            // txtAdminDistrict
            // 
            this.txtAdminDistrict.Location = new System.Drawing.Point(89, 71);
            this.txtAdminDistrict.Name = "txtAdminDistrict";
            this.txtAdminDistrict.Size = new System.Drawing.Size(215, 20);
            this.txtAdminDistrict.TabIndex = 6;
            // 
            // txtLocality
            // 
            this.txtLocality.Location = new System.Drawing.Point(89, 45);
            this.txtLocality.Name = "txtLocality";
            this.txtLocality.Size = new System.Drawing.Size(215, 20);
            this.txtLocality.TabIndex = 4;
            // 
            // txtAddress
            // 
            this.txtAddress.Location = new System.Drawing.Point(89, 19);
            this.txtAddress.Name = "txtAddress";
            this.txtAddress.Size = new System.Drawing.Size(215, 20);
            this.txtAddress.TabIndex = 2;
            // 
            // topPanel
            // 
            topPanel.Controls.Add(this.grpOriginalAddress);
            topPanel.Controls.Add(this.grpNewAddress);
            topPanel.Dock = System.Windows.Forms.DockStyle.Top;
            topPanel.Location = new System.Drawing.Point(0, 0);
            topPanel.Name = "topPanel";
            topPanel.Size = new System.Drawing.Size(346, 226);
            topPanel.TabIndex = 6;
            // 
            // AddressEditForm
            // 
            this.AcceptButton = this.btnYes;
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.AutoSize = true;
            this.CancelButton = this.btnNo;
            this.ClientSize = new System.Drawing.Size(346, 314);
            this.ControlBox = false;
            this.Controls.Add(topPanel);
            this.Controls.Add(bottomPanel);
            this.DoubleBuffered = true;
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "AddressEditForm";
            this.ShowInTaskbar = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "Edit Address";
            bottomPanel.ResumeLayout(false);
            this.grpOriginalAddress.ResumeLayout(false);
            this.grpNewAddress.ResumeLayout(false);
            this.grpNewAddress.PerformLayout();
            topPanel.ResumeLayout(false);
            this.ResumeLayout(false);

        }
        #endregion
    }
}
