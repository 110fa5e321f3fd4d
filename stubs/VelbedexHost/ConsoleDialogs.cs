// Stand-in for the phone's dialogs (Acr.UserDialogs on Android): alerts and toasts are printed,
// confirms and action sheets are answered by the user's next line.
using System;
using System.Linq;
using System.Threading.Tasks;
using Acr.UserDialogs;

namespace VelbedexHost
{
    public class ConsoleDialogs : IUserDialogs
    {
        private readonly Phone _phone;

        public ConsoleDialogs(Phone phone)
        {
            _phone = phone;
        }

        public IDisposable Alert(string message, string title = null, string okText = null)
        {
            _phone.Output.WriteLine($"[alert] {title}{(title == null ? "" : ": ")}{message}");
            return null;
        }

        public Task AlertAsync(string message, string title = null, string okText = null)
        {
            Alert(message, title, okText);
            return Task.CompletedTask;
        }

        public async Task<bool> ConfirmAsync(string message, string title = null, string okText = null, string cancelText = null)
        {
            var answer = await _phone.Ask($"[confirm] {title}: {message} (y = {okText ?? "OK"}, n = {cancelText ?? "Cancel"})");
            return answer.Trim().StartsWith("y", StringComparison.OrdinalIgnoreCase);
        }

        public Task<bool> ConfirmAsync(ConfirmConfig config)
        {
            return ConfirmAsync(config.Message, config.Title, config.OkText, config.CancelText);
        }

        public IDisposable ActionSheet(ActionSheetConfig config)
        {
            var options = string.Join(", ", config.Options.Select((option, i) => $"{i + 1} = {option.Text}"));
            _phone.Ask($"[choose] {config.Title} ({options})").ContinueWith(answer =>
            {
                if (int.TryParse(answer.Result, out var choice) && choice >= 1 && choice <= config.Options.Count)
                {
                    config.Options[choice - 1].Action?.Invoke();
                }
            });
            return null;
        }

        public void ShowLoading(string title = null)
        {
            _phone.Output.WriteLine($"[loading] {title}");
        }

        public void HideLoading()
        {
        }

        public void ShowError(string message, int timeoutMillis = 2000)
        {
            _phone.Output.WriteLine($"[error] {message}");
        }
    }
}
