/*
 * Shows a scaled preview of a BingMapControl's map, sized to the map's aspect ratio and centered
 * inside this control. Setting MapControl moves the size and image event handlers from the old
 * control to the new one, resizes the thumbnail box, and turns the refresh timer on or off. Size
 * changes resize the box right away. Image changes restart a 500 ms timer, so a burst of changes
 * leads to one capture after they stop. On a tick, once the map control is ready, the timer stops
 * and a fresh image from CreateImage replaces the shown one, which is then disposed.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace Service.Mapping.Lib
{
	public class BingMapThumbnailControl : UserControl
	{

		[Description( "The BingMapControl that a preview image is to be displayed for." )]
		public BingMapControl MapControl
		{
			get
			{
				return mapControlValue;
			}
			set
			{
				BingMapControl oldValue = mapControlValue;
				mapControlValue = value;

				// New handlers are added before the old ones are removed, so assigning the same
				// control again still leaves exactly one subscription per event.
				if ( mapControlValue != null )
				{
					mapControlValue.MapSizeChanged += mapControlValue_MapSizeChanged;
					mapControlValue.MapImageChanged += mapControlValue_MapImageChanged;
					ResizeThumbnail();
				}
				if ( oldValue != null )
				{
					oldValue.MapSizeChanged -= mapControlValue_MapSizeChanged;
					oldValue.MapImageChanged -= mapControlValue_MapImageChanged;
				}

				// The timer runs even before any image change, so the first preview is captured as
				// soon as the map control becomes ready.
				refreshTimer.Enabled = ( value != null );
			}
		}
		private BingMapControl mapControlValue;




		// private methods

		private bool MapControlIsUsable
		{
			get
			{
				bool result = ( ( MapControl != null ) && MapControl.IsReadyInitialized );
				return result;
			}
		}

		/// <summary>
		/// Scale from the full map size to the thumbnail box: the smaller of the width and height
		/// ratios, capped at 1. For example, a 1024x768 map in a 128x96 box gives 0.125 on both
		/// axes. A 100x100 map in a 200x150 box gives 1.5, which is capped to 1.
		/// </summary>
		private double ThumbnailSizeRatio
		{
			get
			{
				Size globalSize = MapControl.MapSize;
				int globalWidth = globalSize.Width;
				int globalHeight = globalSize.Height;

				Size thumbnailSize = thumbnailBox.Size;
				int thumbnailWidth = thumbnailSize.Width;
				int thumbnailHeight = thumbnailSize.Height;

				double thumbnailWidthD = thumbnailWidth;
				double thumbnailHeightD = thumbnailHeight;

				// max ratio is 1

				double ratioW = thumbnailWidthD / globalWidth;
				double ratioH = thumbnailHeightD / globalHeight;

				double ratio;
				if ( ratioW < ratioH )
				{
					ratio = ratioW;
				}
				else
				{
					ratio = ratioH;
				}

				if ( ratio > 1 )
				{
					ratio = 1;
				}

				return ratio;
			}
		}

		/// <summary>
		/// Size of the map control's visible area when drawn at thumbnail scale. The control size
		/// is clamped to the map size, multiplied by ThumbnailSizeRatio, floored, then clamped to
		/// the box. For example, an 800x600 viewport on a 1024x768 map with ratio 0.125 gives
		/// 100x75.
		/// </summary>
		private Size ViewportThumbnailSize
		{
			get
			{
				Size globalSize = MapControl.MapSize;
				int globalWidth = globalSize.Width;
				int globalHeight = globalSize.Height;

				Size viewportSize = MapControl.Size;
				int viewportWidth = viewportSize.Width;
				int viewportHeight = viewportSize.Height;

				if ( viewportWidth > globalWidth )
				{
					viewportWidth = globalWidth;
				}
				if ( viewportHeight > globalHeight )
				{
					viewportHeight = globalHeight;
				}

				double ratio = ThumbnailSizeRatio;

				double viewportThumbnailWidthD = viewportWidth * ratio;
				double viewportThumbnailHeightD = viewportHeight * ratio;

				int viewportThumbnailWidth = (int) Math.Floor( viewportThumbnailWidthD );
				int viewportThumbnailHeight = (int) Math.Floor( viewportThumbnailHeightD );

				Size thumbnailSize = thumbnailBox.Size;
				int thumbnailWidth = thumbnailSize.Width;
				int thumbnailHeight = thumbnailSize.Height;

				if ( viewportThumbnailWidth > thumbnailWidth )
				{
					viewportThumbnailWidth = thumbnailWidth;
				}
				if ( viewportThumbnailHeight > thumbnailHeight )
				{
					viewportThumbnailHeight = thumbnailHeight;
				}

				Size result = new Size( viewportThumbnailWidth, viewportThumbnailHeight );
				return result;
			}
		}

		/// <summary>
		/// Requires MapControl to be non-null; both callers only run while one is set. For example,
		/// a 1000x500 map gives globalRatio 0.5. In a 200x200 control (thisRatio 1) that takes the
		/// width branch: the box becomes 200x100 and sits at (0, 50).
		/// </summary>
		private void ResizeThumbnail()
		{
			// calc ratio of global map always greater than ratio of thumbnail so that mapSize is always det by width or height, not both
			Size globalSize = MapControl.MapSize;
			double globalWidth = globalSize.Width;
			double globalHeight = globalSize.Height;

			double globalRatio = globalHeight / globalWidth;
			double thisHeight = this.Height;
			double thisWidth = this.Width;
			double thisRatio = thisHeight / thisWidth;

			double thumbnailImageWidth;
			double thumbnailImageHeight;

			// When the two ratios are equal, both branches give the same size, so the choice
			// between them does not matter.
			if ( globalRatio < thisRatio )
			{
				// determined by width
				thumbnailImageWidth = thisWidth;
				thumbnailImageHeight = thisWidth * globalRatio;
			}
			else // equal or (thisRatio < globalRatio)
			{
				// determined by height
				thumbnailImageWidth = thisHeight / globalRatio;
				thumbnailImageHeight = thisHeight;
			}

			thumbnailBox.Width = (int) Math.Floor( thumbnailImageWidth );
			thumbnailBox.Height = (int) Math.Floor( thumbnailImageHeight );

			// center the thumbnail image within this control
			int thisCenterX = this.Width / 2;
			int thisCenterY = this.Height / 2;

			int centerX = thumbnailBox.Width / 2;
			int centerY = thumbnailBox.Height / 2;

			int x = thisCenterX - centerX;
			int y = thisCenterY - centerY;

			Point location = new Point( x, y );
			thumbnailBox.Location = location;
		}


		// overrides

		protected override void Dispose( bool disposing )
		{
			if ( disposing )
			{
				// Releasing the map control removes this control's handlers from its events.
				MapControl = null;
				// Every replaced image is disposed in refreshTimer_Tick, so only the one still
				// shown is left to release here.
				if ( thumbnailBox.Image != null )
				{
					thumbnailBox.Image.Dispose();
				}
			}
			if ( disposing && ( components != null ) )
			{
				components.Dispose();
			}
			base.Dispose( disposing );
		}


		// event handlers

		private void mapControlValue_MapSizeChanged( object sender, EventArgs e )
		{
			ResizeThumbnail();
		}

		private void mapControlValue_MapImageChanged( object sender, EventArgs e )
		{
			// Stopping and then starting resets the interval, so each new image change pushes the
			// capture another 500 ms later.
			refreshTimer.Stop();
			refreshTimer.Start();
		}

		private void refreshTimer_Tick( object sender, EventArgs e )
		{
			// While the map control is not ready, the timer keeps running and checks again on each
			// tick.
			if ( MapControlIsUsable )
			{
				// The timer is stopped before capturing, so no further capture happens until
				// another image change restarts it. That includes the case where the capture below
				// fails.
				refreshTimer.Stop();

				Image newImage;
				try
				{
					newImage = MapControl.CreateImage();
				}
				catch ( Exception )
				{
					// Where the browser cannot be drawn (Mono's WebBrowser has no ActiveX object),
					// the thumbnail keeps its last image instead of ending the program from a
					// timer tick.
					return;
				}

				try
				{
					// The new image is put in the box before the old one is disposed, so the box
					// never shows a disposed image.
					Image oldImage = thumbnailBox.Image;
					thumbnailBox.Image = newImage;

					if ( oldImage != null )
					{
						oldImage.Dispose();
					}
				}
				catch ( Exception )
				{
					// If the swap throws, the image that was just created is disposed before the
					// exception is passed on.
					newImage.Dispose();
					throw;
				}
			}
		}


		/// <summary>
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.IContainer components = null;
		/// <summary>
		/// Its size and location are set in ResizeThumbnail to keep the map's aspect ratio.
		/// </summary>
		private System.Windows.Forms.PictureBox thumbnailBox;
		private System.Windows.Forms.Timer refreshTimer;

		/// <summary>
		/// Builds a 64x64 control holding a 64x64 bordered box that zooms its image. It also
		/// creates a 500 ms timer, which stays off until MapControl is set.
		/// </summary>
		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
			this.thumbnailBox = new System.Windows.Forms.PictureBox();
			this.refreshTimer = new System.Windows.Forms.Timer( this.components );
			( (System.ComponentModel.ISupportInitialize) ( this.thumbnailBox ) ).BeginInit();
			this.SuspendLayout();
			// 
			// thumbnailBox
			// 
			this.thumbnailBox.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
			this.thumbnailBox.Location = new System.Drawing.Point( 0, 0 );
			this.thumbnailBox.Margin = new System.Windows.Forms.Padding( 0 );
			this.thumbnailBox.Name = "thumbnailBox";
			this.thumbnailBox.Size = new System.Drawing.Size( 64, 64 );
			this.thumbnailBox.SizeMode = System.Windows.Forms.PictureBoxSizeMode.Zoom;
			this.thumbnailBox.TabIndex = 0;
			this.thumbnailBox.TabStop = false;
			// 
			// refreshTimer
			// 
			this.refreshTimer.Interval = 500;
			this.refreshTimer.Tick += new System.EventHandler( this.refreshTimer_Tick );
			// 
			// BingMapThumbnailControl
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF( 6F, 13F );
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.Controls.Add( this.thumbnailBox );
			this.Margin = new System.Windows.Forms.Padding( 0 );
			this.Name = "BingMapThumbnailControl";
			this.Size = new System.Drawing.Size( 64, 64 );
			( (System.ComponentModel.ISupportInitialize) ( this.thumbnailBox ) ).EndInit();
			this.ResumeLayout( false );
		}


		// non-designer methods

		public BingMapThumbnailControl()
		{
			InitializeComponent();
		}

	}

}
