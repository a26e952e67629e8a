namespace PRIRONOR.Lars3.AnaNewDevices.NineFocus.BaseClasses
{
    public class NineFocusActivityConfiguration
    {
        /// <summary>
        /// Marks an unset channel or combobox index; -1 matches the index a WPF combobox reports
        /// when nothing is selected.
        /// </summary>
        public const int UNDEFINED = -1;

        /// <summary>
        /// Reciever does not need this information this is just here to prevent double transfer from sender to reciever and opposit way
        /// </summary>
        public string Sender;
        /// <summary>
        /// either Modultyp or Modulkanal
        /// </summary>
        public int ModulChannel;
        /// <summary>
        /// This Channel is the only selected and available channel
        /// </summary>
        public bool isOnlySelectedChannelAvailable;
        /// <summary>
        /// Is the Index position of a combobox in the view ToolVoltMeterSnr
        /// </summary>
        public int SelectedVoltMeterToolSnrIndex;
        /// <summary>
        /// This ToolVoltMeterSnr is the only selected and available ToolVoltMeterSnr
        /// </summary>
        public bool isOnlySelectedVoltMeterToolSnrIndexAvailable;
        /// <summary>
        /// Is the Index position of a combobox in the view ToolSnrNtc30k
        /// </summary>
        public int SelectedToolSnrNtc30kIndex;
        /// <summary>
        /// This ToolSnrNtc30k is the only selected and available ToolSnrNtc30k
        /// </summary>
        public bool isOnlySelectedToolSnrNtc30kIndexAvailable;
        /// <summary>
        /// Is the Index position of a combobox in the view ToolSnrPt1000
        /// </summary>
        public int SelectedToolSnrPt1000Index;
        /// <summary>
        /// This ToolSnrPt1000 is the only selected and available ToolSnrPt1000
        /// </summary>
        public bool isOnlySelectedToolSnrPt1000IndexAvailable;
        /// <summary>
        /// Is the Index position of a combobox in the view ToolIsFetSnr
        /// </summary>
        public int SelectedIsFetToolSnrIndex;
        /// <summary>
        /// This ToolIsFetSnr is the only selected and available ToolIsFetSnr
        /// </summary>
        public bool isOnlySelectedIsFetToolSnrAvailable;

        /// <summary>
        /// Special constructor to fill minimum required informations for initial call activities
        /// </summary>
        public NineFocusActivityConfiguration(string sender)
        {
            // Both constructors start from the defaults so every field not given as a parameter is
            // UNDEFINED or false.
            resetToDefault();
            Sender = sender;
        }

        /// <summary>
        /// Special constructor to prepare the channel selection
        /// </summary>
        public NineFocusActivityConfiguration(string sender, int selectedChannel, bool onlySelectedChannel)
        {
            resetToDefault();
            Sender = sender;
            ModulChannel = selectedChannel;
            isOnlySelectedChannelAvailable = onlySelectedChannel;
        }

        /// <summary>
        /// Sets every index to UNDEFINED, every flag to false and Sender to an empty string; a
        /// constructor only overwrites the given fields after this call.
        /// </summary>
        public void resetToDefault()
        {
            Sender = "";
            ModulChannel = UNDEFINED;
            isOnlySelectedChannelAvailable = false;
            SelectedIsFetToolSnrIndex = UNDEFINED;
            isOnlySelectedIsFetToolSnrAvailable = false;
            SelectedVoltMeterToolSnrIndex = UNDEFINED;
            isOnlySelectedVoltMeterToolSnrIndexAvailable = false;
            SelectedToolSnrNtc30kIndex = UNDEFINED;
            isOnlySelectedToolSnrNtc30kIndexAvailable = false;
            SelectedToolSnrPt1000Index = UNDEFINED;
            isOnlySelectedToolSnrPt1000IndexAvailable = false;
        }

        /// <summary>
        /// Merges the given configuration with this one
        /// </summary>
        /// <returns>True if the refresh is required</returns>
        public bool Merge(NineFocusActivityConfiguration updatePkgSelectedTools)
        {
            bool refreshRequired = false;

            // Merge only copies the four tool indices; Sender, ModulChannel and every isOnly...
            // flag of the update are ignored and keep their current values here.
            if ((updatePkgSelectedTools.SelectedVoltMeterToolSnrIndex != UNDEFINED)&& (SelectedVoltMeterToolSnrIndex != updatePkgSelectedTools.SelectedVoltMeterToolSnrIndex))
            {
                SelectedVoltMeterToolSnrIndex = updatePkgSelectedTools.SelectedVoltMeterToolSnrIndex;
                // The flag is set only when a value really changes, so merging an identical update
                // returns false and the view is not refreshed.
                refreshRequired = true;
            }

            if ((updatePkgSelectedTools.SelectedToolSnrNtc30kIndex != UNDEFINED) && (SelectedToolSnrNtc30kIndex != updatePkgSelectedTools.SelectedToolSnrNtc30kIndex))
            {
                SelectedToolSnrNtc30kIndex = updatePkgSelectedTools.SelectedToolSnrNtc30kIndex;
                refreshRequired = true;
            }

            if ((updatePkgSelectedTools.SelectedToolSnrPt1000Index != UNDEFINED) && (SelectedToolSnrPt1000Index != updatePkgSelectedTools.SelectedToolSnrPt1000Index))
            {
                SelectedToolSnrPt1000Index = updatePkgSelectedTools.SelectedToolSnrPt1000Index;
                refreshRequired = true;
            }

            if ((updatePkgSelectedTools.SelectedIsFetToolSnrIndex != UNDEFINED) && (SelectedIsFetToolSnrIndex != updatePkgSelectedTools.SelectedIsFetToolSnrIndex))
            {
                SelectedIsFetToolSnrIndex = updatePkgSelectedTools.SelectedIsFetToolSnrIndex;
                refreshRequired = true;
            }

            // True if at least one of the four indices changed, e.g. current volt meter index 2,
            // update 3 with all others -1 gives true; update 2 gives false.
            return refreshRequired;
        }
    }
}
