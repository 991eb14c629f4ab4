using System;
using System.Threading.Tasks;
using Senticode.Xamarin.Tools.Core.Abstractions.Staff;
using Simplex.Common.Interfaces.Enums;
using Simplex.Mobile.ViewModels;
using Unity;

namespace Simplex.Mobile.Commands.DataGridCommands
{
    /// <summary>
    /// Sorts the home screen grid by a property name and order, and raises Executed for each
    /// request.
    /// </summary>
    public class SortDataGridCommand : CommandBase
    {
        private readonly IUnityContainer _container;

        /// <summary>
        /// Инициализация
        /// </summary>
        /// <param name="container"></param>
        public SortDataGridCommand(IUnityContainer container)
        {
            // RegisterInstance returns the container, so the field holds the container passed in.
            _container = container.RegisterInstance(this);
        }

        /// <summary>
        /// Execute
        /// </summary>
        /// <param name="parameter"></param>
        public override void Execute(object parameter)
        {
            Disable();

            // A parameter that is not a Parameter does nothing and raises no event.
            if (parameter is Parameter args)
            {
                // Executed is raised synchronously before the sort starts, so handlers see the
                // requested sort, not the sorted data. An exception from a handler reaches the
                // caller.
                OnExecuted(args);

                // The sort runs on a thread pool thread and is not awaited. Enable follows at
                // once, so a second sort may start while the first runs. Sort errors are
                // swallowed.
                Task.Run(async () =>
                {
                    try
                    {
                        var viewModel = _container.Resolve<HomeViewModel>();
                        await viewModel.SortModelsAsync(args);
                    }
                    catch (Exception)
                    {
                        // ignored
                    }
                });
            }

            Enable();
        }

        #region Events

        /// <summary>
        /// Событие срабатывает, когда команда была выполнена
        /// </summary>
        public event EventHandler<Parameter> Executed = null;

        /// <summary>
        /// Модель для события OnExecuted
        /// </summary>
        public class Parameter : EventArgs
        {
            /// <summary>
            /// Инициализация
            /// </summary>
            /// <param name="order">Метод сортровки</param>
            /// <param name="propertyName">Имя свойства</param>
            public Parameter(Order order, string propertyName)
            {
                Order = order;
                PropertyName = propertyName;
            }

            /// <summary>
            /// Метод сортровки
            /// </summary>
            public Order Order { get; }

            /// <summary>
            /// Имя свойства
            /// </summary>
            public string PropertyName { get; }
        }

        /// <summary>
        /// Срабатывает, когда команда была выполнена
        /// </summary>
        /// <param name="e">Событие пришло</param>
        protected virtual void OnExecuted(Parameter e)
        {
            Executed?.Invoke(this, e);
        }

        #endregion
    }
}
