/*
 * Sets up the application at startup. Every creatable type whose name ends in Repository, Manager
 * or Service is registered behind its interfaces as a lazy singleton. Local settings and the
 * concrete SyncManager are added next, configuration is loaded from an embedded resource, and
 * control then passes to AppStart.
 */
using System.Reflection;

using Velbedex.Core.ViewModels;
using MvvmCross.Core.ViewModels;
using MvvmCross.Platform.IoC;
using Acr.Settings;
using MvvmCross.Platform;
using Velbedex.Core.Managers.General;
using Velbedex.Core.Contracts.Managers;
using PCLAppConfig;

namespace Velbedex.Core
{
    public class App : MvxApplication
    {
        public static int QuestionId = -1;
        public static bool NeedOpenNotification = false;

        public override void Initialize()
        {
            //Name pattern...
            this.CreatableTypes()
                .EndingWith("Repository")
                .AsInterfaces()
                .RegisterAsLazySingleton();

            this.CreatableTypes()
                .EndingWith("Manager")
                .AsInterfaces()
                .RegisterAsLazySingleton();

            this.CreatableTypes()
                .EndingWith("Service")
                .AsInterfaces()
                .RegisterAsLazySingleton();

            // Settings.Local is registered as an instance, so every resolve of ISettings returns
            // that one object.
            Mvx.RegisterSingleton<ISettings>(Settings.Local);
            
            // Resolving SyncManager directly finds no interface registration, so the concrete type
            // is registered to return the same instance that serves the manager interfaces.
            Mvx.LazyConstructAndRegisterSingleton<SyncManager>(() => (SyncManager)Mvx.Resolve<IQuestionManager>());

            // The resource name must match the embedded file's namespace-qualified name, or
            // GetManifestResourceStream returns null.
            ConfigurationManager.Initialise(typeof(App).GetTypeInfo().Assembly.GetManifestResourceStream("Velbedex.Core.app.config"));
            
            //Start navigation...
            RegisterAppStart(new AppStart());
        }
    }
}
