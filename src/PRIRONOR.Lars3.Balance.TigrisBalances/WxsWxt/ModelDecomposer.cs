/*
 * Derives bridge and terminal model names from a WX balance model string by looking at its prefix.
 * Four-letter prefixes WXSS, WXTS, WXTJ and WXTP carry a terminal letter and map to a terminal
 * code. Three-letter WXS and WXT models are bridge-only: they keep their name as the bridge model
 * and have an empty terminal model. IsTerminalModelOk compares a reported terminal against the
 * expected one and turns every error into false.
 */
using PRIRONOR.Lars3.Logging;
using System;

namespace PRIRONOR.Lars3.Balance.TigrisBalances.WxsWxt
{
    public class ModelDecomposer : TigrisBalances.ModelDecomposer
    {
        public ModelDecomposer(ICore core) : base(core)
        {

        }

        /// <summary>
        /// Turns a balance model into its bridge model by inserting the fourth letter after the
        /// capacity digits, e.g. WXSS205DU becomes WXS205SDU and WXTS205 becomes WXT205S.
        /// </summary>
        public override string GetBridgeModelByBalanceModel(string systemModel)
        {
            // Null or empty input throws ArgumentNullException; input shorter than 6 characters or
            // without the WX prefix throws ArgumentException.
            if (string.IsNullOrEmpty(systemModel))
            {
                throw new ArgumentNullException();
            }
            if (systemModel.Length < 6 || !systemModel.StartsWith("WX"))
            {
                throw new ArgumentException("Unknown model " + systemModel);
            }

            var seriesLetter = systemModel[2].ToString();

            if (systemModel.StartsWith("WXSS") || systemModel.StartsWith("WXTS") || systemModel.StartsWith("WXTJ") || systemModel.StartsWith("WXTP"))
            {
                // The string length is at least 6, so the tail after the prefix has at least two
                // characters. Example: WXTP1203 has an all-digit tail, so the letter is appended,
                // giving WXT1203P.
                var weights = systemModel.Substring(4);
                var letter = systemModel[3].ToString();
                string bridgeModelTail = "";
                // Copies digits until the first non-digit, then inserts the fourth letter followed
                // by the rest; if all characters are digits, the letter goes at the end.
                for (int i = 0; i < weights.Length; ++i)
                {
                    if (char.IsDigit(weights[i]))
                    {
                        bridgeModelTail += weights[i];
                    }
                    else
                    {
                        bridgeModelTail += letter + weights.Substring(i);
                        break;
                    }
                    if (i == weights.Length - 1)
                    {
                        bridgeModelTail += letter;
                        break;
                    }
                }
                return systemModel.Substring(0, 3) + bridgeModelTail;
            }
            else if (systemModel.StartsWith("WXS") || systemModel.StartsWith("WXT"))
            {
                if (systemModel.Substring(3).Contains(seriesLetter))
                {
                    return systemModel;
                }
            }

            throw new ArgumentException("Unknown model " + systemModel);
        }

        public override string GetTerminalModelByBalanceModel(string systemModel)
        {
            if (string.IsNullOrEmpty(systemModel))
            {
                throw new ArgumentNullException();
            }

            // The four-letter checks must come before the WXS and WXT check, which would otherwise
            // also match them.
            if (systemModel.StartsWith("WXSS") || systemModel.StartsWith("WXTS"))   // TS has same terminal as SS
                return "SWT";
            if (systemModel.StartsWith("WXTJ"))
                return "JST";
            if (systemModel.StartsWith("WXTP"))
                return "PWT";
            if (systemModel.StartsWith("WXS") || systemModel.StartsWith("WXT"))
                return string.Empty;

            throw new ArgumentException("Unknown model " + systemModel);
        }

        /// <summary>
        /// Unknown, null or empty model names are logged and give false. A bridge-only model is
        /// accepted only with an empty terminal model.
        /// </summary>
        public override bool IsTerminalModelOk(string terminalModel, string deviceModelName)
        {
            try
            {
                return terminalModel == GetTerminalModelByBalanceModel(deviceModelName);
            }
            catch (Exception e)
            {
                new Logger().Error(e.Message);
                return false;
            }
        }
    }
}
