using System;
using System.Collections.Generic;
using System.Linq;
using PRIRONOR.Lars3.Localization;

namespace PRIRONOR.Lars3.Balance.Weighing
{
  /// <summary>
  /// Supported units as defined in DSM.
  /// To get Text to name a  <see cref="Unit"/>, use Unit.<see cref="UnitMethods.LocaleInvariantAbbreviation"/>.
  /// </summary>
  public enum Unit
  {
    /// <summary>
    /// Placeholder for unknown or not set unit.
    /// </summary>
    None,

    /// <summary>
    /// Gram
    /// </summary>
    Gram,

    /// <summary>
    /// Kilogram
    /// </summary>
    Kilogram,

    /// <summary>
    /// Metric Ton
    /// </summary>
    Ton,

    /// <summary>
    /// Milligram
    /// </summary>
    Milligram,

    /// <summary>
    /// Microgram
    /// </summary>
    Microgram,

    /// <summary>
    /// Carat
    /// </summary>
    Carat,

    /// <summary>
    /// Newton
    /// </summary>
    Newton,

    /// <summary>
    /// Pound Avoirdpupois
    /// </summary>
    Pound,

    /// <summary>
    /// Ounce Avoirdupois
    /// </summary>
    Ounce,

    /// <summary>
    /// Troy Ounce
    /// </summary>
    TroyOunce,

    /// <summary>
    /// Grain
    /// </summary>
    Grain,

    /// <summary>
    /// Pennyweight
    /// </summary>
    Pennyweight,

    /// <summary>
    /// Momme
    /// </summary>
    Momme,

    /// <summary>
    /// Mesghal
    /// </summary>
    Mesghal,

    /// <summary>
    /// Tael Hongkong
    /// </summary>
    TaelHongkong,

    /// <summary>
    /// Tael Singapore
    /// </summary>
    TaelSingapore,

    /// <summary>
    /// Tael Taiwan
    /// </summary>
    TaelTaiwan,

    /// <summary>
    /// Tical
    /// </summary>
    Tical,

    /// <summary>
    /// Tola
    /// </summary>
    Tola,

    /// <summary>
    /// Baht
    /// </summary>
    Baht,

    /// <summary>
    /// Pound:Ounce
    /// </summary>
    PoundOunces,

    /// <summary>
    /// Piece
    /// </summary>
    Piece,

    /// <summary>
    /// Percent
    /// </summary>
    Percent,

    /// <summary>
    /// Custom specified Unit 1
    /// </summary>
    CustomOne,

    /// <summary>
    /// Unsupported Unit.
    /// </summary>
    Unsupported
  }

  /// <summary>
  /// Extension methods for enum Unit, see <see cref="Unit"/>.
  /// </summary>
  public static class UnitMethods
  {
    /// <summary>
    /// Each constant is both the text shown to the user and the text matched by ToUnit, so changing
    /// one changes parsing and display together.
    /// </summary>
    private const string None = "n/a";
    private const string G = "g";
    private const string Kg = "kg";
    private const string T = "t";
    private const string Mg = "mg";
    private const string Ug = "µg";
    /// <summary>
    /// Ug2 and Ug3 are accepted only when parsing. LocaleInvariantAbbreviation always writes Ug for
    /// Microgram.
    /// </summary>
    private const string Ug2 = "ug";
    private const string Ug3 = "-¦g";  //Necessary for old implemented translation.
    private const string Ct = "ct";
    private const string N = "N";
    private const string Lb = "lb";
    private const string Oz = "oz";
    private const string Ozt = "ozt";
    private const string Gn = "GN";
    private const string Dwt = "dwt";
    private const string Mom = "mom";
    private const string Msg = "msg";
    private const string Tlh = "tlh";
    private const string Tls = "tls";
    private const string Tlt = "tlt";
    private const string Tcl = "tcl";
    private const string Tola = "tola";
    private const string Baht = "baht";
    private const string LbOz = "lb:oz";
    private const string Pcs = "PCS";
    private const string Percent = "%";
    private const string CustomUnit1 = "CustomUnit";
    private const string Unsupported = "Unsupported";

    /// <summary>
    /// Text to name a <see cref="Unit"/> that should be dispolayed directly to the user.
    /// </summary>
    /// <param name="unit"> Unit to convert to Text. </param>
    /// <returns>
    /// Non empty string containing unit.
    /// </returns>
    public static string LocaleInvariantAbbreviation(this Unit unit)
    {
      // Values not listed here, including Unsupported, fall through to "Unsupported". The result
      // is therefore never null or empty for any enum value.
      switch (unit)
      {
        case Unit.None:
          return None;
        case Unit.Gram:
          return G;
        case Unit.Kilogram:
          return Kg;
        case Unit.Ton:
          return T;
        case Unit.Milligram:
          return Mg;
        case Unit.Microgram:
          return Ug;
        case Unit.Carat:
          return Ct;
        case Unit.Newton:
          return N;
        case Unit.Pound:
          return Lb;
        case Unit.Ounce:
          return Oz;
        case Unit.TroyOunce:
          return Ozt;
        case Unit.Grain:
          return Gn;
        case Unit.Pennyweight:
          return Dwt;
        case Unit.Momme:
          return Mom;
        case Unit.Mesghal:
          return Msg;
        case Unit.TaelHongkong:
          return Tlh;
        case Unit.TaelSingapore:
          return Tls;
        case Unit.TaelTaiwan:
          return Tlt;
        case Unit.Tical:
          return Tcl;
        case Unit.Tola:
          return Tola;
        case Unit.Baht:
          return Baht;
        case Unit.PoundOunces:
          return LbOz;
        case Unit.Piece:
          return Pcs;
        case Unit.Percent:
          return Percent;
        case Unit.CustomOne:
          return CustomUnit1;
        default:
          return Unsupported;
      }
    }

    /// <summary>
    /// Converts a string to the corresponding <see cref="Unit"/>
    /// </summary>
    /// <param name="unit">
    /// String to be converted.
    /// </param>
    /// <returns>
    /// The corresponding <see cref="Unit"/>.
    /// </returns>
    public static Unit ToUnit(this string unit)
    {
      // Matching is exact and case-sensitive, so "G" or "KG" give Unit.Unsupported. A null string
      // also reaches the default and gives Unsupported.
      switch (unit)
      {
        // "n/a" maps back to Unit.None, so the text produced for None parses back to None.
        case None:
          return Unit.None;
        case G:
          return Unit.Gram;
        case Kg:
          return Unit.Kilogram;
        case T:
          return Unit.Ton;
        case Mg:
          return Unit.Milligram;
        case Ug:
          return Unit.Microgram;
        case Ug2:
          return Unit.Microgram;
        case Ug3: //Values used due DSM  - does not deliver unicode standard
          return Unit.Microgram;
        case Ct:
          return Unit.Carat;
        case N:
          return Unit.Newton;
        case Lb:
          return Unit.Pound;
        case Oz:
          return Unit.Ounce;
        case Ozt:
          return Unit.TroyOunce;
        case Gn:
          return Unit.Grain;
        case Dwt:
          return Unit.Pennyweight;
        case Mom:
          return Unit.Momme;
        case Msg:
          return Unit.Mesghal;
        case Tlh:
          return Unit.TaelHongkong;
        case Tls:
          return Unit.TaelSingapore;
        case Tlt:
          return Unit.TaelTaiwan;
        // Tola, Baht and lb:oz are produced by LocaleInvariantAbbreviation but have no case here,
        // so they parse as Unit.Unsupported. The text "Unsupported" also parses as
        // Unit.Unsupported.
        case Tcl:
          return Unit.Tical;
        case Pcs:
          return Unit.Piece;
        case Percent:
          return Unit.Percent;
        case CustomUnit1:
          return Unit.CustomOne;
        default:
          return Unit.Unsupported;
      }
    }

    /// <summary>
    /// Converts an int to the corresponding <see cref="Unit"/>
    /// </summary>
    /// <param name="unit">
    /// Integer to be converted.
    /// </param>
    /// <returns>
    /// The corresponding <see cref="Unit"/>.
    /// </returns>
    public static Unit IntToUnit(this int unit)
    {
      // This numbering is not the enum's ordinal. Here 0 is Gram, while (Unit)0 is None. Never
      // cast the int directly in place of calling this method.
      switch (unit)
      {
        case 0:
          return Unit.Gram;
        case 1:
          return Unit.Kilogram;
        case 2:
          return Unit.Ton;
        case 3:
          return Unit.Milligram;
        case 4:
          return Unit.Microgram;
        case 5:
          return Unit.Carat;
        case 6:
          return Unit.Newton;
        case 7:
          return Unit.Pound;
        case 8:
          return Unit.Ounce;
        case 9:
          return Unit.TroyOunce;
        case 10:
          return Unit.Grain;
        case 11:
          return Unit.Pennyweight;
        case 12:
          return Unit.Momme;
        case 13:
          return Unit.Mesghal;
        case 14:
          return Unit.TaelHongkong;
        case 15:
          return Unit.TaelSingapore;
        case 16:
          return Unit.TaelTaiwan;
        case 17:
          return Unit.Tical;
        case 18:
          return Unit.Tola;
        case 19:
          return Unit.Baht;
        case 20:
          return Unit.PoundOunces;
        // Any number outside 0..20, including negatives, gives Unsupported. Piece, Percent,
        // CustomOne and None can never come from an int.
        default:
          return Unit.Unsupported;
      }
    }

    /// <summary>
    /// The translation keys of the given units.
    /// </summary>
    /// <param name="units">The units.</param>
    /// <returns>One key per unit, in the same order.</returns>
    public static string[] GetKeys(this IEnumerable<Unit> units)
    {
      return units.Select(unit => EnumToTranslatableKey.GetKey(unit)).ToArray();
    }

    /// <summary>
    /// Checks if given <see cref="Unit"/> is supported.
    /// </summary>
    /// <param name="unit">
    /// <see cref="Unit"/> to check.
    /// </param>
    /// <returns>
    /// True if given unit is supported; false otherwise.
    /// </returns>
    public static bool IsSupported(this Unit unit)
    {
      // Only these six units have conversion factors in Weight. Any unit that returns true here
      // must also be handled by the switches in Weight, or they will throw or return "NO UNIT".
      switch (unit)
      {
        case Unit.Gram:
        case Unit.Kilogram:
        case Unit.Ton:
        case Unit.Milligram:
        case Unit.Microgram:
        case Unit.Carat:
          return true;
      }

      return false;
    }
  }
}
