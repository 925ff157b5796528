/*
 * Drives a borderless splash window through the start-up of the mapping application. It checks the
 * local license, then sends the license's customer id and password hash to an authorization web
 * service. Next it reads map addenda, the subject and comparable addresses and an optional saved
 * map state from the report toolkit, and finally builds the main mapping form and fills its
 * address table. Each stage is started by the completion handler of the one before, with
 * background workers and an event-based web service call keeping slow work off the UI thread. The
 * running stage's radio button is held in CurrentRadioButton, blinked by a timer and left checked
 * when the next stage begins. A failure shows a dialog and closes with Cancel; success closes with
 * OK once the main form reports it is ready, leaving that form in ApplicationForm.
 */
using Branevik.Lib.Licensing;
using Branevik.Lib.Tra;
using Branevik.Lib.Tra.TraOleNet;
using Branevik.Lib.Util;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.IO;
using System.Windows.Forms;
using Service.Mapping.Lib.Serialization;
using Branevik.Lib.Util.Base;

namespace Service.Mapping.Branevik
{
    /// <summary>
    /// The outcome is reported through DialogResult: OK is set only in ApplicationForm_OnReady when
    /// the main form reports no error, and Cancel is set by the cancel button, by HandleException,
    /// by CloseAndDisplayMessage and when the main form reports an error.
    /// </summary>
    public class SplashForm : Form
    {
        #region Constructor / destructor

        /// <summary>
        /// Chains to the protected constructor first, so the designer controls and the web service
        /// proxy exist before they are configured here. No work starts until the Shown event, so
        /// the proxy assigned at the end is in place before the first web request.
        /// </summary>
        public SplashForm(TraToolkit traTool, BranevikSettingsProvider settings, string mapImageIdToLoad)
            : this()
        {

            this.traTool = traTool;

            this.settings = settings;
            this.mapImageIdToLoad = mapImageIdToLoad;

            //
            // Set the Icon of the Form from the application resources
            //
            this.Icon = Properties.Resources.traIcon;

            //
            // Set the title of the form based on the ApplicationName of the
            // settings
            //
            string applicationName = this.settings.ApplicationName;
            // The same application name also fills the heading label's "{0} Is Loading" template
            // below, so a name of "Mapper" yields "Mapper Is Loading".
            this.Text = applicationName;

            //
            // Update the heading description label to include the application
            // name
            //
            this.descriptionLabel.Text = string.Format(this.descriptionLabel.Text, applicationName);

            //
            // Lookup the form product name
            //
            string formProductName = settings.FormProductName;

            // 
            // Set the Proxy
            // 
            System.Net.IWebProxy proxy = settings.Proxy;
            // The settings proxy is applied to the authorization web service proxy, the only
            // network client this form creates.
            this.authorizeWebService.Proxy = proxy;
        }

        /// <summary>
        /// Builds the controls and widens ServicePointManager.SecurityProtocol to TLS 1.0, 1.1 and
        /// 1.2. That setting is process-wide, so it also governs every later connection made
        /// through ServicePointManager in the application, not only the authorization call.
        /// </summary>
        protected SplashForm()
        {
            this.InitializeComponent();

            // We need to upgrade the service point manager to support tls12
            System.Net.ServicePointManager.SecurityProtocol = System.Net.SecurityProtocolType.Tls | System.Net.SecurityProtocolType.Tls11 | System.Net.SecurityProtocolType.Tls12;
        }

        /// <summary>
        /// The timer was created with this.components, so it is stopped and released through that
        /// container; child controls are disposed by base.Dispose through the control tree.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #endregion

        #region Windows Form Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.Windows.Forms.Button cancelButton;
            System.Windows.Forms.Panel launchingPanel;
            System.Windows.Forms.Panel licensePanel;
            System.Windows.Forms.Panel ddePanel;
            System.Windows.Forms.Panel tokenPanel;
            System.Windows.Forms.Panel initializingPanel;
            System.Windows.Forms.Panel headingPanel;
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(SplashForm));
            System.Windows.Forms.StatusStrip statusStrip;
            System.Windows.Forms.ToolStripStatusLabel statusLabel;
            this.launchingRadioButton = new System.Windows.Forms.RadioButton();
            this.licenseRadioButton = new System.Windows.Forms.RadioButton();
            this.ddeRadioButton = new System.Windows.Forms.RadioButton();
            this.authorizeRadioButton = new System.Windows.Forms.RadioButton();
            this.initializingRadioButton = new System.Windows.Forms.RadioButton();
            this.descriptionLabel = new System.Windows.Forms.Label();
            System.Windows.Forms.Panel containerPanel;
            this.midPanel = new System.Windows.Forms.Panel();
            this.authorizeWebService = new Service.Mapping.Branevik.WebService.Service();
            this.licenseBackgroundWorker = new System.ComponentModel.BackgroundWorker();
            this.ddeBackgroundWorker = new System.ComponentModel.BackgroundWorker();
            this.statusTimer = new System.Windows.Forms.Timer(this.components);
            cancelButton = new System.Windows.Forms.Button();
            launchingPanel = new System.Windows.Forms.Panel();
            licensePanel = new System.Windows.Forms.Panel();
            ddePanel = new System.Windows.Forms.Panel();
            tokenPanel = new System.Windows.Forms.Panel();
            initializingPanel = new System.Windows.Forms.Panel();
            headingPanel = new System.Windows.Forms.Panel();
            statusStrip = new System.Windows.Forms.StatusStrip();
            statusLabel = new System.Windows.Forms.ToolStripStatusLabel();
            containerPanel = new System.Windows.Forms.Panel();
            launchingPanel.SuspendLayout();
            licensePanel.SuspendLayout();
            ddePanel.SuspendLayout();
            tokenPanel.SuspendLayout();
            initializingPanel.SuspendLayout();
            headingPanel.SuspendLayout();
            statusStrip.SuspendLayout();
            containerPanel.SuspendLayout();
            this.midPanel.SuspendLayout();
            this.SuspendLayout();
            // 
            // cancelButton
            // 
            cancelButton.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            cancelButton.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            cancelButton.Location = new System.Drawing.Point(340, 165);
            cancelButton.Name = "cancelButton";
            cancelButton.Size = new System.Drawing.Size(75, 23);
            cancelButton.TabIndex = 0;
            cancelButton.Text = "&Cancel";
            cancelButton.UseVisualStyleBackColor = true;
            cancelButton.Click += new System.EventHandler(this.cancelButton_Click);
            // 
            // launchingPanel
            // 
            launchingPanel.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right)));
            launchingPanel.Controls.Add(this.launchingRadioButton);
            launchingPanel.Location = new System.Drawing.Point(14, 135);
            launchingPanel.Name = "launchingPanel";
            launchingPanel.Size = new System.Drawing.Size(295, 17);
            launchingPanel.TabIndex = 7;
            // 
            // launchingRadioButton
            // 
            this.launchingRadioButton.AutoSize = true;
            this.launchingRadioButton.Enabled = false;
            this.launchingRadioButton.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.launchingRadioButton.ForeColor = System.Drawing.SystemColors.ControlText;
            this.launchingRadioButton.Location = new System.Drawing.Point(0, 0);
            this.launchingRadioButton.Name = "launchingRadioButton";
            this.launchingRadioButton.Size = new System.Drawing.Size(150, 17);
            this.launchingRadioButton.TabIndex = 7;
            this.launchingRadioButton.Text = "Launching application";
            this.launchingRadioButton.UseVisualStyleBackColor = true;
            // 
            // licensePanel
            // 
            licensePanel.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right)));
            licensePanel.Controls.Add(this.licenseRadioButton);
            licensePanel.Location = new System.Drawing.Point(14, 23);
            licensePanel.Name = "licensePanel";
            licensePanel.Size = new System.Drawing.Size(295, 17);
            licensePanel.TabIndex = 2;
            // 
            // licenseRadioButton
            // 
            this.licenseRadioButton.AutoSize = true;
            this.licenseRadioButton.Enabled = false;
            this.licenseRadioButton.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.licenseRadioButton.ForeColor = System.Drawing.SystemColors.ControlText;
            this.licenseRadioButton.Location = new System.Drawing.Point(0, 0);
            this.licenseRadioButton.Name = "licenseRadioButton";
            this.licenseRadioButton.Size = new System.Drawing.Size(170, 17);
            this.licenseRadioButton.TabIndex = 2;
            this.licenseRadioButton.Text = "Verifying software license";
            this.licenseRadioButton.UseVisualStyleBackColor = true;
            // 
            // ddePanel
            // 
            ddePanel.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right)));
            ddePanel.Controls.Add(this.ddeRadioButton);
            ddePanel.Location = new System.Drawing.Point(14, 79);
            ddePanel.Name = "ddePanel";
            ddePanel.Size = new System.Drawing.Size(295, 17);
            ddePanel.TabIndex = 5;
            // 
            // ddeRadioButton
            // 
            this.ddeRadioButton.AutoSize = true;
            this.ddeRadioButton.Enabled = false;
            this.ddeRadioButton.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.ddeRadioButton.ForeColor = System.Drawing.SystemColors.ControlText;
            this.ddeRadioButton.Location = new System.Drawing.Point(0, 0);
            this.ddeRadioButton.Name = "ddeRadioButton";
            this.ddeRadioButton.Size = new System.Drawing.Size(156, 17);
            this.ddeRadioButton.TabIndex = 5;
            this.ddeRadioButton.Text = "Obtaining address data";
            this.ddeRadioButton.UseVisualStyleBackColor = true;
            // 
            // tokenPanel
            // 
            tokenPanel.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right)));
            tokenPanel.Controls.Add(this.authorizeRadioButton);
            tokenPanel.Location = new System.Drawing.Point(14, 51);
            tokenPanel.Name = "tokenPanel";
            tokenPanel.Size = new System.Drawing.Size(295, 17);
            tokenPanel.TabIndex = 4;
            // 
            // authorizeRadioButton
            // 
            this.authorizeRadioButton.AutoSize = true;
            this.authorizeRadioButton.Enabled = false;
            this.authorizeRadioButton.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.authorizeRadioButton.ForeColor = System.Drawing.SystemColors.ControlText;
            this.authorizeRadioButton.Location = new System.Drawing.Point(0, 0);
            this.authorizeRadioButton.Name = "authorizeRadioButton";
            this.authorizeRadioButton.Size = new System.Drawing.Size(197, 17);
            this.authorizeRadioButton.TabIndex = 4;
            this.authorizeRadioButton.Text = "Retrieving security credentials";
            this.authorizeRadioButton.UseVisualStyleBackColor = true;
            // 
            // initializingPanel
            // 
            initializingPanel.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right)));
            initializingPanel.Controls.Add(this.initializingRadioButton);
            initializingPanel.Location = new System.Drawing.Point(14, 107);
            initializingPanel.Name = "initializingPanel";
            initializingPanel.Size = new System.Drawing.Size(295, 17);
            initializingPanel.TabIndex = 6;
            // 
            // initializingRadioButton
            // 
            this.initializingRadioButton.AutoSize = true;
            this.initializingRadioButton.Enabled = false;
            this.initializingRadioButton.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.initializingRadioButton.ForeColor = System.Drawing.SystemColors.ControlText;
            this.initializingRadioButton.Location = new System.Drawing.Point(0, 0);
            this.initializingRadioButton.Name = "initializingRadioButton";
            this.initializingRadioButton.Size = new System.Drawing.Size(109, 17);
            this.initializingRadioButton.TabIndex = 6;
            this.initializingRadioButton.Text = "Initializing map";
            this.initializingRadioButton.UseVisualStyleBackColor = true;
            // 
            // headingPanel
            // 
            headingPanel.BackColor = System.Drawing.Color.Transparent;
            headingPanel.BackgroundImage = ((System.Drawing.Image)(resources.GetObject("headingPanel.BackgroundImage")));
            headingPanel.Controls.Add(this.descriptionLabel);
            headingPanel.Dock = System.Windows.Forms.DockStyle.Top;
            headingPanel.Location = new System.Drawing.Point(0, 0);
            headingPanel.Name = "headingPanel";
            headingPanel.Size = new System.Drawing.Size(424, 62);
            headingPanel.TabIndex = 12;
            headingPanel.MouseMove += new System.Windows.Forms.MouseEventHandler(this.headingPanel_MouseMove);
            // 
            // descriptionLabel
            // 
            this.descriptionLabel.AutoSize = true;
            this.descriptionLabel.Font = new System.Drawing.Font("Microsoft Sans Serif", 12F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.descriptionLabel.ForeColor = System.Drawing.Color.Black;
            this.descriptionLabel.Location = new System.Drawing.Point(9, 22);
            this.descriptionLabel.Name = "descriptionLabel";
            this.descriptionLabel.Size = new System.Drawing.Size(120, 20);
            this.descriptionLabel.TabIndex = 1;
            this.descriptionLabel.Text = "{0} Is Loading";
            this.descriptionLabel.MouseMove += new System.Windows.Forms.MouseEventHandler(this.headingPanel_MouseMove);
            // 
            // statusStrip
            // 
            statusStrip.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            statusLabel});
            statusStrip.Location = new System.Drawing.Point(0, 260);
            statusStrip.Name = "statusStrip";
            statusStrip.RenderMode = System.Windows.Forms.ToolStripRenderMode.ManagerRenderMode;
            statusStrip.Size = new System.Drawing.Size(424, 22);
            statusStrip.SizingGrip = false;
            statusStrip.TabIndex = 17;
            // 
            // statusLabel
            // 
            statusLabel.Name = "statusLabel";
            statusLabel.Size = new System.Drawing.Size(409, 17);
            statusLabel.Spring = true;
            statusLabel.Text = "Please wait.";
            statusLabel.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // midPanel
            // 
            this.midPanel.BackColor = System.Drawing.SystemColors.Control;
            this.midPanel.Controls.Add(launchingPanel);
            this.midPanel.Controls.Add(licensePanel);
            this.midPanel.Controls.Add(ddePanel);
            this.midPanel.Controls.Add(tokenPanel);
            this.midPanel.Controls.Add(initializingPanel);
            this.midPanel.Controls.Add(cancelButton);
            this.midPanel.Cursor = System.Windows.Forms.Cursors.AppStarting;
            this.midPanel.Dock = System.Windows.Forms.DockStyle.Fill;
            this.midPanel.Location = new System.Drawing.Point(0, 62);
            this.midPanel.Name = "midPanel";
            this.midPanel.Size = new System.Drawing.Size(424, 198);
            this.midPanel.TabIndex = 19;
            this.midPanel.Paint += new System.Windows.Forms.PaintEventHandler(this.midPanel_Paint);
            // 
            // authorizeWebService
            // 
            this.authorizeWebService.Credentials = null;
            this.authorizeWebService.Url = System.Environment.GetEnvironmentVariable("SERVICE_MAPPING_AUTHORIZE_URL") ?? "https://location.mapservice.example/Service.asmx";
            this.authorizeWebService.UseDefaultCredentials = false;
            this.authorizeWebService.Authorize3Completed += new Service.Mapping.Branevik.WebService.Authorize3CompletedEventHandler(this.authorizeWebService_Authorize3Completed);
            // 
            // licenseBackgroundWorker
            // 
            this.licenseBackgroundWorker.DoWork += new System.ComponentModel.DoWorkEventHandler(this.licenseBackgroundWorker_DoWork);
            this.licenseBackgroundWorker.RunWorkerCompleted += new System.ComponentModel.RunWorkerCompletedEventHandler(this.licenseBackgroundWorker_RunWorkerCompleted);
            // 
            // ddeBackgroundWorker
            // 
            this.ddeBackgroundWorker.DoWork += new System.ComponentModel.DoWorkEventHandler(this.ddeBackgroundWorker_DoWork);
            this.ddeBackgroundWorker.RunWorkerCompleted += new System.ComponentModel.RunWorkerCompletedEventHandler(this.ddeBackgroundWorker_RunWorkerCompleted);
            // 
            // statusTimer
            // 
            this.statusTimer.Enabled = true;
            this.statusTimer.Interval = 500;
            this.statusTimer.Tick += new System.EventHandler(this.statusTimer_Tick);
            // 
            // containerPanel
            // 
            containerPanel.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            containerPanel.Controls.Add(this.midPanel);
            containerPanel.Controls.Add(headingPanel);
            containerPanel.Controls.Add(statusStrip);
            containerPanel.Dock = System.Windows.Forms.DockStyle.Fill;
            containerPanel.Location = new System.Drawing.Point(0, 0);
            containerPanel.Name = "containerPanel";
            containerPanel.Size = new System.Drawing.Size(426, 284);
            containerPanel.TabIndex = 20;
            // 
            // SplashForm
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.CancelButton = cancelButton;
            this.ClientSize = new System.Drawing.Size(426, 284);
            this.Controls.Add(containerPanel);
            this.Cursor = System.Windows.Forms.Cursors.AppStarting;
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.None;
            this.Name = "SplashForm";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Shown += new System.EventHandler(this.SplashForm_Shown);
            launchingPanel.ResumeLayout(false);
            launchingPanel.PerformLayout();
            licensePanel.ResumeLayout(false);
            licensePanel.PerformLayout();
            ddePanel.ResumeLayout(false);
            ddePanel.PerformLayout();
            tokenPanel.ResumeLayout(false);
            tokenPanel.PerformLayout();
            initializingPanel.ResumeLayout(false);
            initializingPanel.PerformLayout();
            headingPanel.ResumeLayout(false);
            headingPanel.PerformLayout();
            statusStrip.ResumeLayout(false);
            statusStrip.PerformLayout();
            containerPanel.ResumeLayout(false);
            containerPanel.PerformLayout();
            this.midPanel.ResumeLayout(false);
            this.ResumeLayout(false);

        }

        #endregion

        /// <summary>
        /// Set only in DoStartApplication, so it stays null when the sequence fails or is cancelled
        /// before that stage; when the form closes with OK it holds the populated main form.
        /// </summary>
        public BranevikMainForm ApplicationForm { get; private set; }

        /// <summary>
        /// The stage now in progress: BeginProgress replaces it and statusTimer_Tick blinks it. It
        /// is null until the license check begins, and the timer, enabled from construction,
        /// ignores ticks until then.
        /// </summary>
        private RadioButton CurrentRadioButton { get; set; }

        /// <summary>
        /// Entry point of the chain, called from the Shown handler; every later stage is triggered
        /// by the completion handler of the stage before it.
        /// </summary>
        private void Start()
        {
            DoLicenseCheck();
        }

        /// <summary>
        /// RunWorkerAsync throws if the worker is already busy; the catch routes that, or any other
        /// start failure, into HandleException, which closes the form.
        /// </summary>
        private void DoLicenseCheck()
        {
            try
            {
                // The stage button is enabled before the worker starts so the user sees which step
                // is running.
                BeginProgress(licenseRadioButton);
                licenseBackgroundWorker.RunWorkerAsync();
            }
            catch (Exception exc)
            {
                HandleException(exc);
            }



        }

        /// <summary>
        /// Immutable carrier that moves the license outcome from the worker thread to the
        /// completion handler through e.Result. CustomerId and PasswordHash are null whenever
        /// IsValidated is false.
        /// </summary>
        private class LicenseCheckResult
        {
            public readonly bool IsValidated;
            public readonly string CustomerId;
            public readonly string PasswordHash;

            public LicenseCheckResult(bool isValidated, string customerId, string passwordHash)
            {
                this.IsValidated = isValidated;
                this.CustomerId = customerId;
                this.PasswordHash = passwordHash;
            }

        }


        /// <summary>
        /// Runs on a thread-pool thread, so it touches no controls. An exception thrown by
        /// LicenseUtility is not caught here; it surfaces as e.Error in
        /// licenseBackgroundWorker_RunWorkerCompleted.
        /// </summary>
        private void licenseBackgroundWorker_DoWork(object sender, DoWorkEventArgs e)
        {
            string customerId;
            string passwordHash;
            //
            // Instantiate the LicenseUtility to be used to get the customer id
            // and password hash
            //
            LicenseUtility licenseUtility = new LicenseUtility();
            //
            // Validate the license file
            //
            bool isValidated = licenseUtility.ValidateLicenseFile();
            // 
            // If the license is validated, retrieve the customer id and password
            // hash
            // 
            if (isValidated)
            {
                // Credentials are read only from a validated license, so a rejected file never
                // leads to a web service call.
                customerId = licenseUtility.GetCustomerId();
                passwordHash = licenseUtility.GetPasswordHash();
            }
            //
            // Otherwise, assign null values
            //
            else
            {
                customerId = null;
                passwordHash = null;
            }
            //
            // Create the aysnc result
            //
            LicenseCheckResult asyncResult = new LicenseCheckResult(isValidated, customerId, passwordHash);
            //
            // Store the result of the license check in the event arguments for
            // the background worker
            //
            e.Result = asyncResult;
        }

        /// <summary>
        /// Runs back on the UI thread. e.Error is tested before e.Result is read because reading
        /// Result after the worker threw raises an exception instead of returning a value. An
        /// invalid license ends the sequence with an information dialog rather than an error
        /// dialog.
        /// </summary>
        private void licenseBackgroundWorker_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            try
            {
                Exception exc = e.Error;
                //
                // If an exception is reported...
                //
                if (exc != null)
                {
                    //
                    // Simply handle it
                    //
                    HandleException(exc);
                }
                //
                // Otherwise, there was no exception...
                //
                else
                {
                    // The cast matches the only value licenseBackgroundWorker_DoWork stores in
                    // e.Result.
                    LicenseCheckResult asyncResult = (LicenseCheckResult)e.Result;
                    //
                    // If the license was not validated...
                    //
                    if (!asyncResult.IsValidated)
                    {

                        //
                        // Then show a dialog indicating that there is no valid
                        // license...
                        //
                        string message = string.Format("No valid license for {0} was found.", settings.FormProductName);
                        //
                        // ... close the form and display the status
                        //
                        CloseAndDisplayMessage(message);
                    }
                    //
                    // Otherwise, the license was validated...
                    //
                    else
                    {
                        //
                        // Then extract the cleartext customer id that was read
                        // out of the license ...
                        //
                        string customerId = asyncResult.CustomerId;
                        // 
                        // ... as well as the password hash that was read
                        // out of the license...
                        // 
                        string passwordHash = asyncResult.PasswordHash;
                        //
                        // ... in order to authorize the token
                        //
                        DoRetrieveAuthorizationKey(customerId, passwordHash);
                    }
                }
            }
            catch (Exception exc)
            {
                HandleException(exc);
            }


        }

        private class RetrieveApplicationUrlUserState
        {
            public readonly string CustomerId;
            public readonly string PasswordHash;

            public RetrieveApplicationUrlUserState(string customerId, string passwordHash)
            {
                this.CustomerId = customerId;
                this.PasswordHash = passwordHash;
            }

        }

        /// <summary>
        /// Marks the credential stage and starts the web service call without blocking; the reply
        /// arrives in authorizeWebService_Authorize3Completed, which InitializeComponent wires to
        /// the proxy's completion event.
        /// </summary>
        private void DoRetrieveAuthorizationKey(string customerId, string passwordHash)
        {
            try
            {
                // Advancing the progress display first means the previous stage's button is left
                // checked before the call goes out.
                BeginProgress(authorizeRadioButton);
                //
                // Begin the authorization process asynchronously with the 
                // customer id and password hash
                //
                authorizeWebService.Authorize3Async(customerId, passwordHash, 2);
            }
            catch (Exception exc)
            {
                HandleException(exc);
            }
        }

        /// <summary>
        /// Invoked when the web service call to authorize the request has
        /// completed
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void authorizeWebService_Authorize3Completed(object sender, Service.Mapping.Branevik.WebService.Authorize3CompletedEventArgs e)
        {
            // Either kind of failure ends the sequence: a transport or service fault arrives in
            // e.Error, while a rejected login arrives as an error message inside the result. Only
            // a clean result hands the key on to the address-data stage.
            try
            {
                //
                // Save any exception encountered during execution of the webservice
                //
                Exception exc = e.Error;
                //
                // If an exception was reported...
                //
                if (exc != null)
                {
                    //
                    // Simply handle it
                    //
                    HandleException(exc);
                }
                //
                // Otherwise, there was no exception...
                //
                else
                {
                    //
                    // Lookup the authorization in the event args
                    //
                    Service.Mapping.Branevik.WebService.AuthorizeResult result = e.Result;
                    // Any non-null message counts as a failure, even an empty one; the dialog then
                    // shows the fixed prefix, two line breaks and the service's text. On success
                    // the returned Key is passed as the worker argument, which is the only way
                    // ddeBackgroundWorker_DoWork receives it.
                    string errorMessage = result.Login.ErrorMessage;
                    //
                    // Any error message returned by the webservice will indicate a
                    // problem with authorizing with the webservice using the
                    // customer id and password hash
                    //
                    if (errorMessage != null)
                    {
                        //
                        // In such cases, display the error message to the user...
                        //
                        string message =
                            string.Format("An error occurred while authorizing the request:{0}{0}{1}"
                            , Environment.NewLine
                            , errorMessage);
                        //
                        // ...and close the form
                        //
                        CloseAndDisplayMessage(message);
                    }
                    //
                    // Otherwise, no error message was returned by the webservice
                    // indicating that the authorization with the webservice succeeded...
                    //
                    else
                    {

                        //
                        // Update the progress label to indicate the token has
                        // been retrieved...
                        //                        
                        BeginProgress(ddeRadioButton);
                        //
                        //
                        // ... and extract the authorization token from the 
                        // authorization returned
                        //
                        string authorizationKey = result.Key;
                        //
                        // Then carry the authorization token over to the void
                        // method that will be invoked by the background worker
                        // upon completion
                        //
                        ddeBackgroundWorker.RunWorkerAsync(authorizationKey);
                    }
                }
            }
            catch (Exception exc)
            {
                HandleException(exc);
            }
        }

        /// <summary>
        /// Runs on a worker thread and gathers everything the main form needs from the report
        /// toolkit. WaitMutex is called before the try so the finally releases only a mutex that is
        /// actually held, and it is released even when a read throws; that exception then reaches
        /// the completion handler as e.Error.
        /// </summary>
        private void ddeBackgroundWorker_DoWork(object sender, DoWorkEventArgs e)
        {
            // The key is not used here; it only rides along in AsyncResultDde so the completion
            // handler receives it together with the collected data.
            string authorizationKey = (string)e.Argument;

            //
            // Retrieve the supported mapping addenda before starting the application
            //
            traTool.WaitMutex();
            try
            {
                //
                // Init the available map addenda
                //
                List<TraMapAddendumData> supportedMappingAddenda = this.InitAvailableMapAddenda();
                //
                // Retrieve address data from the tra
                //
                List<TraAddressDataItem> addresses = GetAddressData();
                //
                // When a report image id is specified, read the map state off
                // disk
                //
                string mapState;
                // With no image id requested, mapState stays null; with one, it is still null when
                // the report holds no attachment under that id.
                if (this.mapImageIdToLoad != null)
                {
                    mapState = this.ReadMapImageState(this.mapImageIdToLoad);
                }
                else
                {
                    mapState = null;
                }
                AsyncResultDde asyncResult = new AsyncResultDde(authorizationKey, supportedMappingAddenda, addresses, mapState);
                e.Result = asyncResult;
            }
            finally
            {
                traTool.ReleaseMutex();
            }
        }

        /// <summary>
        /// Back on the UI thread, unpacks AsyncResultDde and starts the final stage. As in the
        /// license handler, e.Error is checked before e.Result is touched.
        /// </summary>
        void ddeBackgroundWorker_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            try
            {
                //
                // Save any exception encountered during execution of the async
                // event
                //
                Exception exc = e.Error;
                //
                // If an exception was reported...
                //
                if (exc != null)
                {
                    //
                    // Simply handle it
                    //
                    HandleException(exc);
                }
                //
                // Otherwise, there was no exception...
                //
                else
                {
                    // The cast matches the only value ddeBackgroundWorker_DoWork stores in
                    // e.Result.
                    AsyncResultDde asyncResult = (AsyncResultDde)e.Result;
                    //
                    // Pluck out the results from the background worker
                    //
                    string authorizationKey = asyncResult.AuthorizationKey;
                    List<TraMapAddendumData> supportedMappingAddenda = asyncResult.SupportedMappingAddenda;
                    List<TraAddressDataItem> addresses = asyncResult.Addresses;
                    string mapState = asyncResult.MapState;
                    //
                    // Carry them over to the method to invoke when the
                    // preparation is complete
                    //
                    this.DoStartApplication(authorizationKey, supportedMappingAddenda, addresses, mapState);
                }
            }
            catch (Exception exc)
            {
                HandleException(exc);
            }
        }

        /// <summary>
        /// Builds one TraMapAddendumData for each map image slot the report contains. The three
        /// arrays are parallel: index i in imageIds, defaultReportIds and defaultTitles describes
        /// the same slot, so an entry added, removed or reordered in one must change in all three.
        /// </summary>
        private List<TraMapAddendumData> InitAvailableMapAddenda()
        {
            string[] imageIds = 
                { 
                    "MAP_LOCATION", 
                    "MAP_GENERAL_1", 
                    "MAP_GENERAL_2", 
                    "MAP_GENERAL_3", 
                    "MAP_GENERAL_4", 
                    "MAP_GENERAL_5", 
                    "MAP_GENERAL_6", 
                    "MAP_GENERAL_7" 
                };
            string[] defaultReportIds = 
                { 
                    "location", 
                    "xmapa", 
                    "xmapb", 
                    "xmapc", 
                    "xmapd", 
                    "xmape", 
                    "xmapf", 
                    "xmapg" 
                };
            string[] defaultTitles = 
                { 
                    "Location Map", 
                    "General Map 1", 
                    "General Map 2", 
                    "General Map 3", 
                    "General Map 4", 
                    "General Map 5", 
                    "General Map 6", 
                    "General Map 7" 
                };

            // Capacity is the full slot count, the most the loop can add.
            int count = imageIds.Length;
            List<TraMapAddendumData> addenda = new List<TraMapAddendumData>(count);
            for (int i = 0; i < imageIds.Length; ++i)
            {
                string imageId = imageIds[i];
                // Slots whose image id is absent from the report are skipped, so the list can be
                // shorter than the arrays and its positions need not match i.
                if (this.traTool.HasImageId(imageId))
                {
                    string reportId = defaultReportIds[i];
                    string defaultTitle = defaultTitles[i];
                    //
                    // Attempt to read the title from the designated title cell
                    // identifier in it's report
                    //
                    string titleCellId = this.settings.MapTitleCellId;
                    // The title comes from the slot's own report, using the cell id from the
                    // settings. For example, an empty cell in "xmapb" falls back to "General Map
                    // 2". Both the default and the resolved title are stored.
                    string title = traTool.GetCellText(reportId, titleCellId);
                    if (title.Length == 0)
                    {
                        title = defaultTitle;
                    }
                    //
                    // If the mapImageIdToLoad is not null...
                    //
                    bool isImageIdToLoad = (this.mapImageIdToLoad != null)
                        //
                        // Then compare the imageIds
                        //
                        && (string.Compare(this.mapImageIdToLoad, imageId, true) == 0);
                    //
                    // Create the item
                    //
                    TraMapAddendumData addendum = new TraMapAddendumData(reportId, imageId, defaultTitle, title, isImageIdToLoad);

                    // isImageIdToLoad ignores case, so a requested id of "map_general_2" marks the
                    // MAP_GENERAL_2 slot; with no id requested, no slot is marked.
                    addenda.Add(addendum);
                }
            }



            //
            // Return the list of TraMapAddendumData items
            //
            return addenda;
        }

        /// <summary>
        /// Returns the subject as the first entry, followed by each comparable with a non-empty
        /// street, in the order the toolkit reports types and indices. Subject fields come from
        /// report cells, comparable fields from the comp grid.
        /// </summary>
        private List<TraAddressDataItem> GetAddressData()
        {
            List<TraAddressDataItem> addresses = new List<TraAddressDataItem>();
            TraGeocodeManager geocodeManager = new TraGeocodeManager(this.traTool);

            string majorReportId = this.traTool.GetMajorForm();

            // Street, city, state and zip are read from the major form and fall back to the same
            // cell in the "OFFSCRN" report when empty; the unit number has no fallback.
            string street = this.traTool.GetCellText(majorReportId, "SubjectStreetAddress");
            if (string.IsNullOrEmpty(street))
            {
                street = this.traTool.GetCellText("OFFSCRN", "SubjectStreetAddress");
            }

            string unitNumber = this.traTool.GetCellText(majorReportId, "SubjectUnitNumber");

            string city = this.traTool.GetCellText(majorReportId, "SubjectCity");
            if (string.IsNullOrEmpty(city))
            {
                city = this.traTool.GetCellText("OFFSCRN", "SubjectCity");
            }

            string stateText = this.traTool.GetCellText(majorReportId, "SubjectState");
            if (string.IsNullOrEmpty(stateText))
            {
                stateText = this.traTool.GetCellText("OFFSCRN", "SubjectState");
            }
            // The state text is normalized through AddressUtility.GetStateValue; the normalized
            // value is also handed to the comparable address parsing below.
            string state = AddressUtility.GetStateValue(stateText);

            string zipdashplus4 = this.traTool.GetCellText(majorReportId, "SubjectZip");
            if (string.IsNullOrEmpty(zipdashplus4))
            {
                zipdashplus4 = this.traTool.GetCellText("OFFSCRN", "SubjectZip");
            }
            // The combined zip cell is split into its zip and plus-4 parts; TraAddressDataItem
            // joins them again with a dash when plus-4 is not empty.
            string zip = AddressUtility.ParseZip(zipdashplus4);
            string plus4 = AddressUtility.ParsePlus4(zipdashplus4);


            //
            // Retrieve the image to display in the mapper
            //
            byte[] thumbnailImage = this.GetThumbnailImage(TraComparableType.SubjectPropertyType, 0);
            //
            // Retrieve the geocoded address...
            //
            AddressGeocode geocode = geocodeManager.Get(street);
            // The geocode lookup uses the street text alone; when none is found, both coordinates
            // stay null and the row carries no position.
            double? latitude;
            double? longitude;
            if (geocode == null)
            {
                latitude = null;
                longitude = null;
            }
            else
            {
                longitude = geocode.Longitude;
                latitude = geocode.Latitude;
            }
            string addressReportId = this.traTool.GetReportType();


            // The parcel number is read from the report type rather than the major form, trying
            // "$ASSESPARCELNUM" and then "AssessorsParcelNumber". A found value is labelled, so
            // "123-456" becomes "APN: 123-456", while an empty one stays empty.
            string apn = traTool.GetCellText(addressReportId, "$ASSESPARCELNUM");
            if (apn.Length == 0)
            {
                apn = traTool.GetCellText(addressReportId, "AssessorsParcelNumber");
            }
            if (apn.Length > 0)
            {
                apn = string.Format("APN: {0}", apn);
            }

            // The subject uses index 0 and carries an APN but no price; the comparables below
            // carry their grid index and a price but no APN.
            TraAddressDataItem item = new TraAddressDataItem(
                TraComparableType.SubjectPropertyType,
                0,
                street,
                unitNumber,
                city,
                state,
                zip,
                plus4,
                "United States",
                apn,
                null,
                latitude,
                longitude,
                thumbnailImage);

            addresses.Add(item);

            //
            // Iterate over the comparable types present in the report
            //
            foreach (TraComparableType addressType in this.traTool.GetExistingTraComparableTypes())
            {
                //
                // We've already handled the subject property...
                //
                if (addressType != TraComparableType.SubjectPropertyType)
                {
                    //
                    // Iterate over all of the indices in use by the current address type
                    //
                    foreach (int propertyIndex in this.traTool.GetTraComparableTypeIndices(addressType))
                    {
                        // Index 0 is skipped for every comparable type, and an index whose grid
                        // street is empty is treated as an unused slot.
                        if (propertyIndex != 0)
                        {


                            //
                            // Attempt to retrieve the comp's street address
                            //
                            string compStreet = this.traTool.GetCompGridData(addressType, propertyIndex, TraCompGridItem.StreetAddress);
                            //
                            // If a comp with the current index exists...
                            //
                            if (compStreet.Length != 0)
                            {
                                //
                                // Retrieve the supplemental address components
                                //
                                string compStreet2 = this.traTool.GetCompGridData(addressType, propertyIndex, TraCompGridItem.StreetAddress2);
                                string compCity = this.traTool.GetCompGridData(addressType, propertyIndex, TraCompGridItem.City);
                                string compZipDashPlus4 = this.traTool.GetCompGridData(addressType, propertyIndex, TraCompGridItem.ZipCode);
                                string compParsedCity;
                                string compState;
                                string compZip;
                                string compPlus4;
                                string compUnitNumber;
                                // The comparable's second address line, city and zip are resolved
                                // together, with the subject's city, state, zip and plus-4 passed
                                // in as well. The out values supply the city, state, zip, plus-4
                                // and unit number used for the row.
                                TraUtility.ParseSecondLineOfCompAddress(
                                    compStreet2,
                                    compCity,
                                    compZipDashPlus4,
                                    city,
                                    state,
                                    zip,
                                    plus4,
                                    out compParsedCity,
                                    out compState,
                                    out compZip,
                                    out compPlus4,
                                    out compUnitNumber);


                                //
                                // Retrieve the comp's geocoded address...
                                //
                                AddressGeocode compGeocode = geocodeManager.Get(compStreet);
                                double? compLatitude;
                                double? compLongitude;
                                if (compGeocode == null)
                                {
                                    compLatitude = null;
                                    compLongitude = null;
                                }
                                else
                                {
                                    compLongitude = compGeocode.Longitude;
                                    compLatitude = compGeocode.Latitude;
                                }
                                // Same thumbnail lookup as the subject, keyed by this comparable's
                                // type and index.
                                byte[] compFrontViewImage = this.GetThumbnailImage(addressType, propertyIndex);

                                //
                                // Attempt to retrieve the comp's sales price...
                                //
                                string compSalesPrice = this.traTool.GetCompGridData(addressType, propertyIndex, TraCompGridItem.SalesPrice);
                                //
                                // If the sales price is not specified, then assume the sales price may be specified for subjector listings
                                //
                                if (compSalesPrice.Length == 0)
                                {
                                    // The price falls back from sales price to sale/list price to
                                    // first monthly rent, taking the first non-empty value.
                                    compSalesPrice = this.traTool.GetCompGridData(addressType, propertyIndex, TraCompGridItem.SaleListPrice);
                                    //
                                    // If the sale/list price is not specified, then assume the first monthly rent has
                                    // been specified for rental addresses
                                    //
                                    if (compSalesPrice.Length == 0)
                                    {
                                        compSalesPrice = this.traTool.GetCompGridData(addressType, propertyIndex, TraCompGridItem.FirstMonRent);
                                    }
                                }

                                // Format the price as currency when it is a number
                                int value;
                                // Only whole numbers are reformatted, using the current culture's
                                // currency format with no decimals: "350000" becomes "$350,000"
                                // under a US culture. Values such as "350,000", "1500.50" or
                                // numbers beyond the int range fail int.TryParse and are kept as
                                // typed.
                                if (int.TryParse(compSalesPrice, out value))
                                {
                                    compSalesPrice = value.ToString("C0");
                                }



                                TraAddressDataItem compItem = new TraAddressDataItem(
                                    addressType,
                                    propertyIndex,
                                    compStreet,
                                    compUnitNumber,
                                    compParsedCity,
                                    compState,
                                    compZip,
                                    compPlus4,
                                    "United States",
                                    null,
                                    compSalesPrice,
                                    compLatitude,
                                    compLongitude,
                                    compFrontViewImage);

                                addresses.Add(compItem);

                            }
                        }
                    }
                }
            }
            return addresses;
        }

        /// <summary>
        /// Returns the raw bytes of the front-view image file the toolkit names for this address,
        /// or null. The whole file is read into memory and passed unchanged into the address table.
        /// </summary>
        private byte[] GetThumbnailImage(TraComparableType addressType, int compIndex)
        {
            byte[] thumbnailImage;
            //
            // Retrieve the comp's image to display in the mapper
            //
            string compFrontViewImage = this.traTool.GetCompFrontViewImage(addressType, compIndex);
            // A null, empty or missing path yields a null thumbnail; a file that exists but cannot
            // be read throws, and on the worker thread that ends up in e.Error.
            if ((compFrontViewImage != null) && (compFrontViewImage.Length > 0) && File.Exists(compFrontViewImage))
            {
                thumbnailImage = File.ReadAllBytes(compFrontViewImage);
            }
            else
            {
                thumbnailImage = null;
            }

            return thumbnailImage;
        }

        /// <summary>
        /// Loads the saved map state stored as a report attachment under the image id, turning the
        /// bytes into text with StringUtility.ByteArrayToUnicodeString; returns null when
        /// TryReadAttachment finds nothing.
        /// </summary>
        private string ReadMapImageState(string imageId)
        {
            byte[] image;
            string state;
            if (traTool.TryReadAttachment(imageId, out image))
            {
                state = StringUtility.ByteArrayToUnicodeString(image);
            }
            else
            {
                state = null;
            }
            return state;
        }

        /// <summary>
        /// Runs on the UI thread because it creates the main form and fills its table. The OnReady
        /// handler is attached before InitializeMap, so it is in place whenever the main form
        /// raises it, including during map creation; that handler is what closes this form.
        /// </summary>
        private void DoStartApplication(string authorizationKey, List<TraMapAddendumData> supportedMappingAddenda, List<TraAddressDataItem> addresses, string mapState)
        {

            try
            {


                BeginProgress(initializingRadioButton);



                // DoEvents lets the newly enabled stage button repaint before the main form is
                // built on this same thread, which otherwise blocks painting until the method
                // returns.
                Application.DoEvents();

                //
                // Create a report address manager...
                //
                ReportAddressManager reportAddresses = new ReportAddressManager();
                //
                // Retrieve the map url to display...
                //
                string mapUrl = this.settings.MapUrl;
                //
                // Initialize the application form
                //
                this.ApplicationForm = new BranevikMainForm(settings, mapUrl, authorizationKey, mapState, this.traTool, supportedMappingAddenda, reportAddresses);
                //
                // Handle the event indicating the main form is prepared to be shown
                //
                this.ApplicationForm.OnReady += new EventHandler<Service.Mapping.Lib.OnReadyEventArgs>(ApplicationForm_OnReady);
                //
                // Create the mapping control on the mapping form
                //
                this.ApplicationForm.InitializeMap();

                //
                // Retrieve the map size
                //
                Size mapSize = this.settings.MapSize;
                //
                // Assign the size of the map for the initialization script
                //
                this.ApplicationForm.MapSize = mapSize;
                // Each address becomes one row of the main form's address table in list order, so
                // the subject row is added first.
                foreach (var address in addresses)
                {

                    TraComparableType addressType = address.AddressType;
                    int compIndex = address.CompIndex;
                    string street = address.Street;
                    string unitNumber = address.UnitNumber;
                    string city = address.City;
                    string state = address.State;
                    string zip = address.Zip;
                    string country = address.Country;
                    string apn = address.Apn;
                    string price = address.Price;
                    double? latitude = address.Latitude;
                    double? longitude = address.Longitude;
                    byte[] thumbnailImage = address.ThumbnailImage;

                    // The unit number is appended as ", #n" unless the street already ends with
                    // that text, ignoring case. "10 Main St" with unit "4" becomes "10 Main St,
                    // #4", while "10 Main St, #4" is left unchanged. The unit's leading '#' was
                    // already trimmed in TraAddressDataItem.
                    string compAddress = street;
                    if (unitNumber.Length > 0)
                    {
                        string unitNumberAppendage = string.Format(", #{0}", unitNumber);
                        //
                        // If the comp address’ previously entered unit number does not
                        // preclude the addition of a new unit number...
                        //
                        if (!compAddress.EndsWith(unitNumberAppendage, StringComparison.OrdinalIgnoreCase))
                        {
                            //
                            // Then append the unit number...
                            //
                            compAddress += string.Format(", #{0}", unitNumber);
                        }
                    }



                    //
                    // Translate the report type to an address type the
                    // mapping library expects
                    //
                    AddressType mappingAddressType;
                    // Reduces the toolkit's types to the mapping library's four categories: the
                    // subject, the main rental type, a fixed set of reference and listing types as
                    // listings, and every other type as a comparable.
                    if (addressType == TraComparableType.SubjectPropertyType)
                    {
                        mappingAddressType = AddressType.Subject;
                    }
                    else if (addressType == TraComparableType.RentalMainType)
                    {
                        mappingAddressType = AddressType.Rental;
                    }
                    else if (addressType == TraComparableType.RESubjectType
                        || addressType == TraComparableType.LitigationSubjectType
                        || addressType == TraComparableType.ReferenceType
                        || addressType == TraComparableType.RefCompType
                        || addressType == TraComparableType.RefFoundType
                        || addressType == TraComparableType.RefListingType
                        || addressType == TraComparableType.ListingType)
                    {
                        mappingAddressType = AddressType.Listing;
                    }
                    else
                    {
                        mappingAddressType = AddressType.Comparable;
                    }
                    // The category is stored in the type column as its integer value.
                    int mappingAddressTypeValue = (int)mappingAddressType;
                    //
                    // Register the address with the report address manager,
                    // which assigns the row's address id
                    //
                    int rowAddressId = reportAddresses.Add(addressType, compIndex, street);
                    //
                    // The subject property type does not have a comp code
                    //
                    string compCode;
                    // compCode labels the row: "Subject" for the subject, otherwise a prefix plus
                    // the grid index, such as "Comp 3", "Listing 1" or "Rental 2".
                    if (mappingAddressType == AddressType.Subject)
                    {
                        compCode = "Subject";
                    }
                    else
                    {
                        string compCodePrefix;
                        if (mappingAddressType == AddressType.Rental)
                        {
                            compCodePrefix = "Rental";
                        }
                        //
                        // The reference type specifies a listing
                        //
                        else if (mappingAddressType == AddressType.Listing)
                        {
                            compCodePrefix = "Listing";
                        }
                        //
                        // The comp type specifies a comp
                        //
                        else
                        {
                            compCodePrefix = "Comp";
                        }
                        //
                        // Each is identified by the index at which it appears
                        //
                        compCode = string.Format("{0} {1}", compCodePrefix, compIndex);
                    }

                    // One column holds either the subject's APN or, for every other address, its
                    // formatted price, hence the object type.
                    object apnOrPrice;
                    if (addressType == TraComparableType.SubjectPropertyType)
                    {
                        apnOrPrice = apn;
                    }
                    else
                    {
                        apnOrPrice = price;
                    }

                    // Values are passed by position, so their order has to follow the column order
                    // of AddressesTable. The plus-4 is already joined into zip, and the short
                    // report name starts empty.
                    this.ApplicationForm.AddressesTable.Rows.Add(
                        // 
                        // Number - a sequential number assigned by the report address manager
                        // 
                        rowAddressId
                        // 
                        // type - the type of address
                        // 
                        , mappingAddressTypeValue
                        // 
                        // Checkbox flag that will initially be checked
                        // 
                        , true
                        // 
                        // compCode - the comp code. Comps, rentals and listings carry
                        // their index, while the subject is simply labelled
                        // 
                        , compCode
                        // 
                        // street - the street number and name
                        // 
                        , compAddress
                        //
                        // city - the name of the city
                        // 
                        , city
                        // 
                        // state - the state's two character code
                        // 
                        , state
                        //
                        // zipCode - the zip code
                        // 
                        , zip
                        // 
                        // country - the country name
                        // 
                        , country
                        // 
                        // The APN for the subject, or the listing/comp’s price
                        // 
                        , apnOrPrice
                        //
                        // latitude - the geocoded latitude, empty when none is obtained
                        // 
                        , latitude
                        //
                        // longitude - the geocoded longitude, empty when none is obtained
                        // 
                        , longitude
                        //
                        // shortReportName - the custom name that will be displayed
                        // for each comp
                        // 
                        , ""
                        // 
                        // Thumbnail image
                        //
                        , thumbnailImage);
                }
            }
            catch (Exception exc)
            {
                HandleException(exc);
            }
        }


        /// <summary>
        /// Closes the splash once the main form is ready. The launching stage is marked and painted
        /// with DoEvents first, then the main form's HasError flag picks the result.
        /// </summary>
        private void ApplicationForm_OnReady(object sender, Service.Mapping.Lib.OnReadyEventArgs e)
        {
            BeginProgress(launchingRadioButton);



            Application.DoEvents();

            bool forceCancel = e.HasError;

            // Cancel when the main form reports an error, OK otherwise; only OK tells the caller
            // that ApplicationForm can be used.
            this.DialogResult = forceCancel ? DialogResult.Cancel : DialogResult.OK;
            this.Close();
        }

        /// <summary>
        /// Common exit for failures: shows the exception message in an error dialog owned by this
        /// form, then closes with Cancel.
        /// </summary>
        private void HandleException(Exception e)
        {
            //
            // Show an error dialog
            // 
            GuiUtility.ShowErrorDialog(this, e.Message);
            //
            // Close the form
            //
            DialogResult = DialogResult.Cancel;
            this.Close();
        }

        /// <summary>
        /// Same exit as HandleException but with an information dialog, used for expected outcomes
        /// such as a missing license or an authorization error message.
        /// </summary>
        private void CloseAndDisplayMessage(string message)
        {
            //
            // Show an information dialog
            // 
            GuiUtility.ShowInfoDialog(this, message);
            //
            // Close the form
            // 
            DialogResult = DialogResult.Cancel;
            this.Close();
        }

        /// <summary>
        /// Moves the progress display to a new stage. The previous button is forced to checked
        /// whatever blink phase the timer left it in, so finished stages stay marked. Each button
        /// sits alone in its own panel, so checking one does not uncheck the others.
        /// </summary>
        private void BeginProgress(RadioButton progressRadioButton)
        {

            if (this.CurrentRadioButton != null)
            {
                this.CurrentRadioButton.Checked = true;
            }
            this.CurrentRadioButton = progressRadioButton;
            // Enabling removes the greyed look the designer gives every stage button; the timer
            // starts blinking this one on its next tick.
            progressRadioButton.Enabled = true;
        }


        /// <summary>
        /// Immutable snapshot of one address, built on the worker thread and read on the UI thread
        /// by DoStartApplication.
        /// </summary>
        private class TraAddressDataItem
        {

            public readonly TraComparableType AddressType;
            public readonly int CompIndex;
            public readonly string Street;
            public readonly string UnitNumber;
            public readonly string City;
            public readonly string State;
            public readonly string Zip;
            public readonly string Country;
            public readonly string Apn;
            public readonly string Price;
            public readonly Double? Latitude;
            public readonly Double? Longitude;
            public readonly byte[] ThumbnailImage;

            public TraAddressDataItem(
                TraComparableType addressType,
                int compIndex,
                string street,
                string unitNumber,
                string city,
                string state,
                string zip,
                string plus4,
                string country,
                string apn,
                string price,
                Double? latitude,
                Double? longitude,
                byte[] thumbnailImage)
            {
                this.AddressType = addressType;
                this.CompIndex = compIndex;
                this.Street = street;
                //
                // Seemingly, the comp manager adds the # so it doesn’t need to
                // be in the report
                //
                this.UnitNumber = unitNumber.TrimStart('#');
                this.City = city;
                this.State = state;
                //
                // Append the plus 4 if applicable
                //
                if (plus4.Length == 0)
                {
                    this.Zip = zip;
                }
                else
                {
                    // A non-empty plus-4 is joined with a dash, so zip "12345" and plus-4 "6789"
                    // give "12345-6789"; an empty plus-4 leaves the zip as given.
                    this.Zip = string.Format("{0}-{1}", zip, plus4);
                }
                this.Country = country;
                this.Apn = apn;
                this.Price = price;


                this.Latitude = latitude;
                this.Longitude = longitude;
                this.ThumbnailImage = thumbnailImage;
            }

        }

        /// <summary>
        /// Carries everything ddeBackgroundWorker_DoWork collects, plus the authorization key
        /// passed through it, to the completion handler in a single e.Result.
        /// </summary>
        private class AsyncResultDde
        {
            public readonly string AuthorizationKey;
            public readonly List<TraMapAddendumData> SupportedMappingAddenda;
            public readonly List<TraAddressDataItem> Addresses;
            public readonly string MapState;

            public AsyncResultDde(string authorizationKey, List<TraMapAddendumData> supportedMappingAddenda, List<TraAddressDataItem> addresses, string mapState)
            {
                AuthorizationKey = authorizationKey;
                SupportedMappingAddenda = supportedMappingAddenda;
                Addresses = addresses;
                MapState = mapState;
            }

        }

        /// <summary>
        /// Ends the splash with Cancel at any stage; since the form's CancelButton is this button,
        /// the Escape key triggers it as well.
        /// </summary>
        private void cancelButton_Click(object sender, EventArgs e)
        {
            this.DialogResult = DialogResult.Cancel;
            this.Close();
        }

        /// <summary>
        /// Draws a one-pixel black line along the top edge of the middle panel, from (0,0) to
        /// (width,0), separating it from the heading image. The Graphics state is saved and
        /// restored so the high-quality smoothing settings do not carry over to later painting, and
        /// the brush and pen are disposed after each paint. A drawing failure closes the whole form
        /// through HandleException.
        /// </summary>
        private void midPanel_Paint(object sender, PaintEventArgs e)
        {
            try
            {
                Color borderColor = Color.Black;
                int width = this.midPanel.Width;
                Graphics graphics = e.Graphics;

                GraphicsState initialState = graphics.Save();

                try
                {
                    graphics.SmoothingMode = SmoothingMode.HighQuality;
                    graphics.InterpolationMode = InterpolationMode.HighQualityBicubic;

                    using (SolidBrush penBrush = new SolidBrush(borderColor))
                    {
                        using (Pen pen = new Pen(penBrush, 1.0f))
                        {
                            Point point1 = Point.Empty;
                            Point point2 = new Point(width, 0);
                            graphics.DrawLine(pen, point1, point2);
                        }
                    }
                }
                finally
                {
                    graphics.Restore(initialState);
                }
            }
            catch (Exception ex)
            {
                HandleException(ex);
            }
        }

        /// <summary>
        /// Lets the user drag the borderless window by its heading. The first move with the left
        /// button held records the pointer as an anchor, and later moves shift the form by the
        /// pointer's offset from it. The anchor is not updated because the heading moves with the
        /// form: anchor (10,10) and pointer (15,12) move the form by (5,2), after which the pointer
        /// is again at (10,10) relative to the heading.
        /// </summary>
        private void headingPanel_MouseMove(object sender, MouseEventArgs e)
        {
            try
            {
                //
                // If the mouse button is pressed...
                //
                if (e.Button == MouseButtons.Left)
                {
                    Point mousePoint = e.Location;
                    if (this.lastMousePoint != null)
                    {
                        Point lastMousePoint = this.lastMousePoint.Value;
                        //
                        // Compute the X,Y offset
                        //
                        int xOffset = mousePoint.X - lastMousePoint.X;
                        int yOffset = mousePoint.Y - lastMousePoint.Y;
                        //
                        // Translate the X,Y point
                        //
                        Point location = this.Location;
                        int translatedX = location.X + xOffset;
                        int translatedY = location.Y + yOffset;

                        Point newPoint = new Point(translatedX, translatedY);
                        //
                        // Assign the translated point to the form’s location
                        //
                        this.Location = newPoint;
                    }
                    else
                    {
                        //
                        // Remember the last mouse point
                        //
                        this.lastMousePoint = mousePoint;
                    }
                }
                //
                // Otherwise, the mouse is not presesd...
                //
                else
                {
                    //
                    // Nullify the last mouse point first
                    //
                    this.lastMousePoint = null;
                }
            }
            catch (Exception ex)
            {
                HandleException(ex);
            }
        }

        /// <summary>
        /// Drag anchor in the coordinates of the control under the pointer; null when no drag is in
        /// progress.
        /// </summary>
        private Point? lastMousePoint = null;

        /// <summary>
        /// The work starts on Shown rather than in the constructor, so the window is on screen
        /// before the first stage begins.
        /// </summary>
        private void SplashForm_Shown(object sender, EventArgs e)
        {
            Start();
        }

        /// <summary>
        /// Fires every 500 ms, as set in InitializeComponent, and inverts the current stage
        /// button's Checked state so the running stage blinks. On failure the timer is disabled
        /// before HandleException, so the error dialog is not raised again on the following ticks.
        /// </summary>
        private void statusTimer_Tick(object sender, EventArgs e)
        {
            try
            {
                if (this.CurrentRadioButton != null)
                {
                    bool checkedState = !this.CurrentRadioButton.Checked;
                    this.CurrentRadioButton.Checked = checkedState;
                }
            }
            catch (Exception exc)
            {
                this.statusTimer.Enabled = false;
                this.HandleException(exc);
            }
        }

        #region Designer-generated fields
        /// <summary>
        /// Report toolkit used for every data read and handed on to the main form; the worker
        /// thread wraps its reads in WaitMutex and ReleaseMutex.
        /// </summary>
        private readonly TraToolkit traTool;
        /// <summary>
        /// Optionally assigned to be the identifier of the image id to load when the 
        /// mapper initializes
        /// </summary>
        private readonly string mapImageIdToLoad;
        /// <summary>
        /// The incoming mapper library options
        /// </summary>
        private readonly BranevikSettingsProvider settings;
        //
        // Required designer variable.
        // 
        private System.Windows.Forms.RadioButton initializingRadioButton;
        private System.Windows.Forms.RadioButton ddeRadioButton;
        private System.Windows.Forms.RadioButton authorizeRadioButton;
        private System.Windows.Forms.RadioButton licenseRadioButton;
        private System.ComponentModel.IContainer components;
        /// <summary>
        /// Authorization web service proxy; its URL and completion handler are set in
        /// InitializeComponent, and its proxy in the public constructor.
        /// </summary>
        private WebService.Service authorizeWebService;
        private System.ComponentModel.BackgroundWorker licenseBackgroundWorker;
        private RadioButton launchingRadioButton;
        private System.ComponentModel.BackgroundWorker ddeBackgroundWorker;
        private Label descriptionLabel;
        /// <summary>
        /// Created inside the components container and enabled from construction, so it ticks
        /// before any stage has begun.
        /// </summary>
        private Timer statusTimer;
        private Panel midPanel;
        #endregion
    }
}
