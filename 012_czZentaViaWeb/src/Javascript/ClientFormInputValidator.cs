/*
 * Registers a client-side check that runs when the page's form is submitted. RegisterValidation
 * adds the embedded script resource, then an on-submit statement that calls
 * im_ClientFormInputValidate with the error message and stops the submit when that call returns
 * false. Registering twice on one page throws.
 */
using System;
using System.Web;
using System.Web.UI;

namespace cz.ZentaVia.Web.Javascript {
	public static class ClientFormInputValidator {

		public static void RegisterValidation(Page p, string errorMessage) {
			if (p == null) throw new ArgumentNullException("p");
			if (p.ClientScript.IsOnSubmitStatementRegistered(typeof(JavascriptNS), "ClientFormInputValidator")) throw new ApplicationException("ClientFormInputValidator is already registered");

			p.ClientScript.RegisterClientScriptResource(typeof(JavascriptNS), "cz.ZentaVia.Web.Javascript.JS.clientforminputvalidator.js");
			string js = GetJavascript(errorMessage);
			p.ClientScript.RegisterOnSubmitStatement(typeof(JavascriptNS), "ClientFormInputValidator", js);
		}

		private static string GetJavascript(string errorMessage) {
			// JavaScriptStringEncode escapes quotes and line breaks, so the message cannot end the
			// single-quoted literal early.
			return "if(!im_ClientFormInputValidate('" + HttpUtility.JavaScriptStringEncode(errorMessage) + "')) return false;";
		}

	}
}
