using System;
using System.Linq;
using PRIRONOR.Lars3.Core;

namespace PRIRONOR.Lars3.Shell
{
    /// <summary>
    /// Finds the view model of a model: the class named like the model's class (or a base class
    /// of it) with "ViewModel" appended, built by the core with the model passed to the
    /// constructor parameter that takes it. Abstract view models cannot be built and are skipped.
    /// </summary>
    public class ViewModelLocator
    {
        private readonly ICoreManager _core;

        public ViewModelLocator(ICoreManager core)
        {
            if (core == null)
                throw new ArgumentNullException(nameof(core));

            _core = core;
        }

        /// <summary>
        /// Returns null when the model has no view model.
        /// </summary>
        public IViewModel ResolveViewModel(IModel model)
        {
            for (var type = model.GetType(); type != null && type != typeof(object); type = type.BaseType)
            {
                var viewModelType = type.Assembly.GetType(type.FullName + "ViewModel");
                if (viewModelType == null || viewModelType.IsAbstract || !typeof(IViewModel).IsAssignableFrom(viewModelType))
                    continue;

                var parameter = viewModelType.GetConstructors()
                    .SelectMany(c => c.GetParameters())
                    .FirstOrDefault(p => p.ParameterType.IsInstanceOfType(model));
                if (parameter == null)
                    continue;

                return _core.RetrieveInstance<IViewModel>(viewModelType.FullName, parameter.Name, model);
            }
            return null;
        }
    }
}
