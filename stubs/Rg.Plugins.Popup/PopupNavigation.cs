// Stand-in for Rg.Plugins.Popup's PopupNavigation, which no registry here serves: a stack of open
// popups that the platform shows above the current page. Pushing gives the popup its appearing,
// popping its disappearing.
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Rg.Plugins.Popup.Pages;

namespace Rg.Plugins.Popup.Services
{
    public class PopupNavigation
    {
        public static PopupNavigation Instance { get; } = new PopupNavigation();

        readonly List<PopupPage> _stack = new List<PopupPage>();

        public IReadOnlyList<PopupPage> PopupStack => _stack;

        /// <summary>
        /// Raised after each push or pop, so the platform can show the change.
        /// </summary>
        public event EventHandler Changed;

        /// <summary>
        /// Drops every popup and listener without their disappearing; the platform calls it on Init.
        /// </summary>
        internal void Clear()
        {
            _stack.Clear();
            Changed = null;
        }

        public Task PushAsync(PopupPage page, bool animate = true)
        {
            _stack.Add(page);
            page.SendAppearing();
            page.AppearingAnimationEnd();
            Changed?.Invoke(this, EventArgs.Empty);
            return Task.CompletedTask;
        }

        public Task PopAsync(bool animate = true)
        {
            if (_stack.Count == 0)
                throw new IndexOutOfRangeException("No popup to pop.");
            var page = _stack[_stack.Count - 1];
            page.DisappearingAnimationBegin();
            _stack.Remove(page);
            page.SendDisappearing();
            Changed?.Invoke(this, EventArgs.Empty);
            return Task.CompletedTask;
        }
    }
}
