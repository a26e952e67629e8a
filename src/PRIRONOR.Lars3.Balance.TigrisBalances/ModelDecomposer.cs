/*
 * Derives bridge and terminal model designations from a system model string made of "X", a type
 * letter, digits and a suffix. Bridge names replace the type letter, split at the first non-digit
 * and insert a type letter or wildcard. Before that, system models ending in /A get a C appended
 * when the session technician's ID starts with CN or CS. Terminal names depend on the type letter
 * and, for P models, on the connected device's name read from the core.
 */
using System;

namespace PRIRONOR.Lars3.Balance.TigrisBalances
{
   public class ModelDecomposer : IModularBalanceModelDecomposer, ISharedExtension
   {
      private readonly ICore _core;

      public ModelDecomposer(ICore core)
      {
         if (core == null)  throw new ArgumentNullException("core");
         _core = core;
      }

      #region implementation of IModularBalanceModelDecomposer

      public bool IsApprovedModel(string systemModel)
      {
         // Null or empty input throws; otherwise only these three suffixes count as approved, so
         // /AC passes but /AB does not.
         if (String.IsNullOrEmpty(systemModel)) { throw new ArgumentNullException(); }

         return systemModel.EndsWith("/A") || systemModel.EndsWith("/M") || systemModel.EndsWith("/AC");
      }

      public virtual string GetBridgeModelByBalanceModel(string systemModel)
      {
         // Can turn a trailing /A into /AC; invalid models throw here before any substring is
         // taken.
         systemModel = this.PreTranslateSystemModel(systemModel);

         // Bridge.Modell ableiten
         string bridgeModel = "X" + systemModel.Substring(2);
         // vor /A vermutl. Produktladezelle, L sind Legal use.
         // Suche Position des ersten Buchstaben (A,S, ...)
         int n;
         // Scanning starts at index 2, after the X and the first digit. Example: XP12/A gives
         // bridgeModel X12/A, n stops at the slash, so part1 is X12 and part2 is /A.
         for (n=2; n < bridgeModel.Length; n++)
         {
            if (!Char.IsDigit(bridgeModel[n]))
               break;
         }
         string part1 = bridgeModel.Substring(0, n);
         string part2 = bridgeModel.Substring(n);

         // Example: XP12/A yields X12T/A, XP12S keeps X12S because S suppresses the T, and XS12/A
         // yields X12B/A.
         bool bIsPrecisionBalance = systemModel.Substring(1,1) == "P"; 
         if (bIsPrecisionBalance)
         {
            if (part2.StartsWith("S") || part2.StartsWith("L") || part2.StartsWith("K") || part2.StartsWith("V")) 
               return part1 + part2;
            else
               return part1 + "T" + part2;
         }

         return part1 + "B" + part2;
      }

      public virtual string GetBridgeModelByBalanceModelWildCard(string systemModel, int wildType = 0)
      {
         systemModel = this.PreTranslateSystemModel(systemModel);

         // Bridge.Modell ableiten
         string bridgeModel = "X" + systemModel.Substring(2);

         // vor /A vermutl. Produktladezelle, L sind Legal use.
         // Suche Position des ersten Buchstaben (A,S, ...)
         int n;
         for (n = 2; n < bridgeModel.Length; n++)
         {
            if (!Char.IsDigit(bridgeModel[n]))
               break;
         }
         string part1 = bridgeModel.Substring(0, n);
         string part2 = bridgeModel.Substring(n);

         if (wildType != 1)
         {
            if (part2.Contains("V") || part2.Contains("/A") || part2.Contains("/M"))
            {
               // Only a suffix exactly equal to V, /A or /M gets the star placed before it.
               if ((part2 == "V") || (part2 == "/A") || (part2 == "/M"))
               {
                  return part1 + "*" + part2;
               }
            }
            return part1 + part2 + "*";
         }
         
         // wildType 1 drops the suffix entirely, giving X12T* for P models and X12B* for all
         // others.
         bool bIsPrecisionBalance = systemModel.Substring(1, 1) == "P"; // gemäß PLM-Namenskonvention
         if(bIsPrecisionBalance)
            return part1 + "T*";
         else
            return part1 + "B*";
      }

      public virtual string GetTerminalModelByBalanceModel(string systemModel)
      {
         if (String.IsNullOrEmpty(systemModel)) { throw new ArgumentNullException(); }

         // Seat Modell ableiten
         if(systemModel.Length <= 3 || !systemModel.StartsWith("X"))
            throw new ArgumentException("Unknown model " + systemModel);

         bool isPrecision = false;
         // Only the second character decides: S always gives SEAT, P depends on the device name,
         // and anything else throws. This path does no /A-to-/AC translation.
         switch (systemModel.Substring(1, 1))
         {
            case "S":
               return "SEAT";
            case "P":
               // True when the connected device's name lacks "Precision", which selects PEAT; a
               // name containing it selects PEPT.
               isPrecision = !_core.Context.DeviceInfo.Name.Contains("Precision");
               break;
            default:
               throw new ArgumentException("Unknown model " + systemModel);
         }

         if (isPrecision) return "PEAT";
         return "PEPT";
      }

      protected string PreTranslateSystemModel(string systemModel)
      {
         if (String.IsNullOrEmpty(systemModel)) { throw new ArgumentNullException(); }

         if (systemModel.Length <= 3 || !systemModel.StartsWith("X"))
            throw new ArgumentException("Unknown model " + systemModel);

         if (systemModel.EndsWith("/A"))
         {
            // WE Modell PET/PMT - Notation variiert zwischen USA und Asien AC -Tech-Ausweis ungleich C
            string uTech = _core.Session.User.TechnicianId;
            // Example: XP12/A with a technician ID starting with CN becomes XP12/AC, so bridge
            // derivation then yields X12T/AC.
            if (uTech.StartsWith("CN") || uTech.StartsWith("CS"))
            {
               return systemModel + "C";
            }
         }

         return systemModel;
      }

      /// <summary>
      /// Throws instead of returning false when deviceModelName is empty or not an X model; the
      /// match itself is exact and case-sensitive.
      /// </summary>
      public virtual bool IsTerminalModelOk(string terminalModel, string deviceModelName)
      {
         return terminalModel == GetTerminalModelByBalanceModel(deviceModelName);
      }
      #endregion
   }
}
