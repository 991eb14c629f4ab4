/*
 * Exposes the app's command objects through one object held in the Unity container. The
 * constructor puts this instance into the container, and RegisterTypes adds each command type.
 * Each property then resolves its command from the container when it is read.
 */
using Senticode.Xamarin.Tools.Core.Abstractions.Base;
using Senticode.Xamarin.Tools.Core.Interfaces.Base;
using Unity;

using Simplex.Mobile.Commands;
using Simplex.Mobile.Commands.Login;
using Simplex.Mobile.Commands.Navigation;
using Simplex.Mobile.Commands.ScanCommands;
using Simplex.Mobile.Commands.DataGridCommands;
using Simplex.Mobile.Commands.LifeCircle;

namespace Simplex.Mobile
{
    public class AppCommands : AppCommandsBase<AppSettings>
    {
        public AppCommands(IUnityContainer container)
            : base(container)
        {
            // Only the first AppCommands built on a container is registered. A later instance on
            // the same container leaves the earlier one in place, so resolving AppCommands keeps
            // returning that first object.
            if (!container.IsRegistered<AppCommands>())
                container.RegisterInstance(this);
        }

        /// <summary>
        /// Each property calls Resolve on every read. The registrations below give no lifetime
        /// manager, so Unity builds a fresh command each time. A caller that needs the same object
        /// across calls should keep the value it got.
        /// </summary>
        public NavigateToPageCommand NavigateToPageCommand => Container.Resolve<NavigateToPageCommand>();
        public NavigateToMenuCommand NavigateToMenuCommand => Container.Resolve<NavigateToMenuCommand>();
        public ScanQrCodeCommand ScanQrCodeCommand => Container.Resolve<ScanQrCodeCommand>();
        public ScanRfIdCodeCommand ScanRfIdCodeCommand => Container.Resolve<ScanRfIdCodeCommand>();
        public ScanRfidEditorCodeCommand ScanRfIdEditorCodeCommand => Container.Resolve<ScanRfidEditorCodeCommand>();
        public OpenLoginDialogCommand OpenLoginDialogCommand => Container.Resolve<OpenLoginDialogCommand>();
        public LoginCommand LoginCommand => Container.Resolve<LoginCommand>();
        public LogoutCommand LogoutCommand => Container.Resolve<LogoutCommand>();
        public RemoveTagCommand RemoveTagCommand => Container.Resolve<RemoveTagCommand>();
        public RemoveTagTedsCommand RemoveTagTedsCommand => Container.Resolve<RemoveTagTedsCommand>();
        public SelectScanMethodCommand SelectScanMethodCommand => Container.Resolve<SelectScanMethodCommand>();
        public ShowLargeImageCommand ShowLargeImageCommand => Container.Resolve<ShowLargeImageCommand>();
        public GlobalStatusInfoCommand GlobalStatusInfoCommand => Container.Resolve<GlobalStatusInfoCommand>();
        public CloseDialogCommand CloseDialogCommand => Container.Resolve<CloseDialogCommand>();
        public SortDataGridCommand SortDataGridCommand => Container.Resolve<SortDataGridCommand>();
        public SaveSelectedSensorCommand SaveSelectedSensorCommand => Container.Resolve<SaveSelectedSensorCommand>();
        
        /// <summary>
        /// Each type the properties above resolve has a matching registration here, chained on one
        /// container with Unity's default transient lifetime.
        /// </summary>
        public override void RegisterTypes(IUnityContainer container)
        {
            container.RegisterType<NavigateToPageCommand>()
                .RegisterType<NavigateToMenuCommand>()
                .RegisterType<ScanQrCodeCommand>()
                .RegisterType<ScanRfIdCodeCommand>()
                .RegisterType<ScanRfidEditorCodeCommand>()
                .RegisterType<OpenLoginDialogCommand>()
                .RegisterType<LoginCommand>()
                .RegisterType<LogoutCommand>()
                .RegisterType<GlobalStatusInfoCommand>()
                .RegisterType<SortDataGridCommand>()
                .RegisterType<CloseDialogCommand>()
                .RegisterType<SaveSelectedSensorCommand>()
                .RegisterType<RemoveTagCommand>()
                .RegisterType<RemoveTagTedsCommand>()
                .RegisterType<SelectScanMethodCommand>()
                .RegisterType<ShowLargeImageCommand>();
        }
    }
}
