/*
 * Opens the scan method selection dialog as a popup and preselects the ScanMethod passed as the
 * parameter. The command is enabled again whether or not this succeeds.
 */
using System;
using Rg.Plugins.Popup.Extensions;
using Senticode.Xamarin.Tools.Core.Abstractions.Staff;
using Simplex.Common.Interfaces.Enums;
using Simplex.Common.Interfaces.Services.Scanner;
using Simplex.Mobile.Services.Factories;
using Simplex.Mobile.ViewModels.Dialogs;
using Unity;
using Xamarin.Forms;

namespace Simplex.Mobile.Commands.ScanCommands
{
    public class SelectScanMethodCommand : CommandBase
    {
        private readonly IUnityContainer _container;

        public SelectScanMethodCommand(IUnityContainer container)
        {
            _container = container;

            _container.RegisterInstance(this);
        }

        public override async void Execute(object parameter)
        {
            Disable();

            try
            {
                // If the built page's binding context is not a SelectScanMethodDialogViewModel,
                // nothing is pushed.
                var page = _container.Resolve<DialogFactory>().ComposeDialog<SelectScanMethodDialogViewModel>();

                if (page.BindingContext is SelectScanMethodDialogViewModel viewModel)
                {
                    // A null parameter selects Rfid. A non-null parameter that is not a ScanMethod
                    // throws on the cast, the catch swallows it, and no popup opens.
                    viewModel.ScanMethod = (ScanMethod?)parameter ?? ScanMethod.Rfid;
                    // The false argument pushes the popup without animation.
                    await _container.Resolve<INavigation>().PushPopupAsync(page, false);
                }
            }
            catch (Exception e)
            {
                // ignored
            }
            finally
            {
                Enable();
            }
        }
    }
}
