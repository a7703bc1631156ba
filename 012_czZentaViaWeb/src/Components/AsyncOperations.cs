using System.Net.Mail;
using System.Web;
using System.Web.Services;
using System.Web.Services.Protocols;
using System.Xml.Serialization;
using cz.GarviZo.Error.Core;
using cz.ZentaVia.Core;
using cz.ZentaVia.Web.AspNet;

namespace cz.ZentaVia.Web.Components
{
    [System.CodeDom.Compiler.GeneratedCodeAttribute("wsdl", "4.0.30319.17929")]
    public delegate void SendMailCompletedEventHandler(object sender, SendMailCompletedEventArgs e);

    public class SendMailCompletedEventArgs : System.ComponentModel.AsyncCompletedEventArgs
    {
        public SendMailCompletedEventArgs(System.Exception exception, bool cancelled, object userState)
            : base(exception, cancelled, userState)
        {
        }
    }
}
