using System;
using LORVAVEX.Core.Annotations;

namespace LORVAVEX.Annotations
{
  /// <summary>
  /// ASP.NET MVC attribute. When applied to a parameter of an attribute,
  /// indicates that this parameter is an MVC display template name or display template path, e.g.
  /// <code>
  /// [AspMvcDisplayTemplate]
  /// public ActionResult Foo() {}
  /// <br/>
  /// public ActionResult Test(dynamic model) {
  ///   return View(Url.DisplayTemplatePath(model));
  /// }
  /// </code>
  /// </summary>
  [AttributeUsage(AttributeTargets.Parameter)]
  public sealed class AspMvcDisplayTemplateAttribute : Attribute
  {
  }

  /// <summary>
  /// ASP.NET MVC attribute. When applied to a parameter of an attribute,
  /// indicates  that this parameter is an MVC editor template name or display template path, e.g.
  /// <code>
  /// [AspMvcEditorTemplate]
  /// public ActionResult Foo() {}
  /// <br/>
  /// public ActionResult Test(dynamic model) {
  ///   return View(Url.EditorTemplatePath(model));
  /// }
  /// </code>
  /// </summary>
  [AttributeUsage(AttributeTargets.Parameter)]
  public sealed class AspMvcEditorTemplateAttribute : Attribute
  {
  }

  /// <summary>
  /// ASP.NET MVC attribute. When applied to a string parameter of an attribute
  /// (or a method returning string), indicates that this string is an MVC view name.
  /// For example, the following method:
  /// <code>
  /// [AspMvcView]
  /// public string ViewName() {...}
  /// </code>
  /// is an implicit usage of a view, even if it does not contain any strings directly.
  /// <br/>
  /// When applied to a method parameter, indicates that it's an MVC action name:
  /// <code>
  /// public ActionResult Foo() {
  ///   return RedirectToAction("Foo");
  /// }
  /// </code>
  /// </summary>
  [AttributeUsage(AttributeTargets.Method | AttributeTargets.Parameter)]
  public sealed class AspMvcViewAttribute : PathReferenceAttribute
  {
  }

  /// <summary>
  /// ASP.NET MVC attribute. When applied to a parameter of an attribute,
  /// indicates that this parameter is an MVC action name, e.g.
  /// <code>
  /// [ActionName("Foo")]
  /// public ActionResult Login(string returnUrl) {
  ///   ViewBag.ReturnUrl = Url.Action("Foo"); // OK
  ///   return RedirectToAction("Bar"); // Error: Cannot resolve action
  /// }
  /// </code>
  /// </summary>
  [AttributeUsage(AttributeTargets.Property | AttributeTargets.Parameter)]
  public sealed class AspMvcActionSelectorAttribute : Attribute
  {
  }

  /// <summary>
  /// Razor attribute. Indicates that a parameter or a method is a Razor section.
  /// Use this attribute for custom wrappers similar to
  /// <c>System.Web.WebPages.WebPageBase.RenderSection(String)</c>:
  /// <code>
  /// public static IHtmlString LabeledSection(this HtmlHelper html, string name, string label, [RazorSection] Func&lt;dynamic, IHtmlString> template) {
  ///   return html.DisplayFor(m => template(m));
  /// }
  /// <br/>
  /// LabeledSection(html, "Error", Error).Render();
  ///
  /// <br/>
  /// Please see @link{http://blogs.jetbrains.com/dotnet/2014/09/22/resharper-9-practical-tips-razor/} for more information. 
  /// </code>
  /// </summary>
  [AttributeUsage(AttributeTargets.Method | AttributeTargets.Parameter, Inherited = true)]
  public sealed class RazorSectionAttribute : Attribute
  {
  }
}
