// Stands in for the Senticode.Xamarin.Tools.Core library: XAML markup extensions for localised text and animated commands.
using System;
using System.Globalization;
using System.Threading.Tasks;
using System.Windows.Input;
using Senticode.Xamarin.Tools.Core.Abstractions.Staff;
using Senticode.Xamarin.Tools.Core.Localize;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Senticode.Xamarin.Tools.Core.MarkupExtensions
{
    /// <summary>
    /// The localised text of ResourceKey, or of the key that Binding yields; it follows culture changes.
    /// </summary>
    public class LocalizeExtension : IMarkupExtension<BindingBase>
    {
        public string ResourceKey { get; set; }

        public BindingBase Binding { get; set; }

        public BindingBase ProvideValue(IServiceProvider serviceProvider)
        {
            var binding = new MultiBinding { Converter = new LocalizeConverter(), ConverterParameter = ResourceKey };
            binding.Bindings.Add(new Binding(nameof(LocalizeSource.Culture), source: LocalizeSource.Instance));
            if (Binding != null)
            {
                binding.Bindings.Add(Binding);
            }

            return binding;
        }

        object IMarkupExtension.ProvideValue(IServiceProvider serviceProvider) => ProvideValue(serviceProvider);

        private class LocalizeConverter : IMultiValueConverter
        {
            public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
            {
                var key = parameter as string ?? (values.Length > 1 ? values[1] as string : null);
                return key == null ? string.Empty : key.L();
            }

            public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
            {
                throw new NotSupportedException();
            }
        }
    }

    /// <summary>
    /// The command that Binding yields, run between the start and the end animation of the tapped view.
    /// </summary>
    public class AnimationCommandExtension : IMarkupExtension<BindingBase>
    {
        public BindingBase Binding { get; set; }

        public ExternalObjectAnimationBase StartAnimation { get; set; }

        public ExternalObjectAnimationBase EndAnimation { get; set; }

        public BindingBase ProvideValue(IServiceProvider serviceProvider)
        {
            var target = (serviceProvider?.GetService(typeof(IProvideValueTarget)) as IProvideValueTarget)?.TargetObject as Element;
            var binding = new MultiBinding { Converter = new CommandWrapper(this, target) };
            binding.Bindings.Add(Binding);
            return binding;
        }

        object IMarkupExtension.ProvideValue(IServiceProvider serviceProvider) => ProvideValue(serviceProvider);

        private class CommandWrapper : IMultiValueConverter
        {
            private readonly AnimationCommandExtension _extension;
            private readonly Element _target;

            public CommandWrapper(AnimationCommandExtension extension, Element target)
            {
                _extension = extension;
                _target = target;
            }

            public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
            {
                return values[0] is ICommand command ? new AnimatedCommand(command, _extension, _target) : null;
            }

            public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
            {
                throw new NotSupportedException();
            }
        }

        private class AnimatedCommand : ICommand
        {
            private readonly ICommand _command;
            private readonly AnimationCommandExtension _extension;
            private readonly Element _target;

            public AnimatedCommand(ICommand command, AnimationCommandExtension extension, Element target)
            {
                _command = command;
                _extension = extension;
                _target = target;
            }

            public event EventHandler CanExecuteChanged
            {
                add => _command.CanExecuteChanged += value;
                remove => _command.CanExecuteChanged -= value;
            }

            public bool CanExecute(object parameter) => _command.CanExecute(parameter);

            public async void Execute(object parameter)
            {
                // The tapped view: a gesture recogniser's parent, or the element itself.
                var view = _target as View ?? _target?.Parent as View;
                await Play(_extension.StartAnimation, view);
                if (_command.CanExecute(parameter))
                {
                    _command.Execute(parameter);
                }

                await Play(_extension.EndAnimation, view);
            }

            private static Task Play(ExternalObjectAnimationBase animation, View view)
            {
                return animation == null ? Task.CompletedTask : animation.Play(view);
            }
        }
    }
}
