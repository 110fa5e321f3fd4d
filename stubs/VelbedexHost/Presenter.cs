// Stand-in for the phone's screens (MvvmCross's Android presenter and views): loads each
// requested view model the MvvmCross way, keeps a back stack, prints the shown screen and runs
// the user's commands on it.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Windows.Input;
using MvvmCross.Core.ViewModels;
using MvvmCross.Core.Views;
using MvvmCross.Platform;
using Plugin.Connectivity;
using Velbedex.Core.Contracts.ViewModels;
using Velbedex.Core.ViewModels;

namespace VelbedexHost
{
    public class Presenter : IMvxViewDispatcher
    {
        private readonly Phone _phone;
        private readonly List<IMvxViewModel> _stack = new List<IMvxViewModel>();
        private readonly HashSet<IMvxViewModel> _startedTabs = new HashSet<IMvxViewModel>();

        public Presenter(Phone phone)
        {
            _phone = phone;
        }

        public IMvxViewModel Current
        {
            get { lock (_stack) return _stack.LastOrDefault(); }
        }

        public bool ShowViewModel(MvxViewModelRequest request)
        {
            var viewModel = MvxViewModelLoader.LoadViewModel(request);
            if (viewModel is MainViewModel main)
            {
                // The main view's badge of unread notifications.
                main.UnreadedNotificationCountChanged += (sender, count) => _phone.Output.WriteLine($"[badge] {count ?? "none"}");
            }
            // The snackbars of the question and solution views.
            if (viewModel is QuestionViewModel question)
            {
                question.ShowSnackbar += text => _phone.Output.WriteLine($"[snackbar] {text}");
            }
            if (viewModel is SolutionViewModel solution)
            {
                solution.ShowSnackbar += text => _phone.Output.WriteLine($"[snackbar] {text}");
            }
            lock (_stack)
            {
                _stack.Add(viewModel);
            }
            Print();
            return true;
        }

        public bool ChangePresentation(MvxPresentationHint hint)
        {
            switch (hint)
            {
                case MvxClosePresentationHint close:
                    bool revealed;
                    lock (_stack)
                    {
                        revealed = _stack.LastOrDefault() == close.ViewModelToClose;
                        _stack.Remove(close.ViewModelToClose);
                    }
                    Print();
                    if (revealed)
                    {
                        NavigatedBack(close.ViewModelToClose);
                    }
                    return true;
                case ClearHistoryPresentationHint _:
                    // Back to the sign-in screen, as after a sign-out: a failed token refresh
                    // leaves the token in place, so the app start would open the main screen again.
                    lock (_stack)
                    {
                        if (_stack.Count == 1 && _stack[0] is AuthorisationViewModel)
                        {
                            return true;
                        }
                        _stack.Clear();
                    }
                    return ShowViewModel(new MvxViewModelRequest { ViewModelType = typeof(AuthorisationViewModel) });
                case DeepLinkPresentationHint deepLink:
                    foreach (var item in deepLink.List)
                    {
                        ShowViewModel(new MvxViewModelRequest
                        {
                            ViewModelType = item.ViewModel,
                            ParameterValues = MvxViewModelLoader.ToSimplePropertyDictionary(item.Parameter)
                        });
                    }
                    return true;
                case DiscoverPresentationHint _:
                    lock (_stack)
                    {
                        var main = _stack.FindLastIndex(vm => vm is MainViewModel);
                        if (main < 0)
                        {
                            return false;
                        }
                        _stack.RemoveRange(main + 1, _stack.Count - main - 1);
                    }
                    OpenTab(nameof(MainViewModel.QuestionsViewModel));
                    return true;
                default:
                    return false;
            }
        }

        /// <summary>
        /// Opens a view model the main screen holds, as the Android main view does.
        /// </summary>
        public void OpenTab(string name)
        {
            var main = Current as MainViewModel ?? throw new InvalidOperationException("Tabs are on the main screen.");
            var property = typeof(MainViewModel).GetProperty(name) ?? typeof(MainViewModel).GetProperty(name + "ViewModel");
            var tab = (IMvxViewModel)property.GetValue(main);
            main.IsNotificationViewSelected = tab is NotificationsViewModel;
            lock (_stack)
            {
                _stack.Add(tab);
            }
            if (_startedTabs.Add(tab))
            {
                tab.Start();
            }
            Print();
        }

        public void Back()
        {
            IMvxViewModel left = null;
            lock (_stack)
            {
                if (_stack.Count > 1)
                {
                    if (_stack[_stack.Count - 2] is MainViewModel main)
                    {
                        main.IsNotificationViewSelected = false;
                    }
                    left = _stack[_stack.Count - 1];
                    _stack.RemoveAt(_stack.Count - 1);
                }
            }
            Print();
            if (left != null)
            {
                NavigatedBack(left);
            }
        }

        /// <summary>
        /// As the Android main view's back (a screen's Close goes through it too): the screen
        /// returned to gets the left screen's BackParameter.
        /// </summary>
        private void NavigatedBack(IMvxViewModel left)
        {
            (Current as INavigateBack)?.NavigateBack((left as INavigateBack)?.BackParameter, false);
        }

        /// <summary>
        /// One line of the user's: show | set PROPERTY VALUE | set PROPERTY LIST N | run COMMAND [LIST INDEX | TEXT | Property=value;…] |
        /// open TAB | back | more | offline | online.
        /// </summary>
        public void Execute(string line)
        {
            var words = line.Trim().Split(new[] { ' ' }, 3, StringSplitOptions.RemoveEmptyEntries);
            try
            {
                switch (words.FirstOrDefault())
                {
                    case null:
                    case "show":
                        Print();
                        break;
                    case "set":
                        var property = Current.GetType().GetProperty(words[1]);
                        // "LIST N" selects item N of a list, as a tap on a list row sets the bound selection.
                        var item = words.Length > 2 && property.PropertyType != typeof(string) ? Argument(words[2]) : null;
                        property.SetValue(Current, item != null && property.PropertyType.IsInstanceOfType(item)
                            ? item : MvxViewModelLoader.Parse(words.Length > 2 ? words[2] : "", property.PropertyType));
                        break;
                    case "run":
                        var target = Current.GetType().GetProperty(words[1]).GetValue(Current);
                        if (!(target is ICommand) && target is IEnumerable menu && words.Length > 2 && int.TryParse(words[2], out var index))
                        {
                            // A tap on item N of a menu list runs the item's own command.
                            var tapped = menu.Cast<object>().ElementAt(index - 1);
                            ((ICommand)tapped.GetType().GetProperty("Command").GetValue(tapped)).Execute(null);
                            break;
                        }
                        var argument = words.Length > 2 ? Argument(words[2]) : null;
                        ((ICommand)target).Execute(argument == null ? null : Parameter(target, argument));
                        break;
                    case "open":
                        OpenTab(words[1]);
                        break;
                    case "back":
                        Back();
                        break;
                    case "more":
                        LoadMore();
                        break;
                    case "offline":
                    case "online":
                        ((Connectivity)CrossConnectivity.Current).IsConnected = words[0] == "online";
                        _phone.Output.WriteLine($"[network] {words[0]}");
                        break;
                    default:
                        _phone.Output.WriteLine("Commands: show | set PROPERTY VALUE | set PROPERTY LIST N | run COMMAND [LIST INDEX | TEXT | Property=value;…] | open TAB | back | more | offline | online | quit");
                        break;
                }
            }
            catch (Exception exception)
            {
                _phone.Output.WriteLine($"[host] {exception.GetBaseException().Message}");
            }
        }

        /// <summary>
        /// What the Android lists do when scrolled to their end.
        /// </summary>
        private void LoadMore()
        {
            if (Current is QuestionsViewModel questions)
            {
                questions.LoadMoreQuestions(questions.SelectedCategory.RequestString).ContinueWith(_ => Print());
            }
            else
            {
                ((ICommand)Current.GetType().GetProperty("LoadMoreCommand").GetValue(Current)).Execute(null);
            }
        }

        /// <summary>
        /// "LIST N" is item N of the screen's list LIST; anything else is the text itself.
        /// </summary>
        private object Argument(string text)
        {
            var words = text.Split(' ');
            if (words.Length == 2 && int.TryParse(words[1], out var index)
                && Current.GetType().GetProperty(words[0])?.GetValue(Current) is IEnumerable list && !(list is string))
            {
                return list.Cast<object>().ElementAt(index - 1);
            }
            return text;
        }

        /// <summary>
        /// The argument as the command's parameter, built here so that one that does not fit fails
        /// before the command runs: "Property=value;Property=value" fills an object's properties,
        /// as a view builds it (a rating bar's tap), and other text is parsed to the type.
        /// </summary>
        private static object Parameter(object command, object argument)
        {
            var type = command.GetType().IsGenericType ? command.GetType().GetGenericArguments()[0] : typeof(object);
            if (type.IsInstanceOfType(argument))
            {
                return argument;
            }
            if (!(argument is string text))
            {
                throw new InvalidCastException($"The command takes a {type.Name}, not a {argument.GetType().Name}.");
            }
            if (!type.IsClass)
            {
                return MvxViewModelLoader.Parse(text, type);
            }
            var parameter = Activator.CreateInstance(type);
            foreach (var pair in text.Split(';'))
            {
                var nameAndValue = pair.Split(new[] { '=' }, 2);
                var property = type.GetProperty(nameAndValue[0].Trim());
                if (nameAndValue.Length < 2 || property == null)
                {
                    throw new FormatException($"{type.Name} takes Property=value;Property=value, of: "
                        + string.Join(", ", type.GetProperties().Select(p => p.Name)));
                }
                property.SetValue(parameter, MvxViewModelLoader.Parse(nameAndValue[1].Trim(), property.PropertyType));
            }
            return parameter;
        }

        public void Print()
        {
            var viewModel = Current;
            if (viewModel == null)
            {
                return;
            }
            var output = new List<string> { $"== {viewModel.GetType().Name} ==" };
            var commands = new List<string>();
            foreach (var property in viewModel.GetType().GetProperties(BindingFlags.Public | BindingFlags.Instance))
            {
                if (typeof(ICommand).IsAssignableFrom(property.PropertyType))
                {
                    commands.Add(property.Name);
                }
                else if (typeof(IMvxViewModel).IsAssignableFrom(property.PropertyType))
                {
                    output.Add($"  tab {property.Name}");
                }
                else if (property.GetIndexParameters().Length == 0)
                {
                    try
                    {
                        output.AddRange(Describe(property.Name, property.GetValue(viewModel)));
                    }
                    catch (Exception exception)
                    {
                        output.Add($"  {property.Name}: ({exception.GetBaseException().Message})");
                    }
                }
            }
            output.Add("  commands: " + string.Join(", ", commands));
            _phone.Output.WriteLine(string.Join(Environment.NewLine, output));
        }

        private static IEnumerable<string> Describe(string name, object value)
        {
            if (value is IEnumerable list && !(value is string))
            {
                var items = list.Cast<object>().ToList();
                yield return $"  {name}: {items.Count} items";
                for (var i = 0; i < items.Count; i++)
                {
                    yield return $"    {i + 1}. {Text(items[i])}";
                }
            }
            else
            {
                yield return $"  {name}: {Text(value)}";
            }
        }

        /// <summary>
        /// A value as text; an object as its simple properties.
        /// </summary>
        private static string Text(object value)
        {
            if (value == null)
            {
                return "null";
            }
            var type = value.GetType();
            if (type.IsPrimitive || type.IsEnum || value is string || value is DateTime || value is decimal)
            {
                var text = Convert.ToString(value, CultureInfo.InvariantCulture);
                return text.Length > 160 ? text.Substring(0, 160) + "…" : text;
            }
            var simple = MvxViewModelLoader.ToSimplePropertyDictionary(value)
                .Where(pair => !string.IsNullOrEmpty(pair.Value))
                .Select(pair => $"{pair.Key}={Text(pair.Value)}");
            return "{" + string.Join("; ", simple) + "}";
        }
    }
}
