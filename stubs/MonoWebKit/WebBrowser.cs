// STAND-IN: not the real browser engine or map page. Mono's WebBrowser has no page engine here;
// with MONO_BROWSER_ENGINE=webkit Mono loads this assembly ("mono-webkit") and this type in its
// place. It renders nothing: navigating to the map address "loads" MapPage, which keeps the map
// page's state and answers the exported functions that BingMapControl calls through InvokeScript.
using System;
using System.Windows.Forms;
using Mono.WebBrowser;
using Mono.WebBrowser.DOM;

namespace Mono.WebKit
{
	public class WebBrowser : IWebBrowser, INavigation, IDocument
	{
		private Control host;
		private MapPage page;
		private string url;
		private LoadFinishedEventHandler loadFinished;

		/// <summary>
		/// Width and height are ignored and no view is created; a real engine builds its page view
		/// on this handle at that size.
		/// </summary>
		bool IWebBrowser.Load( IntPtr handle, int width, int height )
		{
			// The handle is the WebBrowser control's own; its ObjectForScripting is window.external.
			host = Control.FromHandle( handle );
			return true;
		}

		bool IWebBrowser.Initialized { get { return host != null; } }
		IDocument IWebBrowser.Document { get { return page != null ? this : null; } }
		INavigation IWebBrowser.Navigation { get { return this; } }
		bool IWebBrowser.Offline { get; set; }
		event LoadFinishedEventHandler IWebBrowser.LoadFinished { add { loadFinished += value; } remove { loadFinished -= value; } }
		/// <summary>
		/// These bodies are empty, so nothing is shut down, focused, activated or resized; a real
		/// engine applies each of them to its page view.
		/// </summary>
		void IWebBrowser.Shutdown() { }
		void IWebBrowser.FocusIn( FocusOption focus ) { }
		void IWebBrowser.FocusOut() { }
		void IWebBrowser.Activate() { }
		void IWebBrowser.Deactivate() { }
		void IWebBrowser.Resize( int width, int height ) { }

		void INavigation.Go( string address )
		{
			url = address;
			// As a page does, the load completes after the call returns, and once its script has
			// loaded the page tells the host that it is ready.
			host.BeginInvoke( new MethodInvoker( Loaded ) );
		}

		void INavigation.Go( string address, LoadFlags flags ) { ( (INavigation) this ).Go( address ); }

		private void Loaded()
		{
			object external = ( (System.Windows.Forms.WebBrowser) host ).ObjectForScripting;
			Uri uri;
			if ( !Uri.TryCreate( url, UriKind.Absolute, out uri ) || ( uri.Scheme != "http" && uri.Scheme != "https" && uri.Scheme != "file" ) )
			{
				MapPage.Call( external, "FireOnLoadingError", string.Format( "The map page '{0}' could not be loaded.", url ) );
				return;
			}
			page = new MapPage( host, external );
			if ( loadFinished != null )
			{
				loadFinished( this, new LoadFinishedEventArgs( url ) );
			}
			MapPage.Call( external, "SilverlightReadyCallback" );
		}

		/// <summary>
		/// Mono's WebBrowser refreshes the page whenever its Enabled state changes (a modal dialog
		/// disables the form) and waits for the load to finish again; the page keeps its state, as
		/// the map does on Windows, where no reload happens.
		/// </summary>
		private void Reload()
		{
			if ( page != null && loadFinished != null )
			{
				loadFinished( this, new LoadFinishedEventArgs( url ) );
			}
		}

		string IDocument.InvokeScript( string script )
		{
			return page.Evaluate( script );
		}

		/// <summary>
		/// Render, ExecuteScript and Window throw NotSupportedException here, where a real engine
		/// loads the given content, runs the script in the page or returns the page's window.
		/// </summary>
		void Mono.WebBrowser.IWebBrowser.Render(System.Byte[] data) { throw new NotSupportedException(); }
		void Mono.WebBrowser.IWebBrowser.Render(System.String html) { throw new NotSupportedException(); }
		void Mono.WebBrowser.IWebBrowser.Render(System.String html, System.String uri, System.String contentType) { throw new NotSupportedException(); }
		void Mono.WebBrowser.IWebBrowser.ExecuteScript(System.String script) { throw new NotSupportedException(); }
		Mono.WebBrowser.DOM.IWindow Mono.WebBrowser.IWebBrowser.Window { get { throw new NotSupportedException(); } }
		/// <summary>
		/// Handlers added to these events are dropped, so none of them is ever raised, not even
		/// LoadStarted or ProgressChanged while Go loads; a real engine raises them during loading
		/// and on user input.
		/// </summary>
		event Mono.WebBrowser.DOM.NodeEventHandler Mono.WebBrowser.IWebBrowser.KeyDown { add { } remove { } }
		event Mono.WebBrowser.DOM.NodeEventHandler Mono.WebBrowser.IWebBrowser.KeyPress { add { } remove { } }
		event Mono.WebBrowser.DOM.NodeEventHandler Mono.WebBrowser.IWebBrowser.KeyUp { add { } remove { } }
		event Mono.WebBrowser.DOM.NodeEventHandler Mono.WebBrowser.IWebBrowser.MouseClick { add { } remove { } }
		event Mono.WebBrowser.DOM.NodeEventHandler Mono.WebBrowser.IWebBrowser.MouseDoubleClick { add { } remove { } }
		event Mono.WebBrowser.DOM.NodeEventHandler Mono.WebBrowser.IWebBrowser.MouseDown { add { } remove { } }
		event Mono.WebBrowser.DOM.NodeEventHandler Mono.WebBrowser.IWebBrowser.MouseEnter { add { } remove { } }
		event Mono.WebBrowser.DOM.NodeEventHandler Mono.WebBrowser.IWebBrowser.MouseLeave { add { } remove { } }
		event Mono.WebBrowser.DOM.NodeEventHandler Mono.WebBrowser.IWebBrowser.MouseMove { add { } remove { } }
		event Mono.WebBrowser.DOM.NodeEventHandler Mono.WebBrowser.IWebBrowser.MouseUp { add { } remove { } }
		event System.EventHandler Mono.WebBrowser.IWebBrowser.Focus { add { } remove { } }
		event Mono.WebBrowser.CreateNewWindowEventHandler Mono.WebBrowser.IWebBrowser.CreateNewWindow { add { } remove { } }
		event Mono.WebBrowser.AlertEventHandler Mono.WebBrowser.IWebBrowser.Alert { add { } remove { } }
		event Mono.WebBrowser.LoadStartedEventHandler Mono.WebBrowser.IWebBrowser.LoadStarted { add { } remove { } }
		event Mono.WebBrowser.LoadCommitedEventHandler Mono.WebBrowser.IWebBrowser.LoadCommited { add { } remove { } }
		event Mono.WebBrowser.ProgressChangedEventHandler Mono.WebBrowser.IWebBrowser.ProgressChanged { add { } remove { } }
		event Mono.WebBrowser.StatusChangedEventHandler Mono.WebBrowser.IWebBrowser.StatusChanged { add { } remove { } }
		event Mono.WebBrowser.SecurityChangedEventHandler Mono.WebBrowser.IWebBrowser.SecurityChanged { add { } remove { } }
		event Mono.WebBrowser.ContextMenuEventHandler Mono.WebBrowser.IWebBrowser.ContextMenuShown { add { } remove { } }
		event Mono.WebBrowser.NavigationRequestedEventHandler Mono.WebBrowser.IWebBrowser.NavigationRequested { add { } remove { } }
		/// <summary>
		/// Back, Forward and Home throw NotSupportedException instead of moving through the history
		/// or to the home page, and Stop does nothing where a real engine cancels a load in
		/// progress.
		/// </summary>
		System.Boolean Mono.WebBrowser.DOM.INavigation.Back() { throw new NotSupportedException(); }
		System.Boolean Mono.WebBrowser.DOM.INavigation.Forward() { throw new NotSupportedException(); }
		void Mono.WebBrowser.DOM.INavigation.Home() { throw new NotSupportedException(); }
		void Mono.WebBrowser.DOM.INavigation.Reload() { Reload(); }
		void Mono.WebBrowser.DOM.INavigation.Reload(Mono.WebBrowser.ReloadOption option) { Reload(); }
		void Mono.WebBrowser.DOM.INavigation.Stop() { }
		/// <summary>
		/// CanGoBack, CanGoForward and HistoryCount throw as well, where a real engine reports the
		/// state of its history.
		/// </summary>
		System.Boolean Mono.WebBrowser.DOM.INavigation.CanGoBack { get { throw new NotSupportedException(); } }
		System.Boolean Mono.WebBrowser.DOM.INavigation.CanGoForward { get { throw new NotSupportedException(); } }
		System.Int32 Mono.WebBrowser.DOM.INavigation.HistoryCount { get { throw new NotSupportedException(); } }
		/// <summary>
		/// All members from here on throw NotSupportedException or drop their event handlers; a
		/// real engine answers them from the loaded page, for example Url with the page's address
		/// and Title with its title.
		/// </summary>
		Mono.WebBrowser.DOM.IAttribute Mono.WebBrowser.DOM.IDocument.CreateAttribute(System.String name) { throw new NotSupportedException(); }
		Mono.WebBrowser.DOM.IElement Mono.WebBrowser.DOM.IDocument.CreateElement(System.String tagName) { throw new NotSupportedException(); }
		Mono.WebBrowser.DOM.IElement Mono.WebBrowser.DOM.IDocument.GetElementById(System.String id) { throw new NotSupportedException(); }
		Mono.WebBrowser.DOM.IElement Mono.WebBrowser.DOM.IDocument.GetElement(System.Int32 x, System.Int32 y) { throw new NotSupportedException(); }
		Mono.WebBrowser.DOM.IElementCollection Mono.WebBrowser.DOM.IDocument.GetElementsByTagName(System.String id) { throw new NotSupportedException(); }
		void Mono.WebBrowser.DOM.IDocument.Write(System.String text) { throw new NotSupportedException(); }
		Mono.WebBrowser.DOM.IElement Mono.WebBrowser.DOM.IDocument.Active { get { throw new NotSupportedException(); } }
		System.String Mono.WebBrowser.DOM.IDocument.ActiveLinkColor { get { throw new NotSupportedException(); } set { throw new NotSupportedException(); } }
		Mono.WebBrowser.DOM.IElementCollection Mono.WebBrowser.DOM.IDocument.Anchors { get { throw new NotSupportedException(); } }
		Mono.WebBrowser.DOM.IElementCollection Mono.WebBrowser.DOM.IDocument.Applets { get { throw new NotSupportedException(); } }
		System.String Mono.WebBrowser.DOM.IDocument.Background { get { throw new NotSupportedException(); } set { throw new NotSupportedException(); } }
		System.String Mono.WebBrowser.DOM.IDocument.BackColor { get { throw new NotSupportedException(); } set { throw new NotSupportedException(); } }
		Mono.WebBrowser.DOM.IElement Mono.WebBrowser.DOM.IDocument.Body { get { throw new NotSupportedException(); } }
		System.String Mono.WebBrowser.DOM.IDocument.Charset { get { throw new NotSupportedException(); } set { throw new NotSupportedException(); } }
		System.String Mono.WebBrowser.DOM.IDocument.Cookie { get { throw new NotSupportedException(); } set { throw new NotSupportedException(); } }
		Mono.WebBrowser.DOM.IElement Mono.WebBrowser.DOM.IDocument.DocumentElement { get { throw new NotSupportedException(); } }
		Mono.WebBrowser.DOM.IDocumentType Mono.WebBrowser.DOM.IDocument.DocType { get { throw new NotSupportedException(); } }
		System.String Mono.WebBrowser.DOM.IDocument.Domain { get { throw new NotSupportedException(); } }
		System.String Mono.WebBrowser.DOM.IDocument.ForeColor { get { throw new NotSupportedException(); } set { throw new NotSupportedException(); } }
		Mono.WebBrowser.DOM.IElementCollection Mono.WebBrowser.DOM.IDocument.Forms { get { throw new NotSupportedException(); } }
		Mono.WebBrowser.DOM.IElementCollection Mono.WebBrowser.DOM.IDocument.Images { get { throw new NotSupportedException(); } }
		Mono.WebBrowser.DOM.IDOMImplementation Mono.WebBrowser.DOM.IDocument.Implementation { get { throw new NotSupportedException(); } }
		System.String Mono.WebBrowser.DOM.IDocument.LinkColor { get { throw new NotSupportedException(); } set { throw new NotSupportedException(); } }
		Mono.WebBrowser.DOM.IElementCollection Mono.WebBrowser.DOM.IDocument.Links { get { throw new NotSupportedException(); } }
		Mono.WebBrowser.DOM.IStylesheetList Mono.WebBrowser.DOM.IDocument.Stylesheets { get { throw new NotSupportedException(); } }
		System.String Mono.WebBrowser.DOM.IDocument.Title { get { throw new NotSupportedException(); } set { throw new NotSupportedException(); } }
		System.String Mono.WebBrowser.DOM.IDocument.Url { get { throw new NotSupportedException(); } }
		System.String Mono.WebBrowser.DOM.IDocument.VisitedLinkColor { get { throw new NotSupportedException(); } set { throw new NotSupportedException(); } }
		Mono.WebBrowser.DOM.IWindow Mono.WebBrowser.DOM.IDocument.Window { get { throw new NotSupportedException(); } }
		event System.EventHandler Mono.WebBrowser.DOM.IDocument.LoadStopped { add { } remove { } }
		Mono.WebBrowser.DOM.INode Mono.WebBrowser.DOM.INode.InsertBefore(Mono.WebBrowser.DOM.INode newChild, Mono.WebBrowser.DOM.INode refChild) { throw new NotSupportedException(); }
		Mono.WebBrowser.DOM.INode Mono.WebBrowser.DOM.INode.ReplaceChild(Mono.WebBrowser.DOM.INode newChild, Mono.WebBrowser.DOM.INode oldChild) { throw new NotSupportedException(); }
		Mono.WebBrowser.DOM.INode Mono.WebBrowser.DOM.INode.RemoveChild(Mono.WebBrowser.DOM.INode child) { throw new NotSupportedException(); }
		Mono.WebBrowser.DOM.INode Mono.WebBrowser.DOM.INode.AppendChild(Mono.WebBrowser.DOM.INode child) { throw new NotSupportedException(); }
		void Mono.WebBrowser.DOM.INode.FireEvent(System.String eventName) { throw new NotSupportedException(); }
		void Mono.WebBrowser.DOM.INode.AttachEventHandler(System.String eventName, System.EventHandler handler) { throw new NotSupportedException(); }
		void Mono.WebBrowser.DOM.INode.DetachEventHandler(System.String eventName, System.EventHandler handler) { throw new NotSupportedException(); }
		void Mono.WebBrowser.DOM.INode.AttachEventHandler(System.String eventName, System.Delegate handler) { throw new NotSupportedException(); }
		void Mono.WebBrowser.DOM.INode.DetachEventHandler(System.String eventName, System.Delegate handler) { throw new NotSupportedException(); }
		Mono.WebBrowser.DOM.IAttributeCollection Mono.WebBrowser.DOM.INode.Attributes { get { throw new NotSupportedException(); } }
		Mono.WebBrowser.DOM.INodeList Mono.WebBrowser.DOM.INode.ChildNodes { get { throw new NotSupportedException(); } }
		Mono.WebBrowser.DOM.INode Mono.WebBrowser.DOM.INode.FirstChild { get { throw new NotSupportedException(); } }
		Mono.WebBrowser.DOM.INode Mono.WebBrowser.DOM.INode.LastChild { get { throw new NotSupportedException(); } }
		System.String Mono.WebBrowser.DOM.INode.LocalName { get { throw new NotSupportedException(); } }
		Mono.WebBrowser.DOM.INode Mono.WebBrowser.DOM.INode.Next { get { throw new NotSupportedException(); } }
		Mono.WebBrowser.DOM.IDocument Mono.WebBrowser.DOM.INode.Owner { get { throw new NotSupportedException(); } }
		Mono.WebBrowser.DOM.INode Mono.WebBrowser.DOM.INode.Parent { get { throw new NotSupportedException(); } }
		Mono.WebBrowser.DOM.INode Mono.WebBrowser.DOM.INode.Previous { get { throw new NotSupportedException(); } }
		Mono.WebBrowser.DOM.NodeType Mono.WebBrowser.DOM.INode.Type { get { throw new NotSupportedException(); } }
		System.String Mono.WebBrowser.DOM.INode.Value { get { throw new NotSupportedException(); } set { throw new NotSupportedException(); } }
		System.IntPtr Mono.WebBrowser.DOM.INode.AccessibleObject { get { throw new NotSupportedException(); } }
		event Mono.WebBrowser.DOM.NodeEventHandler Mono.WebBrowser.DOM.INode.Click { add { } remove { } }
		event Mono.WebBrowser.DOM.NodeEventHandler Mono.WebBrowser.DOM.INode.DoubleClick { add { } remove { } }
		event Mono.WebBrowser.DOM.NodeEventHandler Mono.WebBrowser.DOM.INode.KeyDown { add { } remove { } }
		event Mono.WebBrowser.DOM.NodeEventHandler Mono.WebBrowser.DOM.INode.KeyPress { add { } remove { } }
		event Mono.WebBrowser.DOM.NodeEventHandler Mono.WebBrowser.DOM.INode.KeyUp { add { } remove { } }
		event Mono.WebBrowser.DOM.NodeEventHandler Mono.WebBrowser.DOM.INode.MouseDown { add { } remove { } }
		event Mono.WebBrowser.DOM.NodeEventHandler Mono.WebBrowser.DOM.INode.MouseEnter { add { } remove { } }
		event Mono.WebBrowser.DOM.NodeEventHandler Mono.WebBrowser.DOM.INode.MouseLeave { add { } remove { } }
		event Mono.WebBrowser.DOM.NodeEventHandler Mono.WebBrowser.DOM.INode.MouseMove { add { } remove { } }
		event Mono.WebBrowser.DOM.NodeEventHandler Mono.WebBrowser.DOM.INode.MouseOver { add { } remove { } }
		event Mono.WebBrowser.DOM.NodeEventHandler Mono.WebBrowser.DOM.INode.MouseUp { add { } remove { } }
		event Mono.WebBrowser.DOM.NodeEventHandler Mono.WebBrowser.DOM.INode.OnFocus { add { } remove { } }
		event Mono.WebBrowser.DOM.NodeEventHandler Mono.WebBrowser.DOM.INode.OnBlur { add { } remove { } }
		void INavigation.Go( int index ) { throw new NotSupportedException(); }
		void INavigation.Go( int index, bool relative ) { throw new NotSupportedException(); }
	}
}
