/*
 * Contract for types that give response data as an array of strings.
 */
namespace cz.ZentaVia.Web.WebSockets {
	internal interface IHttpResponseData {
		string[] GetHttpResponseData();
	}
}
