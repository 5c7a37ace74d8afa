/*
 * A localization key that resolves to text in ApplicationStrings.CurrentLanguage. A composite
 * token also carries format arguments and a format, given either as a string or as another token.
 * Reading Text or Id expands it, with nested tokens replaced by their translated text or by their
 * ids. Equality compares ids for plain tokens and translated text when either side is composite.
 * TokenConverter turns strings into tokens for designers and serializes tokens as an
 * InstanceDescriptor. That descriptor points to a static property of TokensType whose name matches
 * the id, or else to FromId.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.ComponentModel.Design.Serialization;
using System.Globalization;
using System.Reflection;
using System.Text;

using Evvonex.Common;

namespace Evvonex.Localization
{
  [Serializable]
  [TypeConverter( typeof( TokenConverter ) )]
  public struct Token : IToken, ICloneable, IEquatable<Token>
  {
    #region variables

    /// <summary>
    /// Null for tokens built from a format string, and also for the default, empty token.
    /// </summary>
    private String   _id;
    /// <summary>
    /// Set only by the format-string constructor; a token-based composite resolves its format from
    /// _id when expanded.
    /// </summary>
    private String   _formatString;
    private Object[] _formatArguments;
    /// <summary>
    /// Only the two public constructors set this, so default(Token) has it false and counts as
    /// empty.
    /// </summary>
    private bool     _isComposite;

    #endregion

    #region construction

    /// <internal/>
    internal Token( String id ) : this()
    {
      // An empty string is rejected too, with the same exception type as null.
      if ( string.IsNullOrEmpty( id ) )
        throw new ArgumentNullException( "id" );

      _id = id;
    }

    public Token( Token formatToken, params Object[] formatArguments )
    {
      if ( string.IsNullOrEmpty( formatToken.Id ) )
        throw new ArgumentNullException( "formatToken" );

      // At least one argument is required; a token without arguments is built through the id
      // constructor instead.
      if ( ( formatArguments == null ) || (formatArguments.Length == 0 ) )
        throw new ArgumentNullException( "formatArguments" );

      _id              = formatToken.Id;
      _formatString    = null;
      _formatArguments = formatArguments;
      _isComposite     = true;
    }


    public Token( String formatString, params Object[] formatArguments )
    {
      if ( string.IsNullOrEmpty( formatString ) )
        throw new ArgumentNullException( "formatString" );

      if ( ( formatArguments == null ) || ( formatArguments.Length == 0 ) )
        throw new ArgumentNullException( "formatArguments" );

      _id = null;
      _formatString    = formatString;
      _formatArguments = formatArguments;
      _isComposite     = true;
    }


    /// <summary>
    /// A missing value yields an empty string without touching the current language; a present
    /// value reads Text, which can throw.
    /// </summary>
    public static string TextOrEmptyOf( Token? token )
    {
      if ( !token.HasValue )
        return "";
      else
        return token.Value.Text;
    }
    #endregion

    #region properties

    public String Id
    {
      get
      {
        // A composite id is the format expanded with the nested ids, untranslated. For example,
        // "{0}/{1}" with tokens BTN_OK and BTN_CANCEL gives "BTN_OK/BTN_CANCEL".
        if ( _isComposite )
          return ExpandCompositeToken( false );
        else
          return _id;
      }
    }

    public String Text
    {
      get
      {
        if ( ApplicationStrings.CurrentLanguage == null )
        {
          string message = Log.Error( "Current language not set!" );

          // The error is logged in both cases, but at design time the id is shown in place of the
          // text instead of throwing.
          if ( CommonContext.IsDesignTime )
            return Id;
          else
            throw new LocalizationException( message );
        }

        if ( ! _isComposite )
          return ApplicationStrings.CurrentLanguage.GetString( this );
        else
          return ExpandCompositeToken( true );
      }
    }

    [Obsolete( "Follow this step to resolve the issue: e.g. for the BTN_CANCEL token: Update \'" +
				"Evvonex.Localization.Token.FromId( \"BTN_CANCEL\" );\' -to- " +
				"Evvonex.Gui.Common.Tokens.BTN_CANCEL;")]
		public static Token FromId( String id )
    {
      return new Token( id );
    }
    #endregion

    #region comparison / hashing

    public override String ToString()
    {
      // An empty token prints as "{EMPTY}", and a composite prints its expanded id.
      return Id ?? "{EMPTY}";
    }

    public static Boolean operator == ( Token left, Token right )
    {
      if ( left as Object == null )
      {
        if ( right as Object == null || right.IsEmpty )
        	return true;
        else
          return right.Equals( left );
      }
      else
        return left.Equals( right );
    }

    public static Boolean operator != ( Token left, Token right )
    {
      return !( left == right );
    }

    public static Boolean operator == ( Token? left, Token? right )
    {
      // A missing value and an empty token count as equal. Otherwise the comparison goes through
      // Equals, so a null on one side matches only an empty token on the other.
      if ( ! left.HasValue || left.Value.IsEmpty )
      {
        if ( ! right.HasValue || right.Value.IsEmpty )
          return true;
        else
          return right.Value.Equals( left );
      }
      else
        return left.Value.Equals( right );
    }

    public static Boolean operator != ( Token? left, Token? right )
    {
      return !( left == right );
    }

    public override Boolean Equals( Object obj )
    {
      // Null equals only an empty token; any other non-Token object is unequal.
      if ( obj == null && IsEmpty )
        return true;
      else
        return obj is Token && Equals( ( Token ) obj );
    }

    public bool Equals( Token other )
    {
      // Comparing translated text needs a current language outside design time, and the result can
      // change when the language changes.
      if ( _isComposite || other._isComposite )
        return Text == other.Text;
      else
        return Id == other.Id;
    }

    public override int GetHashCode()
    {
      if ( _isComposite )
      	return Text.GetHashCode();

      if ( _id != null )
        return _id.GetHashCode();

      // Reached only when _id is null and the token is not composite, which is exactly IsEmpty, so
      // the result is 0.
      return IsEmpty ? 0 : base.GetHashCode();
    }
    #endregion


    #region static tokens

    // Must be set in the applications'-specific languages class

    public static Token ColonToken
    {
      get
      {
      	return _colonToken;
      }
    }

    /// <summary>
    /// Replaces the separator that MergeWithColon inserts for every later merge; until then it is a
    /// plain token with the colon id from Constants.
    /// </summary>
    public static void SetColonToken( Token colonToken )
    {
      _colonToken = colonToken;
    }

    // convenience methods

    public static Token MergeWithColon( Token t1, Object t2 )
    {
      // With t1 "Name", a colon translated as ":" and t2 "x", the format "{0}{1} {2}" gives "Name:
      // x".
      return new Token( "{0}{1} {2}", t1, ColonToken, t2 );
    }

    public static Token MergeWithNewLine( Token t1, Token t2 )
    {
      return new Token( "{0}{1}{2}", t1, Environment.NewLine, t2 );
    }

    public static Token MergeWithTwoNewLines( Token t1, Token t2 )
    {
      // Placeholder {1} appears twice, so the single newline argument is written twice between the
      // two tokens.
      return new Token( "{0}{1}{1}{2}", t1, Environment.NewLine, t2 );
    }

    public static Token Merge( params Token[] formatArguments )
    {
      var formatBuilder = new StringBuilder();
      var formatArgs    = new List<Object>();

      // Three tokens build the format "{0}{1}{2}". A null or empty array leaves the format empty,
      // which the string constructor rejects with ArgumentNullException.
      if ( formatArguments != null )
        for ( int i = 0; i < formatArguments.Length; i++ )
        {
          formatBuilder.Append( string.Format( "{{{0}}}", i ) );
          formatArgs.Add( formatArguments[i] );
        }

      return new Token( formatBuilder.ToString(), formatArgs.ToArray() );
    }

    /// <summary>
    /// Static and shared by all tokens; it is replaced only through SetColonToken.
    /// </summary>
    private static Token _colonToken = new Token( Constants.ColonTokenId );
    #endregion

    #region ICloneable implementation

    public object Clone()
    {
      // The copy shares the same argument array, so changing an element of it affects both tokens.
      return
      		new
      			Token { _id = _id,
      				_formatString    = _formatString,
      				_formatArguments = _formatArguments,
      				_isComposite     = _isComposite };
    }

    #endregion

    bool IsEmpty
    {
      get
      {
        // A token built from a format string also has a null id, but it is composite and so not
        // empty.
        return _id == null && ! _isComposite;
      }
    }


    private string ExpandCompositeToken( bool translateNestedTokens )
    {
      // When built from a token, the format string is that token's text in the current language,
      // or its id while no language is set.
      var formatString = _formatString ?? ( ApplicationStrings.CurrentLanguage == null ? _id : ApplicationStrings.CurrentLanguage.GetString( new Token( _id ) ) );
      var formatArgs   = new List<object>();

      if ( _formatArguments != null )
        foreach ( var argument in _formatArguments )
        {
          // Nested tokens become their Text or Id depending on the flag; other arguments pass
          // through unchanged for string.Format to render.
          var formatArg = argument;

          if ( formatArg != null )
          {
            if ( formatArg is Token )
              formatArg = translateNestedTokens ? ( ( Token ) formatArg ).Text : ( ( Token ) formatArg ).Id;
            else if ( formatArg is Token? )
            {
              if ( ( ( Token? ) formatArg ).HasValue )
                formatArg = translateNestedTokens ? ( ( Token? ) formatArg ).Value.Text : ( ( Token? ) formatArg ).Value.Id;
              else
              {
                Log.Error( "Token.Text.get(): Undefined Token? in formatArguments list!" );
                formatArg = null;
              }
            }
          }

          formatArgs.Add( formatArg );
        }

      // Throws FormatException if the format refers to more placeholders than there are arguments.
      return string.Format( formatString, formatArgs.ToArray() );
    }
  }

  public class TokenConverter : TypeConverter
  {
    private StandardValuesCollection _values;
    private Dictionary<String, PropertyInfo> _properties;


    /// <summary>
    /// Static, so all converter instances share it. Each instance caches its properties on first
    /// use, so this must be set before that first use.
    /// </summary>
    public static Type TokensType { get; set;}


    public override bool CanConvertFrom( ITypeDescriptorContext context, Type sourceType )
    {
      return sourceType == typeof( string ) || base.CanConvertFrom( context, sourceType );
    }

    public override bool CanConvertTo( ITypeDescriptorContext context, Type destinationType )
    {
      return destinationType == typeof( InstanceDescriptor ) || base.CanConvertTo( context, destinationType );
    }

    public override object ConvertFrom( ITypeDescriptorContext context, CultureInfo culture, object value )
    {
      var stringValue = value as string;

      if ( stringValue == null )
        return base.ConvertFrom( context, culture, value );

      var trimValue   = stringValue.Trim();

      // Whitespace-only input yields null; other input keeps its untrimmed form as the id.
      if ( trimValue.Length == 0 )
        return null;
      else
        return new Token( stringValue );
    }

    public override object ConvertTo( ITypeDescriptorContext context, CultureInfo culture, object value, Type destinationType )
    {
      if ( destinationType == null )
        throw new ArgumentNullException( "destinationType" );

      var token = value as IToken;
      if ( token != null )
      {
        if ( destinationType == typeof( string ) )
          return token.Id;
        else if ( destinationType == typeof( InstanceDescriptor ) )
        {
					MemberInfo memberInfo;
          object[] arguments = null;

          // Designer code then refers to the matching static property on TokensType; otherwise it
          // emits a call to FromId with the id as argument.
          if ( TokensType != null && GetProperties().ContainsKey( token.Id ) )
            memberInfo = TokensType.GetProperty( token.Id );
          else
          {
            memberInfo = typeof( Token ).GetMethod( "FromId", new[] { typeof( String ) } );
            arguments  = new object[] { token.Id };
          }

          return new InstanceDescriptor( memberInfo, arguments );
        }
      }

      return base.ConvertTo( context, culture, value, destinationType );
    }


    public override Boolean GetStandardValuesSupported( ITypeDescriptorContext context )
    {
      return true;
    }

    public override StandardValuesCollection GetStandardValues( ITypeDescriptorContext context )
    {
      // Built once per converter by reading each public static property of TokensType. The list is
      // empty when TokensType was null at the first lookup.
      if ( _values == null )
      {
        var values = new System.Collections.ArrayList();

        foreach ( PropertyInfo p in GetProperties().Values )
          values.Add( p.GetValue( null, null ) );

        _values = new StandardValuesCollection( values.ToArray() );
      }
      return _values;
    }


    private Dictionary<String, PropertyInfo> GetProperties()
    {
      if ( _properties == null )
      {
      	_properties = new Dictionary<String, PropertyInfo>();

        if ( TokensType != null )
        {
          // Only public static properties are collected, keyed by name, and each key is an id that
          // ConvertTo can map to a property.
          PropertyInfo[] props = TokensType.GetProperties( BindingFlags.Static | BindingFlags.Public );
          foreach ( PropertyInfo p in props )
            _properties.Add( p.Name, p );
        }
      }
      return _properties;
    }
  }
}
