using PRIRONOR.Lars3.AnaNewDevices.CommonBaseClasses.Properties;
using PRIRONOR.Lars3.Properties;
using System;
using System.Text.RegularExpressions;
using PRIRONOR.Lars3.Activity;
using PRIRONOR.Lars3.AnaNewDevices.Cellula.Properties;

namespace PRIRONOR.Lars3.AnaNewDevices.Cellula.Tools.PasswordReset
{
    public class PasswordResetActivity : BaseActivity
    {
        private const int CodeLength = 20; // Length of Request/Reply codes

        public override string Name => CellulaText.PasswordResetTitle;

        private string _serviceCode = "";
        public string ServiceCode
        {
            get => _serviceCode;
            set
            {
                if (value.Length != CodeLength)
                {
                    throw new ArgumentException(string.Format(CellulaText.FieldMustBeExactCharacterLength, CodeLength));
                }

                if (!new Regex(@"^$|^[A-Z0-9]+$", RegexOptions.IgnoreCase).IsMatch(value))
                {
                    throw new ArgumentException(CommonBaseClassesText.OnlyLettersAndNumbers);
                }

                try
                {
                    GetReplyCode(value);
                }
                catch (Exception)
                {
                    throw new ArgumentException(string.Format(Text.ArgumentExceptionInputNotValid));
                }

                if (value != _serviceCode)
                {
                    _serviceCode = value;
                    RaisePropertyChanged(nameof(ServiceCode));
                }
            }
        }

        private string _temporaryPassword;
        public string TemporaryPassword
        {
            get => _temporaryPassword;
            set
            {
                if (value != _temporaryPassword)
                {
                    _temporaryPassword = value;
                    RaisePropertyChanged(nameof(TemporaryPassword));
                }
            }
        }

        private PasswordResetState _state;
        public PasswordResetState State
        {
            get => _state;
            set
            {
                if (value != _state)
                {
                    _state = value;
                    RaisePropertyChanged(nameof(State));
                }
            }
        }

        public void GenerateReplyCode()
        {
            TemporaryPassword = GetReplyCode(ServiceCode);
            State = PasswordResetState.ReadyToFinish;
        }

        private string GetReplyCode(string requestCode)
        {
            var authenticationToken = new AuthenticationToken(requestCode);
            return authenticationToken.ReplyCode;
        }

        public void Finish()
        {
            State = PasswordResetState.Finished;
            RaiseCompleted();
        }
    }
}
