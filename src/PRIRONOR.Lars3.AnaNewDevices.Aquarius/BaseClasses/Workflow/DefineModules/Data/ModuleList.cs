using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using PRIRONOR.Lars3.AnaNewDevices.CommonBaseClasses.Data;
using PRIRONOR.Lars3.Localization;

namespace PRIRONOR.Lars3.AnaNewDevices.Aquarius.BaseClasses.Workflow.DefineModules.Data
{
    /// <summary>
    /// The modules of one type in the system overview. A type that allows one module only accepts
    /// one selection; a mandatory type needs one.
    /// </summary>
    public class ModuleList : ObservableObject, IModuleList
    {
        private readonly List<IAquariusModule> _items;
        private bool _isVisible = true;
        private bool _itemsHaveErrors;

        /// <inheritdoc/>
        public ModuleType ModuleType { get; }

        /// <inheritdoc/>
        public IEnumerable<IAquariusModule> Items => _items;

        /// <inheritdoc/>
        public bool MultipleSelection => _items.All(i => i.IsMultipleSelectionAllowed);

        /// <inheritdoc/>
        public bool IsMandatory => _items.Any(i => i.IsMandatory);

        /// <summary>Gets the display name of the module type.</summary>
        public string Name => LocalizationManager.Translate(EnumToTranslatableKey.GetKey(ModuleType));

        /// <inheritdoc/>
        public bool ItemsHaveErrors => _itemsHaveErrors;

        /// <summary>Gets the workflow options of the type; none by default.</summary>
        public string WorkFlowOptions => string.Empty;

        /// <inheritdoc/>
        public bool IsVisible
        {
            get { return _isVisible; }
            set
            {
                if (value != _isVisible)
                {
                    _isVisible = value;
                    RaisePropertyChanged(nameof(IsVisible));
                }
            }
        }

        /// <inheritdoc/>
        public bool HasItems => _items.Count > 0;

        /// <summary>
        /// Initializes a new instance of the <see cref="ModuleList"/> class.
        /// </summary>
        public ModuleList(ModuleType moduleType, IEnumerable<IAquariusModule> items)
        {
            ModuleType = moduleType;
            _items = items.ToList();
            foreach (var item in _items)
            {
                item.PropertyChanged += Item_PropertyChanged;
            }
            VerifyErrors();
        }

        /// <summary>
        /// An error is a second selection where one module only is allowed, or no selection of a
        /// visible mandatory type.
        /// </summary>
        public void VerifyErrors()
        {
            var selected = _items.Count(i => i.IsSelected);
            var errors = (!MultipleSelection && selected > 1) || (IsVisible && IsMandatory && selected == 0);
            if (errors != _itemsHaveErrors)
            {
                _itemsHaveErrors = errors;
                RaisePropertyChanged(nameof(ItemsHaveErrors));
            }
        }

        private void Item_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == nameof(IAquariusModule.IsSelected))
            {
                VerifyErrors();
                RaisePropertyChanged(nameof(Items));
            }
        }
    }
}
