/*
 * Shows a page with an error message taken from session state. The constructor records the page's
 * virtual path. On the first construction it also wraps the page's file dependencies into a static
 * object. FrameworkInitialize builds the control tree: a head with a title, a stylesheet link and
 * an icon link, then a form holding the error label. It then registers the wrapped dependencies
 * and turns on request input validation. Page_Load, run later by the page lifecycle, replaces the
 * label's preset text with the stored message when one exists.
 */
using System;
using System.Diagnostics;
using System.Web;
using System.Web.Profile;
using System.Web.SessionState;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;

namespace ASP
{
	public class errorpagebase_aspx : Page, IHttpHandler, IRequiresSessionState
	{
		protected Label ErrorTextLabel;

		protected HtmlForm form1;

		private static bool __initialized;

		private static object __fileDependencies;

		[DebuggerNonUserCode]
		public errorpagebase_aspx()
		{
			AppRelativeVirtualPath = "/errorpagebase.aspx";
			// The static flag means the file list is wrapped only once, and later instances reuse
			// the shared object that FrameworkInitialize registers for each page.
			if (!__initialized)
			{
				__fileDependencies = GetWrappedFileDependencies(new string[] { "/errorpagebase.aspx" });
				__initialized = true;
			}
		}

		protected void Page_Load(object sender, EventArgs e)
		{
			// Convert.ToString turns a missing session entry into an empty string, so the label
			// keeps its preset text only when nothing was stored. Any stored message replaces that
			// text, HTML-encoded, since a Label writes its text as markup.
			if (Convert.ToString(Session["exceptionMessage"]) != string.Empty)
			{
				ErrorTextLabel.Text = HttpUtility.HtmlEncode(Session["exceptionMessage"].ToString());
			}
		}

		/// <summary>
		/// Both properties cast the context's objects to the site's own types, so a different
		/// runtime type would throw InvalidCastException on access.
		/// </summary>
		protected DefaultProfile Profile => (DefaultProfile)base.Context.Profile;

		protected global_asax ApplicationInstance => (global_asax)base.Context.ApplicationInstance;

		[DebuggerNonUserCode]
		private HtmlTitle __BuildControlTitle()
		{
			HtmlTitle htmlTitle = new HtmlTitle();
			((IParserAccessor)htmlTitle).AddParsedSubObject(new LiteralControl("Error Page"));
			return htmlTitle;
		}

		[DebuggerNonUserCode]
		private HtmlLink __BuildControlStyleSheetLink()
		{
			HtmlLink htmlLink = new HtmlLink();
			htmlLink.Href = "~/Styles/styles.css";
			((IAttributeAccessor)htmlLink).SetAttribute("rel", "stylesheet");
			((IAttributeAccessor)htmlLink).SetAttribute("type", "text/css");
			return htmlLink;
		}

		[DebuggerNonUserCode]
		private HtmlLink __BuildControlIconLink()
		{
			HtmlLink htmlLink = new HtmlLink();
			((IAttributeAccessor)htmlLink).SetAttribute("rel", "Shortcut Icon");
			htmlLink.Href = "~/favicon.ico";
			return htmlLink;
		}

		[DebuggerNonUserCode]
		private HtmlHead __BuildControlHead()
		{
			HtmlHead htmlHead = new HtmlHead("head");
			IParserAccessor parserAccessor = htmlHead;
			parserAccessor.AddParsedSubObject(__BuildControlTitle());
			parserAccessor.AddParsedSubObject(__BuildControlStyleSheetLink());
			parserAccessor.AddParsedSubObject(__BuildControlIconLink());
			return htmlHead;
		}

		[DebuggerNonUserCode]
		private Label __BuildControlErrorTextLabel()
		{
			Label label = new Label();
			ErrorTextLabel = label;
			// The skin is applied before the ID, CSS class and text are set, so those settings are
			// made after any values the skin supplies.
			label.ApplyStyleSheetSkin(this);
			label.ID = "ErrorTextLabel";
			label.CssClass = "oColor";
			((IAttributeAccessor)label).SetAttribute("EnableViewState", "False");
			label.Text = "To continue, please send the next\nmessage to support@site.example:\n\n";
			return label;
		}

		[DebuggerNonUserCode]
		private HtmlForm __BuildControlform1()
		{
			HtmlForm htmlForm = new HtmlForm();
			form1 = htmlForm;
			htmlForm.ID = "form1";
			IParserAccessor parserAccessor = htmlForm;
			parserAccessor.AddParsedSubObject(new LiteralControl("\n            "));
			parserAccessor.AddParsedSubObject(__BuildControlErrorTextLabel());
			parserAccessor.AddParsedSubObject(new LiteralControl("\n                \n        "));
			return htmlForm;
		}

		[DebuggerNonUserCode]
		private void __BuildControlTree(errorpagebase_aspx __ctrl)
		{
			// Culture is initialized before any child is added, so it is in place while the tree
			// is built.
			InitializeCulture();
			IParserAccessor parserAccessor = __ctrl;
			parserAccessor.AddParsedSubObject(new LiteralControl("\n\n<!DOCTYPE html PUBLIC \"-//W3C//DTD XHTML 1.0 Transitional//EN\" \"http://www.w3.org/TR/xhtml1/DTD/xhtml1-transitional.dtd\">\n\n<html xmlns=\"http://www.w3.org/1999/xhtml\">\n"));
			// Children are added in document order, and the literal controls carry the surrounding
			// markup, so the output is these pieces joined in this sequence.
			parserAccessor.AddParsedSubObject(__BuildControlHead());
			parserAccessor.AddParsedSubObject(new LiteralControl("\n<body>\n    \n    "));
			parserAccessor.AddParsedSubObject(__BuildControlform1());
			parserAccessor.AddParsedSubObject(new LiteralControl("\n</body>\n</html>\n"));
		}

		[DebuggerNonUserCode]
		protected override void FrameworkInitialize()
		{
			base.FrameworkInitialize();
			__BuildControlTree(this);
			AddWrappedFileDependencies(__fileDependencies);
			// After this call, later reads of form values, query string or cookies are checked for
			// dangerous input and throw if it is found.
			base.Request.ValidateInput();
		}

		[DebuggerNonUserCode]
		public override int GetTypeHashCode()
		{
			// The framework uses this fixed value to identify the page type, for example when
			// checking view state.
			return -1630570099;
		}

		[DebuggerNonUserCode]
		public override void ProcessRequest(HttpContext context)
		{
			// The base call runs the whole page lifecycle, including FrameworkInitialize and then
			// Page_Load.
			base.ProcessRequest(context);
		}
	}
}
