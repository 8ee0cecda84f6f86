// Stand-in for Rg.Plugins.Popup's PopupNavigation: a stack of popup pages, sending them Appearing and Disappearing.
using System.Collections.Generic;
using System.Threading.Tasks;
using Rg.Plugins.Popup.Pages;

namespace Rg.Plugins.Popup.Services
{
    public static class PopupNavigation
    {
        public static PopupNavigationImpl Instance { get; } = new PopupNavigationImpl();
    }

    public class PopupNavigationImpl
    {
        readonly List<PopupPage> stack = new List<PopupPage>();

        public IReadOnlyList<PopupPage> PopupStack => stack.AsReadOnly();

        /// <summary>
        /// The animate flag is ignored and the task completes at once, whereas the library plays
        /// the popup's animation before completing.
        /// </summary>
        public Task PushAsync(PopupPage page, bool animate = true)
        {
            stack.Add(page);
            page.SendAppearing();
            page.SendAppearingAnimationEnd();
            return Task.CompletedTask;
        }

        public Task PopAsync(bool animate = true)
        {
            if (stack.Count == 0)
                return Task.CompletedTask;
            return RemovePageAsync(stack[stack.Count - 1], animate);
        }

        public async Task PopAllAsync(bool animate = true)
        {
            while (stack.Count > 0)
                await RemovePageAsync(stack[stack.Count - 1], animate);
        }

        public Task RemovePageAsync(PopupPage page, bool animate = true)
        {
            if (stack.Remove(page))
                page.SendDisappearing();
            return Task.CompletedTask;
        }
    }
}
