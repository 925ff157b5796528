using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net;
using System.Runtime.InteropServices;
using System.Security.Permissions;
using System.Threading;
using System.Windows.Forms;
using System.Xml;
using System.Drawing.Imaging;

using Service.Mapping.Lib.Interop;
using Service.Mapping.Lib.Serialization;
using Service.Mapping.Lib.UsgsElevationService;
using Service.Mapping.Lib.Util;

namespace Service.Mapping.Lib
{
    /// <summary>
    /// Bing map control to display bing maps application
    /// </summary>
    [DefaultEvent("OnReady")]
    [ComVisible(true)]
    public class BingMapControl : UserControl
    {
        /// <summary>
        /// Set as the browser's ObjectForScripting in Initialize, so the page script calls these
        /// public methods through window.external. The class must stay public and COM-visible for
        /// that to work.
        /// </summary>
        [ComVisible(true)]
        public class JavascriptCallbackObject
        {
            /// <summary>
            /// The owning control, whose private members these callbacks read and whose events they
            /// raise.
            /// </summary>
            private readonly BingMapControl mapControl;

            /// <summary>
            /// Creates a new instance.
            /// </summary>
            /// <param name="mapControl">The control instance.</param>
            public JavascriptCallbackObject(BingMapControl mapControl)
            {
                this.mapControl = mapControl;
            }

            /// <summary>
            /// Called when silverlight is ready to be used.
            /// </summary>
            public void SilverlightReadyCallback()
            {
                // IsReadyTimedOut is only ever set to true. A ready call that arrives after the
                // 60-second timeout is therefore ignored, and the control never becomes ready.
                bool hasTimedOut = mapControl.IsReadyTimedOut;
                if (!hasTimedOut)
                {
                    // The timer is stopped first so its Tick cannot report a timeout after the
                    // page has signalled ready.
                    mapControl.mapLoadTimer.Stop();
                    // The token goes through the error-checked call. If the page reports an error,
                    // this throws, IsReadyInitialized stays false and OnReady is not raised.
                    mapControl.SetSecurityToken(mapControl.securityToken);
                    // Set before OnReady is raised so handlers can call the exported functions,
                    // each of which checks this flag.
                    mapControl.IsReadyInitialized = true;

                    if (mapControl.OnReady != null)
                    {
                        // The sender here is the callback object, while the timeout and
                        // load-failure paths pass the control itself.
                        mapControl.OnReady(this, new OnReadyEventArgs());
                    }
                }
            }

            /// <summary>
            /// Called when the map image changes.
            /// </summary>
            public void MapImageChangedCallback()
            {
                if (mapControl.MapImageChanged != null)
                {
                    // As with OnReady from this class, the sender is the callback object rather
                    // than the control.
                    mapControl.MapImageChanged(this, new EventArgs());
                }
            }

            /// <summary>
            /// Gets elevations for the supplied locations.
            /// </summary>
            /// <param name="serializedLocationListXml">A serialized SerializableLocationList containing locations for which to get elevations.</param>
            /// <returns>A serialized SerializableLocationList containing the same locations plus elevation data.</returns>
            public string GetAltitudesCallback(string serializedLocationListXml)
            {
                // Deserialization runs before the try block. Malformed input therefore propagates
                // to the calling script, and neither user-input event is raised.
                SerializableLocationList locationList = GenericXmlSerializableBase<SerializableLocationList>.DeserializeFromXml(serializedLocationListXml);
                IList<SerializableLocation> locations = locationList.Locations;

                try
                {
                    // Input is disabled before the lookup starts, and the finally block re-enables
                    // it on every path, including failure.
                    mapControl.FireOnUserInputDisabled();

                    // Get the elevation for each location.
                    MethodInvoker getAltitudesInvoker = () =>
                    {
                        try
                        {
                            // Each iteration writes only to its own index in the list.
                            ParallelHelper<int>.ForEach(Enumerable.Range(0, locations.Count), (index) =>
                            {
                                SerializableLocation location = locations[index];

                                double locationLongitude = location.Longitude;
                                double locationLatitude = location.Latitude;

                                // The coordinates are sent as text in the service's invariant
                                // number format, whatever the current culture.
                                string longitude = locationLongitude.ToString(CultureInfo.InvariantCulture);
                                string latitude = locationLatitude.ToString(CultureInfo.InvariantCulture);

                                // ReSharper disable SuggestUseVarKeywordEvident
                                XmlNode altitudeNode = mapControl.elevationService.getElevation(longitude, latitude, "METERS", null, "true");
                                // ReSharper restore SuggestUseVarKeywordEvident

                                string getAltidudeXml = altitudeNode.InnerXml;

                                // The service returns the elevation as the node's inner text. Text
                                // that does not parse throws, and the error reaches the user
                                // through the catch below.
                                double getAltitude = double.Parse(getAltidudeXml, CultureInfo.InvariantCulture);

                                /* It is not unusual for the elevation service to return some ridiculous negative
                                 * value.  This is most likely problem with the service itself, but to prevent our
                                 * application from considering that a valid value, clamp the value to non-negative. */
                                if (getAltitude < -1000)
                                {
                                    // Only readings below -1000 are replaced: -1500 becomes 0,
                                    // while -50 is kept as it is.
                                    getAltitude = 0;
                                }

                                location.Altitude = getAltitude;
                                // SerializableLocation is a struct, so the copy is written back into the list.
                                locations[index] = location;
                            });
                        }
                        catch (ParallelException exception)
                        {
                            // Only the first inner exception is surfaced. Its message is what the
                            // user sees, and any others are dropped.
                            Exception realException = exception.InnerExceptions[0];
                            throw realException;
                        }
                    };

                    // Invoke the closure and wait for it to complete.
                    IAsyncResult asyncResult = getAltitudesInvoker.BeginInvoke(null, null);
                    // The lookup runs on a thread-pool thread while this thread polls every 100
                    // ms. DoEvents keeps the window painting and processing messages meanwhile, so
                    // other event handlers and page callbacks can run before this method returns.
                    while (!asyncResult.IsCompleted)
                    {
                        Thread.Sleep(100);
                        Application.DoEvents();
                    }
                    // EndInvoke rethrows any exception from the delegate so it reaches the catch
                    // below.
                    getAltitudesInvoker.EndInvoke(asyncResult);
                }
                catch (Exception exception)
                {
                    // The doubled {0} puts a blank line between the heading and the exception
                    // message.
                    string errorMessage = string.Format("An error occurred while obtaining elevation data:{0}{0}{1}", Environment.NewLine, exception.Message);
                    DisplayErrorMessageCallback(errorMessage);
                }
                finally
                {
                    mapControl.FireOnUserInputEnabled();
                }

                // The list is returned on every path. Locations whose lookup did not complete keep
                // the Altitude they arrived with.
                string updatedXml = locationList.SerializeToXml();
                return updatedXml;
            }

            /// <summary>
            /// Displays an error message.
            /// </summary>
            /// <param name="message">The message to be displayed.</param>
            public void DisplayErrorMessageCallback(string message)
            {
                DisplayMessageHelper(message, "Error", MessageBoxIcon.Error);
            }

            /// <summary>
            /// Displays a notice message.
            /// </summary>
            /// <param name="message">The message to be displayed.</param>
            public void DisplayNoticeMessageCallback(string message)
            {
                DisplayMessageHelper(message, "Notice", MessageBoxIcon.Asterisk);
            }

            /// <summary>
            /// Displays a basic Windows message using the indicated message text and icon.
            /// </summary>
            /// <param name="message">The message to be displayed.</param>
            /// <param name="caption">The caption on the message box.</param>
            /// <param name="icon">The image on the message box.</param>
            private void DisplayMessageHelper(string message, string caption, MessageBoxIcon icon)
            {
                // ParentForm is null when the control is not on a form, and the message box is
                // then shown without an owner.
                Form parentForm = mapControl.ParentForm;
                // ReSharper disable AssignNullToNotNullAttribute
                MessageBox.Show(parentForm, message, caption, MessageBoxButtons.OK, icon);
                // ReSharper restore AssignNullToNotNullAttribute
            }

            /// <summary>
            /// Fires the OnUndoDataAvailable event.
            /// </summary>
            public void FireOnUndoDataAvailable()
            {
                if (mapControl.OnUndoDataAvailable != null)
                {
                    // These event helpers pass the control itself as sender.
                    mapControl.OnUndoDataAvailable(mapControl, new EventArgs());
                }
            }

            /// <summary>
            /// Fires the ZoomChanged event.
            /// </summary>
            /// <param name="zoom">The new zoom value.</param>
            public void FireZoomChanged(double zoom)
            {
                if (mapControl.ZoomChanged != null)
                {
                    // The zoom value comes straight from the page script.
                    mapControl.ZoomChanged(mapControl, new ZoomChangedEventArgs(zoom));
                }
            }

            /// <summary>
            /// Fires the OnLoadingError event.
            /// </summary>
            /// <param name="errorMessage">The error message associated with the event.</param>
            public void FireOnLoadingError(string errorMessage)
            {
                if (mapControl.OnLoadingError != null)
                {
                    mapControl.OnLoadingError(mapControl, new OnLoadingErrorEventArgs(errorMessage));
                }
            }
        }

        #region Events

        /// <summary>
        /// Occurs when the Bing Silverlight control is ready for use following a call to Initialize.
        /// </summary>
        [Description("Occurs when the Bing Silverlight control is ready for use following a call to Initialize.")]
        public event EventHandler<OnReadyEventArgs> OnReady;

        /// <summary>
        /// Occurs when an asynchronous operation completed and the user is now allowed to interact with the map.
        /// </summary>
        [Description("Occurs when an asynchronous operation completed and the user is now allowed to interact with the map.")]
        public event EventHandler OnUserInputEnabled;

        /// <summary>
        /// Occurs when an asynchronous operation begins, during which the user should not be able to interact with the map.
        /// </summary>
        [Description("Occurs when an asynchronous operation begins, during which the user should not be able to interact with the map.")]
        public event EventHandler OnUserInputDisabled;

        /// <summary>
        /// Occurs when the map has undo information, meaning that calling the Undo() function will undo the last operation.
        /// </summary>
        [Description("Occurs when the map has undo information, meaning that calling the Undo() function will undo the last operation.")]
        public event EventHandler OnUndoDataAvailable;

        /// <summary>
        /// Occurs when the map's target zoom level is changed.
        /// </summary>
        [Description("Occurs when the map's target zoom level is changed.")]
        public event EventHandler<ZoomChangedEventArgs> ZoomChanged;

        /// <summary>
        /// Occurs when an error occurs while loading the map.
        /// </summary>
        [Description("Occurs when an error occurs while loading the map.")]
        public event EventHandler<OnLoadingErrorEventArgs> OnLoadingError;

        /// <summary>
        /// Occurs when the MapSize property changes.
        /// </summary>
        [Description("Occurs when the MapSize property changes.")]
        public event EventHandler MapSizeChanged;

        /// <summary>
        /// Occurs when the map is animated by panning, zooming or rotating or when a label is modified.
        /// </summary>
        [Description("Occurs when the map is animated by panning, zooming or rotating or when a label is modified.")]
        public event EventHandler MapImageChanged;

        #endregion

        private IContainer components;
        private WebBrowser browser;
        private Elevation_Service elevationService;
        /// <summary>
        /// Started in Initialize with a 60000 ms interval and stopped when the page reports ready.
        /// </summary>
        private System.Windows.Forms.Timer mapLoadTimer;
        /// <summary>
        /// Kept from Initialize until the ready callback sends it to the page, which cannot take it
        /// before its script has loaded.
        /// </summary>
        private string securityToken;
        private Panel hScrollBarPanel;
        private HScrollBar hScrollBar;
        private Panel vScrollBarPanel;
        private VScrollBar vScrollBar;
        private Panel containerPanel;

        #region Convenience Properties

        /// <summary>
        /// Gets a value indicating whether the Bing Silverlight control is ready for use following a call to Initialize.
        /// </summary>
        public bool IsReadyInitialized
        {
            // Set only by the page's ready callback. Every exported function throws until it is
            // true.
            get;
            private set;
        }

        /// <summary>
        /// Gets a value indicating whether the application timed out while waiting for the map to load.
        /// </summary>
        public bool IsReadyTimedOut
        {
            // Set only by the load timer. Once true, the page's ready callback is ignored.
            get;
            private set;
        }

        /// <summary>
        /// Gets or sets a value indicating whether the container automatically enables scrolling when child controls
        /// are positioned outside the current visible area of the control.  This property is not applicable to this control.
        /// </summary>
        [Description("This property is disabled for this control.")]
        public override bool AutoScroll
        {
            // Disable AutoScroll.
            get
            {
                // Always false, and the setter ignores the value. Scrolling is done by the
                // control's own scroll bars moving the browser inside containerPanel.
                return false;
            }

            set
            {
            }
        }

        /// <summary>
        /// Gets or sets the size of the map image.
        /// </summary>
        [Description("The size of the map image.")]
        public Size MapSize
        {
            get
            {
                Size size = browser.Size;
                return (size);
            }

            set
            {
                Size currentSize = browser.Size;
                Size newSize = value;

                // MapSizeChanged is raised only on an actual change.
                if (currentSize != newSize)
                {
                    // Giving the minimum and maximum the same size pins the browser so layout
                    // cannot stretch it. The designer starts it at 416 by 530.
                    browser.Size = value;
                    browser.MaximumSize = value;
                    browser.MinimumSize = value;

                    if (MapSizeChanged != null)
                    {
                        MapSizeChanged(this, new EventArgs());
                    }
                }
            }
        }

        /// <summary>
        /// Gets or sets the scroll position of the map image.
        /// </summary>
        public Point ScrollPosition
        {
            get
            {
                // This is the browser's location inside containerPanel. It is zero or negative on
                // each axis while scrolled.
                Point position = browser.Location;
                return (position);
            }

            set
            {
                // No clamping is done here; the scroll bar handlers keep the offset in range.
                browser.Location = value;
            }
        }

        #endregion

        #region Javascript Wrapper Functions

        /// <summary>
        /// Throws an exception if the mapping control is not ready.
        /// </summary>
        private void ThrowExceptionIfNotReady()
        {
            // Every exported function starts with this check, so nothing reaches the page script
            // before the ready callback.
            if (!IsReadyInitialized)
            {
                string errorMessage = string.Format("This action can not be performed until after the mapping control{0}is loaded.", Environment.NewLine);
                throw new MapControlException(errorMessage);
            }
        }

        /// <summary>
        /// Throws an exception if there is an error in Silverlight.
        /// </summary>
        private void ThrowExceptionIfHasLastError()
        {
            // Uses the unchecked call, so asking for the error does not trigger another check.
            bool hasLastError = HasLastError();
            if (hasLastError)
            {
                string lastError = GetLastError();
                string errorMessage = string.Format("A map control exception has occurred{0}{0}{1}", Environment.NewLine, lastError);
                throw new MapControlException(errorMessage);
            }
        }

        /// <summary>
        /// Calls an exported javascript function with the given parameters.
        /// No checking is performed for available errors.
        /// </summary>
        /// <param name="functionName">The name of the javascript function to call.</param>
        /// <param name="args">The arguments to be passed to the javascript function.</param>
        /// <returns>An object containing the return value of the javascript function.</returns>
        private object CallJavascriptFunctionWithoutErrorChecking(string functionName, params object[] args)
        {
            HtmlDocument document = browser.Document;
            // An empty argument array calls the overload without arguments.
            object returnValue = (args != null && args.Length > 0) ? document.InvokeScript(functionName, args) : document.InvokeScript(functionName);

            return (returnValue);
        }

        /// <summary>
        /// Calls an exported javascript function with the given parameters.
        /// After the javascript function completes checks for errors and throws an exception if one is available.
        /// </summary>
        /// <param name="functionName">The name of the javascript function to call.</param>
        /// <param name="args">The arguments to be passed to the javascript function.</param>
        /// <returns>An object containing the return value of the javascript function.</returns>
        private object CallJavascriptFunction(string functionName, params object[] args)
        {
            // Each checked call costs a second script round trip to ask for the last error.
            object returnValue = CallJavascriptFunctionWithoutErrorChecking(functionName, args);

            // Throw an exception if an error is available.
            ThrowExceptionIfHasLastError();

            return (returnValue);
        }

        /// <summary>
        /// Gets a value indicating whether an error is available from bing.
        /// </summary>
        /// <returns>A value indicating whether an error is available from bing.</returns>
        private bool HasLastError()
        {
            // ReSharper disable RedundantCast
            object hasLastError = CallJavascriptFunctionWithoutErrorChecking("hasLastError");
            // ReSharper restore RedundantCast
            string strHasLastError = hasLastError.ToString();
            // The script must return a boolean, whose text is parsed as "True" or "False".
            bool hasLastErrorAsBool = bool.Parse(strHasLastError);

            return (hasLastErrorAsBool);
        }

        /// <summary>
        /// Gets the last error as a string from the javascript control.
        /// </summary>
        /// <returns>The last error as a string.</returns>
        private string GetLastError()
        {
            // ReSharper disable RedundantCast
            object lastError = CallJavascriptFunctionWithoutErrorChecking("getLastError");
            // ReSharper restore RedundantCast
            string strLastError = lastError.ToString();

            return (strLastError);
        }

        /// <summary>
        /// Checks whether silverlight has responded to a javascript call.  This is used for detecting very bad errors,
        /// such as incorrect doctype, accessibility restrictions, or if the silverlight script cannot be accessed by the html parser.
        /// </summary>
        /// <returns>A value indicating whether silverlight has responded to a javascript call.</returns>
        private bool CheckAccessibility()
        {
            // ReSharper disable RedundantCast
            object returnValue = CallJavascriptFunctionWithoutErrorChecking("checkAccessibility");
            // ReSharper restore RedundantCast

            // Note: A return value of "undefined" means the script block has been placed after the control.
            // If this is the case the script needs to be moved to the head area of the html file or silverlight needs to be initialized by an onload.
            bool isAccessible = (returnValue != null);

            return (isAccessible);
        }

        /// <summary>
        /// Sets the silverlight security token.
        /// </summary>
        /// <param name="token">The silverlight security token.</param>
        private void SetSecurityToken(string token)
        {
            // An error reported by the page while setting the token surfaces as a
            // MapControlException in the ready callback.
            CallJavascriptFunction("setSecurityToken", token);
        }

        #endregion

        #region Exported Functions

        /// <summary>
        /// Creates an upper-right pushpin label at the top-right corner of the currently viewable map area.  The label is
        /// attached to a viewport instead of a geographical location, which means that it will not pan with the rest of the
        /// map.
        /// </summary>
        /// <param name="addressType">Indicates whether the address is a subject or a comparable.</param>
        /// <param name="addressIndex">An index used to associate the clicked address with the map index.</param>
        /// <param name="formId">An index used to associate the clicked address with the map index.</param>
        /// <param name="title">The title to be shown for the grid label.</param>
        /// <param name="line1">The first line of information for the grid label.</param>
        /// <param name="line2">The second line of information for the grid label.</param>
        /// <param name="price">The price of the listing.</param>
        /// <param name="assessorsParcelNumber">The assessors parcel number.</param>
        /// <param name="thumbnailImage">An image that likely corresponds to the address of the pushpin label.</param>
        public void CreateUpperRightLabel(AddressType addressType, int addressIndex, string formId, string title, string line1, string line2, string price, string assessorsParcelNumber, Image thumbnailImage)
        {
            // browser.Location is zero or negative when scrolled, so negating it gives the
            // top-left of the visible area in map pixels.
            Point position = browser.Location;
            int offsetX = position.X;
            int offsetY = position.Y;

            // Set the coordinates to the upper-left corner of the currently viewable map area.
            int viewportX = -offsetX;
            int viewportY = -offsetY;

            // Set the x-coordinate to the upper-right corner of the currently viewable map area.
            int viewportWidth = (this.containerPanel.Width > this.MapSize.Width) ? this.MapSize.Width : this.containerPanel.Width;
            viewportX += viewportWidth;

            // For example, location (-100, -40), container width 495 and map width 416 give x =
            // 100 + 416 - 5 = 511 and y = 40 + 3 = 43.
            viewportX -= 5;
            viewportY += 3;

            Point viewportPoint = new Point(viewportX, viewportY);
            CreateViewportPositionedLabel(addressType, addressIndex, formId, viewportPoint, title, line1, line2, price, assessorsParcelNumber, thumbnailImage);
        }

        /// <summary>
        /// Creates a pushpin label in the map at the indicated viewport position.  The label is attached to a viewport instead
        /// of a geographical location, which means that it will not pan with the rest of the map.
        /// </summary>
        /// <param name="addressType">Indicates whether the address is a subject or a comparable.</param>
        /// <param name="addressIndex">An index used to associate the clicked address with the map index.</param>
        /// <param name="formId">An index used to associate the clicked address with the map index.</param>
        /// <param name="viewportPoint">The top-left position of the label, relative to the currently visible portion of the map.</param>
        /// <param name="title">The title to be shown for the grid label.</param>
        /// <param name="line1">The first line of information for the grid label.</param>
        /// <param name="line2">The second line of information for the grid label.</param>
        /// <param name="price">The price of the listing.</param>
        /// <param name="assessorsParcelNumber">The assessors parcel number.</param>
        /// <param name="thumbnailImage">An image that likely corresponds to the address of the pushpin label.</param>
        public void CreateViewportPositionedLabel(AddressType addressType, int addressIndex, string formId, Point viewportPoint, string title, string line1, string line2, string price, string assessorsParcelNumber, Image thumbnailImage)
        {
            // Checked before the thumbnail is encoded, so no image work is done for an unready
            // control.
            ThrowExceptionIfNotReady();
            int iAddressType = (int)addressType;
            int viewportX = viewportPoint.X;
            int viewportY = viewportPoint.Y;

            // A null image yields empty text, which is passed to the script as the thumbnail.
            string thumbnailImageBase64 = CreateThumbnailImageBase64(thumbnailImage) ?? string.Empty;

            // Make the silverlight call.
            CallJavascriptFunction("createViewportPositionedLabel", iAddressType, addressIndex, formId, viewportX, viewportY, title, line1, line2, price, assessorsParcelNumber, thumbnailImageBase64);
        }

        /// <summary>
        /// Creates a pushpin label in the map at the indicated geographical position.
        /// </summary>
        /// <param name="addressType">Indicates whether the address is a subject or a comparable.</param>
        /// <param name="addressIndex">An index used to associate the clicked address with the map index.</param>
        /// <param name="formId">An index used to associate the clicked address with the map index.</param>
        /// <param name="longitude">The longitude at which the pushpin should be placed.</param>
        /// <param name="latitude">The latitude at which the pushpin should be placed.</param>
        /// <param name="title">The title to be shown for the grid label.</param>
        /// <param name="line1">The first line of information for the grid label.</param>
        /// <param name="line2">The second line of information for the grid label.</param>
        /// <param name="price">The price of the listing.</param>
        /// <param name="assessorsParcelNumber">The assessors parcel number.</param>
        /// <param name="thumbnailImage">An image that likely corresponds to the address of the pushpin label.</param>
        public void CreateLabel(AddressType addressType, int addressIndex, string formId, double longitude, double latitude, string title, string line1, string line2, string price, string assessorsParcelNumber, Image thumbnailImage)
        {
            ThrowExceptionIfNotReady();
            int iAddressType = (int)addressType;
            string thumbnailImageBase64 = CreateThumbnailImageBase64(thumbnailImage) ?? string.Empty;

            // Make the silverlight call.
            CallJavascriptFunction("createLabel", iAddressType, addressIndex, formId, longitude, latitude, title, line1, line2, price, assessorsParcelNumber, thumbnailImageBase64);
        }

        /// <summary>
        /// Creates a base-64 encoded string for the given image.
        /// </summary>
        /// <param name="thumbnailImage">The image to be encoded.</param>
        /// <returns>The base-64 encoded string, or null if no image was provided.</returns>
        private string CreateThumbnailImageBase64(Image thumbnailImage)
        {
            // The image is scaled to fit within 300 by 300, keeping its aspect ratio. Smaller
            // images are enlarged, so 100 by 50 becomes 300 by 150.
            if (thumbnailImage != null)
            {
                int maxWidth = 300;
                int maxHeight = 300;

                double width = thumbnailImage.Width;
                double height = thumbnailImage.Height;

                // Determine the scale of the thumbnail image.
                if (width > height)
                {
                    double heightScale = height / width;
                    double maxScaledHeight = heightScale * maxWidth;
                    // For example, 800 by 600 gives a height of floor(0.75 * 300) = 225, so the
                    // thumbnail is 300 by 225.
                    maxHeight = (int)Math.Floor(maxScaledHeight);
                }
                else if (height > width)
                {
                    double widthScale = width / height;
                    double maxScaledWidth = widthScale * maxHeight;
                    // For example, 600 by 800 gives 225 by 300. A square image matches neither
                    // branch and stays 300 by 300.
                    maxWidth = (int)Math.Floor(maxScaledWidth);
                }

                // Create a resized version of the thumbnail.
                using (Bitmap resizedThumbnail = new Bitmap(maxWidth, maxHeight))
                {
                    using (Graphics graphics = Graphics.FromImage(resizedThumbnail))
                    {
                        // Drawing the source into the target size in one call performs the resize.
                        graphics.DrawImage(thumbnailImage, 0, 0, maxWidth, maxHeight);
                    }

                    using (MemoryStream stream = new MemoryStream())
                    {
                        // The thumbnail is always re-encoded as JPEG, whatever the source format.
                        ImageFormat imageFormat = ImageFormat.Jpeg;
                        resizedThumbnail.Save(stream, imageFormat);

                        byte[] imageBytes = stream.GetBuffer();
                        string thumbnailImageBase64 = Convert.ToBase64String(imageBytes);

                        return (thumbnailImageBase64);
                    }
                }
            }

            return (null);
        }

        /// <summary>
        /// Removes all grid labels from the map.
        /// </summary>
        public void ClearAllLabels()
        {
            ThrowExceptionIfNotReady();

            // Make the silverlight call.
            CallJavascriptFunction("clearAllLabels");
        }

        /// <summary>
        /// Sets the border color of the labels of the indicated type.
        /// </summary>
        /// <param name="addressType">The address type for which to set the label border color.</param>
        /// <param name="color">The border color to be set.</param>
        public void SetLabelBorderColor(AddressType addressType, Color color)
        {
            ThrowExceptionIfNotReady();
            int iAddressType = (int)addressType;
            // Colors travel as a signed ARGB integer that includes alpha. The getters rebuild them
            // with Color.FromArgb, so a set color reads back with the same alpha.
            int argb = color.ToArgb();

            // Make the silverlight call.
            CallJavascriptFunction("setLabelBorderColor", iAddressType, argb);
        }

        /// <summary>
        /// Gets the border color of the labels of the indicated type.
        /// </summary>
        /// <param name="addressType">The address type for which to get the label border color.</param>
        /// <returns>The border color of the labels of the indicated type.</returns>
        public Color GetLabelBorderColor(AddressType addressType)
        {
            ThrowExceptionIfNotReady();
            int iAddressType = (int)addressType;

            // Make the silverlight call.
            object returnValue = CallJavascriptFunction("getLabelBorderColor", iAddressType);
            string returnValueAsString = returnValue.ToString();
            int returnValueAsInt = int.Parse(returnValueAsString);
            // The script returns the ARGB integer as text, and a reply that is not an integer
            // throws FormatException.
            Color color = Color.FromArgb(returnValueAsInt);

            return (color);
        }

        /// <summary>
        /// Sets the text color of the labels of the indicated type.
        /// </summary>
        /// <param name="addressType">The address type for which to set the label text color.</param>
        /// <param name="color">The text color to be set.</param>
        public void SetLabelTextColor(AddressType addressType, Color color)
        {
            ThrowExceptionIfNotReady();
            int iAddressType = (int)addressType;
            int argb = color.ToArgb();

            // Make the silverlight call.
            CallJavascriptFunction("setLabelTextColor", iAddressType, argb);
        }

        /// <summary>
        /// Gets the text color of the labels of the indicated type.
        /// </summary>
        /// <param name="addressType">The address type for which to get the label text color.</param>
        /// <returns>The text color of the labels of the indicated type.</returns>
        public Color GetLabelTextColor(AddressType addressType)
        {
            ThrowExceptionIfNotReady();
            int iAddressType = (int)addressType;

            // Make the silverlight call.
            object returnValue = CallJavascriptFunction("getLabelTextColor", iAddressType);
            string returnValueAsString = returnValue.ToString();
            int returnValueAsInt = int.Parse(returnValueAsString);
            Color color = Color.FromArgb(returnValueAsInt);

            return (color);
        }

        /// <summary>
        /// Sets the background color of the labels of the indicated type.
        /// </summary>
        /// <param name="addressType">The address type for which to set the label background color.</param>
        /// <param name="color">The background color to be set.</param>
        public void SetLabelBackColor(AddressType addressType, Color color)
        {
            ThrowExceptionIfNotReady();
            int iAddressType = (int)addressType;
            int argb = color.ToArgb();

            // Make the silverlight call.
            CallJavascriptFunction("setLabelBackColor", iAddressType, argb);
        }

        /// <summary>
        /// Gets the background color of the labels of the indicated type.
        /// </summary>
        /// <param name="addressType">The address type for which to get the label back color.</param>
        /// <returns>The background color of the labels of the indicated type.</returns>
        public Color GetLabelBackColor(AddressType addressType)
        {
            ThrowExceptionIfNotReady();
            int iAddressType = (int)addressType;

            // Make the silverlight call.
            object returnValue = CallJavascriptFunction("getLabelBackColor", iAddressType);
            string returnValueAsString = returnValue.ToString();
            int returnValueAsInt = int.Parse(returnValueAsString);
            Color returnValueAsColor = Color.FromArgb(returnValueAsInt);

            return (returnValueAsColor);
        }

        /// <summary>
        /// Sets a value indicating whether the map uses arrow labels to indicate the location of subjects and comparables.  This property is applicable
        /// only when the map mode is set to SnapshotMapMode or DirectionalMapMode.
        /// </summary>
        /// <param name="usingArrowLabels">Indicates whether the map uses arrow labels to indicate the location of subjects and comparables.</param>
        public void SetUsingArrowLabels(bool usingArrowLabels)
        {
            ThrowExceptionIfNotReady();

            // Make the silverlight call.
            CallJavascriptFunction("setUsingArrowLabels", usingArrowLabels);
        }

        /// <summary>
        /// Gets a value indicating whether the map uses arrow labels to indicate the location of subjects and comparables.  This property is applicable
        /// only when the map mode is set to SnapshotMapMode or DirectionalMapMode.
        /// </summary>
        /// <returns>Indicates whether the map uses arrow labels to indicate the location of subjects and comparables.</returns>
        public bool GetUsingArrowLabels()
        {
            ThrowExceptionIfNotReady();

            // Make the silverlight call.
            object returnValue = CallJavascriptFunction("getUsingArrowLabels");
            string returnValueAsString = returnValue.ToString();
            bool returnValueAsBool = bool.Parse(returnValueAsString);

            return (returnValueAsBool);
        }

        /// <summary>
        /// Sets the scale of the label popups.  For regular pushpins this method will have no visits effect.  For label popup the scale will always be at
        /// least 95%, even if smaller value will be specified.  The scale is calculated in such a way that the top of the popup will look same as the top
        /// of the plain pushpin, i.e. popup looks to have appropriate length and the hot spot of popup stays uniquely identified.
        /// </summary>
        /// <param name="scale">A value specifying the proportion of increase in pushpin size.  Value of 0.0 corresponds to the initial size, value 1.0
        /// means twice as big as initial size.</param>
        public void SetLabelScale(double scale)
        {
            ThrowExceptionIfNotReady();

            // Make the silverlight call.
            CallJavascriptFunction("setLabelScale", scale);
        }

        /// <summary>
        /// Gets the scale of the label popups.  For regular pushpins this method will always return 0.  For label popup the scale will always be at
        /// least 0.95 representing 95%.  The scale is calculated in such a way that the top of the popup will look same as the top
        /// of the plain pushpin, i.e. popup looks to have appropriate length and the hot spot of popup stays uniquely identified.
        /// </summary>
        /// <returns>A value specifying the proportion of increase in pushpin size.  Value of 0.0 corresponds to the initial size, value 1.0
        /// means twice as big as initial size.</returns>
        public double GetLabelScale()
        {
            ThrowExceptionIfNotReady();

            // Make the silverlight call.
            object returnValue = CallJavascriptFunction("getLabelScale");
            string returnValueAsString = returnValue.ToString();
            double returnValueAsDouble = double.Parse(returnValueAsString);

            return (returnValueAsDouble);
        }

        /// <summary>
        /// Hides or shows the thumbnail in the labels.
        /// </summary>
        /// <param name="showThumbnail">Indicates whether the thumbnail image should be shown.</param>
        public void SetShowThumbnail(bool showThumbnail)
        {
            ThrowExceptionIfNotReady();

            // Make the silverlight call.
            CallJavascriptFunction("setShowThumbnail", showThumbnail);
        }

        /// <summary>
        /// Gets whether the thumbnail is shown in the labels.
        /// </summary>
        /// <returns>Indicates whether the thumbnail image should be shown.</returns>
        public bool GetShowThumbnail()
        {
            ThrowExceptionIfNotReady();

            // Make the silverlight call.
            object returnValue = CallJavascriptFunction("getShowThumbnail");
            string returnValueAsString = returnValue.ToString();
            bool returnValueAsBool = bool.Parse(returnValueAsString);

            return (returnValueAsBool);
        }

        /// <summary>
        /// Hides or shows the price in the labels.
        /// </summary>
        /// <param name="showPrice">Indicates whether the price must be shown.</param>
        public void SetShowPrice(bool showPrice)
        {
            ThrowExceptionIfNotReady();

            // Make the silverlight call.
            CallJavascriptFunction("setShowPrice", showPrice);
        }

        /// <summary>
        /// Gets whether the price is shown in the labels.
        /// </summary>
        /// <returns>Indicates whether the price is shown.</returns>
        public bool GetShowPrice()
        {
            ThrowExceptionIfNotReady();

            // Make the silverlight call.
            object returnValue = CallJavascriptFunction("getShowPrice");
            string returnValueAsString = returnValue.ToString();
            bool returnValueAsBool = bool.Parse(returnValueAsString);

            return (returnValueAsBool);
        }

        /// <summary>
        /// Hides or shows the proximity in the labels.
        /// </summary>
        /// <param name="showProximity">Indicates whether the proximity must be shown.</param>
        public void SetShowProximity(bool showProximity)
        {
            ThrowExceptionIfNotReady();

            // Make the silverlight call.
            CallJavascriptFunction("setShowProximity", showProximity);
        }

        /// <summary>
        /// Gets whether the proximity is shown in the labels.
        /// </summary>
        /// <returns>Indicates whether the proximity is shown.</returns>
        public bool GetShowProximity()
        {
            ThrowExceptionIfNotReady();

            // Make the silverlight call.
            object returnValue = CallJavascriptFunction("getShowProximity");
            string returnValueAsString = returnValue.ToString();
            bool returnValueAsBool = bool.Parse(returnValueAsString);

            return (returnValueAsBool);
        }

        /// <summary>
        /// Hides or shows the assessors parcel number in the labels.
        /// </summary>
        /// <param name="showAssessorsParcelNumber">Indicates whether the assessors parcel number must be shown.</param>
        public void SetShowAssessorsParcelNumber(bool showAssessorsParcelNumber)
        {
            ThrowExceptionIfNotReady();

            // Make the silverlight call.
            CallJavascriptFunction("setShowAssessorsParcelNumber", showAssessorsParcelNumber);
        }

        /// <summary>
        /// Gets whether the assessors parcel number is shown in the labels.
        /// </summary>
        /// <returns>Indicates whether the assessors parcel number is shown.</returns>
        public bool GetShowAssessorsParcelNumber()
        {
            ThrowExceptionIfNotReady();

            // Make the silverlight call.
            object returnValue = CallJavascriptFunction("getShowAssessorsParcelNumber");
            string returnValueAsString = returnValue.ToString();
            bool returnValueAsBool = bool.Parse(returnValueAsString);

            return (returnValueAsBool);
        }

        /// <summary>
        /// Sets a value indicating whether the proximity should be shown as miles or kilometers.
        /// </summary>
        /// <param name="showProximityAsMiles">Indicates whether the proximity should be shown as miles (if false, kilometers).</param>
        public void SetShowProximityAsMiles(bool showProximityAsMiles)
        {
            ThrowExceptionIfNotReady();

            // Make the silverlight call.
            CallJavascriptFunction("setShowProximityAsMiles", showProximityAsMiles);
        }

        /// <summary>
        /// Gets a value indicating whether the proximity is shown as miles or kilometers.
        /// </summary>
        /// <returns>Indicates whether the proximity is shown as miles (if false, kilometers).</returns>
        public bool GetShowProximityAsMiles()
        {
            ThrowExceptionIfNotReady();

            // Make the silverlight call.
            object returnValue = CallJavascriptFunction("getShowProximityAsMiles");
            string returnValueAsString = returnValue.ToString();
            bool returnValueAsBool = bool.Parse(returnValueAsString);

            return (returnValueAsBool);
        }

        /// <summary>
        /// Increases the map's zoom level each time it is called.
        /// </summary>
        public void ZoomIn()
        {
            ThrowExceptionIfNotReady();

            // Make the silverlight call.
            CallJavascriptFunction("zoomIn");
        }

        /// <summary>
        /// Decreases the map's zoom level each time it is called.
        /// </summary>
        public void ZoomOut()
        {
            ThrowExceptionIfNotReady();

            // Make the silverlight call.
            CallJavascriptFunction("zoomOut");
        }

        /// <summary>
        /// Gets the current zoom level of the map.
        /// </summary>
        /// <returns>The current zoom level of the map.</returns>
        public double GetZoom()
        {
            ThrowExceptionIfNotReady();

            // Make the silverlight call.
            object returnValue = CallJavascriptFunction("getZoom");
            string returnValueAsString = returnValue.ToString();
            double returnValueAsDouble = double.Parse(returnValueAsString);

            return (returnValueAsDouble);
        }

        /// <summary>
        /// Sets the zoom level of the map.
        /// </summary>
        /// <param name="zoomLevel">The zoom level of the map.</param>
        public void SetZoom(double zoomLevel)
        {
            ThrowExceptionIfNotReady();

            // Make the silverlight call.
            CallJavascriptFunction("setZoom", zoomLevel);
        }

        /// <summary>
        /// Rotates the map's birds eye view to the left.
        /// </summary>
        public void BirdsEyeRotateLeft()
        {
            ThrowExceptionIfNotReady();

            // Make the silverlight call.
            CallJavascriptFunction("birdsEyeRotateLeft");
        }

        /// <summary>
        /// Rotates the map's birds eye view to the right.
        /// </summary>
        public void BirdsEyeRotateRight()
        {
            ThrowExceptionIfNotReady();

            // Make the silverlight call.
            CallJavascriptFunction("birdsEyeRotateRight");
        }

        /// <summary>
        /// Sets the map mode of the current map.
        /// </summary>
        /// <param name="mapMode">The map mode to set.</param>
        public void SetMapMode(SerializableMapMode mapMode)
        {
            ThrowExceptionIfNotReady();
            // The enum is sent by its numeric value, so its numbering must match what the page
            // script expects.
            int iMapMode = (int)mapMode;

            // Make the silverlight call.
            CallJavascriptFunction("setMapMode", iMapMode);
        }

        /// <summary>
        /// Gets the map mode of the current map.
        /// </summary>
        /// <returns>The map mode of the current map.</returns>
        public SerializableMapMode GetMapMode()
        {
            ThrowExceptionIfNotReady();

            // Make the silverlight call.
            object returnValue = CallJavascriptFunction("getMapMode");
            string returnValueAsString = returnValue.ToString();
            int returnValueAsInt = int.Parse(returnValueAsString);
            // Casting an unknown number gives an undefined SerializableMapMode value rather than
            // an exception.
            SerializableMapMode mapMode = (SerializableMapMode)returnValueAsInt;

            return (mapMode);
        }

        /// <summary>
        /// Gets all the labels in the map along with their positions.
        /// </summary>
        /// <returns>A list of all the labels in the map.</returns>
        public List<SerializableLabelManagerState> GetLocationData()
        {
            // SaveMap performs the readiness check, so this method throws the same way before the
            // control is ready.
            string savedMapAsString = SaveMap();
            SerializableMapState savedMap = GenericXmlSerializableBase<SerializableMapState>.DeserializeFromXml(savedMapAsString);
            List<SerializableLabelManagerState> locations = savedMap.Labels;

            // A saved map without labels yields an empty list, so callers never receive null.
            if (locations == null)
            {
                locations = new List<SerializableLabelManagerState>(1);
            }

            return (locations);
        }

        /// <summary>
        /// Gets the xml representation of the current map state.
        /// </summary>
        /// <returns>An xml representation of the current map state.</returns>
        public string SaveMap()
        {
            ThrowExceptionIfNotReady();

            // Make the silverlight call.
            object returnValue = CallJavascriptFunction("saveMap");
            string returnValueAsString = returnValue.ToString();

            return (returnValueAsString);
        }

        /// <summary>
        /// Performs a load operation on the map, but makes no changes to the zoom or map mode.  If the beginning or ending values in the xml are ordered differently from the
        /// Bing maps standard (sic) then the route is reversed to meet the Bing maps standard regardless of direction parameter.
        /// </summary>
        /// <param name="xml">XML version of the value to be loaded.</param>
        public void LoadMap(string xml)
        {
            ThrowExceptionIfNotReady();

            // Make the silverlight call.
            CallJavascriptFunction("loadMap", xml);
        }

        /// <summary>
        /// Performs the view best fit operation on all the coordinates currently held in the engine.
        /// Zoom level will be updated to ensure all points are visible in the control, and the map will be pan/centered if possible.
        /// </summary>
        public void ViewBestFit()
        {
            ThrowExceptionIfNotReady();

            // Make the silverlight call.
            CallJavascriptFunction("viewBestFit");
        }

        /// <summary>
        /// Changes the visibility of all embedded grid label popups, and causes all labels to adjust their background color accordingly.
        /// </summary>
        /// <param name="visible">A value indicating whether the labels should be visible.</param>
        public void SetLabelVisibility(bool visible)
        {
            ThrowExceptionIfNotReady();

            // Make the silverlight call.
            CallJavascriptFunction("setLabelVisibility", visible);
        }

        /// <summary>
        /// Reverts the map to the last saved state.
        /// </summary>
        public void Undo()
        {
            ThrowExceptionIfNotReady();

            // Make the silverlight call.
            CallJavascriptFunction("undo");
        }

        /// <summary>
        /// Gets a value indicating whether the label visibility has been set to true.
        /// </summary>
        /// <returns>A value indicating whether the label visibility has been set to true.</returns>
        public bool GetLabelVisibility()
        {
            ThrowExceptionIfNotReady();

            // Make the silverlight call.
            object returnValue = CallJavascriptFunction("getLabelVisibility");
            string returnValueAsString = returnValue.ToString();
            bool returnValueAsBool = bool.Parse(returnValueAsString);

            return (returnValueAsBool);
        }

        /// <summary>
        /// Gets the session id of the map, which serves as the credentials of the geocoding service.
        /// </summary>
        public string SessionId
        {
            get
            {
                ThrowExceptionIfNotReady();

                // Make the silverlight call.
                object returnValue = CallJavascriptFunction("getSessionId");
                string returnValueAsString = returnValue.ToString();

                return (returnValueAsString);
            }
        }

        /// <summary>
        /// Sets the active markup tool of the map.
        /// </summary>
        /// <param name="tool">The name of the markup tool, or an empty string for none.</param>
        public void SetMarkupTool(string tool)
        {
            ThrowExceptionIfNotReady();

            // Make the silverlight call.
            CallJavascriptFunction("setMarkupTool", tool);
        }

        /// <summary>
        /// Gets the active markup tool of the map.
        /// </summary>
        /// <returns>The name of the markup tool, or an empty string for none.</returns>
        public string GetMarkupTool()
        {
            ThrowExceptionIfNotReady();

            // Make the silverlight call.
            object returnValue = CallJavascriptFunction("getMarkupTool");
            string returnValueAsString = returnValue.ToString();

            return (returnValueAsString);
        }

        /// <summary>
        /// Sets a property of the markups drawn with the markup tools.
        /// </summary>
        /// <param name="name">The name of the markup property.</param>
        /// <param name="value">The value of the markup property as text.</param>
        public void SetMarkupProperty(string name, string value)
        {
            ThrowExceptionIfNotReady();

            // Make the silverlight call.
            CallJavascriptFunction("setMarkupProperty", name, value);
        }

        /// <summary>
        /// Gets a property of the markups drawn with the markup tools.
        /// </summary>
        /// <param name="name">The name of the markup property.</param>
        /// <returns>The value of the markup property as text, or an empty string when it is not set.</returns>
        public string GetMarkupProperty(string name)
        {
            ThrowExceptionIfNotReady();

            // Make the silverlight call.
            object returnValue = CallJavascriptFunction("getMarkupProperty", name);
            string returnValueAsString = returnValue.ToString();

            return (returnValueAsString);
        }

        /// <summary>
        /// Draws the internet browsers visual state to a bitmap.
        /// </summary>
        /// <returns>A bitmap image containing the visual state of the internet browser.</returns>
        public Image CreateImage()
        {
            ThrowExceptionIfNotReady();

            // The capture covers the whole browser, including parts scrolled out of view.
            int browserWidth = browser.Width;
            int browserHeight = browser.Height;
            Rectangle browserRect = new Rectangle(0, 0, browserWidth, browserHeight);

            Image image = null;

            try
            {
                image = new Bitmap(browserWidth, browserHeight);
                using (Graphics graphic = Graphics.FromImage(image))
                {
                    IntPtr graphicHdc = graphic.GetHdc();

                    // The device context is released on every path, before the Graphics is
                    // disposed.
                    try
                    {
                        object webBrowserActiveXInstance = browser.ActiveXInstance;
                        // GetIUnknownForObject adds a reference, which the finally block releases on
                        // every path.
                        IntPtr viewObjPtr = Marshal.GetIUnknownForObject(webBrowserActiveXInstance);
                        try
                        {
                            int ret = Ole32.OleDraw(viewObjPtr, 1, graphicHdc, ref browserRect);
                            // A non-zero HRESULT from OleDraw becomes a MapControlException, after
                            // which the bitmap is disposed below.
                            if (ret != 0)
                            {
                                string errorMessage = string.Format("An error occurred while creating the map image.{0}{0}Status Code = {1}", Environment.NewLine, ret);
                                throw new MapControlException(errorMessage);
                            }
                        }
                        finally
                        {
                            // Do necessary cleanup.
                            Marshal.Release(viewObjPtr);
                        }
                    }
                    finally
                    {
                        graphic.ReleaseHdc(graphicHdc);
                    }
                }

                // The caller owns the returned image and must dispose it.
                return image;
            }
            catch (Exception)
            {
                // On any failure the partly drawn bitmap is disposed before rethrowing. It is
                // still null if the Bitmap constructor itself failed.
                if (image != null)
                {
                    image.Dispose();
                }

                throw;
            }
        }

        #endregion

        /// <summary>
        /// Loads the map control by redirecting the browser to the destination url containing the javascript
        /// silverlight controller.
        /// </summary>
        /// <param name='url'>The url to which to navigate.</param>
        /// <param name='securityToken'>The silverlight security token.</param>
        /// <param name="proxy">The proxy object.</param>
        public void Initialize(string url, string securityToken, IWebProxy proxy)
        {
            // A null proxy leaves the elevation service's proxy setting unchanged.
            if (proxy != null)
            {
                elevationService.Proxy = proxy;
            }

            // The scripting object is set before navigating so the page can call back as soon as
            // its script runs.
            JavascriptCallbackObject callbackObject = new JavascriptCallbackObject(this);
            browser.ObjectForScripting = callbackObject;

            // Only stored here. The page receives it in the ready callback, once its script has
            // loaded.
            this.securityToken = securityToken;
            browser.Navigate(url);
            // The timer, with its 60000 ms interval, gives the page one minute to call
            // SilverlightReadyCallback before the timeout is reported.
            mapLoadTimer.Start();
        }

        /// <summary>
        /// Fires the OnUserInputEnabled event
        /// </summary>
        private void FireOnUserInputEnabled()
        {
            if (OnUserInputEnabled != null)
            {
                OnUserInputEnabled(this, new EventArgs());
            }
        }

        /// <summary>
        /// Fires the OnUserInputDisabled event.
        /// </summary>
        private void FireOnUserInputDisabled()
        {
            if (OnUserInputDisabled != null)
            {
                OnUserInputDisabled(this, new EventArgs());
            }
        }

        /// <summary>
        /// Updates the scroll position of the map to match the current state of the vertical scroll bar.
        /// </summary>
        private void UpdateVerticalScrollPosition()
        {
            double value = vScrollBar.Value;
            double maximum = vScrollBar.Maximum;
            double largeChange = vScrollBar.LargeChange;
            double containerPanelHeight = containerPanel.Height;
            double browserHeight = browser.Height;
            int browserOffsetX = browser.Location.X;

            // Maps the scroll value onto a browser offset between 0 and containerHeight -
            // browserHeight, which is zero or negative while the bar is shown. Maximum -
            // LargeChange + 1 is the highest value a user can reach with a WinForms scroll bar.
            // For example, container 400, browser 530, Maximum 100 and LargeChange 75 give a
            // divisor of 26; value 13 gives -65, and value 26 gives -130, which lines the bottom
            // of the map up with the bottom of the container.
            double updatedOffsetY = ((containerPanelHeight - browserHeight) * value) / ((maximum - largeChange) + 1);
            int updatedOffsetYAsInt = (int)Math.Floor(updatedOffsetY);

            Point updatedPosition = new Point(browserOffsetX, updatedOffsetYAsInt);
            ScrollPosition = updatedPosition;
        }

        /// <summary>
        /// Updates the scroll position of the map to match the current state of the horizontal scroll bar.
        /// </summary>
        private void UpdateHorizontalScrollPosition()
        {
            double value = hScrollBar.Value;
            double maximum = hScrollBar.Maximum;
            double largeChange = hScrollBar.LargeChange;
            double containerPanelWidth = containerPanel.Width;
            double browserWidth = browser.Width;

            // Same mapping as the vertical bar, on widths. For example, container 495, browser
            // 600, Maximum 100 and LargeChange 82 give a divisor of 19, and value 19 gives an
            // offset of -105.
            double updatedOffsetX = ((containerPanelWidth - browserWidth) * value) / ((maximum - largeChange) + 1);
            int updatedOffsetXAsInt = (int)Math.Floor(updatedOffsetX);
            int browserOffsetY = browser.Location.Y;

            Point updatedPosition = new Point(updatedOffsetXAsInt, browserOffsetY);
            ScrollPosition = updatedPosition;
        }

        private void browser_DocumentCompleted(object sender, WebBrowserDocumentCompletedEventArgs e)
        {
            if (OnReady != null)
            {
                // The check runs only when OnReady has subscribers. A failure is reported through
                // OnReady with a message rather than by an exception.
                bool browserIsAccessible = CheckAccessibility();
                if (!browserIsAccessible)
                {
                    OnReady(this, new OnReadyEventArgs("The map could not be downloaded.  Please check your Internet connection."));
                }
            }
        }

        private void mapLoadTimer_Tick(object sender, EventArgs e)
        {
            // The timeout is reported once.
            mapLoadTimer.Stop();
            // Set before OnReady is raised so handlers already see the timeout and a later ready
            // call from the page is ignored.
            IsReadyTimedOut = true;

            if (OnReady != null)
            {
                OnReady(this, new OnReadyEventArgs("The application timed out while waiting for the map to load."));
            }
        }

        /// <summary>
        /// When the vertical scroll bar panel changes visibility allocate space within the main control by affecting the containerPanel.
        /// </summary>
        private void vScrollBarPanel_VisibleChanged(object sender, EventArgs e)
        {
            // Resetting the value moves the map back to the top through vScrollBar_ValueChanged,
            // unless the value was already 0.
            vScrollBar.Value = 0;
            int updatedContainerWidth = Width;
            bool scrollBarVisible = vScrollBarPanel.Visible;
            if (scrollBarVisible)
            {
                int vScrollBarWidth = vScrollBarPanel.Width;
                // The container gives up the scroll bar's width while the bar is visible and takes
                // the full control width back when it hides.
                updatedContainerWidth -= vScrollBarWidth;
            }

            containerPanel.Width = updatedContainerWidth;
        }


        private void vScrollBar_ValueChanged(object sender, EventArgs e)
        {
            UpdateVerticalScrollPosition();
        }

        private void hScrollBar_ValueChanged(object sender, EventArgs e)
        {
            UpdateHorizontalScrollPosition();
        }

        private void BingMapControl_SizeChanged(object sender, EventArgs e)
        {
            // A size of 0 by 0 skips all recalculation.
            if (!this.Size.IsEmpty)
            {
                int containerWidth = containerPanel.Width;
                int containerHeight = containerPanel.Height;

                int browserWidth = browser.Width;
                int browserHeight = browser.Height;

                bool browserWider = (browserWidth > containerWidth);
                bool browserHigher = (browserHeight > containerHeight);

                // Show or hide the scroll bars as-needed.
                hScrollBarPanel.Visible = browserWider;
                vScrollBarPanel.Visible = browserHigher;

                // Resize the horizontal scroll bar if necessary.
                if (browserWider)
                {
                    int hScrollBarWidth = hScrollBarPanel.Width;
                    int updatedHScrollBarWidth = hScrollBarWidth;
                    if (browserHigher)
                    {
                        int vScrollBarWidth = vScrollBar.Width;
                        // With both bars showing, the horizontal bar is shortened by the vertical
                        // bar's width so the two do not overlap in the lower-right corner.
                        updatedHScrollBarWidth = hScrollBarWidth - vScrollBarWidth;
                    }
                    hScrollBar.Width = updatedHScrollBarWidth;
                }

                // Update the vertical scroll bar if necessary.
                if (browserHigher)
                {
                    double vMaximum = vScrollBar.Maximum;
                    double vLargeChange = vScrollBar.LargeChange;
                    double vMaximumMinusLargeChange = vScrollBar.Maximum - vLargeChange;
                    double vValue = vScrollBar.Value;
                    double vValueRelative = vValue / vMaximumMinusLargeChange;
                    double vMapSizeY = containerHeight;
                    double vMapTotalSizeY = browserHeight;
                    // LargeChange is set to the visible fraction of the map times Maximum, which
                    // sizes the thumb. For example, container height 400, browser height 530 and
                    // Maximum 100 give floor(75.47) = 75.
                    double vUpdatedLargeChange = Math.Floor(vMapSizeY / vMapTotalSizeY * vMaximum);
                    vScrollBar.LargeChange = (int)vUpdatedLargeChange;
                    double vUpdatedMaximumMinusLargeChange = vScrollBar.Maximum - vUpdatedLargeChange;
                    // The old value keeps its relative position within the new range of Maximum -
                    // LargeChange. For example, value 25 in an old range of 50 is 0.5, and a new
                    // range of 25 gives floor(12.5) = 12.
                    double vUpdatedMapValue = Math.Floor(vValueRelative * vUpdatedMaximumMinusLargeChange);
                    vScrollBar.Value = (int)vUpdatedMapValue;
                }
                else
                {
                    // Without vertical overflow the value is forced to 0, so the map returns to
                    // the top when UpdateVerticalScrollPosition runs below.
                    vScrollBar.Value = 0;
                }

                // Update the horizontal scroll bar if necessary.
                if (browserWider)
                {
                    double hMaximum = hScrollBar.Maximum;
                    double hLargeChange = hScrollBar.LargeChange;
                    double hMaximumMinusLargeChange = hScrollBar.Maximum - hLargeChange;
                    double hValue = hScrollBar.Value;
                    double hValueRelative = hValue / hMaximumMinusLargeChange;
                    double hMapSizeX = containerWidth;
                    double hMapTotalSizeX = browserWidth;
                    double hUpdatedLargeChange = Math.Floor(hMapSizeX / hMapTotalSizeX * hMaximum);
                    hScrollBar.LargeChange = (int)hUpdatedLargeChange;
                    double hUpdatedMaximumMinusLargeChange = vScrollBar.Maximum - hUpdatedLargeChange;
                    double hUpdatedMapValue = Math.Floor(hValueRelative * hUpdatedMaximumMinusLargeChange);
                    hScrollBar.Value = (int)hUpdatedMapValue;
                }
                else
                {
                    hScrollBar.Value = 0;
                }

                // Both offsets are recomputed here because the ValueChanged handlers run only when
                // a value actually changes. A new container size moves the offset even when the
                // value stays the same.
                UpdateVerticalScrollPosition();
                UpdateHorizontalScrollPosition();
            }
        }

        /// <summary>
        /// Creates a new instance.
        /// </summary>
        public BingMapControl()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Cleans up the existing resources.
        /// </summary>
        /// <param name="disposing">Indicates whether we are disposing resources.</param>
        protected override void Dispose(bool disposing)
        {
            // components owns mapLoadTimer. The browser, panels and scroll bars are disposed by
            // the base class as child controls.
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Called when the control is constructed.
        /// </summary>
        private void InitializeComponent()
        {
            components = new System.ComponentModel.Container();
            browser = new System.Windows.Forms.WebBrowser();
            elevationService = new Elevation_Service();
            mapLoadTimer = new System.Windows.Forms.Timer(components);
            hScrollBarPanel = new System.Windows.Forms.Panel();
            hScrollBar = new System.Windows.Forms.HScrollBar();
            vScrollBarPanel = new System.Windows.Forms.Panel();
            vScrollBar = new System.Windows.Forms.VScrollBar();
            containerPanel = new System.Windows.Forms.Panel();
            hScrollBarPanel.SuspendLayout();
            vScrollBarPanel.SuspendLayout();
            containerPanel.SuspendLayout();
            SuspendLayout();
            // 
            // browser
            // 
            browser.AllowNavigation = false;
            browser.AllowWebBrowserDrop = false;
            browser.IsWebBrowserContextMenuEnabled = false;
            browser.Location = new System.Drawing.Point(0, 0);
            browser.Margin = new System.Windows.Forms.Padding(0);
            browser.MaximumSize = new System.Drawing.Size(416, 530);
            browser.MinimumSize = new System.Drawing.Size(416, 530);
            browser.Name = "browser";
            browser.ScriptErrorsSuppressed = true;
            browser.ScrollBarsEnabled = false;
            browser.Size = new System.Drawing.Size(416, 530);
            browser.TabIndex = 0;
            browser.WebBrowserShortcutsEnabled = false;
            browser.DocumentCompleted += browser_DocumentCompleted;
            // 
            // elevationService
            // 
            elevationService.Credentials = null;
            elevationService.Url = Environment.GetEnvironmentVariable("SERVICE_MAPPING_ELEVATION_URL") ?? "http://gisdata.usgs.gov/XMLWebServices2/Elevation_Service.asmx";
            elevationService.UseDefaultCredentials = false;
            // 
            // mapLoadTimer
            // 
            mapLoadTimer.Interval = 60000;
            mapLoadTimer.Tick += mapLoadTimer_Tick;
            // 
            // hScrollBarPanel
            // 
            hScrollBarPanel.Controls.Add(hScrollBar);
            hScrollBarPanel.Dock = System.Windows.Forms.DockStyle.Bottom;
            hScrollBarPanel.Location = new System.Drawing.Point(0, 547);
            hScrollBarPanel.MaximumSize = new System.Drawing.Size(1000000000, 17);
            hScrollBarPanel.MinimumSize = new System.Drawing.Size(0, 17);
            hScrollBarPanel.Name = "hScrollBarPanel";
            hScrollBarPanel.Size = new System.Drawing.Size(512, 17);
            hScrollBarPanel.TabIndex = 2;
            // 
            // hScrollBar
            // 
            hScrollBar.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
            | System.Windows.Forms.AnchorStyles.Left)
            | System.Windows.Forms.AnchorStyles.Right)));
            hScrollBar.Location = new System.Drawing.Point(0, 0);
            hScrollBar.Name = "hScrollBar";
            hScrollBar.Size = new System.Drawing.Size(512, 17);
            hScrollBar.TabIndex = 1;
            hScrollBar.ValueChanged += hScrollBar_ValueChanged;
            // 
            // vScrollBarPanel
            // 
            vScrollBarPanel.Controls.Add(vScrollBar);
            vScrollBarPanel.Dock = System.Windows.Forms.DockStyle.Right;
            vScrollBarPanel.Location = new System.Drawing.Point(495, 0);
            vScrollBarPanel.MaximumSize = new System.Drawing.Size(17, 9999999);
            vScrollBarPanel.MinimumSize = new System.Drawing.Size(17, 0);
            vScrollBarPanel.Name = "vScrollBarPanel";
            vScrollBarPanel.Size = new System.Drawing.Size(17, 547);
            vScrollBarPanel.TabIndex = 3;
            vScrollBarPanel.VisibleChanged += vScrollBarPanel_VisibleChanged;
            // 
            // vScrollBar
            // 
            vScrollBar.Dock = System.Windows.Forms.DockStyle.Fill;
            vScrollBar.Location = new System.Drawing.Point(0, 0);
            vScrollBar.Name = "vScrollBar";
            vScrollBar.Size = new System.Drawing.Size(17, 547);
            vScrollBar.TabIndex = 2;
            vScrollBar.ValueChanged += vScrollBar_ValueChanged;
            // 
            // containerPanel
            // 
            containerPanel.Controls.Add(browser);
            containerPanel.Dock = System.Windows.Forms.DockStyle.Fill;
            containerPanel.Location = new System.Drawing.Point(0, 0);
            containerPanel.Name = "containerPanel";
            containerPanel.Size = new System.Drawing.Size(495, 547);
            containerPanel.TabIndex = 4;
            // 
            // BingMapControl
            // 
            AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            Controls.Add(containerPanel);
            Controls.Add(vScrollBarPanel);
            Controls.Add(hScrollBarPanel);
            Name = "BingMapControl";
            Size = new System.Drawing.Size(512, 564);
            SizeChanged += BingMapControl_SizeChanged;
            hScrollBarPanel.ResumeLayout(false);
            vScrollBarPanel.ResumeLayout(false);
            containerPanel.ResumeLayout(false);
            ResumeLayout(false);
        }
    }
}
