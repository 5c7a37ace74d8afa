using System.ComponentModel;
using System.Windows.Forms;

namespace Evvonex.Localization
{
    #region ITranslateable interface

    /// <summary>
    /// Represents a possibly translateable object.
    /// </summary>
    public interface ITranslateable
    {
        /// <summary>
        /// Gets or sets the string text. This property will usually get or set the <see cref="Control.Text"/> property.
        /// </summary>
        /// <value>The text.</value>
        string Text { get; set; }

        /// <summary>
        /// Gets or sets the language token. If the property does not exist (<see cref="ITranslateable"/> is not implemented) then a 
        /// <see cref="TokenAttribute"/> is used, alternatively.
        /// </summary>
        /// <value>The token.</value>
        Token? Token { get; set; }
    }

    /// <summary>
    /// Provides helpful extension methods for <see cref="ITranslateable"/> components i.e. <see cref="Control"/> instances.
    /// </summary>
    public static class TranslateableExtender
    {
        /// <summary>
        /// A null token clears the text rather than leaving it unchanged.
        /// </summary>
        public static void SetText(this ITranslateable control, Token? newToken)
        {
            control.Text = newToken.HasValue ? newToken.Value.Text : null;
        }

        /// <summary>
        /// Does nothing without a token, so untranslated text stays as set.
        /// </summary>
        public static void Translate(this ITranslateable control)
        {
            if (control.Token != null)
                control.Text = control.Token.Value.Text;
        }
    }
    #endregion

    /// <summary>
    /// Provides the available languages as standard values.
    /// </summary>
    public class LanguageTypeConverter : System.ComponentModel.TypeConverter
    {
        #region constructor

        public LanguageTypeConverter()
            : base()
        {
        }
        #endregion

        public override bool GetStandardValuesSupported(ITypeDescriptorContext context)
        {
            return true;
        }

        public override bool GetStandardValuesExclusive(ITypeDescriptorContext context)
        {
            return true;
        }

        /// <summary>
        /// Lists the languages loaded at the time of the call; exclusive values mean a designer
        /// allows only these.
        /// </summary>
        public override StandardValuesCollection GetStandardValues(ITypeDescriptorContext context)
        {
            System.Collections.Generic.List<Language> list = new System.Collections.Generic.List<Language>();

            foreach (Language language in ApplicationStrings.AvailableLanguages.Values)
            {
                list.Add(language);
            }

            return new StandardValuesCollection(list);
        }
    }
}
