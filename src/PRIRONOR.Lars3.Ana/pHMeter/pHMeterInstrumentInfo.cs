using System.Collections.Generic;

namespace PRIRONOR.Lars3.Ana.pHMeter
{
    /// <summary>
    /// Holds the identification data read from the instrument. Each field has one value for the
    /// instrument itself and a list with one value per attached module.
    /// </summary>
    public class pHMeterInstrumentInfo
    {
        // Instrument variables
        public string ConfigurationInstrument { get; }
        public string DescriptionInstrument { get; }
        public string SwIdentificationNumberInstrument { get; }
        public string SwVersionInstrument { get; }
        public string SerialNumberInstrument { get; }
        public string TdnrNumberInstrument { get; }

        // Module variables
        public List<string> ConfigurationModules { get; }
        public List<string> DescriptionModules { get; }
        public List<string> SwIdentificationNumberModules { get; }
        public List<string> SwVersionModules { get; }
        public List<string> SerialNumberModules { get; }
        public List<string> TdnrNumberModules { get; }

        /// <summary>
        /// Starts every field empty rather than null, so callers can read any field even when the
        /// parsing constructor finds fewer rows.
        /// </summary>
        public pHMeterInstrumentInfo()
        {
            //Density and refractiveindex require two lists:
            // - one list containing instrument values
            // - one list containing the module values

            ConfigurationInstrument = string.Empty;
            ConfigurationModules = new List<string>();
            DescriptionInstrument = string.Empty;
            DescriptionModules = new List<string>();
            SwIdentificationNumberInstrument = string.Empty;
            SwIdentificationNumberModules = new List<string>();
            SwVersionInstrument = string.Empty;
            SwVersionModules = new List<string>();
            SerialNumberInstrument = string.Empty;
            SerialNumberModules = new List<string>();
            TdnrNumberInstrument = string.Empty;
            TdnrNumberModules = new List<string>();
        }

        /// <summary>
        /// The outer list index selects the field and the inner list index selects instrument or
        /// module. For example, { {"A","B","C"}, {"D"} } gives ConfigurationInstrument "A",
        /// ConfigurationModules ["B","C"] and DescriptionInstrument "D". Other fields stay empty.
        /// </summary>
        public pHMeterInstrumentInfo(List<List<string>> instrumentInfoList) : this()
        {
            //We iterate through the list of strings that
            //contain instrument info
            var index = 0;
            // Rows past index 5 fall through the switch and are ignored. An empty inner list
            // leaves that field at its default.
            foreach (var listOfStrings in instrumentInfoList)
            {
                // Reset for each row, so position 0 of every row is always the instrument value.
                var idx = 0;

                //With foreach we will iterate all the strings
                //inside of the list of strings that we received
                //The first string from the list of strings
                //will have the instrument value, after that
                //all the next strings will be the modules if any
                foreach (var s in listOfStrings)
                {
                    //The index of the outer list selects the field:
                    //case 0 (Configuration)
                    //case 1 (Description)
                    //case 2 (SwIdentificationNumber)
                    //case 3 (SwVersion)
                    //case 4 (SerialNumber)
                    //case 5 (TdnrNumber)

                    switch (index)
                    {
                        case 0:
                            //We assign the first element to the instrument value
                            //and the rest to the module list if there is any

                            if (idx == 0) { ConfigurationInstrument = s; }
                            else
                            { ConfigurationModules.Add(s); }

                            break;
                        case 1:
                            //We assign the first element to the instrument value
                            //and the rest to the module list if there is any

                            if (idx == 0) { DescriptionInstrument = s; }
                            else { DescriptionModules.Add(s); }

                            break;
                        case 2:
                            //We assign the first element to the instrument value
                            //and the rest to the module list if there is any

                            if (idx == 0) { SwIdentificationNumberInstrument = s; }
                            else { SwIdentificationNumberModules.Add(s); }

                            break;
                        case 3:
                            //We assign the first element to the instrument value
                            //and the rest to the module list if there is any
                            if (idx == 0) { SwVersionInstrument = s; }
                            else { SwVersionModules.Add(s); }

                            break;
                        case 4:
                            //We assign the first element to the instrument value
                            //and the rest to the module list if there is any
                            if (idx == 0) { SerialNumberInstrument = s; }
                            else { SerialNumberModules.Add(s); }

                            break;
                        case 5:
                            //We assign the first element to the instrument value
                            //and the rest to the module list if there is any
                            if (idx == 0) { TdnrNumberInstrument = s; }
                            else { TdnrNumberModules.Add(s); }
                            break;
                    }

                    // Counts every element, including those in ignored rows, so only the first
                    // element of a row goes to the instrument field.
                    idx++;
                }
                index++;
            }
        }
    }
}
