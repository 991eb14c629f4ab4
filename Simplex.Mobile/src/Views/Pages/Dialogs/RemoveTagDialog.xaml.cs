/*
 * Code-behind for a dialog view derived from ViewBase; its only behavior is building its
 * XAML-defined layout on construction.
 */
using Senticode.Base.Extensions;
using Senticode.Base.Providers;
using Senticode.Xamarin.Tools.MVVM.Abstractions;

using Simplex.Mobile.ViewModels.Dialogs;

using Unity;

using Xamarin.Forms.Xaml;

using XF = Xamarin.Forms;

namespace Simplex.Mobile.Views.Pages.Dialogs
{
   [XamlCompilation(XamlCompilationOptions.Compile)]
   public partial class RemoveTagDialog : ViewBase
   {
      #region Data

      #endregion

      #region C'tor

      public RemoveTagDialog()
      {
         // Builds the elements declared in the paired XAML file; named elements stay null until
         // this runs.
         InitializeComponent();
      }

      #endregion
   }
}
