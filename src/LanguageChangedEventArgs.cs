/*
 * Event data that carries a Language value. The parameterless constructor leaves it at its default
 * until it is set, and the setter stores any value as given.
 */
using System;


namespace Evvonex.Localization
{
    [Serializable] public class LanguageChangedEventArgs : EventArgs
    {
        private Language _language;

        public LanguageChangedEventArgs() {}

        public LanguageChangedEventArgs( Language language )
        {
            Language = language;
        }

        public Language Language
        {
            get
            {
                return _language;
            }

            set
            {
                _language = value;
            }
        }
    }
}
