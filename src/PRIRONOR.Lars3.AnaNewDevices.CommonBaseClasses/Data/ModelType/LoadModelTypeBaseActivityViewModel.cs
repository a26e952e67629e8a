namespace PRIRONOR.Lars3.AnaNewDevices.CommonBaseClasses.Data.ModelType
{
    /// <summary>
    /// Base view model of the steps that load the model type.
    /// </summary>
    public abstract class LoadModelTypeBaseActivityViewModel : ModifyDataActivityViewModel
    {
        /// <summary>
        /// Gets a value whether the step offers a reset button.
        /// </summary>
        public virtual bool HasResetButton => true;

        /// <inheritdoc />
        public override bool ShowResetButton => HasResetButton;

        /// <summary>
        /// Initializes a new instance of the <see cref="LoadModelTypeBaseActivityViewModel"/> class.
        /// </summary>
        /// <param name="activity">The activity.</param>
        protected LoadModelTypeBaseActivityViewModel(LoadModelTypeBaseActivity activity)
            : base(activity)
        {
        }
    }
}
