using System;
using System.Globalization;
using System.Windows;
using System.Windows.Controls;

namespace PRIRONOR.Lars3.Style.Controls
{
  /// <summary>
  /// A text box for a number: the text is taken over as <see cref="Value"/> when it is a number of at most
  /// <see cref="IntegerPartLength"/> digits before and <see cref="FractionPartLength"/> digits after the decimal
  /// separator within <see cref="MinValue"/> and <see cref="MaxValue"/>; an empty text is no value (null). A new
  /// Value is shown as text.
  /// </summary>
  public class NumericTextBox : TextBox
  {
    public static readonly DependencyProperty ValueProperty = DependencyProperty.Register(nameof(Value), typeof(decimal?), typeof(NumericTextBox),
      new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault, OnValueChanged));

    public static readonly DependencyProperty MinValueProperty = DependencyProperty.Register(nameof(MinValue), typeof(decimal), typeof(NumericTextBox),
      new PropertyMetadata(decimal.MinValue));

    public static readonly DependencyProperty MaxValueProperty = DependencyProperty.Register(nameof(MaxValue), typeof(decimal), typeof(NumericTextBox),
      new PropertyMetadata(decimal.MaxValue));

    public static readonly DependencyProperty IntegerPartLengthProperty = DependencyProperty.Register(nameof(IntegerPartLength), typeof(int), typeof(NumericTextBox),
      new PropertyMetadata(28));

    public static readonly DependencyProperty FractionPartLengthProperty = DependencyProperty.Register(nameof(FractionPartLength), typeof(int), typeof(NumericTextBox),
      new PropertyMetadata(28));

    private bool _updatingText;

    public decimal? Value
    {
      get { return (decimal?)GetValue(ValueProperty); }
      set { SetValue(ValueProperty, value); }
    }

    public decimal MinValue
    {
      get { return (decimal)GetValue(MinValueProperty); }
      set { SetValue(MinValueProperty, value); }
    }

    public decimal MaxValue
    {
      get { return (decimal)GetValue(MaxValueProperty); }
      set { SetValue(MaxValueProperty, value); }
    }

    public int IntegerPartLength
    {
      get { return (int)GetValue(IntegerPartLengthProperty); }
      set { SetValue(IntegerPartLengthProperty, value); }
    }

    public int FractionPartLength
    {
      get { return (int)GetValue(FractionPartLengthProperty); }
      set { SetValue(FractionPartLengthProperty, value); }
    }

    protected override void OnTextChanged(TextChangedEventArgs e)
    {
      base.OnTextChanged(e);
      if (_updatingText)
      {
        return;
      }

      decimal number;
      if (string.IsNullOrWhiteSpace(Text))
      {
        Value = null;
      }
      else if (TryParse(Text, out number))
      {
        Value = number;
      }
    }

    private bool TryParse(string text, out decimal number)
    {
      var separator = CultureInfo.CurrentCulture.NumberFormat.NumberDecimalSeparator;
      var invariantText = text.Trim().Replace(separator, ".");
      var parts = invariantText.TrimStart('-').Split('.');
      if (parts.Length > 2 || parts[0].Length > IntegerPartLength || (parts.Length == 2 && parts[1].Length > FractionPartLength)
        || !decimal.TryParse(invariantText, NumberStyles.Number, CultureInfo.InvariantCulture, out number))
      {
        number = 0m;
        return false;
      }

      return number >= MinValue && number <= MaxValue;
    }

    private static void OnValueChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
    {
      var textBox = (NumericTextBox)d;
      decimal shown;
      var value = (decimal?)e.NewValue;
      // A value typed in is not written back, so the text keeps the user's form (e.g. "1.50").
      if (value.HasValue && textBox.TryParse(textBox.Text ?? string.Empty, out shown) && shown == value.Value)
      {
        return;
      }

      textBox._updatingText = true;
      textBox.Text = value.HasValue ? value.Value.ToString(CultureInfo.CurrentCulture) : string.Empty;
      textBox._updatingText = false;
    }
  }
}
