// Stand-in for FreshMvvm's FreshPageModelResolver: XPageModel gives page XPage (namespace N.ViewModels gives N.Pages).
using System;
using Xamarin.Forms;

namespace FreshMvvm
{
    public static class FreshPageModelResolver
    {
        public static Page ResolvePageModel<T>() where T : FreshBasePageModel
        {
            return ResolvePageModel<T>(null);
        }

        public static Page ResolvePageModel<T>(object initData) where T : FreshBasePageModel
        {
            return ResolvePageModel(typeof(T), initData, null);
        }

        internal static Page ResolvePageModel(Type pageModelType, object initData, FreshBasePageModel previousPageModel)
        {
            var pageType = GetPageType(pageModelType);
            var page = (Page)Activator.CreateInstance(pageType);
            // Needs a parameterless constructor; the real resolver builds page models through
            // FreshIOC, injecting their dependencies.
            var pageModel = (FreshBasePageModel)Activator.CreateInstance(pageModelType);

            pageModel.WireEvents(page);
            pageModel.CurrentPage = page;
            pageModel.CoreMethods = new PageModelCoreMethods(page, pageModel);
            pageModel.PreviousPageModel = previousPageModel;
            pageModel.Init(initData);
            page.BindingContext = pageModel;
            return page;
        }

        static Type GetPageType(Type pageModelType)
        {
            var name = pageModelType.Name.Replace("PageModel", "Page").Replace("ViewModel", "Page");
            var ns = pageModelType.Namespace;
            if (ns != null && (ns == "ViewModels" || ns.EndsWith(".ViewModels", StringComparison.Ordinal)))
                ns = ns.Substring(0, ns.Length - "ViewModels".Length) + "Pages";
            var fullName = string.IsNullOrEmpty(ns) ? name : ns + "." + name;
            var pageType = pageModelType.Assembly.GetType(fullName);
            if (pageType == null)
                throw new InvalidOperationException("No page " + fullName + " for " + pageModelType.FullName);
            return pageType;
        }
    }
}
