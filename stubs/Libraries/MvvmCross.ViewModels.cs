// Stand-in for MvvmCross 5 (not served by the registry): view models, property change,
// navigation requests, presentation hints, the application and the view-model loader.
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Globalization;
using System.Linq;
using System.Linq.Expressions;
using System.Reflection;
using System.Runtime.CompilerServices;
using MvvmCross.Core.Views;
using MvvmCross.Platform;
using MvvmCross.Platform.Core;

namespace MvvmCross.Platform.Core
{
    public abstract class MvxMainThreadDispatchingObject
    {
        /// <summary>
        /// The hosts of this stand-in have no UI thread of their own, so the action runs on the
        /// calling thread.
        /// </summary>
        protected void InvokeOnMainThread(Action action)
        {
            action();
        }
    }
}

namespace MvvmCross.Core.Views
{
    using MvvmCross.Core.ViewModels;

    public interface IMvxViewDispatcher
    {
        bool ShowViewModel(MvxViewModelRequest request);

        bool ChangePresentation(MvxPresentationHint hint);
    }
}

namespace MvvmCross.Core.ViewModels
{
    public abstract class MvxNotifyPropertyChanged : MvxMainThreadDispatchingObject, INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;

        protected void RaisePropertyChanged<T>(Expression<Func<T>> property)
        {
            var body = property.Body as MemberExpression
                ?? (MemberExpression)((UnaryExpression)property.Body).Operand;
            RaisePropertyChanged(body.Member.Name);
        }

        protected void RaisePropertyChanged([CallerMemberName] string whichProperty = "")
        {
            InvokeOnMainThread(() => PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(whichProperty)));
        }

        protected bool SetProperty<T>(ref T storage, T value, [CallerMemberName] string propertyName = null)
        {
            if (EqualityComparer<T>.Default.Equals(storage, value))
            {
                return false;
            }

            storage = value;
            RaisePropertyChanged(propertyName);
            return true;
        }
    }

    public class MvxPresentationHint
    {
    }

    public class MvxClosePresentationHint : MvxPresentationHint
    {
        public MvxClosePresentationHint(IMvxViewModel viewModelToClose)
        {
            ViewModelToClose = viewModelToClose;
        }

        public IMvxViewModel ViewModelToClose { get; }
    }

    public class MvxViewModelRequest
    {
        public Type ViewModelType { get; set; }

        public IDictionary<string, string> ParameterValues { get; set; }

        public IDictionary<string, string> PresentationValues { get; set; }
    }

    public abstract class MvxNavigatingObject : MvxNotifyPropertyChanged
    {
        protected bool ShowViewModel<TViewModel>(object parameterValuesObject = null)
            where TViewModel : IMvxViewModel
        {
            return Mvx.Resolve<IMvxViewDispatcher>().ShowViewModel(new MvxViewModelRequest
            {
                ViewModelType = typeof(TViewModel),
                ParameterValues = MvxViewModelLoader.ToSimplePropertyDictionary(parameterValuesObject)
            });
        }

        protected bool ChangePresentation(MvxPresentationHint hint)
        {
            return Mvx.Resolve<IMvxViewDispatcher>().ChangePresentation(hint);
        }

        protected bool Close(IMvxViewModel viewModel)
        {
            return ChangePresentation(new MvxClosePresentationHint(viewModel));
        }
    }

    public interface IMvxViewModel
    {
        void Start();
    }

    public abstract class MvxViewModel : MvxNavigatingObject, IMvxViewModel
    {
        public virtual void Start()
        {
        }
    }

    public interface IMvxAppStart
    {
        void Start(object hint = null);
    }

    public abstract class MvxApplication
    {
        public virtual void Initialize()
        {
        }

        /// <summary>
        /// Every non-abstract class of the application's assembly with a public constructor.
        /// </summary>
        protected IEnumerable<Type> CreatableTypes()
        {
            return GetType().GetTypeInfo().Assembly.GetTypes()
                .Where(t => t.IsClass && !t.IsAbstract && t.GetConstructors().Any());
        }

        protected void RegisterAppStart(IMvxAppStart appStart)
        {
            Mvx.RegisterSingleton(appStart);
        }
    }

    public class MvxObservableCollection<T> : ObservableCollection<T>
    {
        public MvxObservableCollection()
        {
        }

        public MvxObservableCollection(IEnumerable<T> items) : base(items)
        {
        }
    }

    /// <summary>
    /// Loads a requested view model as MvvmCross does: constructed through the IoC, every public
    /// Init called with the request's values matched to its parameters by exact name, then Start.
    /// </summary>
    public static class MvxViewModelLoader
    {
        public static IMvxViewModel LoadViewModel(MvxViewModelRequest request)
        {
            var viewModel = (IMvxViewModel)Mvx.IocConstruct(request.ViewModelType);
            var values = request.ParameterValues ?? new Dictionary<string, string>();
            foreach (var init in request.ViewModelType.GetMethods().Where(m => m.Name == "Init"))
            {
                var parameters = init.GetParameters();
                object[] arguments;
                if (parameters.Length == 1 && !IsSimple(parameters[0].ParameterType))
                {
                    var parameterObject = Activator.CreateInstance(parameters[0].ParameterType);
                    foreach (var property in parameterObject.GetType().GetProperties().Where(p => p.CanWrite))
                    {
                        if (values.TryGetValue(property.Name, out var text))
                        {
                            property.SetValue(parameterObject, Parse(text, property.PropertyType));
                        }
                    }
                    arguments = new[] { parameterObject };
                }
                else
                {
                    arguments = parameters
                        .Select(p => values.TryGetValue(p.Name, out var text) ? Parse(text, p.ParameterType) : Default(p.ParameterType))
                        .ToArray();
                }
                try
                {
                    init.Invoke(viewModel, arguments);
                }
                catch (TargetInvocationException exception)
                {
                    throw exception.InnerException;
                }
            }
            viewModel.Start();
            return viewModel;
        }

        /// <summary>
        /// Each public property of a simple type, under its exact name, as text.
        /// </summary>
        public static IDictionary<string, string> ToSimplePropertyDictionary(object parameterValuesObject)
        {
            var result = new Dictionary<string, string>();
            if (parameterValuesObject == null)
            {
                return result;
            }
            foreach (var property in parameterValuesObject.GetType().GetProperties().Where(p => p.CanRead && IsSimple(p.PropertyType)))
            {
                result[property.Name] = Convert.ToString(property.GetValue(parameterValuesObject), CultureInfo.InvariantCulture);
            }
            return result;
        }

        public static object Parse(string text, Type type)
        {
            var underlying = Nullable.GetUnderlyingType(type);
            if (text == null || (underlying != null && text.Length == 0))
            {
                return Default(type);
            }
            type = underlying ?? type;
            if (type == typeof(string))
            {
                return text;
            }
            if (type.IsEnum)
            {
                return Enum.Parse(type, text, true);
            }
            if (type == typeof(Guid))
            {
                return Guid.Parse(text);
            }
            return Convert.ChangeType(text, type, CultureInfo.InvariantCulture);
        }

        private static object Default(Type type)
        {
            return type.IsValueType ? Activator.CreateInstance(type) : null;
        }

        private static bool IsSimple(Type type)
        {
            type = Nullable.GetUnderlyingType(type) ?? type;
            return type.IsPrimitive || type.IsEnum || type == typeof(string) || type == typeof(decimal)
                || type == typeof(Guid) || type == typeof(DateTime);
        }
    }
}
