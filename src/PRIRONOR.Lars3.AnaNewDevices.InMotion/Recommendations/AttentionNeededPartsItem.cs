/*
 * Holds one part entry of three strings whose setters validate input and raise a change
 * notification only when the stored text actually changes. PartName and RecommendationRemarks are
 * capped at 50 characters and reject any character in IllegalFileNameCharacters, while
 * RecommendedAction has neither check. Name and action are kept paired in one direction only:
 * clearing either one while the other still has text throws, but filling either while the other is
 * empty is allowed.
 */
using System;
using PRIRONOR.Lars3.Style.Controls;
using Text = PRIRONOR.Lars3.Balance.Properties.Text;

namespace PRIRONOR.Lars3.AnaNewDevices.InMotion.Recommendations {
  public class AttentionNeededPartsItem : ObservableObject {
    public bool IsEmpty => string.IsNullOrEmpty(PartName) && 
    string.IsNullOrEmpty(RecommendedAction) && string.IsNullOrEmpty(RecommendationRemarks);
    public string RecommendedAction {
      get { return _recommendedAction; }
      set {
        // Example: with PartName "Valve", setting an empty action throws; the empty value is
        // already stored by then, but no change notification is raised.
        if(string.IsNullOrEmpty(value) && !string.IsNullOrEmpty(_partName)) {
          _recommendedAction = value;
          throw new ArgumentException(string.Format(Text.Bothfieldsemptyorbothfieldsfilled));
        }
        if(value != _recommendedAction) {
          _recommendedAction = value;
          RaisePropertyChanged("RecommendedAction");
        }
      }
    }
    public string PartName {
      get { return _partName; }
      set {
        // A null value passes the length check because null?.Length compares as false, and a null
        // or empty name skips the character check.
        if(value?.Length > _maxLength) throw new ArgumentException(string.Format(PRIRONOR.Lars3.Properties.Text.ArgumentExceptionMaxCharacters, _maxLength));
        if(string.IsNullOrEmpty(value)) {
          if(!string.IsNullOrEmpty(_recommendedAction)) {
            _partName = value;
            throw new ArgumentException(string.Format(Text.Bothfieldsemptyorbothfieldsfilled));
          }
        } else if(value.IndexOfAny(IllegalFileNameCharacters) != -1)
          throw new ArgumentException(Text.NotAllowedCharacters);

        if(value != _partName) {
          _partName = value;
          RaisePropertyChanged("PartName");
        }
      }
    }
    public string RecommendationRemarks {
      get { return _recommendation; }
      set {
        if(value?.Length > _maxLength) throw new ArgumentException(string.Format(PRIRONOR.Lars3.Properties.Text.ArgumentExceptionMaxCharacters, _maxLength));
        if(!string.IsNullOrEmpty(value) && value.IndexOfAny(IllegalFileNameCharacters) != -1) 
          throw new ArgumentException(Text.NotAllowedCharacters);

        if(value != _recommendation) {
          _recommendation = value;
          RaisePropertyChanged("RecommendationRemarks");
        }
      }
    }

    private static readonly char[] IllegalFileNameCharacters = { '\\', '/', ':', '*', '?', '\'', '"', '|', '&', '<', '>' };
    private const int _maxLength = 50;
    private string _recommendedAction;
    private string _partName;
    private string _recommendation;
  }
}
