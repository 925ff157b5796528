using System.ComponentModel;
using System.Diagnostics;
using System.Threading;
using System.Web.Services;
using System.Web.Services.Protocols;
using System.Xml.Serialization;

namespace Service.Mapping.Branevik.WebService
{
  /// <summary>
  /// Client of the map service's sign-in web service, as the web-service proxy generator writes
  /// it; only the members the splash uses.
  /// </summary>
  [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Web.Services", "4.0.30319.1")]
  [DebuggerStepThrough()]
  [DesignerCategory("code")]
  [WebServiceBinding(Name = "ServiceSoap", Namespace = "http://location.mapservice.example/")]
  public partial class Service : SoapHttpClientProtocol
  {
    private SendOrPostCallback Authorize3OperationCompleted;

    public event Authorize3CompletedEventHandler Authorize3Completed;

    [SoapDocumentMethod("http://location.mapservice.example/Authorize3", RequestNamespace = "http://location.mapservice.example/", ResponseNamespace = "http://location.mapservice.example/", Use = System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle = SoapParameterStyle.Wrapped)]
    public AuthorizeResult Authorize3(string customerId, string passwordHash, int version)
    {
      object[] results = this.Invoke("Authorize3", new object[] { customerId, passwordHash, version });
      return ((AuthorizeResult)(results[0]));
    }

    public void Authorize3Async(string customerId, string passwordHash, int version)
    {
      if ((this.Authorize3OperationCompleted == null))
      {
        this.Authorize3OperationCompleted = new SendOrPostCallback(this.OnAuthorize3OperationCompleted);
      }
      this.InvokeAsync("Authorize3", new object[] { customerId, passwordHash, version }, this.Authorize3OperationCompleted, null);
    }

    private void OnAuthorize3OperationCompleted(object arg)
    {
      if ((this.Authorize3Completed != null))
      {
        InvokeCompletedEventArgs invokeArgs = ((InvokeCompletedEventArgs)(arg));
        this.Authorize3Completed(this, new Authorize3CompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
      }
    }
  }

  [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Web.Services", "4.0.30319.1")]
  public delegate void Authorize3CompletedEventHandler(object sender, Authorize3CompletedEventArgs e);

  [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Web.Services", "4.0.30319.1")]
  [DebuggerStepThrough()]
  [DesignerCategory("code")]
  public partial class Authorize3CompletedEventArgs : AsyncCompletedEventArgs
  {
    private object[] results;

    internal Authorize3CompletedEventArgs(object[] results, System.Exception exception, bool cancelled, object userState)
      : base(exception, cancelled, userState)
    {
      this.results = results;
    }

    public AuthorizeResult Result
    {
      get
      {
        this.RaiseExceptionIfNecessary();
        return ((AuthorizeResult)(this.results[0]));
      }
    }
  }

  [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.0.30319.1")]
  [XmlType(Namespace = "http://location.mapservice.example/")]
  public partial class AuthorizeResult
  {
    public Login Login { get; set; }
    public string Key { get; set; }
  }

  [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.0.30319.1")]
  [XmlType(Namespace = "http://location.mapservice.example/")]
  public partial class Login
  {
    public string ErrorMessage { get; set; }
  }
}
