// Stand-in for MvvmCross 5 (not served by the registry): commands and value converters.
using System;
using System.Globalization;
using System.Threading.Tasks;
using System.Windows.Input;

namespace MvvmCross.Core.ViewModels
{
    public interface IMvxCommand : ICommand
    {
        void RaiseCanExecuteChanged();

        void Execute();

        bool CanExecute();
    }

    public abstract class MvxCommandBase : IMvxCommand
    {
        public event EventHandler CanExecuteChanged;

        public void RaiseCanExecuteChanged()
        {
            CanExecuteChanged?.Invoke(this, EventArgs.Empty);
        }

        public void Execute()
        {
            Execute(null);
        }

        public bool CanExecute()
        {
            return CanExecute(null);
        }

        public abstract bool CanExecute(object parameter);

        public abstract void Execute(object parameter);

        /// <summary>
        /// The parameter converted to T: null gives the default, text is parsed.
        /// </summary>
        protected static T ConvertParameter<T>(object parameter)
        {
            if (parameter == null)
            {
                return default(T);
            }
            if (parameter is T value)
            {
                return value;
            }
            return (T)MvxViewModelLoader.Parse(Convert.ToString(parameter, CultureInfo.InvariantCulture), typeof(T));
        }
    }

    public class MvxCommand : MvxCommandBase
    {
        private readonly Action _execute;
        private readonly Func<bool> _canExecute;

        public MvxCommand(Action execute, Func<bool> canExecute = null)
        {
            _execute = execute;
            _canExecute = canExecute;
        }

        public override bool CanExecute(object parameter) => _canExecute?.Invoke() ?? true;

        public override void Execute(object parameter)
        {
            if (CanExecute(parameter))
            {
                _execute();
            }
        }
    }

    public class MvxCommand<T> : MvxCommandBase
    {
        private readonly Action<T> _execute;
        private readonly Func<T, bool> _canExecute;

        public MvxCommand(Action<T> execute, Func<T, bool> canExecute = null)
        {
            _execute = execute;
            _canExecute = canExecute;
        }

        public override bool CanExecute(object parameter) => _canExecute?.Invoke(ConvertParameter<T>(parameter)) ?? true;

        public override void Execute(object parameter)
        {
            if (CanExecute(parameter))
            {
                _execute(ConvertParameter<T>(parameter));
            }
        }
    }

    /// <summary>
    /// Runs do not overlap: while one runs, CanExecute is false.
    /// </summary>
    public abstract class MvxAsyncCommandBase : MvxCommandBase
    {
        private bool _isRunning;

        public override bool CanExecute(object parameter) => !_isRunning && CanExecuteCore(parameter);

        public override async void Execute(object parameter)
        {
            await ExecuteAsync(parameter);
        }

        public async Task ExecuteAsync(object parameter = null)
        {
            if (!CanExecute(parameter))
            {
                return;
            }
            _isRunning = true;
            RaiseCanExecuteChanged();
            try
            {
                await ExecuteCore(parameter);
            }
            finally
            {
                _isRunning = false;
                RaiseCanExecuteChanged();
            }
        }

        protected abstract bool CanExecuteCore(object parameter);

        protected abstract Task ExecuteCore(object parameter);
    }

    public class MvxAsyncCommand : MvxAsyncCommandBase
    {
        private readonly Func<Task> _execute;
        private readonly Func<bool> _canExecute;

        public MvxAsyncCommand(Func<Task> execute, Func<bool> canExecute = null)
        {
            _execute = execute;
            _canExecute = canExecute;
        }

        protected override bool CanExecuteCore(object parameter) => _canExecute?.Invoke() ?? true;

        protected override Task ExecuteCore(object parameter) => _execute();
    }

    public class MvxAsyncCommand<T> : MvxAsyncCommandBase
    {
        private readonly Func<T, Task> _execute;
        private readonly Func<T, bool> _canExecute;

        public MvxAsyncCommand(Func<T, Task> execute, Func<T, bool> canExecute = null)
        {
            _execute = execute;
            _canExecute = canExecute;
        }

        protected override bool CanExecuteCore(object parameter) => _canExecute?.Invoke(ConvertParameter<T>(parameter)) ?? true;

        protected override Task ExecuteCore(object parameter) => _execute(ConvertParameter<T>(parameter));
    }
}

namespace MvvmCross.Platform.Converters
{
    public interface IMvxValueConverter
    {
        object Convert(object value, Type targetType, object parameter, CultureInfo culture);
    }

    public abstract class MvxValueConverter<TFrom, TTo> : IMvxValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return Convert((TFrom)value, targetType, parameter, culture);
        }

        protected virtual TTo Convert(TFrom value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
