// Stand-in for Acr.UserDialogs (API up to version 6; not served by the registry): the
// interface and its configuration classes. The host implements the dialogs.
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Acr.UserDialogs
{
    public interface IUserDialogs
    {
        IDisposable Alert(string message, string title = null, string okText = null);

        Task AlertAsync(string message, string title = null, string okText = null);

        Task<bool> ConfirmAsync(string message, string title = null, string okText = null, string cancelText = null);

        Task<bool> ConfirmAsync(ConfirmConfig config);

        IDisposable ActionSheet(ActionSheetConfig config);

        void ShowLoading(string title = null);

        void HideLoading();

        void ShowError(string message, int timeoutMillis = 2000);
    }

    public class ConfirmConfig
    {
        public string Message { get; set; }

        public string Title { get; set; }

        public string OkText { get; set; }

        public string CancelText { get; set; }
    }

    public class ActionSheetConfig
    {
        public string Title { get; set; }

        public IList<ActionSheetOption> Options { get; set; } = new List<ActionSheetOption>();
    }

    public class ActionSheetOption
    {
        public ActionSheetOption(string text, Action action = null, string iconName = null)
        {
            Text = text;
            Action = action;
            IconName = iconName;
        }

        public string Text { get; }

        public Action Action { get; }

        public string IconName { get; }
    }
}
